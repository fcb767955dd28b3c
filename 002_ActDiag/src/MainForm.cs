namespace ActDiag
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// The ACT! Diagnostics window: the server page, the SQL settings page and the databases grid,
    /// with a menu that reaches every action of the grid and the time-zone fix. A page that cannot
    /// be built (no connection, no registry values) shows why instead.
    /// </summary>
    public class ԇ : Form
    {
        private TabControl tabs = new TabControl();
        private TabPage serverPage = new TabPage("Server");
        private TabPage settingsPage = new TabPage("SQL Settings");
        private TabPage databasesPage = new TabPage("Databases");
        private ServerInfo serverInfo = new ServerInfo();
        private SqlSettingsControl settings;
        private DataGridDatabase grid;

        [STAThread]
        public static void Main()
        {
            Application.EnableVisualStyles();
            Application.ThreadException += delegate(object sender, System.Threading.ThreadExceptionEventArgs e)
            {
                Console.WriteLine(e.Exception);
                MessageBox.Show(e.Exception.Message, "ACT! Diagnostics", MessageBoxButtons.OK, MessageBoxIcon.Error);
            };
            Application.Run(new ԇ());
        }

        public ԇ()
        {
            this.Text = "ACT! Diagnostics";
            this.ClientSize = new System.Drawing.Size(800, 480);
            this.tabs.Dock = DockStyle.Fill;
            this.tabs.TabPages.AddRange(new TabPage[] { this.serverPage, this.settingsPage, this.databasesPage });
            this.Controls.Add(this.tabs);
            this.serverInfo.Dock = DockStyle.Fill;
            this.serverPage.Controls.Add(this.serverInfo);
            this.ShowPage(this.settingsPage, delegate { return this.settings = new SqlSettingsControl(this); });
            if (this.settings != null)
            {
                this.settings.Completed += new EventHandler(this.serverInfo.ResetConnection);
            }
            this.tabs.SelectedIndexChanged += delegate
            {
                if (this.tabs.SelectedTab == this.databasesPage && this.grid == null) this.ShowDatabases();
            };
            this.Menu = new MainMenu(new MenuItem[] {
                new MenuItem("&File", new MenuItem[] {
                    this.Item("&Refresh", g => g.BindDataGrid()),
                    new MenuItem("E&xit", delegate { this.Close(); }) }),
                new MenuItem("&Reports", new MenuItem[] {
                    this.Item("Database Fields &Summary", g => g.SummaryReport_Click(this, EventArgs.Empty)),
                    this.Item("Database Fields &Detail", g => g.DetailReport_Click(this, EventArgs.Empty)),
                    this.Item("Sync &Configuration", g => g.SyncConfigReport_Click(this, EventArgs.Empty)),
                    this.Item("Sync &Preview", g => g.SyncPreviewReport_Click(this, EventArgs.Empty)) }),
                new MenuItem("&Database", new MenuItem[] {
                    this.Item("&Check", g => g.CheckDatabase()),
                    this.Item("&Repair", g => g.RepairDatabase()),
                    this.Item("Rein&dex", g => g.ReindexDatabase()),
                    this.Item("&Unlock", g => g.UnlockDatabase()),
                    this.Item("D&elete", g => g.DeleteDatabase()),
                    this.Item("De&tach", g => g.DetachDatabase()),
                    this.Item("&Sync...", g => g.SyncDatabase()) }),
                new MenuItem("Re&build", new MenuItem[] {
                    this.Item("&Schema", g => g.RebuildSchema()),
                    this.Item("S&ecurity", g => g.RebuildSecurity()),
                    this.Item("&OLE DB Report Objects", g => g.RebuildOLEDBReport()),
                    this.Item("S&ync Objects", g => g.RebuildSyncObjects()) }),
                new MenuItem("F&ixes", new MenuItem[] {
                    this.Item("Recover Missing &Groups", g => g.RecoverMissingGroups()),
                    this.Item("&Recurring Activities With No End Date", g => g.FixRecurNoEndDate()),
                    this.Item("&Opportunity Edit Dates", g => g.FixOpportunityEditDate()),
                    this.Item("&Phone Number Display", g => g.DBFIX_PHONENUMBERTYPE()),
                    this.Item("&Time Zone...", g => new Ԇ(g.SelectedDatabaseName, g, null).ShowDialog(this)) }) });
        }

        /// <summary>A menu item that runs an action on the grid, which it shows (and builds) first.</summary>
        private MenuItem Item(string text, Action<DataGridDatabase> action)
        {
            return new MenuItem(text, delegate
            {
                if (this.tabs.SelectedTab == this.databasesPage && this.grid == null) this.ShowDatabases();
                this.tabs.SelectedTab = this.databasesPage;
                if (this.grid != null) action(this.grid);
            });
        }

        private void ShowDatabases()
        {
            this.ShowPage(this.databasesPage, delegate { return this.grid = new DataGridDatabase(this.serverInfo.Connection); });
            if (this.grid != null)
            {
                this.grid.DatabaseRemoved += delegate { this.grid.BindDataGrid(); };
            }
        }

        private void ShowPage(TabPage page, Func<Control> create)
        {
            Control control;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                control = create();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                control = new Label { Text = ex.Message };
            }
            Cursor.Current = Cursors.Default;
            control.Dock = DockStyle.Fill;
            page.Controls.Clear();
            page.Controls.Add(control);
        }
    }
}
