/*
 * Dialog that rewrites the time zone columns of activity rows in a chosen SQL Server database,
 * either for one organizing user or for every listed user. The constructor fills a time zone list
 * from the sorted c entries and a user list from accessors that organize at least one activity,
 * and keeps both lists index-aligned with their combo boxes. A lazily built SqlConnection is
 * shared by the constructor and the convert handler, and its connection string embeds a value that
 * GetDatabasePassword fetches over a second, non-pooled connection to the same local instance. The
 * convert handler opens an event log entry, runs the updates and records a detail line for success
 * or failure.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace ActDiag
{
    public partial class Ԇ : Form
    {
        /// <summary>
        /// One selectable user: Id is matched against ORGANIZEUSERID in the updates, and Name is
        /// the text shown in cboUsers.
        /// </summary>
        private struct UserEntry
        {
            public Guid Id;

            public string Name;
        }

        private ComboBox cboUsers;

        private ComboBox cboTimeZones;

        private Label lblUsers;

        private Label lblTimeZone;

        private Button btnConvert;

        private Button btnCancel;

        /// <summary>
        /// Timeout applied to the lookup and update commands. It is static and read once from
        /// Globals when the type is initialized.
        /// </summary>
        internal static int CommandTimeoutSeconds = Globals.CommandTimeout;

        private Container components = null;

        /// <summary>
        /// Sorted in the constructor. Its order then defines the cboTimeZones indexes, so entries
        /// must not be reordered after the combo box is filled.
        /// </summary>
        private c[] timeZones = c.gm();

        /// <summary>
        /// Holds boxed UserEntry values in the same order as the cboUsers items that follow the
        /// leading &lt;All Users&gt; item, so users[i] matches combo index i + 1.
        /// </summary>
        private ArrayList users = new ArrayList(100);

        private Label lblNote;

        /// <summary>
        /// Static, so each new dialog overwrites the database name seen by every instance. The same
        /// holds for userId below.
        /// </summary>
        private static string databaseName = "";

        private DataGridDatabase dbCollection = null;

        private static string userId = "";

        private SqlConnection connection;

        /// <summary>
        /// Creates the connection on first access and reuses it afterwards. Callers open it
        /// themselves, and the finally blocks close it after each use.
        /// </summary>
        internal SqlConnection Connection
        {
            get
            {
                if (connection == null)
                {
                    connection = CreateConnection();
                }
                return connection;
            }
        }

        /// <summary>
        /// Keeps the same SqlConnection object when one exists and only swaps its connection
        /// string, so code holding the instance sees the new settings. Building the string runs
        /// GetDatabasePassword again. SqlConnection rejects a new ConnectionString while open, so
        /// this must run while the connection is closed.
        /// </summary>
        internal void RefreshConnection(object sender, EventArgs e)
        {
            if (connection != null)
            {
                connection.ConnectionString = CreateConnection().ConnectionString;
                return;
            }
            connection = CreateConnection();
        }

        internal string GetDatabasePassword()
        {
            SqlConnection sqlConnection = new SqlConnection();
            // Non-pooled connection to the instance on this computer, with a 15 second connect
            // timeout.
            sqlConnection.ConnectionString = string.Intern(ӹ.ӷ("\u0e08྆༅།ྉศຫຈฑ", 1603709807)) + SystemInformation.ComputerName + "\\ACT7;Connect Timeout=15;Application Name=ACT!Diag;Pooling=false;";
            string cmdText = string.Intern(ӹ.ӷ("Հ֪ՀւՎՂՔ֕և՘\u058b֢Չ\u058aՎՇՆՐ֜֝֟Տևկև֖֛֟֝֡֗\u058bՓ՘ՒՕՎՔևՓևՇՆՐ֛֝֟Տևն\u0589\u058bԵԊԚԞԍԕՏֆՓՕԌ\u058eո֞Յ։ւՌւ\u058dֆ֟֕Չևֆև\u0586ւ֖\u058aւ֗\u058b֛հց", 866149114));
            SqlCommand sqlCommand = sqlConnection.CreateCommand();
            sqlCommand.CommandType = CommandType.Text;
            sqlCommand.CommandText = cmdText;
            sqlConnection.Open();
            object value;
            // Open sits outside the try, so an Open failure propagates with nothing to close. Once
            // it is open, the finally closes the helper connection even if the query throws.
            try
            {
                value = sqlCommand.ExecuteScalar();
            }
            finally
            {
                sqlConnection.Close();
            }
            // If the query returns no rows, ExecuteScalar yields null and this line throws
            // NullReferenceException, which reaches the caller.
            string text = value.ToString();
            int startIndex = 0;
            // The scalar text goes through SecureDES.CreateKey and the result through
            // SecureString.Encrypt. The returned string is what CreateConnection places into its
            // connection string.
            return new SecureString().Encrypt(SecureDES.CreateKey(text, out startIndex));
        }

        /// <summary>
        /// Each call runs the lookup in GetDatabasePassword, so building a connection costs an
        /// extra round trip to the server. The pieces are joined in order: a fixed prefix, the
        /// fetched value, a fixed middle part, the computer name, and the instance suffix with a
        /// pool cap of two connections.
        /// </summary>
        private SqlConnection CreateConnection()
        {
            string computerName = SystemInformation.ComputerName;
            string connectionString = string.Concat(new string[]
            {
                string.Intern(ӹ.ӷ("Ԏր\u0590\u05be\u05d6ԍ\u05c9\u05d9\u05cf\u05d7\u05c3\u05c3\u05c7֪ţŢŠžŝŝšŢŞŝţŞŢšŝś", 300945417)),
                GetDatabasePassword(),
                string.Intern(ӹ.ӷ("Ť૕યજગઔૉૉ૑ૐ૚ઓ૙હફૐ૞૝૞ૐ૒૜૛૞ૐ૖ૡઌ૜છઅ\u0ac7\u0acdઅ\u0acaગ૛\u0acaઌ\u0aca૒\u0ace૜\u0abbગઓ઒ઞઔ૞", 1569796078)),
                computerName,
                "\\ACT7;Connect Timeout=15;Application Name=ACT!Diag;Max Pool Size=2;"
            });
            return new SqlConnection(connectionString);
        }

        /// <summary>
        /// Wraps a name as a bracketed SQL Server identifier and doubles any closing bracket so it
        /// cannot end the identifier early. For example, my]db becomes [my]]db], and null becomes
        /// [].
        /// </summary>
        private static string QuoteName(string name)
        {
            return "[" + (name ?? string.Empty).Replace("]", "]]") + "]";
        }

        /// <summary>
        /// Stores the arguments in the static fields that btnConvert_Click reads later, then fills
        /// both combo boxes once ԙ() has run.
        /// </summary>
        public Ԇ(string strDatabaseName, DataGridDatabase dbColl, string UserId)
        {
            databaseName = strDatabaseName;
            dbCollection = dbColl;
            userId = UserId;
            ԙ();
            // Sorting before filling makes each combo index equal to the array index that
            // btnConvert_Click reads back. SelectedIndex 0 then picks the first sorted entry; with
            // an empty array that assignment would throw.
            Array.Sort(timeZones);
            c[] array = timeZones;
            foreach (c value in array)
            {
                cboTimeZones.Items.Add(value.ڒ);
            }
            cboTimeZones.SelectedIndex = 0;
            try
            {
                // Lists accessors that organize at least one activity, limited to TYPENUM 0 and
                // STATUSNUM 0 or 1. The database name is bracket-quoted because it is spliced into
                // the command text.
                string cmdText = string.Concat(new string[]
                {
                    "SELECT A.ACCESSORID, A.NAME FROM ",
                    QuoteName(strDatabaseName),
                    ".dbo.TBL_ACCESSOR A WHERE EXISTS ( SELECT 1 FROM ",
                    QuoteName(strDatabaseName),
                    ".dbo.TBL_ACTIVITY ACTIV WHERE ACTIV.ORGANIZEUSERID = A.ACCESSORID ) AND TYPENUM = 0 AND A.STATUSNUM IN (0,1);"
                });
                SqlCommand sqlCommand = Connection.CreateCommand();
                sqlCommand.CommandTimeout = CommandTimeoutSeconds;
                sqlCommand.CommandType = CommandType.Text;
                sqlCommand.CommandText = cmdText;
                // Added before the query so it stays at index 0 even when the reader returns no
                // rows.
                cboUsers.Items.Add("<All Users>");
                // Reading the Connection property here may run GetDatabasePassword, so a failure
                // there also lands in the catch below.
                Connection.Open();
                SqlDataReader dataReader = sqlCommand.ExecuteReader();
                while (dataReader.Read())
                {
                    UserEntry entry = default(UserEntry);
                    // GetGuid and GetString throw on NULL columns. That aborts the loop and leaves
                    // the rows read so far in the list and combo box.
                    entry.Id = dataReader.GetGuid(0);
                    entry.Name = dataReader.GetString(1);
                    users.Add(entry);
                    cboUsers.Items.Add(entry.Name);
                }
                cboUsers.SelectedIndex = 0;
                Connection.Close();
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                MessageBox.Show(ex.Message, "ACT!", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            finally
            {
                // Uses the field rather than the property, so a failed creation is not retried
                // here. Closing an already closed connection has no effect.
                if (connection != null)
                {
                    connection.Close();
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Asks for confirmation, then updates the activity time zone columns and logs the outcome
        /// under one event log entry.
        /// </summary>
        private void btnConvert_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("This will change the time zone for all activities created by " + cboUsers.Text + ". \n Would you like to continue?", "ACT!", MessageBoxButtons.YesNo) != DialogResult.Yes)
            {
                return;
            }
            // historyId stays 0 if AddEventLog throws or returns a non-positive id, and details
            // are written only for a positive id.
            int historyId = 0;
            int converted = 0;
            try
            {
                // Opened once for all updates and closed in the finally.
                Connection.Open();
                historyId = dbCollection.AddEventLog(databaseName, 13, "Act7Diag", userId);
                // The combo index maps directly onto timeZones because both were filled from the
                // same sorted array.
                c zone = timeZones[cboTimeZones.SelectedIndex];
                object[] userArray = users.ToArray();
                // Index 0 is <All Users>; any other index is shifted down by one to reach the
                // matching users entry.
                if (cboUsers.SelectedIndex != 0)
                {
                    UserEntry user = (UserEntry)userArray.GetValue(cboUsers.SelectedIndex - 1);
                    // Columns are set from the selected zone: gs, gy and gv fill the three bias
                    // columns, gx's date parts fill the daylight rule columns, and gu's fill the
                    // standard rule columns. user.Id is a Guid, so its quoted text matches a
                    // uniqueidentifier comparison.
                    object[] array = new object[]
                    {
                        "UPDATE ",
                        QuoteName(databaseName),
                        ".dbo.TBL_ACTIVITY SET TZ_BIAS = ",
                        zone.ۥ.gs,
                        ", TZ_DAYLIGHT_BIAS = ",
                        zone.ۥ.gy,
                        ", TZ_STANDARD_BIAS = ",
                        zone.ۥ.gv,
                        ", TZ_DAYLIGHT_MONTH = ",
                        zone.ۥ.gx.Month,
                        ", TZ_DAYLIGHT_DOW = ",
                        zone.ۥ.gx.DayOfWeek,
                        ", TZ_DAYLIGHT_DAY = ",
                        zone.ۥ.gx.Day,
                        ", TZ_DAYLIGHT_HOUR = ",
                        zone.ۥ.gx.Hour,
                        ", TZ_DAYLIGHT_MINUTE = ",
                        zone.ۥ.gx.Minute,
                        ", TZ_STANDARD_MONTH = ",
                        zone.ۥ.gu.Month,
                        ", TZ_STANDARD_DOW = ",
                        zone.ۥ.gu.DayOfWeek,
                        ", TZ_STANDARD_DAY = ",
                        zone.ۥ.gu.Day,
                        ", TZ_STANDARD_HOUR = ",
                        zone.ۥ.gu.Hour,
                        ", TZ_STANDARD_MINUTE = ",
                        zone.ۥ.gu.Minute,
                        " WHERE ORGANIZEUSERID = '",
                        user.Id,
                        "';"
                    };
                    string query = string.Concat(array);
                    SqlCommand sqlCommand = Connection.CreateCommand();
                    sqlCommand.CommandTimeout = CommandTimeoutSeconds;
                    sqlCommand.CommandType = CommandType.Text;
                    sqlCommand.CommandText = query;
                    // The rows-affected count is what the log detail and the message box report.
                    converted = sqlCommand.ExecuteNonQuery();
                    string text = string.Concat(new string[]
                    {
                        "Timezone Fix: ",
                        converted.ToString(),
                        " activities have been converted to new time zone ",
                        zone.ڒ,
                        " for ",
                        cboUsers.Text
                    });
                    int status = 1;
                    if (historyId > 0)
                    {
                        dbCollection.AddEventLogDetail(databaseName, historyId, status, text);
                    }
                    MessageBox.Show(converted.ToString() + " activities have been converted to the new time zone for " + cboUsers.Text, "ACT!", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                else
                {
                    // Each user gets its own UPDATE with no transaction around them. If one fails,
                    // the earlier ones stay applied, and the catch reports the total reached so
                    // far.
                    for (int i = 0; i < userArray.Length; i++)
                    {
                        UserEntry user = (UserEntry)userArray[i];
                        object[] array = new object[]
                        {
                            "UPDATE ",
                            QuoteName(databaseName),
                            ".dbo.TBL_ACTIVITY SET TZ_BIAS = ",
                            zone.ۥ.gs,
                            ", TZ_DAYLIGHT_BIAS = ",
                            zone.ۥ.gy,
                            ", TZ_STANDARD_BIAS = ",
                            zone.ۥ.gv,
                            ", TZ_DAYLIGHT_MONTH = ",
                            zone.ۥ.gx.Month,
                            ", TZ_DAYLIGHT_DOW = ",
                            zone.ۥ.gx.DayOfWeek,
                            ", TZ_DAYLIGHT_DAY = ",
                            zone.ۥ.gx.Day,
                            ", TZ_DAYLIGHT_HOUR = ",
                            zone.ۥ.gx.Hour,
                            ", TZ_DAYLIGHT_MINUTE = ",
                            zone.ۥ.gx.Minute,
                            ", TZ_STANDARD_MONTH = ",
                            zone.ۥ.gu.Month,
                            ", TZ_STANDARD_DOW = ",
                            zone.ۥ.gu.DayOfWeek,
                            ", TZ_STANDARD_DAY = ",
                            zone.ۥ.gu.Day,
                            ", TZ_STANDARD_HOUR = ",
                            zone.ۥ.gu.Hour,
                            ", TZ_STANDARD_MINUTE = ",
                            zone.ۥ.gu.Minute,
                            " WHERE ORGANIZEUSERID = '",
                            user.Id,
                            "';"
                        };
                        string query = string.Concat(array);
                        SqlCommand sqlCommand = Connection.CreateCommand();
                        sqlCommand.CommandTimeout = CommandTimeoutSeconds;
                        sqlCommand.CommandType = CommandType.Text;
                        sqlCommand.CommandText = query;
                        // Running total: if the users update 3 and then 5 rows, the detail entries
                        // record 3 and then 8. Each entry is labeled with <All Users>, the current
                        // cboUsers.Text.
                        converted += sqlCommand.ExecuteNonQuery();
                        string text = string.Concat(new string[]
                        {
                            "Timezone Fix: ",
                            converted.ToString(),
                            " activities have been converted to new time zone ",
                            zone.ڒ,
                            " for ",
                            cboUsers.Text
                        });
                        int status = 1;
                        if (historyId > 0)
                        {
                            dbCollection.AddEventLogDetail(databaseName, historyId, status, text);
                        }
                    }
                    MessageBox.Show(converted.ToString() + " activities have been converted to the new time zone for " + cboUsers.Text, "ACT!", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
            catch (Exception ex)
            {
                // converted holds only the rows from updates that finished before the exception,
                // so a partial run reports that partial count with status 2.
                string text = "Timezone Fix: " + converted.ToString() + " activities were not converted to a new time zone for " + cboUsers.Text;
                int status = 2;
                if (historyId > 0)
                {
                    dbCollection.AddEventLogDetail(databaseName, historyId, status, text);
                }
                Console.WriteLine(ex);
                MessageBox.Show(text + "\n" + ex.Message, "ACT!", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            finally
            {
                // Closes the shared connection so the next click or RefreshConnection starts from
                // a closed state.
                if (connection != null)
                {
                    connection.Close();
                }
            }
        }
    }
}
