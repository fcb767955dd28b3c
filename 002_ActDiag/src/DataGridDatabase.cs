using System;
using System.Security.Cryptography;
using System.Runtime.InteropServices;

using System.ComponentModel;
using System.Windows.Forms;

using System.Text;
using System.IO;
using System.Diagnostics;
using System.Data;
using System.Data.SqlClient;
using System.Resources;

namespace ActDiag {
	public partial class DataGridDatabase : System.Windows.Forms.UserControl{
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.MenuItem menuItem6;
		private System.Windows.Forms.MenuItem menuItem7;
		private System.Windows.Forms.MenuItem menuItem8;
		private System.Windows.Forms.MenuItem menuItem9;
		private System.Windows.Forms.MenuItem menuItem10;
		private System.Windows.Forms.MenuItem menuItem11;
		private System.Windows.Forms.MenuItem menuItem12;
		private System.Windows.Forms.MenuItem menuItem13;
		private System.Windows.Forms.MenuItem menuItem14;
		private System.Windows.Forms.MenuItem menuItem15;
		private System.Windows.Forms.MenuItem menuItem16;
		private Button End;
		private System.Windows.Forms.MenuItem menuItem17;
		private System.Windows.Forms.MenuItem menuItem18;
		private System.Windows.Forms.MenuItem menuItem19;
		private System.Windows.Forms.MenuItem menuItem20;
		private System.Windows.Forms.MenuItem menuItem21;
		private System.Data.SqlClient.SqlConnection Conn;
		public event System.EventHandler DatabaseRemoved;
		private System.Data.DataSet databaseDataSet;
		private System.Windows.Forms.DataGrid DataGrid1;
		private System.Windows.Forms.ContextMenu contextMenu1;
		private System.Windows.Forms.MenuItem menuItem22;
		private System.Windows.Forms.MenuItem menuItem23;
		private System.Windows.Forms.MenuItem menuItem24;
		private System.Windows.Forms.MenuItem menuItem25;
		private System.Windows.Forms.MenuItem menuItem26;
		private System.Windows.Forms.MenuItem menuItem27;
		private System.Windows.Forms.MenuItem menuItem28;
		private System.Windows.Forms.MenuItem menuItem29;
		private System.Windows.Forms.MenuItem menuItem30;
		private System.Windows.Forms.MenuItem menuItem31;
		private Database[] databases;
		private System.ComponentModel.Container components = null;
		internal static int CommandTimeout = Globals.CommandTimeout;

		public DataGridDatabase(SqlConnection ConnSAConnection){
			Conn = ConnSAConnection;

			InitializeComponent();
			BindDataGrid();
		}
		protected void OnDatabaseRemoved(EventArgs e){
			if(DatabaseRemoved != null) DatabaseRemoved(this,e);
		}
		private DataGridTableStyle GetTableStyle(){
			DataGridTableStyle tableStyle = new DataGridTableStyle();
			tableStyle.MappingName = "DatabaseCollection";

			DataGridTextBoxColumn eDatabaseNameColumn;
			eDatabaseNameColumn = new DataGridTextBoxColumn();
			eDatabaseNameColumn.MappingName = "DATABASE";
			eDatabaseNameColumn.HeaderText = "DATABASE";
			eDatabaseNameColumn.Width = 110;
			eDatabaseNameColumn.TextBox.Enabled = false;
			DataGridTextBoxColumn nStatusColumn;
			nStatusColumn = new DataGridTextBoxColumn();
			nStatusColumn.MappingName = "STATUS";
			nStatusColumn.HeaderText = "STATUS";
			nStatusColumn.Width = 65;
			nStatusColumn.TextBox.Enabled = false;
			DataGridTextBoxColumn nSizeColumn;
			nSizeColumn = new DataGridTextBoxColumn();
			nSizeColumn.MappingName = "RESERVED_MB";
			nSizeColumn.HeaderText = "DB SIZE";
			nSizeColumn.Width = 55;
			nSizeColumn.TextBox.Enabled = false;
			nSizeColumn.Alignment = HorizontalAlignment.Right;
			DataGridTextBoxColumn eSchVerColumn;
			eSchVerColumn = new DataGridTextBoxColumn();
			eSchVerColumn.MappingName = "SCHEMA_VERSION";
			eSchVerColumn.HeaderText = "DB VERSION";
			eSchVerColumn.Width = 100;
			eSchVerColumn.TextBox.Enabled = false;
			eSchVerColumn.Alignment = HorizontalAlignment.Left;
			DataGridTextBoxColumn eLockColumn;
			eLockColumn = new DataGridTextBoxColumn();
			eLockColumn.MappingName = "SYNC";
			eLockColumn.HeaderText = "SYNCING";
			eLockColumn.Width = 70;
			eLockColumn.TextBox.Enabled = false;
			DataGridTextBoxColumn eLockREColumn;
			eLockREColumn = new DataGridTextBoxColumn();
			eLockREColumn.MappingName = "LOCK";
			eLockREColumn.HeaderText = "LOCK";
			eLockREColumn.Width = 65;
			eLockREColumn.TextBox.Enabled = false;
			DataGridTextBoxColumn eCrDtColumn;
			eCrDtColumn = new DataGridTextBoxColumn();
			eCrDtColumn.MappingName = "CREATE DATE";
			eCrDtColumn.HeaderText = "CREATE DATE";
			eCrDtColumn.Width = 120;
			eCrDtColumn.TextBox.Enabled = false;
			eCrDtColumn.Alignment = HorizontalAlignment.Center;
			DataGridTextBoxColumn eLabelColumn;
			eLabelColumn = new DataGridTextBoxColumn();
			eLabelColumn.MappingName = "DATABASE FILE";
			eLabelColumn.HeaderText = "DATABASE FILE LOCATION"	;
			eLabelColumn.Width = 500;
			eLabelColumn.TextBox.Enabled = false;

			tableStyle.GridColumnStyles.Add(eDatabaseNameColumn);
			tableStyle.GridColumnStyles.Add(nStatusColumn);
			tableStyle.GridColumnStyles.Add(nSizeColumn);
			tableStyle.GridColumnStyles.Add(eSchVerColumn);
			tableStyle.GridColumnStyles.Add(eLockColumn);
			tableStyle.GridColumnStyles.Add(eLockREColumn);
			tableStyle.GridColumnStyles.Add(eCrDtColumn);
			tableStyle.GridColumnStyles.Add(eLabelColumn);

			return tableStyle;

		}

		public void BindDataGrid(){

			this.databaseDataSet= GetDatabases();

			DataGrid1.DataSource = databaseDataSet;
			DataGrid1.DataMember = "DatabaseCollection";
			// Mono's DataGrid empties the shown table style when the data source changes: add it again after binding.
			if (!DataGrid1.TableStyles.Contains("DatabaseCollection") || DataGrid1.TableStyles["DatabaseCollection"].GridColumnStyles.Count == 0){
				DataGrid1.TableStyles.Clear();
				DataGrid1.TableStyles.Add(GetTableStyle());
			}
		}
		private DataSet GetDatabases(){
			System.Data.SqlClient.SqlCommand Cmd1 = this.Conn.CreateCommand();
			Cmd1.CommandType = CommandType.Text;
			string procedureName;
			procedureName = "PRC_GETDATABASES";
			Cmd1.CommandText = procedureName;

			System.Data.SqlClient.SqlDataAdapter mySqlDataAdapter = new SqlDataAdapter(Cmd1);

			DataSet newDataSet = new DataSet();
			mySqlDataAdapter.Fill(newDataSet,"DatabaseCollection");

			return newDataSet;
		}
		protected override void Dispose( bool disposing ){
			if( disposing )  if(components != null) components.Dispose();
			base.Dispose( disposing );
		}
		private void Refresh_Click(object sender, System.EventArgs e){
			Cursor.Current = Cursors.WaitCursor;
			BindDataGrid();
			Cursor.Current = Cursors.Default;
		}
		#region "Menu Handlers"

