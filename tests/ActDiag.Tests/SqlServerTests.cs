using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Mono.Data.Sqlite;
using Xunit;

// The jobs below share the running instance and show forms: one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ActDiag.Tests
{
    // ActDiag's jobs through its own classes against the SQL Server stand-in (stubs/SqlServer), which
    // must be running with its seed data before these tests start (.ci/run starts it). Each message
    // box a job shows is answered, and its text kept.
    public class SqlServerTests
    {
        sealed class Boxes : IDisposable
        {
            readonly Timer timer = new Timer { Interval = 50 };
            internal readonly List<string> Texts = new List<string>();

            internal Boxes(DialogResult answer)
            {
                timer.Tick += delegate
                {
                    foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToArray())
                    {
                        Texts.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                        box.DialogResult = answer;
                    }
                };
                timer.Start();
            }

            public void Dispose()
            {
                timer.Dispose();
            }
        }

        /// <summary>Shows the databases grid as the main window does, selects a database and runs a job on it.</summary>
        static List<string> Run(string database, DialogResult answer, Action<DataGridDatabase> job)
        {
            using (Form form = new Form())
            using (Boxes boxes = new Boxes(answer))
            {
                DataGridDatabase grid = new DataGridDatabase(new ServerInfo().Connection) { Dock = DockStyle.Fill };
                form.Controls.Add(grid);
                form.Show();
                Select(grid, database);
                job(grid);
                return boxes.Texts;
            }
        }

        static void Select(DataGridDatabase grid, string database)
        {
            Assert.Contains(database, Names(grid));
            grid.Controls.OfType<DataGrid>().Single().CurrentRowIndex = Names(grid).IndexOf(database);
        }

        static List<string> Names(DataGridDatabase grid)
        {
            DataGrid rows = grid.Controls.OfType<DataGrid>().Single();
            return Enumerable.Range(0, rows.BindingContext[rows.DataSource, rows.DataMember].Count).Select(i => grid[i].Name).ToList();
        }

        // Job 1: the server page.
        [Fact]
        public void ServerPageShowsTheInstance()
        {
            ServerInfo page = new ServerInfo();
            Assert.Equal(Environment.MachineName + "\\ACT7", page.ServerName);
            Assert.Equal("Express Edition", page.ServerEdition);
            Assert.Equal("11.0.2100.60", page.ServerProductVersion);
            Assert.Equal("SQL_Latin1_General_CP1_CI_AS", page.ServerCollation);
            Assert.Equal("LocalSystem", page.getSQLServerServiceAccountName());
        }

        // Job 3: the grid's rows after a refresh, and the context menu enabling Sync and Unlock per database.
        [Fact]
        public void GridListsTheDatabasesAndEnablesTheMenuPerDatabase()
        {
            var enabled = new Dictionary<string, bool[]>();
            foreach (string name in new[] { "Contacts", "Sales", "master" })
                Run(name, DialogResult.OK, grid =>
                {
                    grid.BindDataGrid();
                    Select(grid, name);
                    Database row = grid.SelectedDatabase;
                    Assert.Equal(name, row.Name);
                    Assert.Equal("ONLINE", row.Status);
                    Assert.EndsWith(name + ".db", row.Location);
                    DataGrid rows = grid.Controls.OfType<DataGrid>().Single();
                    typeof(ContextMenu).GetMethod("OnPopup", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(rows.ContextMenu, new object[] { EventArgs.Empty });
                    MenuItem[] items = rows.ContextMenu.MenuItems.Cast<MenuItem>().ToArray();
                    enabled[name] = new[] { "Sync...", "Unlock Database", "Delete Database" }.Select(t => items.Single(i => i.Text == t).Enabled).ToArray();
                    Assert.Equal(new[] { "ACT7Demo", "Contacts", "DWH", "master", "model", "msdb", "Sales", "tempdb" }, Names(grid).Where(n => n != "ActEmailMessageStore"));
                });
            Assert.Equal(new[] { true, false, true }, enabled["Contacts"]);
            Assert.Equal(new[] { false, true, true }, enabled["Sales"]);
            Assert.Equal(new[] { false, false, true }, enabled["master"]);
        }

        // Job 4: the fields and sync reports on the desktop; none where nothing is synced, and
        // the missing procedure's message for a system database.
        [Fact]
        public void ReportsAreWrittenToTheDesktop()
        {
            string desktop = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            Directory.CreateDirectory(desktop);
            List<string> shown = Run("Contacts", DialogResult.No, grid => { grid.SummaryReport_Click(null, EventArgs.Empty); grid.SyncPreviewReport_Click(null, EventArgs.Empty); });
            Assert.Equal(new[] { "2 (r7)\t2\tActivity", "1\t3\tContact", "2 (r7)\t1\tContact" }, File.ReadAllLines(Path.Combine(desktop, "Contacts - Database Fields Summary.txt")));
            Assert.Equal(new[] { "Activity: 1 record(s) to send", "Contact: 1 record(s) to receive", "Contact: 2 record(s) to send" },
                File.ReadAllLines(Path.Combine(desktop, "Contacts - Sync Preview.txt")));
            Assert.StartsWith("The sync preview report has been written to your desktop for Contacts.", shown.Last());
            Run("Sales", DialogResult.No, grid => grid.DetailReport_Click(null, EventArgs.Empty));
            Assert.Empty(File.ReadAllLines(Path.Combine(desktop, "Sales - Database Fields Detail.txt")));
            Assert.Equal(new[] { "A procedure that this action needs is missing from the database." }, Run("master", DialogResult.No, grid => grid.SyncConfigReport_Click(null, EventArgs.Empty)));
            foreach (string file in new[] { "Contacts - Database Fields Summary.txt", "Contacts - Sync Preview.txt", "Sales - Database Fields Detail.txt", "master - Sync Configuration.txt" })
                File.Delete(Path.Combine(desktop, file));
        }

        // Job 5: the rebuilds and the reindex; a rebuild logs its run, a database that lacks the procedure says so,
        // and the sync objects' rows are repaired step by step.
        [Fact]
        public void RebuildsAndReindexRunOrReportTheMissingProcedure()
        {
            List<string> shown = Run("ACT7Demo", DialogResult.Yes, grid =>
            {
                int before = grid.AddEventLog("ACT7Demo", 14, "test", null);
                grid.RebuildSecurity();
                Assert.Equal(before + 2, grid.AddEventLog("ACT7Demo", 14, "test", null));
            });
            Assert.Equal("The security has been rebuilt for ACT7Demo", shown[1]);
            shown = Run("msdb", DialogResult.Yes, grid => grid.RebuildSecurity());
            Assert.Equal("A procedure that this action needs is missing from the database.", shown[1]);
            Assert.Equal("The reindex has completed for Sales", Run("Sales", DialogResult.Yes, grid => grid.ReindexDatabase()).Last());

            string file = null;
            shown = Run("Contacts", DialogResult.Yes, grid => { file = grid.SelectedDatabase.Location; grid.RebuildSyncObjects(); });
            Assert.Equal("The sync objects have been rebuilt for Contacts", shown.Last());
            using (SqliteConnection c = new SqliteConnection("Data Source=" + file))
            {
                c.Open();
                Func<string, string> rows = sql => { using (SqliteCommand cmd = new SqliteCommand(sql, c)) return Convert.ToString(cmd.ExecuteScalar()); };
                Assert.Equal("1 1,2 2,3 1", rows("SELECT group_concat(SYNCROWID || ' ' || COLUMNLUID) FROM (SELECT * FROM CTL_SYNCROW_UPDATECOLUMN ORDER BY 1)"));
                Assert.Equal("CREATEDATE 29999,EDITDATE 30000,RECORDMANAGER 29998", rows("SELECT group_concat(NAME || ' ' || ORDINAL) FROM TBL_SYSCOLUMN WHERE TYPENUM IN (2, 3, 5)"));
                Assert.Equal("Sync planned", rows("SELECT group_concat(DETAILS) FROM CTL_SYNCLOG"));
                Assert.Equal("0", rows("SELECT (SELECT COUNT(*) FROM CTL_SYNCDBMAP_ROWDATA) + (SELECT COUNT(*) FROM CTL_SYNCDBMAP_ROWEXCEPTION)"));
                Assert.Equal("1", rows("INSERT INTO CTL_SYNCDBMAP_ROWSCHEMA (TABLENAME) VALUES ('Contact'); SELECT ROWSCHEMAID FROM CTL_SYNCDBMAP_ROWSCHEMA"));
            }
        }

        // Job 6: a system database is refused, the e-mail store asks once more and goes.
        [Fact]
        public void DeleteRefusesSystemDatabasesAndDropsOthers()
        {
            Assert.Equal(new[] { "A system database cannot be deleted." }, Run("model", DialogResult.Yes, grid => grid.DeleteDatabase()));
            List<string> names = null;
            List<string> shown = Run("ActEmailMessageStore", DialogResult.Yes, grid => { grid.DeleteDatabase(); names = Names(grid); });
            Assert.Equal(3, shown.Count);
            Assert.Equal("Database ActEmailMessageStore has been deleted.", shown.Last());
            Assert.DoesNotContain("ActEmailMessageStore", names);
            Assert.Contains("model", names);
        }

        // Job 7: the fixes report how many records they changed.
        [Fact]
        public void FixesReportTheRecordsTheyChanged()
        {
            List<string> shown = Run("ACT7Demo", DialogResult.OK, grid =>
            {
                grid.FixRecurNoEndDate();
                grid.FixOpportunityEditDate();
                grid.DBFIX_PHONENUMBERTYPE();
                grid.FixRecurNoEndDate();
            });
            Assert.Equal(new[]
            {
                "The recurring activities with no end date have been fixed for ACT7Demo. 2 records were updated.",
                "The opportunity edit dates have been fixed for ACT7Demo. 2 records were updated.",
                "The phone number display has been fixed for ACT7Demo. 2 records were updated.",
                "The recurring activities with no end date have been fixed for ACT7Demo. 0 records were updated."
            }, shown);
        }

        // Job 9: the time-zone fix as the menu opens it. Its connection string passes through the
        // hidden text, so opening the form and converting end in the code's error path: both say why.
        [Fact]
        public void TimeZoneFixReportsWhyItConvertedNothing()
        {
            List<string> shown = Run("ACT7Demo", DialogResult.Yes, grid =>
            {
                using (Ԇ form = new Ԇ(grid.SelectedDatabaseName, grid, null))
                {
                    form.Show();
                    ((Button)form.Controls["btnConvert"]).PerformClick();
                }
            });
            Assert.Equal(3, shown.Count);
            Assert.StartsWith("This will change the time zone", shown[1]);
            Assert.Equal("Timezone Fix: 0 activities were not converted to a new time zone for \n" + shown[0], shown[2]);
        }

        // Job 8: the sync dialog lists the database's sync configuration.
        [Fact]
        public void SyncDialogListsTheSyncConfiguration()
        {
            Run("Contacts", DialogResult.OK, grid =>
            {
                using (DatabaseSync dialog = new DatabaseSync(new ServerInfo().Connection, grid.SelectedDatabaseName, grid))
                    Assert.Equal(new[] { "Sync enabled: Yes", "Role: Publisher" }, dialog.lines.Items.Cast<string>().Take(2));
            });
        }
    }
}
