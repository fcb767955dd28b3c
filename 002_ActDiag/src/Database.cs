namespace ActDiag
{
    using System;
    using System.Data.SqlClient;

    /// <summary>
    /// One row of the databases grid. SYNC and LOCK hold "Yes" or "No"; two databases are the same
    /// when their names are.
    /// </summary>
    public class Database
    {
        public string Name { get; set; }
        public string Status { get; set; }
        public string ReservedMB { get; set; }
        public string SchemaVersion { get; set; }
        public string Sync { get; set; }
        public string Lock { get; set; }
        public string CreateDate { get; set; }
        public string Location { get; set; }

        public bool IsSyncEnabled
        {
            get { return IsYes(this.Sync); }
        }

        public bool IsLocked
        {
            get { return IsYes(this.Lock); }
        }

        private static bool IsYes(string value)
        {
            return string.Equals((value ?? string.Empty).Trim(), "Yes", StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object obj)
        {
            Database other = obj as Database;
            return (other != null) && (other.Name == this.Name);
        }

        public override int GetHashCode()
        {
            return (this.Name == null) ? 0 : this.Name.GetHashCode();
        }
    }

    /// <summary>The server's own settings, as dbo.GetServerConfigInfo returns them.</summary>
    public class ServerConfigInfo
    {
        public string ServerName { get; set; }
        public string Edition { get; set; }
        public string ProductVersion { get; set; }
        public string ServerCollation { get; set; }
        public string ServiceName { get; set; }
    }

    /// <summary>Works on the databases of the instance through one connection.</summary>
    public class DatabaseManager
    {
        public DatabaseManager(SqlConnection connection)
        {
            this.Connection = connection;
        }

        public SqlConnection Connection { get; private set; }
    }
}