		internal string SelectedDatabaseName{
			get{return this[DataGrid1.CurrentRowIndex].Name;}
		}
		internal Database SelectedDatabase{
			get{return this[DataGrid1.CurrentRowIndex];}
		}
		public Database this[int index]{
			get{	
				Database database =  new Database();
				try{
					DataTable workTable=databaseDataSet.Tables["DatabaseCollection"];
					DataColumnCollection dcColumnCollection = workTable.Columns;
					if (dcColumnCollection.Contains("schema_version")){
						database.Name = (string) DataGrid1[index,0];
						database.Status = (string) DataGrid1[index,1];
						database.ReservedMB = DataGrid1[index,2].ToString();
						database.SchemaVersion = (string) DataGrid1[index,3];
						database.Sync = (string) DataGrid1[index,4];
						database.Lock = (string) DataGrid1[index,5];
						database.CreateDate = DataGrid1[index,6].ToString();
						database.Location = (string) DataGrid1[index,7];
					}else{
						database.Name = (string) DataGrid1[index,0];
						database.Status = (string) DataGrid1[index,1];
						database.ReservedMB = DataGrid1[index,2].ToString();
						database.Sync = (string) DataGrid1[index,4];
						database.Lock = (string) DataGrid1[index,5];
						database.CreateDate = DataGrid1[index,6].ToString();
						database.Location = (string) DataGrid1[index,7];
					}
				}catch (Exception ex) {
					MessageBox.Show(ex + "Error occurred building the Database datalist!");
				}
				return database;
			}
		}
		private void ContextMenu_Popup(object sender, EventArgs e){
			Menu menu = sender as Menu;
			foreach ( MenuItem item in menu.MenuItems ){ item.Enabled = true; }
			Database database = this[DataGrid1.CurrentRowIndex];
			switch (database.Name){
				case "master" : 
				case "model" : 
				case "msdb" :
					menuItem24.Enabled = false;
					menuItem28.Enabled = false;
					menuItem30.Enabled = false;
					menuItem25.Enabled = false;
					menuItem14.Enabled = false;
					menuItem29.Enabled = false;
					menuItem2.Enabled = false;
					menuItem9.Enabled = false;
					return;
				case "tempdb" :
					menuItem24.Enabled = false;
					menuItem28.Enabled = false;
					menuItem25.Enabled = false;
					menuItem14.Enabled = false;
					menuItem29.Enabled = false;
					menuItem30.Enabled = false;
					menuItem23.Enabled = false;
					menuItem22.Enabled = false;
					menuItem2.Enabled = false;
					menuItem9.Enabled = false;
					return;
				case "ActEmailMessageStore" :
					menuItem24.Enabled = false;
					menuItem14.Enabled = false;
					menuItem25.Enabled = false;
					menuItem29.Enabled = false;
					menuItem2.Enabled = false;
					menuItem10.Enabled = false;
					menuItem11.Enabled = false;
					return;
			}
			database = this[DataGrid1.CurrentRowIndex];
			if (database.IsSyncEnabled){
				menuItem24.Enabled = true;
			}else{
				menuItem24.Enabled = false;
			}
			database = this[DataGrid1.CurrentRowIndex];
			if (database.IsLocked){
				menuItem29.Enabled = false;
				menuItem28.Enabled = true;
				return;
			}
			menuItem29.Enabled = true;
			menuItem28.Enabled = false;
		}
		internal void SummaryReport_Click(object sender, System.EventArgs e){
			FieldsReport("SUMMARY");
		}
		internal void DetailReport_Click(object sender, System.EventArgs e){
			FieldsReport("DETAIL");
		}
		internal void SyncConfigReport_Click(object sender, System.EventArgs e){
			SyncConfigReport();
		}
		internal void SyncPreviewReport_Click(object sender, System.EventArgs e){
			SyncPreviewReport();
		}
		private void FieldsReport(string RPT){
			int row = DataGrid1.CurrentRowIndex;
			if (row > -1){
				string sqlStr = "";
				string dbName = this[DataGrid1.CurrentRowIndex].Name;
				string folder = System.Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
				string filename = string.Empty;
				if (RPT == "DETAIL") filename = Globals.Resources.GetString("DatabaseFieldsReportDetailFile");
				else filename = Globals.Resources.GetString("DatabaseFieldsReportSummaryFile");
				string path = folder + "\\" + dbName + " - " + filename;
				string line = "";
				if (System.IO.File.Exists(path) == true) System.IO.File.Delete(path);
				System.IO.StreamWriter myFile = new System.IO.StreamWriter(path, true);
				if (RPT == "DETAIL"){
					sqlStr = "select " +
						"       case when REMOTE_ID is NULL then CAST(LUID as varchar(10))+ '	' ELSE CAST(LUID as varchar(10))+ ' (r'+CAST(REMOTE_ID as varchar(10))+')	' end as 'LUID_RLUID'," +
						"		TABLE_DESC as 'TABLE'," + 
						"       FIELD_DESC 'FIELD'," +
						"		CASE WHEN SYNCTYPE = 1 THEN 'Upload to Server' " +
						"			ELSE 'Download to Client' end as 'FROM TO',"+
						"		CASE WHEN GLOBAL_MERGE = 1 THEN 'Y' " +
						"			ELSE 'N' END as 'GLOBAL MERGE',"+
						"       CASE WHEN ISIDENT = 1 THEN 'Y'" +
						"			ELSE 'N' END AS 'PRIMARY KEY',"+
						"		TYPE_DESC as 'DATATYPE'," +
						"		CASE WHEN SIZE < 0 THEN '' " +
						"			ELSE CAST(SIZE AS VARCHAR(10)) end as 'DATATYPE SIZE',"+
						"		case when FORMULA IS NULL THEN '' ELSE FORMULA end as 'FORMULA'," +
						"		ORDINAL as 'ORDINAL'" +
						"FROM DWH.dbo.DW_SY_GET_SYNCEDFIELDS where DATABASE_DESC = @cDATABASE";
				}else{
					sqlStr = "select  case when REMOTE_ID is NULL then CAST(LUID as varchar(10))+ '	' ELSE CAST(LUID as varchar(10))+ ' (r'+CAST(REMOTE_ID as varchar(10))+')	' end as 'LUID_RLUID'" +
						"		,CAST(SYNC_COUNT as varchar(10)) As '# OF SYNCED FIELDS'"+
						"		,TABLE_DESC as 'TABLE_DESC'"+
						"		from DWH.dbo.DW_SY_SUM_SYNCEDFIELDS where DATABASE_DESC = @cDATABASE order by 3	";
				}
				System.Data.SqlClient.SqlCommand myCmd = Conn.CreateCommand();
				myCmd.CommandType = CommandType.Text;
				myCmd.CommandText = sqlStr;
				myCmd.Parameters.AddWithValue("@cDATABASE", dbName ?? string.Empty);
				try{
					Conn.Open();
					SqlDataReader myReader = myCmd.ExecuteReader();
					while (myReader.Read()){
						line = myReader.GetString(0) + string.Join("\t", System.Linq.Enumerable.Select(System.Linq.Enumerable.Range(1, myReader.FieldCount - 1), i => myReader.GetValue(i)));
						myFile.WriteLine(line);
					}
					myFile.Close();
					string message;
					message = Globals.Resources.GetString("CompletedDBFieldsReport") + " " + dbName + ".  " + Globals.Resources.GetString("AskViewFileNow");
					DialogResult result;
					result = MessageBox.Show(message, Globals.Resources.GetString("DatabaseFieldsReportText"),MessageBoxButtons.YesNo,MessageBoxIcon.Question);
					if (result != DialogResult.Yes) return;
					System.Diagnostics.Process.Start(path);
				}catch (Exception oh){
					Console.WriteLine(oh);
					string myst = oh.ToString();
					MessageBox.Show(myst, Globals.Resources.GetString("DatabaseFieldsReportText"));
				} finally {
					Conn.Close();
				}
			}
		}
		private void SyncConfigReport() {
			if (DataGrid1.CurrentRowIndex > -1){
				string sqlStr = "";
				string dbName = this[DataGrid1.CurrentRowIndex].Name;
				string folder = System.Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
				string filename = string.Empty;
				filename = Globals.Resources.GetString("SyncConfigReportFile");
				string path = folder + "\\" + dbName + " - " + filename;
				string line = string.Empty;
				if (System.IO.File.Exists(path) == true) System.IO.File.Delete(path);
				System.IO.StreamWriter myFile = new System.IO.StreamWriter(path, true);
				sqlStr = "EXEC "+QuoteName(dbName)+".dbo.PRC_UTIL_DBSYNCREPORT ;";
				System.Data.SqlClient.SqlCommand myCmd = Conn.CreateCommand();
				myCmd.CommandType = CommandType.Text;
				myCmd.CommandText = sqlStr;
				try{
					Conn.Open();
					SqlDataReader myReader = myCmd.ExecuteReader();
					while (myReader.Read()){
						line = myReader.GetString(0);
						myFile.WriteLine(line);
					}
					myFile.Close();
					string message;
					message = Globals.Resources.GetString("CompletedSyncConfigReport") + " " + dbName + ".  " + Globals.Resources.GetString("AskViewFileNow");
					DialogResult result;
					result = MessageBox.Show(message,Globals.Resources.GetString("SyncConfigReportText"),MessageBoxButtons.YesNo,MessageBoxIcon.Question);
					if (result == DialogResult.Yes){
						System.Diagnostics.Process.Start(path);
					}else{
						return;
					}
				}catch (SqlException sqlEx){
					myFile.Close();
					int number = sqlEx.Number;
					string myst = sqlEx.Message.ToString();
					if (number == 2812) myst = Globals.Resources.GetString("MissingServerObject");
					Console.WriteLine(sqlEx);
					MessageBox.Show(myst,Globals.Resources.GetString("SyncPreviewReportText"));
				}catch (Exception oh){
					myFile.Close();
					string myst = oh.Message.ToString();
					Console.WriteLine(oh);
					DialogResult myResults;
					myResults = MessageBox.Show(myst,Globals.Resources.GetString("SyncPreviewReportText"));
				}finally {
					Conn.Close();
				}
			}
		}
		private void SyncPreviewReport() {
			if (DataGrid1.CurrentRowIndex > -1){
				string sqlStr = "";
				string dbName = this[DataGrid1.CurrentRowIndex].Name;
				string folder = System.Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
				string filename = string.Empty;
				filename = Globals.Resources.GetString("SyncPreviewReportFile");
				string path = folder + "\\" + dbName + " - " + filename;
				string line = string.Empty;
				if (System.IO.File.Exists(path) == true) System.IO.File.Delete(path);
				System.IO.StreamWriter myFile = new System.IO.StreamWriter(path, true);
				sqlStr = "EXEC "+QuoteName(dbName)+".dbo.PRC_UTIL_SYNCPREVIEWREPORT ;";
				System.Data.SqlClient.SqlCommand myCmd = Conn.CreateCommand();
				myCmd.CommandType = CommandType.Text;
				myCmd.CommandText = sqlStr;
				try{
					System.Data.SqlClient.SqlConnection myConnection = Conn;
					myConnection.Open();
					SqlDataReader myReader = myCmd.ExecuteReader();
					while (myReader.Read()){
						line = myReader.GetString(0);
						myFile.WriteLine(line);
					}
					myFile.Close();
					string message = Globals.Resources.GetString("CompletedSyncPreviewReport") + " " + dbName + ".  " + Globals.Resources.GetString("AskViewFileNow");
					DialogResult result;
					result = MessageBox.Show(message,Globals.Resources.GetString("SyncPreviewReportText"),MessageBoxButtons.YesNo,MessageBoxIcon.Question);
					if (result != DialogResult.Yes) return;
					System.Diagnostics.Process.Start(path);
				}catch (SqlException sqlEx){
					myFile.Close();
					int number = sqlEx.Number;
					string myst = sqlEx.Message.ToString();
					if (number == 2812) myst = Globals.Resources.GetString("MissingServerObject");
					Console.WriteLine(sqlEx);
					MessageBox.Show(myst,Globals.Resources.GetString("SyncPreviewReportText"));
				}catch (Exception oh){
					myFile.Close();
					string myst = oh.Message.ToString();
					Console.WriteLine(oh);
					MessageBox.Show(myst,Globals.Resources.GetString("SyncPreviewReportText"));
				} finally {
					Conn.Close();
				}
			}
		}

