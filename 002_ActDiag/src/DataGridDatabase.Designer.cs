namespace ActDiag
{
    using System;
    using System.Windows.Forms;

    public partial class DataGridDatabase
    {
        /// <summary>
        /// The grid and its context menu. ContextMenu_Popup enables the top-level items by number:
        /// 24 Sync only where sync is on, 28 Unlock only for a locked database and 29 Fixes only for
        /// an unlocked one; system databases, tempdb and the e-mail store lose what does not apply.
        /// </summary>
        private void InitializeComponent()
        {
            this.DataGrid1 = new System.Windows.Forms.DataGrid();
            this.End = new System.Windows.Forms.Button();
            this.contextMenu1 = new System.Windows.Forms.ContextMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.menuItem5 = new System.Windows.Forms.MenuItem();
            this.menuItem6 = new System.Windows.Forms.MenuItem();
            this.menuItem7 = new System.Windows.Forms.MenuItem();
            this.menuItem8 = new System.Windows.Forms.MenuItem();
            this.menuItem9 = new System.Windows.Forms.MenuItem();
            this.menuItem10 = new System.Windows.Forms.MenuItem();
            this.menuItem11 = new System.Windows.Forms.MenuItem();
            this.menuItem12 = new System.Windows.Forms.MenuItem();
            this.menuItem13 = new System.Windows.Forms.MenuItem();
            this.menuItem14 = new System.Windows.Forms.MenuItem();
            this.menuItem15 = new System.Windows.Forms.MenuItem();
            this.menuItem16 = new System.Windows.Forms.MenuItem();
            this.menuItem17 = new System.Windows.Forms.MenuItem();
            this.menuItem18 = new System.Windows.Forms.MenuItem();
            this.menuItem19 = new System.Windows.Forms.MenuItem();
            this.menuItem20 = new System.Windows.Forms.MenuItem();
            this.menuItem21 = new System.Windows.Forms.MenuItem();
            this.menuItem22 = new System.Windows.Forms.MenuItem();
            this.menuItem23 = new System.Windows.Forms.MenuItem();
            this.menuItem24 = new System.Windows.Forms.MenuItem();
            this.menuItem25 = new System.Windows.Forms.MenuItem();
            this.menuItem26 = new System.Windows.Forms.MenuItem();
            this.menuItem27 = new System.Windows.Forms.MenuItem();
            this.menuItem28 = new System.Windows.Forms.MenuItem();
            this.menuItem29 = new System.Windows.Forms.MenuItem();
            this.menuItem30 = new System.Windows.Forms.MenuItem();
            this.menuItem31 = new System.Windows.Forms.MenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.DataGrid1)).BeginInit();
            this.SuspendLayout();
            this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {this.menuItem1, this.menuItem5, this.menuItem2, this.menuItem14, this.menuItem6, this.menuItem10, this.menuItem11, this.menuItem9, this.menuItem7, this.menuItem30, this.menuItem25, this.menuItem8, this.menuItem29, this.menuItem26, this.menuItem24, this.menuItem27, this.menuItem28, this.menuItem31, this.menuItem22, this.menuItem23});
            this.contextMenu1.Popup += new System.EventHandler(this.ContextMenu_Popup);
            this.menuItem1.Text = "Refresh";
            this.menuItem1.Click += new System.EventHandler(this.Refresh_Click);
            this.menuItem5.Text = "-";
            this.menuItem2.Text = "Database Fields Reports";
            this.menuItem2.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {this.menuItem3, this.menuItem4});
            this.menuItem3.Text = "Summary Report";
            this.menuItem3.Click += new System.EventHandler(this.SummaryReport_Click);
            this.menuItem4.Text = "Detail Report";
            this.menuItem4.Click += new System.EventHandler(this.DetailReport_Click);
            this.menuItem14.Text = "Sync Reports";
            this.menuItem14.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {this.menuItem15, this.menuItem16});
            this.menuItem15.Text = "Sync Configuration Report";
            this.menuItem15.Click += new System.EventHandler(this.SyncConfigReport_Click);
            this.menuItem16.Text = "Sync Preview Report";
            this.menuItem16.Click += new System.EventHandler(this.SyncPreviewReport_Click);
            this.menuItem6.Text = "-";
            this.menuItem10.Text = "Check Database";
            this.menuItem10.Click += new System.EventHandler(this.CheckDatabase_Click);
            this.menuItem11.Text = "Repair Database";
            this.menuItem11.Click += new System.EventHandler(this.RepairDatabase_Click);
            this.menuItem9.Text = "Reindex Database";
            this.menuItem9.Click += new System.EventHandler(this.ReindexDatabase_Click);
            this.menuItem7.Text = "-";
            this.menuItem30.Text = "Rebuild";
            this.menuItem30.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {this.menuItem17, this.menuItem18, this.menuItem19});
            this.menuItem17.Text = "Schema";
            this.menuItem17.Click += new System.EventHandler(this.Rebuild_Click);
            this.menuItem18.Text = "Security";
            this.menuItem18.Click += new System.EventHandler(this.RebuildSecurity_Click);
            this.menuItem19.Text = "OLE DB Report Objects";
            this.menuItem19.Click += new System.EventHandler(this.Rebuild_OLEDBReport_Click);
            this.menuItem25.Text = "Rebuild Sync Objects";
            this.menuItem25.Click += new System.EventHandler(this.Rebuild_SyncObjects_Click);
            this.menuItem8.Text = "-";
            this.menuItem29.Text = "Fixes";
            this.menuItem29.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {this.menuItem12, this.menuItem13, this.menuItem20, this.menuItem21});
            this.menuItem12.Text = "Recover Missing Groups";
            this.menuItem12.Click += new System.EventHandler(this.DBFIX_RECOVER_MISSING_GROUPS_Click);
            this.menuItem13.Text = "Recurring Activities With No End Date";
            this.menuItem13.Click += new System.EventHandler(this.DBFIX_RECUR_NOENDDATE_Click);
            this.menuItem20.Text = "Opportunity Edit Dates";
            this.menuItem20.Click += new System.EventHandler(this.DBFIX_OPPORTUNITY_EDITDATE_Click);
            this.menuItem21.Text = "Phone Number Display";
            this.menuItem21.Click += new System.EventHandler(this.PhoneNumberType_Click);
            this.menuItem26.Text = "-";
            this.menuItem24.Text = "Sync...";
            this.menuItem24.Click += new System.EventHandler(this.Sync_Click);
            this.menuItem27.Text = "-";
            this.menuItem28.Text = "Unlock Database";
            this.menuItem28.Click += new System.EventHandler(this.Unlock_Click);
            this.menuItem31.Text = "-";
            this.menuItem22.Text = "Delete Database";
            this.menuItem22.Click += new System.EventHandler(this.Delete_Click);
            this.menuItem23.Text = "Detach Database";
            this.menuItem23.Click += new System.EventHandler(this.Detach_Click);
            // 
            // DataGrid1
            // 
            this.DataGrid1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.DataGrid1.CaptionText = "Databases";
            this.DataGrid1.ContextMenu = this.contextMenu1;
            this.DataGrid1.Location = new System.Drawing.Point(0, 0);
            this.DataGrid1.Name = "DataGrid1";
            this.DataGrid1.ReadOnly = true;
            this.DataGrid1.Size = new System.Drawing.Size(560, 340);
            this.DataGrid1.TabIndex = 0;
            // 
            // End
            // 
            this.End.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            this.End.Location = new System.Drawing.Point(480, 346);
            this.End.Name = "End";
            this.End.Size = new System.Drawing.Size(75, 24);
            this.End.TabIndex = 1;
            this.End.Text = "End";
            this.End.Click += new System.EventHandler(this.End_Click);
            // 
            // DataGridDatabase
            // 
            this.Controls.Add(this.DataGrid1);
            this.Controls.Add(this.End);
            this.Name = "DataGridDatabase";
            this.Size = new System.Drawing.Size(560, 376);
            ((System.ComponentModel.ISupportInitialize)(this.DataGrid1)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>End closes the window that holds the grid.</summary>
        private void End_Click(object sender, EventArgs e)
        {
            Form form = this.FindForm();
            if (form != null) form.Close();
        }
    }
}
