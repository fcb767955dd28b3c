namespace ActDiag
{
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// The Sync dialog of a sync-enabled database: lists its sync configuration, the lines of
    /// PRC_UTIL_DBSYNCREPORT (the grid's sync configuration report), and closes.
    /// </summary>
    public class DatabaseSync : Form
    {
        internal ListBox lines = new ListBox();
        private Button close = new Button();

        public DatabaseSync(SqlConnection connection, string databaseName, DataGridDatabase grid)
        {
            this.Text = Globals.Resources.GetString("SyncConfigReportText") + " - " + databaseName;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ClientSize = new Size(560, 360);
            this.lines.SetBounds(8, 8, 544, 306);
            this.lines.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.lines.HorizontalScrollbar = true;
            this.close.Text = "Close";
            this.close.SetBounds(472, 324, 80, 26);
            this.close.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.close.DialogResult = DialogResult.OK;
            this.AcceptButton = this.CancelButton = this.close;
            this.Controls.AddRange(new Control[] { this.lines, this.close });
            SqlCommand command = connection.CreateCommand();
            command.CommandType = CommandType.Text;
            command.CommandText = "EXEC [" + databaseName.Replace("]", "]]") + "].dbo.PRC_UTIL_DBSYNCREPORT ;";
            try
            {
                connection.Open();
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        this.lines.Items.Add(reader.GetString(0));
                    }
                }
            }
            catch (SqlException ex)
            {
                this.lines.Items.Add((ex.Number == 2812) ? Globals.Resources.GetString("MissingServerObject") : ex.Message);
            }
            finally
            {
                connection.Close();
            }
        }
    }
}