		internal void CheckDatabase(){
			CheckDatabase_Click(null, null);
		}
		private void CheckDatabase_Click(object sender, System.EventArgs e){
			if (DataGrid1.CurrentRowIndex > -1){
				DialogResult result;
				result = MessageBox.Show(Globals.Resources.GetString("ConfirmRunCheckDatabase"), Globals.Resources.GetString("RunCheckDatabaseText"),MessageBoxButtons.YesNo,MessageBoxIcon.Question);
				if (result == DialogResult.No) return;
				Database thisDB = this[DataGrid1.CurrentRowIndex];
				string dbName = thisDB.Name;
				if (Conn !=null && Conn.State==ConnectionState.Closed) Conn.Open();
				int eventLogType = 1;
				int eventLogId = AddEventLog(dbName,eventLogType,"Act7Diag",null);
				try{
					Cursor.Current=Cursors.WaitCursor;
					KillConnections(dbName);
					SetSingleUser(dbName);

					string SqLNew;
					SqLNew = StringTable.Get("", 336582544) + dbName.Replace("'", "''") + "',@bISONLINE_CHECKUP = 0,@bISVERBOSE = 1,@bDEBUG = 0;" ;

					System.Data.SqlClient.SqlCommand myCmd = Conn.CreateCommand();
					myCmd.CommandTimeout = CommandTimeout;
					myCmd.CommandType = CommandType.Text;
					myCmd.CommandText = SqLNew;
					myCmd.ExecuteNonQuery();

					string details = Globals.Resources.GetString("CompletedDatabaseCheck") + " " + dbName;
					if (eventLogId > 0){
						AddEventLogDetail(dbName,eventLogId,1,details);
					}
					string thisMessage = Globals.Resources.GetString("CompletedDatabaseCheck") + " " + dbName;
					System.Windows.Forms.MessageBox.Show(thisMessage, Globals.Resources.GetString("CheckDatabaseText"),MessageBoxButtons.OK,MessageBoxIcon.Information);
				}catch (System.Data.SqlClient.SqlException sqlEx) {
					int number = sqlEx.Number;
					string message = sqlEx.Message.ToString();
					if (number == -2){
						message += Globals.Resources.GetString("IncreaseCommandTimeoutMessage");
					}
					else if (number == 2812){
						message = Globals.Resources.GetString("MissingServerObject");
					}
					string details = Globals.Resources.GetString("CheckDatabaseText") + " " + dbName;
					if (eventLogId > 0){
						AddEventLogDetail(dbName,eventLogId,2,details);
					}
					System.Windows.Forms.MessageBox.Show(message,Globals.Resources.GetString("CheckDatabaseText"),MessageBoxButtons.OK,MessageBoxIcon.Error);          
				}catch (Exception ex) {
					string details = Globals.Resources.GetString("CheckDatabaseText") + " " + dbName;
					if (eventLogId > 0){
						AddEventLogDetail(dbName,eventLogId,2,details);
					}
					System.Windows.Forms.MessageBox.Show(ex.Message, Globals.Resources.GetString("CheckDatabaseText"));
				}finally{
					SetMultiUser(dbName);
					Cursor.Current=Cursors.Default;
					Conn.Close();
				}
			}
		}
		internal void RepairDatabase(){
			RepairDatabase_Click(null, null);
		}
		private void RepairDatabase_Click(object sender, System.EventArgs e){
			if (DataGrid1.CurrentRowIndex > -1){
				DialogResult result;
				result = MessageBox.Show(Globals.Resources.GetString("ConfirmRunRepairDatabase"), Globals.Resources.GetString("RunRepairDatabaseText"),MessageBoxButtons.YesNo,MessageBoxIcon.Question);
				if (result == DialogResult.No) return;
				Database thisDB = this[DataGrid1.CurrentRowIndex];
				string dbName = thisDB.Name;
				if (Conn !=null && Conn.State==ConnectionState.Closed) Conn.Open();
				int eventLogType = 2;
				int eventLogId = AddEventLog(dbName,eventLogType,"Act7Diag",null);
				try{ 
					Cursor.Current=Cursors.WaitCursor;
					KillConnections(dbName);
					SetSingleUser(dbName);
					string SqlNew = StringTable.Get("", 554492709) + dbName.Replace("'", "''") + "',@bISVERBOSE = 1,@bDEBUG = 0;" ;

					System.Data.SqlClient.SqlCommand myCmd = Conn.CreateCommand();
					myCmd.CommandTimeout = CommandTimeout;
					myCmd.CommandType = CommandType.Text;
					myCmd.CommandText = SqlNew;
					myCmd.ExecuteNonQuery();

					string details = Globals.Resources.GetString("CompletedDatabaseRepair") + " " + dbName;
					if (eventLogId > 0){
						AddEventLogDetail(dbName,eventLogId,1,details);
					}
					string thisMessage = Globals.Resources.GetString("CompletedDatabaseRepair") + " " + dbName;
					System.Windows.Forms.MessageBox.Show(thisMessage, Globals.Resources.GetString("RepairDatabaseText"),MessageBoxButtons.OK,MessageBoxIcon.Information);
				}catch (System.Data.SqlClient.SqlException o) {
					int payload = o.Number;
					string message = o.Message.ToString();
					if (payload == -2){
						message += Globals.Resources.GetString("IncreaseCommandTimeoutMessage");
					}
					else if (payload == 2812){
						message = Globals.Resources.GetString("MissingServerObject");
					}
					string details = Globals.Resources.GetString("RepairDatabaseText") + " " + dbName;
					if (eventLogId > 0){
						AddEventLogDetail(dbName,eventLogId,2,details);
					}
					System.Windows.Forms.MessageBox.Show(message, Globals.Resources.GetString("RepairDatabaseText"));          
				}catch (Exception ex) {
					string details = Globals.Resources.GetString("RepairDatabaseText")+  " " + dbName;
					if (eventLogId > 0){
						AddEventLogDetail(dbName,eventLogId,2,details);
					}
					System.Windows.Forms.MessageBox.Show(ex.Message, Globals.Resources.GetString("RepairDatabaseText"));
				}finally{
					SetMultiUser(dbName);
					Cursor.Current=Cursors.Default;
					Conn.Close();
				}
			}
		}
		internal void ReindexDatabase(){
			ReindexDatabase_Click(null, null);
		}
		private void ReindexDatabase_Click(object sender, System.EventArgs e){
			int RoW = DataGrid1.CurrentRowIndex;
			if (RoW <= -1) return;
			DialogResult result;
			result = MessageBox.Show(Globals.Resources.GetString("ConfirmRunReindexDatabase"),Globals.Resources.GetString("RunReindexDatabaseText"),MessageBoxButtons.YesNo,MessageBoxIcon.Question);
			if (result == DialogResult.No) return;
			Database thisDB = this[DataGrid1.CurrentRowIndex];
			string dbName = thisDB.Name;
			if (Conn !=null && Conn.State==ConnectionState.Closed) Conn.Open();
			int eventLogType = 5;
			int eventLogId = AddEventLog(dbName,eventLogType,"Act7Diag",null);
			try{ 
				Cursor.Current=Cursors.WaitCursor;
				KillConnections(dbName);
				SetSingleUser(dbName);
				string SqlNew = "";
				SqlNew = "EXEC " + QuoteName(dbName) + ".dbo.sp_MSforEachTable 'DBCC DBREINDEX(''?'', '''', 0) WITH NO_INFOMSGS';";
				System.Data.SqlClient.SqlCommand myCmd = Conn.CreateCommand();
				myCmd.CommandTimeout = CommandTimeout;
				myCmd.CommandType = CommandType.Text;
				myCmd.CommandText = SqlNew;
				myCmd.ExecuteNonQuery();
				SqlNew = "DBCC SHRINKDATABASE(" + QuoteName(dbName) + ", 10)";
				myCmd.CommandText = SqlNew;
				myCmd.ExecuteNonQuery();
				string details = Globals.Resources.GetString("CompletedDatabaseReindex") + " " + dbName;
				if (eventLogId > 0){
					AddEventLogDetail(dbName,eventLogId,1,details);
				}
				string thisMessage = Globals.Resources.GetString("CompletedDatabaseReindex") + " " + dbName;
				System.Windows.Forms.MessageBox.Show(thisMessage, Globals.Resources.GetString("RunReindexDatabaseText"),MessageBoxButtons.OK,MessageBoxIcon.Information);
			}catch (System.Data.SqlClient.SqlException obj) {
				int mNum = obj.Number;
				string stPh = obj.Message.ToString();
				if (mNum == -2){
					stPh += Globals.Resources.GetString("IncreaseCommandTimeoutMessage");
				}
				else if (mNum == 2812){
					stPh = Globals.Resources.GetString("MissingServerObject");
				}
				string details = Globals.Resources.GetString("RunReindexDatabaseText") + " " + dbName;
				if (eventLogId > 0){
					AddEventLogDetail(dbName,eventLogId,2,details);
				}
				System.Windows.Forms.MessageBox.Show(stPh, Globals.Resources.GetString("RunReindexDatabaseText"));          
			}catch (Exception ex) {
				string details = Globals.Resources.GetString("RunReindexDatabaseText") + " " + dbName;
				if (eventLogId > 0){
					AddEventLogDetail(dbName,eventLogId,2,details);
				}
				System.Windows.Forms.MessageBox.Show(ex.Message, Globals.Resources.GetString("RunReindexDatabaseText"));
			}finally{
				SetMultiUser(dbName);
				Cursor.Current=Cursors.Default;
				Conn.Close();
			}
		}
		internal void UnlockDatabase(){
			Unlock_Click(null, null);
		}
		private void Unlock_Click(object sender, System.EventArgs e){
			string dbName = this[DataGrid1.CurrentRowIndex].Name;
			switch (dbName){
				case "master" : 
				case "model" : 
				case "msdb" :
				case "tempdb" :
				case "ActEmailMessageStore" :
					MessageBox.Show(Globals.Resources.GetString("CannotUnlockDatabase"),Globals.Resources.GetString("UnlockDatabase"),MessageBoxButtons.OK,MessageBoxIcon.Information);
					return;
			}
			if (DataGrid1.CurrentRowIndex <= -1) return;
			Cursor.Current = Cursors.WaitCursor;
			string comments = Globals.Resources.GetString("UnlockComments");
			string SqlNew = StringTable.Get("", 1171006467) + dbName + StringTable.Get("", 1778206521) + comments + "\";";
			System.Data.SqlClient.SqlCommand myCmd = Conn.CreateCommand();
			myCmd.CommandType = CommandType.Text;
			myCmd.CommandText = SqlNew;
			myCmd.CommandTimeout = CommandTimeout;
			try{
				Conn.Open();
				myCmd.ExecuteNonQuery();
				Conn.Close();

				string message;
				message = Globals.Resources.GetString("UnlockedDatabase") + " " + dbName;
				MessageBox.Show(message,Globals.Resources.GetString("UnlockDatabaseText"),MessageBoxButtons.OK,MessageBoxIcon.Information);

			}catch (Exception oh){
				Console.WriteLine(oh);
				string myst = oh.ToString();
				MessageBox.Show(myst, Globals.Resources.GetString("UnlockDatabaseText"));
			}
			finally {
				Conn.Close();
				Cursor.Current = Cursors.Default;
			}
		}

