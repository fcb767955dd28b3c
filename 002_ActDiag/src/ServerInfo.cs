/*
 * Shows the local database instance's name, edition, version, collation and service account in
 * read-only text boxes. On Load, the boxes are filled from a ServerConfigInfo that is fetched once
 * by a stored procedure over a connection that is also built only when first needed. Building that
 * connection first opens a separate, unpooled connection to read a stored password, turns it into
 * a token and puts the token in the main connection string. Registry lookups under
 * HKEY_LOCAL_MACHINE supply the service account and the binary folder.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Data.SqlClient;
using System.Text;


namespace ActDiag
{
	/// <summary>
	/// Summary description for ServerInfo.
	/// </summary>
	public class ServerInfo : System.Windows.Forms.UserControl
	{
		private System.Windows.Forms.Label lblEdition;
		private System.Windows.Forms.Label lbl_ServerName;
		private System.Windows.Forms.TextBox text_ServerName;
		private System.Windows.Forms.TextBox text_SQLServerEdition;
		private System.Windows.Forms.TextBox text_ServerProductVersion;
		private System.Windows.Forms.Label lblProdVersion;
		private System.Windows.Forms.TextBox text_ServerCollation;
		private System.Windows.Forms.Label lblCollation;
		private System.Windows.Forms.TextBox text_SvcAcct;
		private System.Windows.Forms.Label lbl_SvcName;
		private SqlConnection sqlConnection;
		private DatabaseManager mDbManager;
		private ServerConfigInfo mServInfo;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Registry path and value names used by BinFolder and getSQLServerServiceAccountName.
		/// </summary>
		private static string KEY_NAME = @"Software\Microsoft\Microsoft SQL Server\ACT7\Setup";
		private static string KEY_VALUENAME = "SQLPath";
		private static string SERVICE_NAME = @"SYSTEM\CurrentControlSet\Services\MSSQL$ACT7";
		private static string SERVICE_VALUENAME = "ObjectName";
		public ServerInfo()
{
			InitializeComponent();
		}
		/// <summary>
		/// Created on first use; getConnection runs a query, so the first read of this property
		/// needs the instance to be reachable.
		/// </summary>
		internal SqlConnection Connection
{
			get
			{
				if (sqlConnection == null)
				{
					sqlConnection = getConnection();
				}
				return sqlConnection;
			}
		}
		/// <summary>
		/// Reuses the existing object when there is one, so the instance already passed to
		/// DatabaseManager keeps its identity; SqlConnection accepts a new ConnectionString only
		/// while closed.
		/// </summary>
		internal void ResetConnection(object sender, EventArgs e)
{
			if (sqlConnection != null)
			{	
				sqlConnection.ConnectionString = getConnection().ConnectionString;
			}
			else
			{
				sqlConnection = getConnection();
			}
		}
		/// <summary>
		/// Connects without the act credentials and with pooling off to read the act login's stored
		/// value; the finally block closes this connection even if the query throws.
		/// </summary>
		internal string GenerateToken()
{
			SqlConnection conn = new SqlConnection();
			string machine_name = SystemInformation.ComputerName;
			int timeOut = Constants.TIMEOUT;
			int commandTimeOut = Constants.COMMAND_TIMEOUT;
			conn.ConnectionString =
				"data source=" + machine_name + "\\ACT7;Connect Timeout=" + timeOut +
           ";Application Name=ACT!Diag;Pooling=false;";
			string sql = "select password from dbo.Login where username = 'act'";
			SqlCommand cmd = conn.CreateCommand();
			cmd.CommandType = CommandType.Text;
			cmd.CommandText = sql;
			cmd.CommandTimeout = commandTimeOut;
			conn.Open();
			object result;
			try
			{
				result = cmd.ExecuteScalar();
			}
			finally
			{
				conn.Close();
			}
			// If no row matches, ExecuteScalar returns null and this line throws, which stops
			// connection setup.
			string token = result.ToString();
			byte[] key;
			string payload = token;
			int length = 0;
			// The stored value becomes a key through SecureDES.CreateKey, and the length it
			// reports is not used. The token returned is the output of Encrypt called with that
			// key.
			key = SecureDES.CreateKey(payload, out length);
			SecureString str = new SecureString();
			string token_enc = str.Encrypt(key);
			return token_enc;
		}
		/// <summary>
		/// Every call runs GenerateToken, so each new connection object costs one extra round trip
		/// to the server; Max Pool Size=2 caps pooled connections for this string at two.
		/// </summary>
		private SqlConnection getConnection()
{
			SqlConnection conn = new SqlConnection();
			string machine_name = SystemInformation.ComputerName;
			string tk = GenerateToken();
			int timeOut = Constants.TIMEOUT;
			conn.ConnectionString =
				"user id=act;password=" + tk + ";data source=" + machine_name + "\\ACT7;Connect Timeout=" + timeOut +
				";Application Name=ACT!Diag;Max Pool Size=2;";
			return conn;
		}
		/// <summary>
		/// Built once from Connection, so it works over the same SqlConnection instance as this
		/// control.
		/// </summary>
		public DatabaseManager DbManager
{
			get
			{
				if (mDbManager == null)
				{
					mDbManager = new DatabaseManager(Connection);
				}
				return mDbManager;
			}
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
{
			this.lblEdition = new System.Windows.Forms.Label();
			this.text_SQLServerEdition = new System.Windows.Forms.TextBox();
			this.text_ServerProductVersion = new System.Windows.Forms.TextBox();
			this.lblProdVersion = new System.Windows.Forms.Label();
			this.text_ServerName = new System.Windows.Forms.TextBox();
			this.text_ServerCollation = new System.Windows.Forms.TextBox();
			this.text_SvcAcct = new System.Windows.Forms.TextBox();
			this.lblCollation = new System.Windows.Forms.Label();
			this.lbl_SvcName = new System.Windows.Forms.Label();
			this.lbl_ServerName = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// lblEdition
			// 
			this.lblEdition.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblEdition.Location = new System.Drawing.Point(8, 66);
			this.lblEdition.Name = "label3";
			this.lblEdition.Size = new System.Drawing.Size(128, 16);
			this.lblEdition.TabIndex = 11;
			this.lblEdition.Text = "Server Edition:";
			this.lblEdition.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// text_SQLServerEdition
			// 
			this.text_SQLServerEdition.AutoSize = false;
			this.text_SQLServerEdition.BackColor = System.Drawing.SystemColors.ControlLight;
			this.text_SQLServerEdition.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.text_SQLServerEdition.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.text_SQLServerEdition.ForeColor = System.Drawing.SystemColors.ControlText;
			this.text_SQLServerEdition.Location = new System.Drawing.Point(144, 66);
			this.text_SQLServerEdition.Name = "text_SQLServerEdition";
			this.text_SQLServerEdition.Name = "textSQLServerEdition";
			this.text_SQLServerEdition.ReadOnly = true;
			this.text_SQLServerEdition.Size = new System.Drawing.Size(408, 20);
			this.text_SQLServerEdition.TabIndex = 6;
			this.text_SQLServerEdition.TabStop = false;
			this.text_SQLServerEdition.Text = "textSQLServerEdition";
			// 
			// text_ServerProductVersion
			// 
			this.text_ServerProductVersion.AutoSize = false;
			this.text_ServerProductVersion.BackColor = System.Drawing.SystemColors.ControlLight;
			this.text_ServerProductVersion.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.text_ServerProductVersion.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.text_ServerProductVersion.ForeColor = System.Drawing.SystemColors.ControlText;
			this.text_ServerProductVersion.Location = new System.Drawing.Point(144, 97);
			this.text_ServerProductVersion.Name = "textServerProductVersion";
			this.text_ServerProductVersion.ReadOnly = true;
			this.text_ServerProductVersion.Size = new System.Drawing.Size(408, 20);
			this.text_ServerProductVersion.TabIndex = 8;
			this.text_ServerProductVersion.TabStop = false;
			this.text_ServerProductVersion.Text = "textServerProductVersion";
			// 
			// lblProdVersion
			// 
			this.lblProdVersion.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblProdVersion.Location = new System.Drawing.Point(8, 97);
			this.lblProdVersion.Name = "label2";
			this.lblProdVersion.Size = new System.Drawing.Size(128, 16);
			this.lblProdVersion.TabIndex = 10;
			this.lblProdVersion.Text = "Server Version:";
			this.lblProdVersion.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// text_ServerName
			// 
			this.text_ServerName.AutoSize = false;
			this.text_ServerName.BackColor = System.Drawing.SystemColors.ControlLight;
			this.text_ServerName.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.text_ServerName.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.text_ServerName.ForeColor = System.Drawing.SystemColors.ControlText;
			this.text_ServerName.Location = new System.Drawing.Point(144, 35);
			this.text_ServerName.Name = "textServerName";
			this.text_ServerName.ReadOnly = true;
			this.text_ServerName.Size = new System.Drawing.Size(408, 20);
			this.text_ServerName.TabIndex = 7;
			this.text_ServerName.TabStop = false;
			this.text_ServerName.Text = "textServerName";
			// 
			// text_ServerCollation
			// 
			this.text_ServerCollation.AutoSize = false;
			this.text_ServerCollation.BackColor = System.Drawing.SystemColors.ControlLight;
			this.text_ServerCollation.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.text_ServerCollation.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.text_ServerCollation.ForeColor = System.Drawing.SystemColors.ControlText;
			this.text_ServerCollation.Location = new System.Drawing.Point(144, 128);
			this.text_ServerCollation.Name = "textServerCollation";
			this.text_ServerCollation.ReadOnly = true;
			this.text_ServerCollation.Size = new System.Drawing.Size(408, 20);
			this.text_ServerCollation.TabIndex = 12;
			this.text_ServerCollation.TabStop = false;
			this.text_ServerCollation.Text = "textServerCollation";
			// 
			// text_SvcAcct
			// 
			this.text_SvcAcct.AutoSize = false;
			this.text_SvcAcct.BackColor = System.Drawing.SystemColors.ControlLight;
			this.text_SvcAcct.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.text_SvcAcct.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.text_SvcAcct.ForeColor = System.Drawing.SystemColors.ControlText;
			this.text_SvcAcct.Location = new System.Drawing.Point(144, 160);
			this.text_SvcAcct.Name = "textServiceAccount";
			this.text_SvcAcct.ReadOnly = true;
			this.text_SvcAcct.Size = new System.Drawing.Size(408, 20);
			this.text_SvcAcct.TabIndex = 14;
			this.text_SvcAcct.TabStop = false;
			this.text_SvcAcct.Text = "textServiceAccount";
			// 
			// lblCollation
			// 
			this.lblCollation.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblCollation.Location = new System.Drawing.Point(8, 128);
			this.lblCollation.Name = "labelServerCollation";
			this.lblCollation.Size = new System.Drawing.Size(128, 16);
			this.lblCollation.TabIndex = 13;
			this.lblCollation.Text = "Server Collation:";
			this.lblCollation.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lbl_SvcName
			// 
			this.lbl_SvcName.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lbl_SvcName.Location = new System.Drawing.Point(8, 160);
			this.lbl_SvcName.Name = "labelServiceAccount";
			this.lbl_SvcName.Size = new System.Drawing.Size(128, 16);
			this.lbl_SvcName.TabIndex = 15;
			this.lbl_SvcName.Text = "Service Account:";
			this.lbl_SvcName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lbl_ServerName
			// 
			this.lbl_ServerName.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lbl_ServerName.Location = new System.Drawing.Point(8, 35);
			this.lbl_ServerName.Name = "label1";
			this.lbl_ServerName.Size = new System.Drawing.Size(128, 16);
			this.lbl_ServerName.TabIndex = 9;
			this.lbl_ServerName.Text = "Server Name:";
			this.lbl_ServerName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// ServerInfo
			// 
			this.AutoScroll = true;
			this.Controls.Add(this.text_SvcAcct);
			this.Controls.Add(this.lbl_SvcName);
			this.Controls.Add(this.text_ServerCollation);
			this.Controls.Add(this.lblCollation);
			this.Controls.Add(this.lblEdition);
			this.Controls.Add(this.lbl_ServerName);
			this.Controls.Add(this.text_ServerName);
			this.Controls.Add(this.text_SQLServerEdition);
			this.Controls.Add(this.text_ServerProductVersion);
			this.Controls.Add(this.lblProdVersion);
			this.Name = "ServerInfo";
			this.Size = new System.Drawing.Size(560, 376);
			this.Load += new System.EventHandler(this.ServerInfo_Load);
			this.ResumeLayout(false);
		}
		#endregion
		public string ServerName
{
			get
			{
				return this.ServerConfig.ServerName;
			}
		}
		public string ServerProductVersion
{
			get
			{
				return this.ServerConfig.ProductVersion;
			}				
		}
		public String ServerEdition
{
			get
			{
				return this.ServerConfig.Edition;
			}
		}
		public string ServiceName
{
			get
			{
				return this.ServerConfig.ServiceName;
			}
		}
		public String ServerCollation
{
			get
			{
				return this.ServerConfig.ServerCollation;
			}
		}
		/// <summary>
		/// Runs from Load; the first ServerConfig read runs the stored procedure, and later reads
		/// reuse the cached result.
		/// </summary>
		private void loadServerConfig()
{
			this.text_ServerName.Text = this.ServerConfig.ServerName;
			this.text_ServerProductVersion.Text = this.ServerConfig.ProductVersion;
			this.text_SQLServerEdition.Text = this.ServerConfig.Edition;
			this.text_ServerCollation.Text = this.ServerConfig.ServerCollation;
			this.text_SvcAcct.Text = getSQLServerServiceAccountName();
		}
		/// <summary>
		/// Returns null when the key or value is missing; otherwise appends the folder name, e.g. a
		/// stored "C:\SQL" gives "C:\SQL\binn".
		/// </summary>
		internal string BinFolder()
{
			RegistryKey baseKey = Registry.LocalMachine;
			using (RegistryKey sk1 = baseKey.OpenSubKey(KEY_NAME))
			{
				object os = (sk1 != null) ? sk1.GetValue(KEY_VALUENAME) : null;
				string result = (os != null) ? os.ToString() : null;
				if (result != null)
					result += "\\binn";
				return result;
			}
		}
		/// <summary>
		/// Returns null when the service key or its value is absent, which leaves the text box
		/// empty.
		/// </summary>
		internal string getSQLServerServiceAccountName()
{
			RegistryKey root = Registry.LocalMachine;
			using (RegistryKey sk1 = root.OpenSubKey(SERVICE_NAME))
			{
				object os = (sk1 != null) ? sk1.GetValue(SERVICE_VALUENAME) : null;
				string result = (os != null) ? os.ToString() : null;
				return result;
			}
		}
		private string getServerLocation()
{
			SqlCommand cmd = Connection.CreateCommand();
			cmd.CommandType = CommandType.Text;
			// isnull(max(...)) yields an empty string instead of null when no row has a non-empty
			// path, and max picks a single path when several exist.
			string strCmd = @"select isnull(max(path),'') as path from setup where path <> ''";
			cmd.CommandText = strCmd;
			string path = cmd.ExecuteScalar().ToString();
			return path;
		}
		/// <summary>
		/// If several rows come back, the last one wins. On any error the user sees a message box
		/// and gets back whatever fields were already filled; the extra Close in finally is
		/// harmless on a closed connection.
		/// </summary>
		private ServerConfigInfo getSQLServerConfig()
{
			SqlCommand cmd = Connection.CreateCommand();
			cmd.CommandType = CommandType.Text;
			string strCmd = @"exec dbo.GetServerConfigInfo";
			cmd.CommandText = strCmd;			
			ServerConfigInfo info = new ServerConfigInfo();
			try
			{
				Connection.Open();
				SqlDataReader reader = cmd.ExecuteReader();
				while (reader.Read())
				{
					info.ServerName = reader.GetString(0);
					info.Edition = reader.GetString(1);
					info.ProductVersion = reader.GetString(2);
					info.ServerCollation = reader.GetString(3);
				}
				Connection.Close();
			}
			catch (Exception ex)
			{
				Console.WriteLine(ex);
				MessageBox.Show(ex.Message, "ACT! Diagnostics", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			finally
			{
				Connection.Close();
			}
			return info;
		}
		private void ServerInfo_Load(object sender, System.EventArgs e)
{
			loadServerConfig();
		}
		/// <summary>
		/// Cached after the first fetch, including a partial result from a failed fetch, so a
		/// failed fetch is not retried for the life of this control.
		/// </summary>
		private ServerConfigInfo ServerConfig
{
			get
			{
				if (mServInfo == null)
				{
					mServInfo = getSQLServerConfig();
				}
				return mServInfo;
			}
		}
	}
}
