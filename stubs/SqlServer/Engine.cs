// Part of the ACT7 stand-in (see Program.cs): the instance's databases, one SQLite file each in the data
// folder, and each statement form that ActDiag sends mapped onto SQLite. This is no T-SQL translator: a
// batch that is none of these forms gets SQL Server's error 102, a procedure that the database lacks
// 2812. A database's procedures are rows of its SYS_PROCEDURE table (seed.sql), each the SQLite text
// that does its work; an empty one is accepted and changes no data.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace SqlServer
{
	class SqlError : Exception
	{
		internal readonly int Number;

		internal SqlError(int number, string message) : base(message)
		{
			Number = number;
		}
	}

	class Engine
	{
		const string Db = @"(?<db>\[(?:[^\]]|]])+])";
		const string Plain = "'%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%%'"; // REPLICATE(CHAR(37), 32): the mask that keeps a number as typed
		static readonly string[] SystemDatabases = { "master", "model", "msdb", "tempdb" };
		static readonly Regex Exec = new Regex(@"^(?:EXEC(?:UTE)? )?(?:(?:" + Db + @"|(?<db>\w+))\.dbo\.|dbo\.)?(?<proc>\w+)(?: (?<args>.+))?$", RegexOptions.IgnoreCase);
		static readonly Regex Arg = new Regex(@"\G(?:@(?<name>\w+) ?= ?)?(?<value>-?\d+|N?'(?:[^']|'')*'|NULL|@\w+)(?: OUTPUT)? ?(?:,|$) ?", RegexOptions.IgnoreCase);
		internal readonly string Folder;
		readonly List<KeyValuePair<Regex, Action<Session, Match, Dictionary<string, object>>>> forms = new List<KeyValuePair<Regex, Action<Session, Match, Dictionary<string, object>>>>();

		internal Engine(string folder)
		{
			Folder = folder;
			Directory.CreateDirectory(folder);
			// ServerInfo.GenerateToken
			Map("select password from dbo.Login where username = '{user}'", "SELECT PASSWORD FROM Login WHERE USERNAME = @user");
			// DataGridDatabase: the fields reports
			Map("select case when REMOTE_ID is NULL then {any}FROM DWH.dbo.DW_SY_GET_SYNCEDFIELDS where DATABASE_DESC = @cDATABASE",
				"SELECT " + Luid + " AS LUID_RLUID, TABLE_DESC AS \"TABLE\", FIELD_DESC AS FIELD, " +
				"CASE WHEN SYNCTYPE = 1 THEN 'Upload to Server' ELSE 'Download to Client' END AS \"FROM TO\", " +
				"CASE WHEN GLOBAL_MERGE = 1 THEN 'Y' ELSE 'N' END AS \"GLOBAL MERGE\", CASE WHEN ISIDENT = 1 THEN 'Y' ELSE 'N' END AS \"PRIMARY KEY\", " +
				"TYPE_DESC AS DATATYPE, CASE WHEN SIZE < 0 THEN '' ELSE CAST(SIZE AS TEXT) END AS \"DATATYPE SIZE\", IFNULL(FORMULA, '') AS FORMULA, ORDINAL " +
				"FROM DW_SY_GET_SYNCEDFIELDS WHERE DATABASE_DESC = @cDATABASE", "DWH");
			Map("select case when REMOTE_ID is NULL then {any} from DWH.dbo.DW_SY_SUM_SYNCEDFIELDS where DATABASE_DESC = @cDATABASE order by 3",
				"SELECT " + Luid + " AS LUID_RLUID, CAST(SYNC_COUNT AS TEXT) AS \"# OF SYNCED FIELDS\", TABLE_DESC " +
				"FROM DW_SY_SUM_SYNCEDFIELDS WHERE DATABASE_DESC = @cDATABASE ORDER BY 3", "DWH");
			// the event log
			Map("IF EXISTS (SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = '{table}') SELECT 1 AS 'HAS_EVENTLOG' ELSE SELECT 0 AS 'HAS_EVENTLOG'",
				"SELECT EXISTS (SELECT 1 FROM sqlite_master WHERE type = 'table' AND name = @table) AS HAS_EVENTLOG");
			Add(Pattern("DECLARE @nNEW_EVENTLOGID int, @uACCESSORID uniqueidentifier; IF EXISTS (SELECT 1 FROM dbo.TBL_EVENTLOGTYPE WHERE EVENTLOGTYPEID = {type}) " +
				"BEGIN SET @uACCESSORID = @uUSERID; EXEC dbo.PRC_ADD_EVENTLOG @nEVENTLOGTYPEID = {any}, @nEVENTLOGID = @nNEW_EVENTLOGID OUTPUT, " +
				"@cEVENTSOURCE = @cSOURCE, @uEVENTUSERID = @uACCESSORID ;END SELECT ISNULL(@nNEW_EVENTLOGID, 0) AS 'EVENTLOGID'"), AddEventLog);
			Map("DELETE {db}.dbo.CTL_EVENTLOGDETAIL WHERE EVENTLOGID = {id} AND STATUSNUM = 1", "DELETE FROM CTL_EVENTLOGDETAIL WHERE EVENTLOGID = @id AND STATUSNUM = 1");
			// the engine's own maintenance: the user mode is accepted with no change, shrink is SQLite's (reindex: seed.sql)
			Map("ALTER DATABASE {db} SET {mode}", "");
			Map("DBCC SHRINKDATABASE({db}, {percent})", "VACUUM");
			Add(Pattern("DROP DATABASE {db}"), (s, m, a) => Drop(Name(m)));
			// the fixes
			Map("UPDATE dbo.TBL_ACTIVITY SET ISRECURENDLESS = 1 WHERE RECURPERIOD = 0 AND ISRECURENDLESS = 0",
				"UPDATE TBL_ACTIVITY SET ISRECURENDLESS = 1 WHERE RECURPERIOD = 0 AND ISRECURENDLESS = 0");
			Map("UPDATE dbo.TBL_OPPORTUNITY SET EDITDATE = CREATEDATE WHERE EDITDATE IS NULL", "UPDATE TBL_OPPORTUNITY SET EDITDATE = CREATEDATE WHERE EDITDATE IS NULL");
			Map("UPDATE {db}.dbo.TBL_PHONE SET NUMBERVALUE = REPLACE(NUMBERVALUE, ' ', '') FROM {db}.dbo.TBL_PHONE INNER JOIN {db}.dbo.TBL_PHONEMASK M " +
				"ON {db}.dbo.TBL_PHONE.PHONEMASKID = M.PHONEMASKID WHERE CHARINDEX(' ', {db}.dbo.TBL_PHONE.NUMBERVALUE) > 0 AND M.PHONEMASK <> REPLICATE('%',32)",
				"UPDATE TBL_PHONE SET NUMBERVALUE = REPLACE(NUMBERVALUE, ' ', '') WHERE instr(NUMBERVALUE, ' ') > 0 " +
				"AND PHONEMASKID IN (SELECT PHONEMASKID FROM TBL_PHONEMASK WHERE PHONEMASK <> " + Plain + ")");
			Map("SELECT MIN(CAST(PHONEMASKID AS CHAR(36))) FROM {db}.dbo.TBL_PHONEMASK WHERE COUNTRYID = '{country}' AND PHONEMASK = REPLICATE(CHAR(37), 32)",
				"SELECT MIN(PHONEMASKID) FROM TBL_PHONEMASK WHERE COUNTRYID = @country AND PHONEMASK = " + Plain);
			Map("INSERT INTO {db}.dbo.TBL_PHONEMASK (PHONEMASKID, PHONEMASK, ISDEFAULT, COUNTRYID, CREATEUSERID, CREATEDATE) " +
				"SELECT '{id}', REPLICATE(CHAR(37), 32), 0, '{country}', '{user}', GETUTCDATE()",
				"INSERT INTO TBL_PHONEMASK (PHONEMASKID, PHONEMASK, ISDEFAULT, COUNTRYID, CREATEUSERID, CREATEDATE) " +
				"VALUES (@id, " + Plain + ", 0, @country, @user, datetime('now'))");
			Map("SELECT PHONEMASK FROM {db}.dbo.TBL_PHONEMASK WHERE PHONEMASKID = '{id}'", "SELECT PHONEMASK FROM TBL_PHONEMASK WHERE PHONEMASKID = @id");
			Map("SELECT P.PHONEID, P.NUMBERVALUE, P.NUMBERDISPLAY, P.PHONEMASKID, M.PHONEMASK, P.COUNTRYCODE FROM {db}.dbo.TBL_PHONE P " +
				"LEFT OUTER JOIN {db}.dbo.TBL_PHONEMASK M ON P.PHONEMASKID = M.PHONEMASKID " +
				"WHERE (M.PHONEMASK <> REPLICATE(CHAR(37),32) OR M.PHONEMASK IS NULL) AND P.NUMBERVALUE IS NOT NULL",
				"SELECT P.PHONEID, P.NUMBERVALUE, P.NUMBERDISPLAY, P.PHONEMASKID, M.PHONEMASK, P.COUNTRYCODE FROM TBL_PHONE P " +
				"LEFT OUTER JOIN TBL_PHONEMASK M ON P.PHONEMASKID = M.PHONEMASKID " +
				"WHERE (M.PHONEMASK <> " + Plain + " OR M.PHONEMASK IS NULL) AND P.NUMBERVALUE IS NOT NULL");
			Map("UPDATE {db}.dbo.TBL_PHONE SET NUMBERDISPLAY = @cNUMBERDISPLAY WHERE PHONEID = @uPHONEID",
				"UPDATE TBL_PHONE SET NUMBERDISPLAY = @cNUMBERDISPLAY WHERE PHONEID = @uPHONEID");
			Map("UPDATE {db}.dbo.TBL_PHONE SET PHONEMASKID = @uPHONEMASKID WHERE PHONEID = @uPHONEID",
				"UPDATE TBL_PHONE SET PHONEMASKID = @uPHONEMASKID WHERE PHONEID = @uPHONEID");
			// Rebuild Sync Objects after its procedures: update-column rows of virtual columns move to the real
			// column of the same table and ordinal (#SYNCFIX), those left are deleted, system columns get their
			// ordinals, and the sync database maps are emptied with their ids starting again at 1
			Map("CREATE TABLE #SYNCFIX {any} DROP TABLE #SYNCFIX",
				"CREATE TEMP TABLE SYNCFIX (TABLEID TEXT, VIRT_COLUMNLUID INTEGER, ORDINAL INTEGER, REAL_COLUMNLUID INTEGER); " +
				"INSERT INTO SYNCFIX SELECT DISTINCT C2.TABLEID, SRU.COLUMNLUID, C2.ORDINAL, NULL FROM CTL_SYNCROW_UPDATECOLUMN SRU " +
				"INNER JOIN CTL_SYNCCOLUMN SC ON SRU.COLUMNLUID = SC.COLUMNLUID INNER JOIN TBL_SYSCOLUMN C2 ON SC.COLUMNID = C2.COLUMNID WHERE C2.TYPENUM > 1 " +
				"AND EXISTS (SELECT 1 FROM VWX_SYNCROW_UPDATE SRU INNER JOIN CTL_SYNCCOLUMN SC ON SRU.COLUMNLUID = SC.COLUMNLUID " +
				"INNER JOIN TBL_SYSCOLUMN C ON SC.COLUMNID = C.COLUMNID WHERE C.TYPENUM > 1); " +
				"UPDATE SYNCFIX SET REAL_COLUMNLUID = (SELECT SC.COLUMNLUID FROM TBL_SYSCOLUMN PC INNER JOIN CTL_SYNCCOLUMN SC ON SC.COLUMNID = PC.COLUMNID " +
				"WHERE PC.TABLEID = SYNCFIX.TABLEID AND PC.ORDINAL = SYNCFIX.ORDINAL AND PC.TYPENUM IN (0, 1)); " +
				"UPDATE CTL_SYNCROW_UPDATECOLUMN SET COLUMNLUID = (SELECT REAL_COLUMNLUID FROM SYNCFIX WHERE VIRT_COLUMNLUID = CTL_SYNCROW_UPDATECOLUMN.COLUMNLUID) " +
				"WHERE EXISTS (SELECT 1 FROM SYNCFIX FIX WHERE FIX.VIRT_COLUMNLUID = CTL_SYNCROW_UPDATECOLUMN.COLUMNLUID AND NOT EXISTS (SELECT 1 " +
				"FROM CTL_SYNCROW_UPDATECOLUMN X WHERE X.SYNCROWID = CTL_SYNCROW_UPDATECOLUMN.SYNCROWID AND X.COLUMNLUID = FIX.REAL_COLUMNLUID)); " +
				"DROP TABLE SYNCFIX");
			Map("DELETE {db}.dbo.CTL_SYNCROW_UPDATECOLUMN FROM {db}.dbo.CTL_SYNCROW_UPDATECOLUMN INNER JOIN {db}.dbo.VWX_SYNC_COLUMNS SC " +
				"ON {db}.dbo.CTL_SYNCROW_UPDATECOLUMN.COLUMNLUID = SC.COLUMNLUID WHERE SC.COLUMN_TYPENUM > 1",
				"DELETE FROM CTL_SYNCROW_UPDATECOLUMN WHERE COLUMNLUID IN (SELECT COLUMNLUID FROM VWX_SYNC_COLUMNS WHERE COLUMN_TYPENUM > 1)");
			const string ordinals = "UPDATE dbo.TBL_SYSCOLUMN SET ORDINAL = 29998 WHERE TYPENUM = 5 AND ORDINAL <> 29998; " +
				"UPDATE dbo.TBL_SYSCOLUMN SET ORDINAL = 29999 WHERE TYPENUM = 2 AND ORDINAL <> 29999; UPDATE dbo.TBL_SYSCOLUMN SET ORDINAL = 30000 WHERE TYPENUM = 3 AND ORDINAL <> 30000";
			Map(ordinals, ordinals.Replace("dbo.", ""));
			Map("TRUNCATE TABLE dbo.CTL_SYNCDBMAP_ROWSCHEMA; TRUNCATE TABLE dbo.CTL_SYNCDBMAP_ROWDATA; TRUNCATE TABLE dbo.CTL_SYNCDBMAP_ROWEXCEPTION; " +
				"DBCC CHECKIDENT(CTL_SYNCDBMAP_ROWSCHEMA, RESEED, 1) WITH NO_INFOMSGS; DBCC CHECKIDENT(CTL_SYNCDBMAP_ROWDATA, RESEED, 1) WITH NO_INFOMSGS; " +
				"DBCC CHECKIDENT(CTL_SYNCDBMAP_ROWEXCEPTION, RESEED, 1) WITH NO_INFOMSGS",
				"DELETE FROM CTL_SYNCDBMAP_ROWSCHEMA; DELETE FROM CTL_SYNCDBMAP_ROWDATA; DELETE FROM CTL_SYNCDBMAP_ROWEXCEPTION; " +
				"UPDATE sqlite_sequence SET seq = 0 WHERE name IN ('CTL_SYNCDBMAP_ROWSCHEMA', 'CTL_SYNCDBMAP_ROWDATA', 'CTL_SYNCDBMAP_ROWEXCEPTION')");
			// a procedure, with EXEC or as the batch's first statement
			Add(Exec, Call);
		}

		// CAST(LUID as varchar(10)) + ' (r' + ... + ')' + tab
		const string Luid = "LUID || CASE WHEN REMOTE_ID IS NULL THEN '' ELSE ' (r' || REMOTE_ID || ')' END || char(9)";

		/// <summary>Makes one database file for each "-- DATABASE name [FROM schema]" part of the seed script, once.</summary>
		internal void Seed(string script)
		{
			if (Directory.GetFiles(Folder, "*.db").Length > 0) return;
			Dictionary<string, string> schemas = new Dictionary<string, string>();
			string text = File.ReadAllText(script).Replace("$(MACHINENAME)", Environment.MachineName);
			foreach (Match part in Regex.Matches(text, @"^-- (SCHEMA|DATABASE) (.+?)(?: FROM (\w+))?\r?$(.*?)(?=^-- (?:SCHEMA|DATABASE) |\z)", RegexOptions.Multiline | RegexOptions.Singleline))
			{
				string name = part.Groups[2].Value, body = part.Groups[4].Value;
				if (part.Groups[1].Value == "SCHEMA")
				{
					schemas[name] = body;
					continue;
				}
				using (SqliteConnection c = new SqliteConnection("Data Source=" + FileOf(name)))
				using (SqliteCommand cmd = new SqliteCommand((part.Groups[3].Success ? schemas[part.Groups[3].Value] : "") + body, c))
				{
					c.Open();
					cmd.ExecuteNonQuery();
				}
			}
		}

		internal void Run(Session s, string sql, Dictionary<string, object> args)
		{
			string text = Regex.Replace(sql, @"\s+", " ").Trim().TrimEnd(';', ' ');
			Match use = Regex.Match(text, "^USE " + Db + " ?; ?(?<rest>.*)$", RegexOptions.IgnoreCase);
			if (use.Success)
			{
				s.Use(Name(use));
				text = use.Groups["rest"].Value;
				if (text == "") return;
			}
			foreach (KeyValuePair<Regex, Action<Session, Match, Dictionary<string, object>>> form in forms)
			{
				Match m = form.Key.Match(text);
				if (m.Success)
				{
					form.Value(s, m, args);
					return;
				}
			}
			throw Syntax(text);
		}

		/// <summary>A form written as ActDiag sends it: {db} a database name in brackets, {any} any text, {name} a word, number or id bound as @name.</summary>
		static Regex Pattern(string form)
		{
			int databases = 0;
			string pattern = Regex.Replace(Regex.Escape(form), @"\\\{(\w+)}", p =>
				p.Groups[1].Value == "any" ? ".*?" :
				p.Groups[1].Value != "db" ? "(?<" + p.Groups[1].Value + @">[\w-]+)" :
				databases++ > 0 ? @"\k<db>" : Db);
			return new Regex("^" + pattern + "$", RegexOptions.IgnoreCase);
		}

		void Add(Regex pattern, Action<Session, Match, Dictionary<string, object>> run)
		{
			forms.Add(new KeyValuePair<Regex, Action<Session, Match, Dictionary<string, object>>>(pattern, run));
		}

		/// <summary>A form run as one SQLite statement on the database it names, or the given one, or the session's.</summary>
		void Map(string form, string sqlite, string database = null)
		{
			Regex pattern = Pattern(form);
			Add(pattern, (s, m, args) =>
			{
				foreach (string group in pattern.GetGroupNames())
					if (group != "db" && !char.IsDigit(group[0])) args["@" + group] = m.Groups[group].Value;
				Query(s, m.Groups["db"].Success ? Name(m) : database ?? s.Database, sqlite, args);
			});
		}

		static string Name(Match m)
		{
			string name = m.Groups["db"].Value;
			return name.StartsWith("[") ? name.Substring(1, name.Length - 2).Replace("]]", "]") : name;
		}

		static SqlError Syntax(string text)
		{
			return new SqlError(102, "Incorrect syntax near '" + text.Split(' ')[0] + "'.");
		}

		string FileOf(string database)
		{
			return Path.Combine(Folder, database + ".db");
		}

		internal bool Exists(string database)
		{
			return File.Exists(FileOf(database));
		}

		SqliteConnection Open(string database)
		{
			if (!Exists(database))
				throw new SqlError(911, "Database '" + database + "' does not exist. Make sure that the name is entered correctly.");
			SqliteConnection c = new SqliteConnection("Data Source=" + FileOf(database));
			c.Open();
			return c;
		}

		/// <summary>
		/// Runs SQLite text on a database with the given parameters. With a session its result sets, or
		/// else its row count, go to the client; without one the first value of its last rows is returned.
		/// </summary>
		object Query(Session s, string database, string sql, Dictionary<string, object> args)
		{
			try
			{
				using (SqliteConnection c = Open(database))
				using (SqliteCommand cmd = new SqliteCommand(sql, c))
				{
					if (sql == "") return null;
					foreach (KeyValuePair<string, object> a in args) cmd.Parameters.AddWithValue(a.Key, a.Value ?? DBNull.Value);
					using (SqliteDataReader r = cmd.ExecuteReader())
					{
						object first = null;
						bool results = false;
						do
						{
							if (r.FieldCount == 0) continue;
							string[] names = Enumerable.Range(0, r.FieldCount).Select(r.GetName).ToArray();
							List<object[]> rows = new List<object[]>();
							while (r.Read())
							{
								object[] row = new object[names.Length];
								r.GetValues(row);
								rows.Add(row);
							}
							results = true;
							if (s != null) s.Rows(names, rows);
							first = rows.Count > 0 ? rows[0][0] : null;
						}
						while (r.NextResult());
						if (s != null && !results) s.Count(r.RecordsAffected);
						return first;
					}
				}
			}
			catch (SqliteException e)
			{
				Match m = Regex.Match(e.Message, @"no such (table|column): (\S+)");
				if (!m.Success) throw new SqlError(50000, e.Message);
				throw m.Groups[1].Value == "table" ? new SqlError(208, "Invalid object name '" + m.Groups[2].Value + "'.")
					: new SqlError(207, "Invalid column name '" + m.Groups[2].Value + "'.");
			}
		}

		/// <summary>EXEC of a procedure with literal, NULL or @parameter arguments, by name or by position.</summary>
		void Call(Session s, Match m, Dictionary<string, object> batch)
		{
			string database = m.Groups["db"].Success ? Name(m) : s.Database, proc = m.Groups["proc"].Value, list = m.Groups["args"].Value;
			Dictionary<string, object> args = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
			for (int at = 0; at < list.Length; )
			{
				Match a = Arg.Match(list, at);
				if (!a.Success) throw Syntax(list.Substring(at));
				at = a.Index + a.Length;
				string value = a.Groups["value"].Value;
				args["@" + (a.Groups["name"].Success ? a.Groups["name"].Value : (args.Count + 1).ToString())] =
					value.StartsWith("@") ? Variable(batch, value) :
					value.EndsWith("'") ? value.Substring(value.IndexOf('\'') + 1, value.Length - value.IndexOf('\'') - 2).Replace("''", "'") :
					value.Equals("NULL", StringComparison.OrdinalIgnoreCase) ? null : (object)long.Parse(value);
			}
			// a datetime parameter (@d…) given as text is read as us_english reads it, and stored as SQLite's date text
			DateTime date;
			foreach (string key in args.Keys.Where(k => k.StartsWith("@d", StringComparison.Ordinal) && args[k] is string).ToList())
				if (DateTime.TryParse((string)args[key], CultureInfo.GetCultureInfo("en-US"), DateTimeStyles.None, out date)) args[key] = date.ToString("yyyy-MM-dd HH:mm:ss");
				else throw new SqlError(241, "Conversion failed when converting date and/or time from character string.");
			if (proc.Equals("PRC_GETDATABASES", StringComparison.OrdinalIgnoreCase) && database == "master") Databases(s);
			else Query(s, database, Body(database, proc, m.Groups["db"].Success ? database + ".dbo." + proc : proc), args);
		}

		static object Variable(Dictionary<string, object> batch, string name)
		{
			object value;
			if (!batch.TryGetValue(name, out value)) throw new SqlError(137, "Must declare the scalar variable \"" + name + "\".");
			return value;
		}

		/// <summary>A procedure's SQLite text, from the database or, for a system procedure (sp_), from master.</summary>
		string Body(string database, string proc, string written)
		{
			const string find = "SELECT BODY FROM SYS_PROCEDURE WHERE NAME = @name";
			Dictionary<string, object> name = new Dictionary<string, object> { { "@name", proc } };
			object body = Query(null, database, find, name);
			if (body == null && proc.StartsWith("sp_", StringComparison.OrdinalIgnoreCase))
				body = Query(null, "master", find, name);
			if (body == null) throw new SqlError(2812, "Could not find stored procedure '" + written + "'.");
			return (string)body;
		}

		/// <summary>AddEventLog's batch: the new event's id from PRC_ADD_EVENTLOG where the type exists, else 0.</summary>
		void AddEventLog(Session s, Match m, Dictionary<string, object> batch)
		{
			Dictionary<string, object> args = new Dictionary<string, object>
			{
				{ "@nEVENTLOGTYPEID", long.Parse(m.Groups["type"].Value) },
				{ "@cEVENTSOURCE", Variable(batch, "@cSOURCE") },
				{ "@uEVENTUSERID", Variable(batch, "@uUSERID") }
			};
			object id = null;
			if (Query(null, s.Database, "SELECT 1 FROM TBL_EVENTLOGTYPE WHERE EVENTLOGTYPEID = @nEVENTLOGTYPEID", args) != null)
				id = Query(null, s.Database, Body(s.Database, "PRC_ADD_EVENTLOG", "dbo.PRC_ADD_EVENTLOG"), args);
			s.Rows(new[] { "EVENTLOGID" }, new List<object[]> { new object[] { id ?? 0L } });
		}

		/// <summary>PRC_GETDATABASES: the grid's eight columns, from the files and each database's SYS_DATABASE row.</summary>
		void Databases(Session s)
		{
			List<object[]> rows = new List<object[]>();
			foreach (string file in Directory.GetFiles(Folder, "*.db").OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
			{
				string name = Path.GetFileNameWithoutExtension(file);
				object[] row = { name, "ONLINE", Math.Round(new FileInfo(file).Length / 1048576.0, 2), "", "", "", "", file };
				using (SqliteConnection c = Open(name))
				using (SqliteCommand cmd = new SqliteCommand("SELECT SCHEMA_VERSION, SYNC, LOCK, CREATE_DATE FROM SYS_DATABASE", c))
				using (SqliteDataReader r = cmd.ExecuteReader())
					if (r.Read()) for (int i = 0; i < 4; i++) row[3 + i] = r.GetValue(i);
				rows.Add(row);
			}
			s.Rows(new[] { "DATABASE", "STATUS", "RESERVED_MB", "SCHEMA_VERSION", "SYNC", "LOCK", "CREATE DATE", "DATABASE FILE" }, rows);
		}

		void Drop(string database)
		{
			if (SystemDatabases.Contains(database.ToLowerInvariant()))
				throw new SqlError(3708, "Cannot drop the database '" + database + "' because it is a system database.");
			if (!Exists(database))
				throw new SqlError(3701, "Cannot drop the database '" + database + "', because it does not exist or you do not have permission.");
			File.Delete(FileOf(database));
		}
	}
}