		internal void DeleteDatabase(){
			Delete_Click(null, null);
		}
		private void Delete_Click(object sender, System.EventArgs e){
			int RoW = DataGrid1.CurrentRowIndex;
			if (RoW <= -1) return;
			string dbName = this[DataGrid1.CurrentRowIndex].Name;
			string demoName = Globals.Resources.GetString("Act7DemoString");
			switch (dbName){
				case "master" : 
				case "model" : 
				case "msdb" :
				case "tempdb" :
					MessageBox.Show(Globals.Resources.GetString("CannotDeleteSystemDatabase"),Globals.Resources.GetString("DeleteDatabaseText"),MessageBoxButtons.OK,MessageBoxIcon.Error);
					return;
			}
			if (dbName == demoName){
				DialogResult demoResult = System.Windows.Forms.MessageBox.Show(Globals.Resources.GetString("ConfirmDeleteDemoDatabase"), Globals.Resources.GetString("DeleteDatabaseText"),MessageBoxButtons.YesNo,MessageBoxIcon.Question);
				if (demoResult == DialogResult.No) return;
			}
			if (dbName == "ActEmailMessageStore"){
				DialogResult emailResult = System.Windows.Forms.MessageBox.Show(Globals.Resources.GetString("ConfirmDeleteEmailDatabase"), Globals.Resources.GetString("DeleteDatabaseText"),MessageBoxButtons.YesNo,MessageBoxIcon.Question);
				if (emailResult == DialogResult.No) return;
			}
			string confirmText = Globals.Resources.GetString("ConfirmDeleteDatabase") + " " + dbName + Globals.Resources.GetString("QuestionMarkText");
			DialogResult confirmResult = System.Windows.Forms.MessageBox.Show(confirmText, Globals.Resources.GetString("DeleteDatabaseText"),MessageBoxButtons.YesNo,MessageBoxIcon.Question);
			if (confirmResult != DialogResult.Yes) return;
			Cursor.Current=Cursors.WaitCursor;
			string SqlNew;
			SqlNew = "DROP DATABASE " + QuoteName(dbName) +";";
			System.Data.SqlClient.SqlCommand myCmd = Conn.CreateCommand();
			myCmd.CommandType = CommandType.Text;
			myCmd.CommandText = SqlNew;
			try{
				Conn.Open();
				myCmd.ExecuteNonQuery();
				Conn.Close();
				string message;
				message = Globals.Resources.GetString("DatabaseText") + " " + dbName + " " + Globals.Resources.GetString("HasBeenDeleted");
				MessageBox.Show(message, Globals.Resources.GetString("DeleteDatabaseText"),MessageBoxButtons.OK,MessageBoxIcon.Information);
				Database removed = new Database();
				removed.Name = dbName;
				int idx = databases == null ? -1 : System.Array.IndexOf(databases, removed);
				if (idx >= 0) Array.Clear(databases, idx, 1);  
				OnDatabaseRemoved(null);
			}catch (Exception oh){
				string myst = oh.ToString();
				MessageBox.Show(myst, Globals.Resources.GetString("DeleteDatabaseText"));
			}finally {
				Conn.Close();
				Cursor.Current=Cursors.Default;
				BindDataGrid();
			}
		}
		internal void DetachDatabase(){
			Detach_Click(null, null);
		}
		private void Detach_Click(object sender, System.EventArgs e){
			int RoW = DataGrid1.CurrentRowIndex;
			if (RoW <= -1) return;
			string dbName = this[DataGrid1.CurrentRowIndex].Name;
			string demoName = Globals.Resources.GetString("Act7DemoString");
			switch (dbName){
				case "master" : 
				case "model" : 
				case "msdb" :
				case "tempdb" :
					MessageBox.Show(Globals.Resources.GetString("CannotDetachSystemDatabase"),Globals.Resources.GetString("DetachDatabaseText"),MessageBoxButtons.OK,MessageBoxIcon.Error);
					return;
			}
			if (dbName == demoName && System.Windows.Forms.MessageBox.Show(Globals.Resources.GetString("ConfirmDetachDemoDatabase"), Globals.Resources.GetString("DetachDatabaseText"),MessageBoxButtons.YesNo,MessageBoxIcon.Question) == DialogResult.No){
				return;
			}
			if (dbName == "ActEmailMessageStore"){
				DialogResult emailResult = System.Windows.Forms.MessageBox.Show(Globals.Resources.GetString("ConfirmDetachEmailDatabase"), Globals.Resources.GetString("DetachDatabaseText"),MessageBoxButtons.YesNo,MessageBoxIcon.Question);
				if (emailResult == DialogResult.No) return;
			}
			string confirmText = Globals.Resources.GetString("ConfirmDetachDatabase") + " " + dbName + Globals.Resources.GetString("QuestionMarkText");
			DialogResult confirmResult = System.Windows.Forms.MessageBox.Show(confirmText, Globals.Resources.GetString("DetachDatabaseText"),MessageBoxButtons.YesNo,MessageBoxIcon.Question);
			if (confirmResult != DialogResult.Yes) return;
			Cursor.Current=Cursors.WaitCursor;
			string SqlNew;
			SqlNew = StringTable.Get("", 1345004635) + dbName.Replace("]", "]]") + "];";
			System.Data.SqlClient.SqlCommand myCmd = Conn.CreateCommand();
			myCmd.CommandType = CommandType.Text;
			myCmd.CommandText = SqlNew;
			if (Conn !=null && Conn.State==ConnectionState.Closed) Conn.Open();
			int eventLogType = 15;
			int eventLogId = AddEventLog(dbName,eventLogType,"Act7Diag",null);
			try{
				DateTime dT = DateTime.Now;
				string detachTime = dT.ToString();
				string details = dbName + Globals.Resources.GetString("CompletedDetachDatabase") + " at " + detachTime + " on machine " + System.Environment.MachineName;
				if (eventLogId > 0){
					AddEventLogDetail(dbName,eventLogId,1,details);
				}
				Conn.Close();
				if (Conn !=null && Conn.State==ConnectionState.Closed) Conn.Open();
				myCmd.ExecuteNonQuery();
				string message = Globals.Resources.GetString("DatabaseText") + " " + dbName + " " + Globals.Resources.GetString("HasBeenDetached");
				MessageBox.Show(message, Globals.Resources.GetString("DetachDatabaseText"),MessageBoxButtons.OK,MessageBoxIcon.Information);
				Database removed = new Database();
				removed.Name = dbName;
				int idx = databases == null ? -1 : System.Array.IndexOf(databases, removed);
				if (idx >= 0) Array.Clear(databases, idx, 1);  
				OnDatabaseRemoved(null);
			}catch (Exception oh){
				string myst = oh.ToString();
				MessageBox.Show(myst, Globals.Resources.GetString("DetachDatabaseText"));
				SqlNew = "DELETE " + QuoteName(dbName) + ".dbo.CTL_EVENTLOGDETAIL WHERE EVENTLOGID = " + eventLogId + " AND STATUSNUM = 1;";
				myCmd.CommandType = CommandType.Text;
				myCmd.CommandText = SqlNew;
				myCmd.ExecuteNonQuery();
				string details = Globals.Resources.GetString("DetachDatabaseText") + " " + dbName;
				if (eventLogId > 0){
					AddEventLogDetail(dbName,eventLogId,2,details);
				}
			} finally {
				Conn.Close();
				Cursor.Current=Cursors.Default;
				BindDataGrid();
			}
		}
		internal void RebuildSchema(){
			Rebuild_Click(null, null);
		}
		private void Rebuild_Click(object sender, System.EventArgs e){
			if (DataGrid1.CurrentRowIndex > -1){
				string confirmText = Globals.Resources.GetString("ConfirmRunRebuildSchema");
				DialogResult result;
				result = MessageBox.Show(confirmText, Globals.Resources.GetString("RunRebuildSchemaText"),MessageBoxButtons.YesNo,MessageBoxIcon.Question);
				if (result == DialogResult.No) return;
				Database thisDB = this[DataGrid1.CurrentRowIndex];
				string dbName = thisDB.Name;
				if (Conn !=null && Conn.State==ConnectionState.Closed) Conn.Open();
				int eventLogType = 14;
				int eventLogId = AddEventLog(dbName,eventLogType,"Act7Diag",null);
				try{
					Cursor.Current=Cursors.WaitCursor;
					KillConnections(dbName);
					SetSingleUser(dbName);
					String SqlNew="";
					SqlNew = "EXEC " + QuoteName(dbName) + ".dbo.PRC_UPD_TABLECOLUMN ;" ;
					System.Data.SqlClient.SqlCommand myCmd = Conn.CreateCommand();
					myCmd.CommandTimeout = CommandTimeout;
					myCmd.CommandType = CommandType.Text;
					myCmd.CommandText = SqlNew;
					myCmd.ExecuteNonQuery();
					string details = Globals.Resources.GetString("CompletedRebuildSchema") + " " + dbName;
					if (eventLogId > 0){
						AddEventLogDetail(dbName,eventLogId,1,details);
					}
					string thisMessage = Globals.Resources.GetString("CompletedRebuildSchema") + " " + dbName;
					System.Windows.Forms.MessageBox.Show(thisMessage, Globals.Resources.GetString("RunRebuildSchemaText"),MessageBoxButtons.OK,MessageBoxIcon.Information);
				}catch (System.Data.SqlClient.SqlException o) {
					int payload = o.Number;
					string message = o.Message.ToString();
					if (payload == -2){
						message += Globals.Resources.GetString("IncreaseCommandTimeoutMessage");
					}
					else if (payload == 2812){
						message = Globals.Resources.GetString("MissingServerObject");
					}
					string details = Globals.Resources.GetString("RunRebuildSchemaText") + " " + dbName;
					if (eventLogId > 0){
						AddEventLogDetail(dbName,eventLogId,2,details);
					}
					System.Windows.Forms.MessageBox.Show(message,Globals.Resources.GetString("RunRebuildSchemaText"));          
				}catch (Exception ex) {
					string details = Globals.Resources.GetString("RunRebuildSchemaText");
					if (eventLogId > 0){
						AddEventLogDetail(dbName,eventLogId,2,details);
					}
					System.Windows.Forms.MessageBox.Show(ex.Message, Globals.Resources.GetString("RunRebuildSchemaText") + " " + dbName);
				}finally{
					SetMultiUser(dbName);
					Cursor.Current=Cursors.Default;
					Conn.Close();
				}
			}
		}
		internal void RebuildSecurity(){
			RebuildSecurity_Click(null, null);
		}
		private void RebuildSecurity_Click(object sender, System.EventArgs e){
			DataGrid myDataGrid = DataGrid1;
			if (myDataGrid.CurrentRowIndex <= -1) return;
			string confirmText = Globals.Resources.GetString("ConfirmRunRebuildSecurity");
			DialogResult result;
			result = MessageBox.Show(confirmText, Globals.Resources.GetString("RunRebuildSecurityText"),MessageBoxButtons.YesNo,MessageBoxIcon.Question);
			if (result == DialogResult.No) return;
			Database thisDB = this[DataGrid1.CurrentRowIndex];
			string dbName = thisDB.Name;
			if (Conn !=null && Conn.State==ConnectionState.Closed) Conn.Open();
			int eventLogType = 14;
			int eventLogId = AddEventLog(dbName,eventLogType,"Act7Diag",null);
			try{
				Cursor.Current=Cursors.WaitCursor;
				string SqlNew;
				SqlNew = "EXEC " + QuoteName(dbName) + ".dbo.PRC_UPD_ACCESSORACL ;" ;
				System.Data.SqlClient.SqlCommand myCmd = Conn.CreateCommand();
				myCmd.CommandTimeout = CommandTimeout;
				myCmd.CommandType = CommandType.Text;
				myCmd.CommandText = SqlNew;
				myCmd.ExecuteNonQuery();
				SqlNew =  "EXEC " + QuoteName(dbName) + ".dbo.PRC_UPD_DBRIGHTS ;";
				myCmd = Conn.CreateCommand();
				myCmd.CommandTimeout = CommandTimeout;
				myCmd.CommandType = CommandType.Text;
				myCmd.CommandText = SqlNew;
				myCmd.ExecuteNonQuery();
				string details = Globals.Resources.GetString("CompletedRebuildSecurity") + " " + dbName;
				if (eventLogId > 0){
					AddEventLogDetail(dbName,eventLogId,1,details);
				}
				string thisMessage = Globals.Resources.GetString("CompletedRebuildSecurity") + " " + dbName;
				System.Windows.Forms.MessageBox.Show(thisMessage, Globals.Resources.GetString("RunRebuildSecurityText"),MessageBoxButtons.OK,MessageBoxIcon.Information);
			}catch (System.Data.SqlClient.SqlException o) {
				int payload = o.Number;
				string message = o.Message.ToString();
				if (payload == -2){
					message += Globals.Resources.GetString("IncreaseCommandTimeoutMessage");
				}
				else if (payload == 2812){
					message = Globals.Resources.GetString("MissingServerObject");
				}
				string details = Globals.Resources.GetString("RunRebuildSecurityText") + " " + dbName;
				if (eventLogId > 0){
					AddEventLogDetail(dbName,eventLogId,2,details);
				}
				System.Windows.Forms.MessageBox.Show(message,Globals.Resources.GetString("RunRebuildSecurityText"));          
			}catch (Exception ex) {
				string details = Globals.Resources.GetString("RunRebuildSecurityText") + " " + dbName;
				if (eventLogId > 0){
					AddEventLogDetail(dbName,eventLogId,2,details);
				}
				System.Windows.Forms.MessageBox.Show(ex.Message, Globals.Resources.GetString("RunRebuildSecurityText"));
			}finally{
				SetMultiUser(dbName);
				Cursor.Current=Cursors.Default;
				Conn.Close();
			}
		}
		internal void RebuildOLEDBReport(){
			Rebuild_OLEDBReport_Click(null, null);
		}
		private void Rebuild_OLEDBReport_Click(object sender, System.EventArgs e){
			if (DataGrid1.CurrentRowIndex <= -1) return;
			string confirmText = Globals.Resources.GetString("ConfirmRunRebuildOLEDBReportObjects");
			DialogResult result;
			result = MessageBox.Show(confirmText, Globals.Resources.GetString("RunRebuildOLEDBReportObjectsText"),MessageBoxButtons.YesNo,MessageBoxIcon.Question);
			if (result == DialogResult.No) return;
			Database thisDB = this[DataGrid1.CurrentRowIndex];
			string dbName = thisDB.Name;
			if (Conn !=null && Conn.State==ConnectionState.Closed) Conn.Open();
			int eventLogType = 14;
			int eventLogId = AddEventLog(dbName,eventLogType,"Act7Diag",null);
			try{ 
				Cursor.Current=Cursors.WaitCursor;
				string SqlNew;
				SqlNew = "EXEC " + QuoteName(dbName) + ".dbo.PRC_REPORT_MAKE_TABLEVIEWS ;";
				System.Data.SqlClient.SqlCommand myCmd = Conn.CreateCommand();
				myCmd.CommandTimeout = CommandTimeout;
				myCmd.CommandType = CommandType.Text;
				myCmd.CommandText = SqlNew;
				myCmd.ExecuteNonQuery();
				SqlNew = "EXEC " + QuoteName(dbName) + ".dbo.PRC_REPORT_MAKE_VRPVIEWS ;";
				myCmd.CommandType = CommandType.Text;
				myCmd.CommandText = SqlNew;
				myCmd.ExecuteNonQuery();
				string details = Globals.Resources.GetString("CompletedRebuildOLEDBReportObjects") + " " + dbName;
				if (eventLogId > 0){
					AddEventLogDetail(dbName,eventLogId,1,details);
				}
				string thisMessage = Globals.Resources.GetString("CompletedRebuildOLEDBReportObjects") + " " + dbName;
				System.Windows.Forms.MessageBox.Show(thisMessage, Globals.Resources.GetString("RunRebuildOLEDBReportObjectsText"),MessageBoxButtons.OK,MessageBoxIcon.Information);
			}catch (System.Data.SqlClient.SqlException o) {
				int payload = o.Number;
				string message = o.Message.ToString();
				if (payload == -2){
					message += Globals.Resources.GetString("IncreaseCommandTimeoutMessage");
				}
				else if (payload == 2812){
					message = Globals.Resources.GetString("MissingServerObject");
				}
				string details = Globals.Resources.GetString("RunRebuildOLEDBReportObjectsText") + " " + dbName;
				if (eventLogId > 0){
					AddEventLogDetail(dbName,eventLogId,2,details);
				}
				System.Windows.Forms.MessageBox.Show(message,Globals.Resources.GetString("RunRebuildOLEDBReportObjectsText"));          
			}catch (Exception obj) {
				string details = Globals.Resources.GetString("RunRebuildOLEDBReportObjectsText") + " " + dbName;
				if (eventLogId > 0){
					AddEventLogDetail(dbName,eventLogId,2,details);
				}
				System.Windows.Forms.MessageBox.Show(obj.Message, Globals.Resources.GetString("RunRebuildOLEDBReportObjectsText"));
			}finally{
				SetMultiUser(dbName);
				Cursor.Current=Cursors.Default;
				Conn.Close();
			}
		}
		internal void RebuildSyncObjects(){
			Rebuild_SyncObjects_Click(null, null);
		}
		private void Rebuild_SyncObjects_Click(object sender, System.EventArgs e){
			if (DataGrid1.CurrentRowIndex <= -1) return;
			string confirmText = Globals.Resources.GetString("ConfirmRunRebuildSyncObjects");
			DialogResult result;
			result = MessageBox.Show(confirmText, Globals.Resources.GetString("RunRebuildSyncObjectsText"), MessageBoxButtons.YesNo,MessageBoxIcon.Question);
			if (result == DialogResult.No) return;
			Database thisDB = this[DataGrid1.CurrentRowIndex];
			string dbName = thisDB.Name;
			if (Conn !=null && Conn.State==ConnectionState.Closed) Conn.Open();
			int eventLogType = 14;
			int eventLogId = AddEventLog(dbName,eventLogType,"Act7Diag",null);
			try{ 
				Cursor.Current=Cursors.WaitCursor;
				KillConnections(dbName);
				SetSingleUser(dbName);
				string SqlNew;
				SqlNew = "EXEC " + QuoteName(dbName) + ".dbo.PRC_SYNC_UPDLUIDS @nPOPULATE = 1;";
				System.Data.SqlClient.SqlCommand myCmd = Conn.CreateCommand();
				myCmd.CommandType = CommandType.Text;
				myCmd.CommandText = SqlNew;
				myCmd.ExecuteNonQuery();
				SqlNew = StringTable.Get("", 1874286527) + QuoteName(dbName) + ".dbo.PRC_SYNC_MAKETRIGGERS NULL, 0;";
				myCmd.CommandTimeout = CommandTimeout;
				myCmd.CommandType = CommandType.Text;
				myCmd.CommandText = SqlNew;
				myCmd.ExecuteNonQuery();
				SqlNew = StringTable.Get("", 2138698919) + QuoteName(dbName) + ".dbo.PRC_SYNC_ENABLETRIGGERS NULL, 'CONFIG', 0;";
				myCmd.CommandType = CommandType.Text;
				myCmd.CommandText = SqlNew;
				myCmd.ExecuteNonQuery();
				int purgeLogType = 23;
				int purgeLogId = AddEventLog(dbName,purgeLogType,"Act7Diag",null);
				string purgeDetails = Globals.Resources.GetString("StartedSyncLogPurge") + " " + dbName;
				if (purgeLogId > 0){
					AddEventLogDetail(dbName,purgeLogId,0,purgeDetails);
				}
				DateTime dT = DateTime.Now;
				DateTime date = dT.ToUniversalTime();
				string dTime = date.ToString();
				SqlNew = "EXEC " +QuoteName(dbName)
					+ ".dbo.PRC_SYNC_PURGELOGS "
					+ "@uEDITUSERID='11111111-1111-1111-1111-111111111111', "
					+ "@dEDITDATE='"+ dTime +"', @bDEBUG=0;" ;
				myCmd.CommandType = CommandType.Text;
				myCmd.CommandText = SqlNew;
				myCmd.ExecuteNonQuery();
				purgeDetails = Globals.Resources.GetString("CompletedSyncLogPurge") + " " + dbName;
				if (purgeLogId > 0){
					AddEventLogDetail(dbName,purgeLogId,1,purgeDetails);
				}
				SqlNew = "USE " + QuoteName(dbName) + "; CREATE TABLE #SYNCFIX (TABLEID uniqueidentifier NOT NULL, VIRT_COLUMNLUID smallint NOT NULL, ORDINAL smallint NOT NULL, REAL_COLUMNLUID smallint NULL); IF EXISTS (SELECT 1 FROM dbo.VWX_SYNCROW_UPDATE SRU INNER JOIN dbo.CTL_SYNCCOLUMN SC ON SRU.COLUMNLUID = SC.COLUMNLUID INNER JOIN dbo.TBL_SYSCOLUMN C ON SC.COLUMNID = C.COLUMNID WHERE C.TYPENUM > 1)" +
					"  BEGIN" +
					"\tBEGIN TRAN" +
					"\tSET NOCOUNT ON;" +
					"\tDECLARE @nResult int;" +
					"\tSET @nResult = 0;" +
					"\t" +
					"\tINSERT INTO #SYNCFIX" +
					"\tSELECT DISTINCT C2.TABLEID, SRU.COLUMNLUID, C2.ORDINAL, NULL" +
					"\tFROM " +
					"\tdbo.CTL_SYNCROW_UPDATECOLUMN SRU INNER JOIN dbo.CTL_SYNCCOLUMN SC ON SRU.COLUMNLUID = SC.COLUMNLUID" +
					"\t\t\tINNER JOIN dbo.TBL_SYSCOLUMN C2 ON SC.COLUMNID = C2.COLUMNID" +
					"\tWHERE " +
					"\tC2.TYPENUM > 1;" +
					"\t  IF @@ERROR <> 0 BEGIN SET @nResult = @@ERROR; RAISERROR('ERROR OCCURRED ATTEMPTING SYNC VIRTUALS REPAIR', 16, 1); GOTO BailOut; END" +
					"\t" +
					"\tUPDATE #SYNCFIX SET REAL_COLUMNLUID = SC.COLUMNLUID" +
					"\tFROM" +
					"\t#SYNCFIX INNER JOIN dbo.TBL_SYSCOLUMN PC ON PC.TABLEID = #SYNCFIX.TABLEID AND PC.ORDINAL = #SYNCFIX.ORDINAL AND PC.TYPENUM IN (0,1)" +
					"\t\t\tINNER JOIN dbo.CTL_SYNCCOLUMN SC ON SC.COLUMNID = PC.COLUMNID;" +
					" " +
					"\tUPDATE dbo.CTL_SYNCROW_UPDATECOLUMN SET COLUMNLUID = FIX.REAL_COLUMNLUID" +
					"\tFROM dbo.CTL_SYNCROW_UPDATECOLUMN INNER JOIN #SYNCFIX FIX ON FIX.VIRT_COLUMNLUID = dbo.CTL_SYNCROW_UPDATECOLUMN.COLUMNLUID" +
					"\tWHERE NOT EXISTS (SELECT 1 FROM dbo.CTL_SYNCROW_UPDATECOLUMN X WHERE X.SYNCROWID = CTL_SYNCROW_UPDATECOLUMN.SYNCROWID AND X.COLUMNLUID = FIX.REAL_COLUMNLUID);" +
					"\t  IF @@ERROR <> 0 BEGIN SET @nResult = @@ERROR; RAISERROR('ERROR OCCURRED ATTEMPTING SYNC VIRTUALS REPAIR', 16, 1); GOTO BailOut; END" +
					"\t" +
					"\tBailOut:" +
					"\tIF @nResult = 0" +
					"\t  COMMIT" +
					"\tELSE ROLLBACK" +
					"  END DROP TABLE #SYNCFIX ;";
				myCmd.CommandType = CommandType.Text;
				myCmd.CommandText = SqlNew;
				myCmd.ExecuteNonQuery();
				SqlNew = "DELETE " + QuoteName(dbName) +
					".dbo.CTL_SYNCROW_UPDATECOLUMN FROM "
					+	QuoteName(dbName) +
					".dbo.CTL_SYNCROW_UPDATECOLUMN INNER JOIN "
					+ QuoteName(dbName) +
					".dbo.VWX_SYNC_COLUMNS SC ON "
					+ QuoteName(dbName) +
					".dbo.CTL_SYNCROW_UPDATECOLUMN.COLUMNLUID = SC.COLUMNLUID WHERE SC.COLUMN_TYPENUM > 1;";
				myCmd.CommandType = CommandType.Text;
				myCmd.CommandText = SqlNew;
				myCmd.ExecuteNonQuery();
				SqlNew = "USE " + QuoteName(dbName) + "; UPDATE dbo.TBL_SYSCOLUMN SET ORDINAL = 29998 WHERE TYPENUM = 5 AND ORDINAL <> 29998; UPDATE dbo.TBL_SYSCOLUMN SET ORDINAL = 29999 WHERE TYPENUM = 2 AND ORDINAL <> 29999; UPDATE dbo.TBL_SYSCOLUMN SET ORDINAL = 30000 WHERE TYPENUM = 3 AND ORDINAL <> 30000;";
				myCmd.CommandType = CommandType.Text;
				myCmd.CommandText = SqlNew;
				myCmd.ExecuteNonQuery();
				SqlNew = "USE " + QuoteName(dbName) + "; TRUNCATE TABLE dbo.CTL_SYNCDBMAP_ROWSCHEMA; TRUNCATE TABLE dbo.CTL_SYNCDBMAP_ROWDATA; TRUNCATE TABLE dbo.CTL_SYNCDBMAP_ROWEXCEPTION; DBCC CHECKIDENT(CTL_SYNCDBMAP_ROWSCHEMA, RESEED, 1) WITH NO_INFOMSGS; DBCC CHECKIDENT(CTL_SYNCDBMAP_ROWDATA, RESEED, 1) WITH NO_INFOMSGS; DBCC CHECKIDENT(CTL_SYNCDBMAP_ROWEXCEPTION, RESEED, 1) WITH NO_INFOMSGS; ";
				myCmd.CommandType = CommandType.Text;
				myCmd.CommandText = SqlNew;
				myCmd.ExecuteNonQuery();
				string details = Globals.Resources.GetString("CompletedRebuildSyncObjects") + " " + dbName;
				if (eventLogId > 0){
					AddEventLogDetail(dbName,eventLogId,1,details);
				}
				string message = Globals.Resources.GetString("CompletedRebuildSyncObjects") + " " + dbName;
				DialogResult results;
				results = MessageBox.Show(message, Globals.Resources.GetString("RunRebuildSyncObjectsText"),MessageBoxButtons.OK,MessageBoxIcon.Information);
			}catch (SqlException sqlEx){
				int number = sqlEx.Number;
				string message = sqlEx.Message.ToString();
				if (number == -2){
					message += Globals.Resources.GetString("IncreaseCommandTimeoutMessage");
				}
				else if (number == 2812){
					message = Globals.Resources.GetString("MissingServerObject");
				}
				string details = Globals.Resources.GetString("RunRebuildSyncObjectsText") + " " + dbName;
				if (eventLogId > 0){
					AddEventLogDetail(dbName,eventLogId,2,details);
				}
				MessageBox.Show(message, Globals.Resources.GetString("RunRebuildSyncObjectsText"));
			}catch (Exception oh){
				string details = Globals.Resources.GetString("RunRebuildSyncObjectsText") + " " + dbName;
				if (eventLogId > 0){
					AddEventLogDetail(dbName,eventLogId,2,details);
				}
				MessageBox.Show(oh.Message, Globals.Resources.GetString("RunRebuildSyncObjectsText"));
			}finally{
				SetMultiUser(dbName);
				Cursor.Current=Cursors.Default;
				Conn.Close();
			}
		}
		internal void RecoverMissingGroups(){
			DBFIX_RECOVER_MISSING_GROUPS_Click(null, null);
		}
		private void DBFIX_RECOVER_MISSING_GROUPS_Click(object sender, System.EventArgs e){
			Cursor.Current = Cursors.WaitCursor;
			Database thisDB = this[DataGrid1.CurrentRowIndex];
			string dbName = thisDB.Name;
			if (DataGrid1.CurrentRowIndex <= -1) return;
			if (Conn !=null && Conn.State==ConnectionState.Closed) Conn.Open();
			int eventLogType = 13;
			int n = AddEventLog(dbName,eventLogType,"Act7Diag",null);
			string SqlNew;
			SqlNew = StringTable.Get("", 703654660) + dbName.Replace("]", "]]") + "].dbo.PRC_DBFIX_RECOVER_GROUP @bDEBUG=0 ;";
			System.Data.SqlClient.SqlCommand myCmd = Conn.CreateCommand();
			myCmd.CommandType = CommandType.Text;
			myCmd.CommandText = SqlNew;
			myCmd.CommandTimeout = CommandTimeout;
			int nResult = 0;
			string recordsUpdated = Globals.Resources.GetString("DBFIXRecoverGroupsCompleted");
			try{
				nResult = myCmd.ExecuteNonQuery();
				if (n>0){
					AddEventLogDetail(dbName,n,1,recordsUpdated);
				}
				string message = string.Concat(new string[] { Globals.Resources.GetString("DBFIXRecoverGroupsCompleted"), " ", dbName, ". ", nResult.ToString(), " records were updated."});
				MessageBox.Show(message, Globals.Resources.GetString("DBFIXRecoverGroupsText"),MessageBoxButtons.OK,MessageBoxIcon.Information);
			}catch (Exception oh){
				recordsUpdated = string.Concat(new string[] { recordsUpdated, ". ", nResult.ToString(), " records were updated."});
				if (n>0){
					AddEventLogDetail(dbName,n,2,recordsUpdated);
				}
				Console.WriteLine(oh);
				string myst = oh.ToString();
				MessageBox.Show(myst, Globals.Resources.GetString("DBFIXRecoverGroupsText"));
			}
			finally{
				Conn.Close();
				Cursor.Current = Cursors.Default;
			}
		}
		internal void FixRecurNoEndDate(){
			DBFIX_RECUR_NOENDDATE_Click(null, null);
		}
		private void DBFIX_RECUR_NOENDDATE_Click(object sender, System.EventArgs e){
			Cursor.Current = Cursors.WaitCursor;
			Database thisDB = this[DataGrid1.CurrentRowIndex];
			string dbName = thisDB.Name;
			if (DataGrid1.CurrentRowIndex <= -1) return;
			if (Conn !=null && Conn.State==ConnectionState.Closed) Conn.Open();
			int eventLogType = 13;
			int n = AddEventLog(dbName,eventLogType,"Act7Diag",null);
			string SqlNew;
			SqlNew = "use " +QuoteName(dbName) + "; UPDATE dbo.TBL_ACTIVITY SET ISRECURENDLESS = 1 WHERE RECURPERIOD = 0 AND ISRECURENDLESS = 0;";
			System.Data.SqlClient.SqlCommand myCmd = Conn.CreateCommand();
			myCmd.CommandType = CommandType.Text;
			myCmd.CommandText = SqlNew;
			myCmd.CommandTimeout = CommandTimeout;
			int nResult = 0;
			string recordsUpdated = Globals.Resources.GetString("DBFIXRecurNoEndDateCompleted") + " " + dbName + ". ";
			try{
				nResult = myCmd.ExecuteNonQuery();
				recordsUpdated = recordsUpdated + nResult.ToString() + " records were updated."; 
				if (n>0){
					AddEventLogDetail(dbName,n,1,recordsUpdated);
				}
				MessageBox.Show(recordsUpdated, Globals.Resources.GetString("DBFIXRecurNoEndDateText"),MessageBoxButtons.OK,MessageBoxIcon.Information);
			}catch (Exception oh){
				recordsUpdated = recordsUpdated + nResult.ToString() + " records were updated.";
				if (n>0){
					AddEventLogDetail(dbName,n,2,recordsUpdated);
				}
				Console.WriteLine(oh);
				string myst = oh.ToString();
				MessageBox.Show(myst, Globals.Resources.GetString("DBFIXRecurNoEndDateText"));
			}
			finally{
				Conn.Close();
				Cursor.Current = Cursors.Default;
			}
		}
		internal void FixOpportunityEditDate(){
			DBFIX_OPPORTUNITY_EDITDATE_Click(null, null);
		}
		private void DBFIX_OPPORTUNITY_EDITDATE_Click(object sender, System.EventArgs e){
			Cursor.Current = Cursors.WaitCursor;
			string dbName = this[DataGrid1.CurrentRowIndex].Name;
			if (DataGrid1.CurrentRowIndex <= -1) return;
			if (Conn !=null && Conn.State==ConnectionState.Closed) Conn.Open();
			int eventLogType = 13;
			int n = AddEventLog(dbName,eventLogType,"Act7Diag",null);
			string SqlNew;
			SqlNew = "use " +QuoteName(dbName) + "; UPDATE dbo.TBL_OPPORTUNITY SET EDITDATE = CREATEDATE WHERE EDITDATE IS NULL;";
			System.Data.SqlClient.SqlCommand myCmd = Conn.CreateCommand();
			myCmd.CommandType = CommandType.Text;
			myCmd.CommandText = SqlNew;
			myCmd.CommandTimeout = CommandTimeout;
			int nResult = 0;
			string recordsUpdated = Globals.Resources.GetString("DBFIXOpportunityEditDateCompleted") + " " + dbName + ". ";
			try{
				nResult = myCmd.ExecuteNonQuery();
				recordsUpdated = recordsUpdated + nResult.ToString() + " records were updated."; 
				if (n>0){
					AddEventLogDetail(dbName,n,1,recordsUpdated);
				}
				string caption = Globals.Resources.GetString("DBFIXOpportunityEditDateText");
				MessageBoxButtons buttons = MessageBoxButtons.OK;
				MessageBoxIcon icon = MessageBoxIcon.Information;
				MessageBox.Show(recordsUpdated, caption,buttons,icon);
			}catch (Exception oh){
				recordsUpdated = recordsUpdated + nResult.ToString() + " records were updated.";
				if (n>0){
					AddEventLogDetail(dbName,n,2,recordsUpdated);
				}
				Console.WriteLine(oh);
				string myst = oh.ToString();
				MessageBox.Show(myst, Globals.Resources.GetString("DBFIXOpportunityEditDateText"));
			}
			finally{
				Conn.Close();
				Cursor.Current = Cursors.Default;
			}
		}
		private void PhoneNumberType_Click(object sender, EventArgs e){
			DBFIX_PHONENUMBERTYPE();
		}
		internal void DBFIX_PHONENUMBERTYPE(){
			Cursor.Current = Cursors.WaitCursor;
			int Row = DataGrid1.CurrentRowIndex;
			string dbName = this[Row].Name;
			if (dbName == null) return;
			if (Conn !=null && Conn.State==ConnectionState.Closed) Conn.Open();
			int eventLogType = 13;
			int eventLogId = AddEventLog(dbName,eventLogType,"Act7Diag",null);
			try{
				fixNumberDisplay(dbName);
				string plainMaskId = string.Empty;
				string plainMask = string.Empty;
				string newMaskId = Guid.NewGuid().ToString();
				System.Data.SqlClient.SqlCommand maskCmd = Conn.CreateCommand();
				Conn.Open();
				maskCmd.CommandText = "SELECT MIN(CAST(PHONEMASKID AS CHAR(36))) FROM " + QuoteName(dbName) + ".dbo.TBL_PHONEMASK WHERE COUNTRYID = 'B88C5D6F-844A-497E-8332-2AA904476622' AND PHONEMASK = REPLICATE(CHAR(37), 32);";
				plainMaskId = maskCmd.ExecuteScalar().ToString();
				if (plainMaskId == null || plainMaskId == ""){
					plainMaskId = newMaskId;
					maskCmd.CommandText = "INSERT INTO " + QuoteName(dbName) + ".dbo.TBL_PHONEMASK (PHONEMASKID, PHONEMASK, ISDEFAULT, COUNTRYID, CREATEUSERID, CREATEDATE) SELECT '" + plainMaskId + "', REPLICATE(CHAR(37), 32), 0, 'B88C5D6F-844A-497E-8332-2AA904476622', '11111111-1111-1111-1111-111111111111', GETUTCDATE();";
					maskCmd.ExecuteNonQuery();
				}
				maskCmd.CommandText = "SELECT PHONEMASK FROM " + QuoteName(dbName) + ".dbo.TBL_PHONEMASK WHERE PHONEMASKID = '" + plainMaskId + "';";
				plainMask = maskCmd.ExecuteScalar().ToString();
				DataSet ds = new DataSet();
				string selectSql;
				selectSql = "SELECT P.PHONEID, P.NUMBERVALUE, P.NUMBERDISPLAY, P.PHONEMASKID, M.PHONEMASK, P.COUNTRYCODE FROM "+
					QuoteName(dbName) + ".dbo.TBL_PHONE P LEFT OUTER JOIN " + QuoteName(dbName) + ".dbo.TBL_PHONEMASK M ON P.PHONEMASKID = M.PHONEMASKID " +
					"WHERE (M.PHONEMASK <> REPLICATE(CHAR(37),32) OR M.PHONEMASK IS NULL) AND P.NUMBERVALUE IS NOT NULL;";
				System.Data.SqlClient.SqlCommand myCmd = Conn.CreateCommand();
				myCmd.CommandText = selectSql;
				SqlDataAdapter myAdapter = new SqlDataAdapter();
				myAdapter.SelectCommand = myCmd;
				myAdapter.Fill(ds);
				if (ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0){
					System.Windows.Forms.MessageBox.Show(string.Format(Globals.Resources.GetString("DBFIXRecoverPhoneCompleted"), dbName, 0), Globals.Resources.GetString("DBFIXRecoverPhoneText"),MessageBoxButtons.OK,MessageBoxIcon.Information);
					return;
				}
				int recordsUpdated = 0;
				foreach (DataRow row in ds.Tables[0].Rows){
					string pk = row["PHONEID"].ToString();
					string tel = row["NUMBERVALUE"].ToString();
					string display = row["NUMBERDISPLAY"].ToString();
					string maskId = row["PHONEMASKID"].ToString();
					string mask = row["PHONEMASK"].ToString();
					row["COUNTRYCODE"].ToString();
					if (mask == null || mask == ""){
						mask = plainMask;
						maskId = plainMaskId;
						UpdatePhoneMaskId(dbName, maskId, pk);
					}
					if (maskId != plainMaskId){
						string newDisplay = ApplyPhoneMask(tel, display, mask);
						if (newDisplay != null){
							recordsUpdated = recordsUpdated + 1;
							UpdateNumberDisplay(dbName, newDisplay, pk);
						}
					}
				}
				string details = string.Format(Globals.Resources.GetString("DBFIXRecoverPhoneCompleted"), dbName, recordsUpdated);
				if (eventLogId > 0){
					AddEventLogDetail(dbName,eventLogId,1,details);
				}
				string message = string.Format(Globals.Resources.GetString("DBFIXRecoverPhoneCompleted"), dbName, recordsUpdated);
				System.Windows.Forms.MessageBox.Show(message, Globals.Resources.GetString("DBFIXRecoverPhoneText"),MessageBoxButtons.OK,MessageBoxIcon.Information);
			}catch (Exception oh){
				string details = string.Format(Globals.Resources.GetString("DBFIXRecoverPhoneCompleted"), dbName, 0);
				if (eventLogId > 0){
					AddEventLogDetail(dbName,eventLogId,2,details);
				}
				Console.WriteLine(oh);
				string myst = oh.ToString();
				System.Windows.Forms.MessageBox.Show(myst, Globals.Resources.GetString("DBFIXRecoverPhoneText"));
			}finally{
				Conn.Close();
				Cursor.Current = Cursors.Default;
			}
		}
		private void fixNumberDisplay(string DB_NAME){
			string SqlNew;
			System.Data.SqlClient.SqlCommand myCmd;
			SqlNew = 
				"UPDATE " +QuoteName(DB_NAME)+ ".dbo.TBL_PHONE SET NUMBERVALUE = REPLACE(NUMBERVALUE, ' ', '') " +
				"FROM " + QuoteName(DB_NAME) + ".dbo.TBL_PHONE INNER JOIN " + QuoteName(DB_NAME) + ".dbo.TBL_PHONEMASK M ON " + QuoteName(DB_NAME) + ".dbo.TBL_PHONE.PHONEMASKID = M.PHONEMASKID " +
				"WHERE CHARINDEX(' ', " + QuoteName(DB_NAME) + ".dbo.TBL_PHONE.NUMBERVALUE) > 0 AND M.PHONEMASK <> REPLICATE('%',32);";
			myCmd = Conn.CreateCommand();
			myCmd.CommandType = CommandType.Text;
			myCmd.CommandText = SqlNew;
			myCmd.CommandTimeout = CommandTimeout;
			try{
				if (Conn.State==ConnectionState.Closed) Conn.Open();
				myCmd.ExecuteNonQuery();
				Conn.Close();
			}catch (Exception oh){
				Console.WriteLine(oh);
			}
			finally{
				Conn.Close();
			}
		}
		private void UpdateNumberDisplay(string DB_NAME, string numberDisplay, string phoneId){
			string SqlNew;
			System.Data.SqlClient.SqlCommand myCmd;
			SqlNew = "UPDATE " + QuoteName(DB_NAME) + ".dbo.TBL_PHONE SET NUMBERDISPLAY = @cNUMBERDISPLAY WHERE PHONEID = @uPHONEID;" ;
			myCmd = Conn.CreateCommand();
			myCmd.CommandType = CommandType.Text;
			myCmd.CommandText = SqlNew;
			myCmd.Parameters.AddWithValue("@cNUMBERDISPLAY", numberDisplay ?? string.Empty);
			myCmd.Parameters.AddWithValue("@uPHONEID", phoneId ?? string.Empty);
			myCmd.CommandTimeout = CommandTimeout;
			try{
				if (Conn.State==ConnectionState.Closed) Conn.Open();
				myCmd.ExecuteNonQuery();
				Conn.Close();
			}catch (Exception oh){
				Console.WriteLine(oh);
			}
			finally{
				Conn.Close();
			}
		}
		private void UpdatePhoneMaskId(string DB_NAME, string maskId, string phoneId){
			string SqlNew;
			System.Data.SqlClient.SqlCommand myCmd;
			SqlNew = "UPDATE " + QuoteName(DB_NAME) + ".dbo.TBL_PHONE SET PHONEMASKID = @uPHONEMASKID WHERE PHONEID = @uPHONEID;" ;
			myCmd = Conn.CreateCommand();
			myCmd.CommandType = CommandType.Text;
			myCmd.CommandText = SqlNew;
			myCmd.Parameters.AddWithValue("@uPHONEMASKID", maskId ?? string.Empty);
			myCmd.Parameters.AddWithValue("@uPHONEID", phoneId ?? string.Empty);
			myCmd.CommandTimeout = CommandTimeout;
			try{
				if (Conn.State==ConnectionState.Closed) Conn.Open();
				myCmd.ExecuteNonQuery();
				Conn.Close();
			}catch (Exception oh){
				Console.WriteLine(oh);
			}
			finally{
				Conn.Close();
			}
		}
		private string ApplyPhoneMask(string number, string display, string mask){
			if ((number == null) || (mask == null)){
				return null;
			}
			StringBuilder maskFix = new StringBuilder();
			if (display != null){
				if (display.Length > mask.Length){
					display = display.Substring(0, mask.Length);
				}else if (display.Length < mask.Length){
					mask = mask.Substring(0, display.Length);
				}
				for (int i=0;i<display.Length;i++){
					try{
						Int32.Parse(display[i].ToString());
						maskFix.Append("%");
					}catch{
						maskFix.Append(display[i]);
					}
				}
				if (mask == maskFix.ToString()) return null;
			}
			int position = 0;
			maskFix = new StringBuilder();
			for (int m=0;m<mask.Length;m++){
				if (position >= number.Length) continue;
				if (mask[m] == '%') {
					maskFix.Append(number[position++]);
				}else{
					maskFix.Append(mask[m]);
				}
			}
			if (position < number.Length){
				maskFix.Append(number.Substring(position, number.Length - position));
			}
			return maskFix.ToString();
		}
		private static string QuoteName(string name){
			return "[" + (name ?? string.Empty).Replace("]", "]]") + "]";
		}
		internal void SyncDatabase(){
			Sync_Click(null, null);
		}
		private void Sync_Click(object sender, System.EventArgs e){
			Cursor.Current = Cursors.WaitCursor;
			string dbName = this[DataGrid1.CurrentRowIndex].Name;
			if (DataGrid1.CurrentRowIndex > -1){
				System.Data.SqlClient.SqlConnection Connections = Conn;
				Form thisForm = new DatabaseSync(Connections, dbName, this);
				thisForm.ShowDialog(this);
			}
		}
		internal int AddEventLog(string databaseName, int eventLogType, string eventSource, string userId){
			int eventLogId = 0;
			bool hasEventLog = HasEventLog(databaseName);
			if (!hasEventLog) return eventLogId;
			if (userId == null){
				userId = "11111111-1111-1111-1111-111111111111";
			}
			string SqlNew = "USE " + QuoteName(databaseName) + "; DECLARE @nNEW_EVENTLOGID int, @uACCESSORID uniqueidentifier; IF EXISTS (SELECT 1 FROM dbo.TBL_EVENTLOGTYPE WHERE EVENTLOGTYPEID = " + eventLogType + ") BEGIN SET @uACCESSORID = @uUSERID; EXEC dbo.PRC_ADD_EVENTLOG @nEVENTLOGTYPEID = " + eventLogType.ToString() + ", @nEVENTLOGID = @nNEW_EVENTLOGID OUTPUT, @cEVENTSOURCE = @cSOURCE, @uEVENTUSERID = @uACCESSORID ;END SELECT ISNULL(@nNEW_EVENTLOGID, 0) AS 'EVENTLOGID'; ";
			if (Conn !=null && Conn.State==ConnectionState.Closed) Conn.Open();
			System.Data.SqlClient.SqlCommand myCmd = Conn.CreateCommand();
			myCmd.CommandType = CommandType.Text;
			myCmd.CommandText = SqlNew;
			myCmd.Parameters.AddWithValue("@uUSERID", userId);
			myCmd.Parameters.AddWithValue("@cSOURCE", (object) eventSource ?? DBNull.Value);
			try{
				string value = myCmd.ExecuteScalar().ToString();
				eventLogId = Convert.ToInt32(value);
			}catch (SqlException sqlEx){
				string myst = sqlEx.Message.ToString();
				MessageBox.Show(myst, Globals.Resources.GetString("ErrorText"));
			}catch (Exception oh){
				MessageBox.Show(oh.Message, Globals.Resources.GetString("ErrorText"));
			}
			return eventLogId;
		}
		internal void AddEventLogDetail(string databaseName, int eventLogId, int statusNum, string details){
			if (!HasEventLog(databaseName)) return;
			string SqlNew = "USE " + QuoteName(databaseName) + "; EXEC dbo.PRC_ADD_EVENTLOGDETAIL @nEVENTLOGID = " + eventLogId + ", @nSTATUSNUM = " + statusNum + ", @cDETAILS = @cDETAILS;";
			if (Conn !=null && Conn.State==ConnectionState.Closed) Conn.Open();
			System.Data.SqlClient.SqlCommand myCmd = Conn.CreateCommand();
			myCmd.CommandType = CommandType.Text;
			myCmd.CommandText = SqlNew;
			myCmd.Parameters.AddWithValue("@cDETAILS", details ?? string.Empty);
			try{
				myCmd.ExecuteNonQuery();
			}catch (SqlException sqlEx){
				string myst = sqlEx.Message.ToString();
				MessageBox.Show(myst, Globals.Resources.GetString("ErrorText"));
			}catch (Exception oh){
				MessageBox.Show(oh.Message, Globals.Resources.GetString("ErrorText"));
			}
		}
		internal bool HasEventLog(string databaseName){
			string SqlNew = "USE " + QuoteName(databaseName) + "; IF EXISTS (SELECT 1 FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = 'TBL_EVENTLOGTYPE') SELECT 1 AS 'HAS_EVENTLOG' ELSE SELECT 0 AS 'HAS_EVENTLOG'";
			if (Conn !=null && Conn.State==ConnectionState.Closed) Conn.Open();
			bool hasEventLog = false;
			string value = string.Empty;
			System.Data.SqlClient.SqlCommand myCmd = Conn.CreateCommand();
			myCmd.CommandType = CommandType.Text;
			myCmd.CommandText = SqlNew;
			try{
				value = myCmd.ExecuteScalar().ToString();
				if (value == "0"){
					hasEventLog = false;
				}else{
					hasEventLog = true;
				}
			}catch (SqlException sqlEx){
				string myst = sqlEx.Message.ToString();
				MessageBox.Show(myst, Globals.Resources.GetString("ErrorText"));
			}catch (Exception oh){
				MessageBox.Show(oh.Message, Globals.Resources.GetString("ErrorText"));
			}
			return hasEventLog;
		}
		internal void KillConnections(string databaseName){
			string SqlNew = StringTable.Get("", 269299936) + databaseName.Replace("\"", "\"\"") + "\",@cACTIONCODE = 'KILL',@bKILLALLMINE = 1,@bDEBUG = 0;";
			System.Data.SqlClient.SqlCommand myCmd = Conn.CreateCommand();
			myCmd.CommandType = CommandType.Text;
			myCmd.CommandText = SqlNew;
			try{
				if (Conn !=null && Conn.State==ConnectionState.Closed) Conn.Open();
				myCmd.ExecuteNonQuery();
			}catch (SqlException sqlEx){
				string myst = sqlEx.Message.ToString();
				MessageBox.Show(myst, Globals.Resources.GetString("ErrorText"));
			}catch (Exception oh){
				MessageBox.Show(oh.Message, Globals.Resources.GetString("ErrorText"));
			}
		}
		internal void SetSingleUser(string databaseName){
			if (databaseName == "master") return;
			string SqlNew = "ALTER DATABASE " + QuoteName(databaseName) + " SET SINGLE_USER;";
			System.Data.SqlClient.SqlCommand myCmd = Conn.CreateCommand();
			myCmd.CommandType = CommandType.Text;
			myCmd.CommandText = SqlNew;
			try{
				myCmd.ExecuteNonQuery();
			}catch (SqlException sqlEx){
				string myst = sqlEx.Message.ToString();
				MessageBox.Show(myst, Globals.Resources.GetString("ErrorText"));
			}catch (Exception oh){
				MessageBox.Show(oh.Message, Globals.Resources.GetString("ErrorText"));
			}
		}
		internal void SetMultiUser(string databaseName){
			if (databaseName == "master") return;
			string SqlNew = "ALTER DATABASE " + QuoteName(databaseName) + " SET MULTI_USER;";
			System.Data.SqlClient.SqlCommand myCmd = Conn.CreateCommand();
			myCmd.CommandType = CommandType.Text;
			myCmd.CommandText = SqlNew;
			try{
				myCmd.ExecuteNonQuery();
			}catch (SqlException sqlEx){
				string myst = sqlEx.Message.ToString();
				MessageBox.Show(myst, Globals.Resources.GetString("ErrorText"));
			}catch (Exception oh){
				MessageBox.Show(oh.Message, Globals.Resources.GetString("ErrorText"));
			}
		}
		#endregion 
	}
}
