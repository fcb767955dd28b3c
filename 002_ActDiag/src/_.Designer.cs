namespace ActDiag
{
    using System.Windows.Forms;

    public partial class Ԇ
    {
        /// <summary>The time-zone form: whose activities, which zone, Convert or Cancel.</summary>
        private void ԙ()
        {
            this.lblNote = new System.Windows.Forms.Label();
            this.lblUsers = new System.Windows.Forms.Label();
            this.cboUsers = new System.Windows.Forms.ComboBox();
            this.lblTimeZone = new System.Windows.Forms.Label();
            this.cboTimeZones = new System.Windows.Forms.ComboBox();
            this.btnConvert = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            this.lblNote.Location = new System.Drawing.Point(12, 12);
            this.lblNote.Size = new System.Drawing.Size(456, 36);
            this.lblNote.Text = "Sets the time zone of the activities that the chosen user organizes, or of all users' activities.";
            this.lblUsers.Location = new System.Drawing.Point(12, 56);
            this.lblUsers.Size = new System.Drawing.Size(90, 21);
            this.lblUsers.Text = "User:";
            this.lblUsers.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.cboUsers.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboUsers.Location = new System.Drawing.Point(108, 56);
            this.cboUsers.Name = "cboUsers";
            this.cboUsers.Size = new System.Drawing.Size(360, 21);
            this.lblTimeZone.Location = new System.Drawing.Point(12, 88);
            this.lblTimeZone.Size = new System.Drawing.Size(90, 21);
            this.lblTimeZone.Text = "Time zone:";
            this.lblTimeZone.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.cboTimeZones.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboTimeZones.Location = new System.Drawing.Point(108, 88);
            this.cboTimeZones.Name = "cboTimeZones";
            this.cboTimeZones.Size = new System.Drawing.Size(360, 21);
            this.btnConvert.Location = new System.Drawing.Point(300, 128);
            this.btnConvert.Name = "btnConvert";
            this.btnConvert.Size = new System.Drawing.Size(80, 26);
            this.btnConvert.Text = "Convert";
            this.btnConvert.Click += new System.EventHandler(this.btnConvert_Click);
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(388, 128);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(80, 26);
            this.btnCancel.Text = "Cancel";
            this.AcceptButton = this.btnConvert;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(480, 166);
            this.Controls.AddRange(new Control[] { this.lblNote, this.lblUsers, this.cboUsers, this.lblTimeZone, this.cboTimeZones, this.btnConvert, this.btnCancel });
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Ԇ";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Time Zone Fix";
            this.ResumeLayout(false);
        }
    }
}
