/*
 * Shows network settings for the SQL Server instance stored under the ACT7 registry key, read from
 * the local machine, and lets the user start external tools that change them. The constructor
 * fills the two explanatory text boxes and then calls RefreshSettings. RefreshSettings reads the
 * TCP port, hide flag, dynamic-port value and server protocol list through four registry helpers
 * and writes the results into labels. Three button handlers ask for confirmation, start an
 * external program and block until it exits. A fourth shows a modal dialog and then reruns
 * RefreshSettings. Only the password reset raises Completed and closes the object passed to the
 * constructor.
 */
namespace ActDiag
{
    using System;
    using System.Collections;
    using System.ComponentModel;
    using System.Data;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using System.Text;
    using System.Windows.Forms;
    using Microsoft.Win32;

    public partial class SqlSettingsControl : UserControl
    {
        private Button button1;
        private TextBox textBox2;
        /// <summary>
        /// Set from the constructor argument; its Close is called after a password reset completes.
        /// </summary>
        private ԇ ڗ;
        private Label label1;
        private Label label2;
        private Label label3;
        private TextBox textBox1;
        private Button button2;
        private Label label4;
        private Label label5;
        private Label label6;
        private Label label7;
        private Button button3;
        private TextBox textBox3;
        /// <summary>
        /// Backing delegate for Completed; it stays null while no handler is attached.
        /// </summary>
        private EventHandler fp;
        private Container components = null;

        /// <summary>
        /// InitializeComponent must create the controls before their texts are set and before
        /// RefreshSettings writes registry results into them.
        /// </summary>
        public SqlSettingsControl(ԇ formACTDiag)
        {
            this.InitializeComponent();
            this.ڗ = formACTDiag;
            this.textBox2.Text = Globals.Resources.GetString("ResetSQLPassword");
            this.textBox3.Text = Globals.Resources.GetString("ExplainTcpPorts");
            this.RefreshSettings();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void Control_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The accessors are Synchronized, so adding and removing a handler lock on this instance
        /// and cannot interleave.
        /// </summary>
        public event EventHandler Completed
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.fp = (EventHandler)Delegate.Combine(this.fp, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.fp = (EventHandler)Delegate.Remove(this.fp, value);
            }
        }

        /// <summary>
        /// Invokes every attached handler with this control as sender; it does nothing when no
        /// handler is attached.
        /// </summary>
        protected void OnCompleted(EventArgs e)
        {
            if (this.fp != null)
            {
                this.fp(this, e);
            }
        }

        /// <summary>
        /// After confirmation, runs SecurityCmdLnApp.exe without a window and waits for it. Once
        /// the process exits it reports success, raises Completed and closes ڗ, whatever exit code
        /// the tool returned.
        /// </summary>
        private void ResetPasswordButton_Click(object sender, EventArgs e)
        {
            string caption = Globals.Resources.GetString("ResetSQLPassword");
            // MessageBox.Show takes the body text first, so the string held in caption is the
            // message body and ResetSQLPasswordText is the title; choosing No leaves everything
            // unchanged.
            if (MessageBox.Show(caption, Globals.Resources.GetString("ResetSQLPasswordText"), MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.No)
            {
                return;
            }
            // 2 and 5 are the Win32 file-not-found and access-denied error codes, which are
            // compared with NativeErrorCode below.
            int num = 2;
            int num2 = 5;
            try
            {
                string fileName = "SecurityCmdLnApp.exe";
                using (Process process = new Process())
                {
                    process.StartInfo.FileName = fileName;
                    process.StartInfo.CreateNoWindow = true;
                    // With UseShellExecute false, the bare file name is found by the
                    // process-creation search rather than the shell, and CreateNoWindow takes
                    // effect only in this mode.
                    process.StartInfo.UseShellExecute = false;
                    process.Start();
                    // Blocks the UI thread until the tool exits.
                    process.WaitForExit();
                }
                MessageBox.Show(Globals.Resources.GetString("CompletedResetSQLPassword"), Globals.Resources.GetString("ResetSQLPasswordText"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                // Completed handlers run before ڗ.Close is called.
                this.OnCompleted(EventArgs.Empty);
                this.ڗ.Close();
            }
            catch (Win32Exception exception)
            {
                Console.WriteLine(exception.Message);
                // For example, a missing exe gives NativeErrorCode 2 and the file-not-found text;
                // this branch's message box has no title or icon, unlike the other two.
                if (exception.NativeErrorCode == num)
                {
                    MessageBox.Show(exception.Message + Globals.Resources.GetString("SecurityCmdLnAppFileNotFound"));
                }
                else if (exception.NativeErrorCode == num2)
                {
                    MessageBox.Show(exception.Message + Globals.Resources.GetString("SecurityCmdLnAppFilePermissionDenied"), Globals.Resources.GetString("ResetSQLPasswordText"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
                else
                {
                    MessageBox.Show(exception.Message + Globals.Resources.GetString("ResetSQLPasswordError"), Globals.Resources.GetString("ResetSQLPasswordText"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
            catch (Exception exception2)
            {
                Console.WriteLine(exception2.Message);
                MessageBox.Show(exception2.Message + Globals.Resources.GetString("ResetSQLPasswordError"), Globals.Resources.GetString("ResetSQLPasswordText"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Rereads all four registry values and rewrites the labels; it runs at construction and
        /// again after the TCP dialog closes. label3 ends with the static or dynamic text because
        /// that assignment comes last.
        /// </summary>
        private void RefreshSettings()
        {
            this.textBox1.Text = this.GetTcpPort();
            if (this.IsTcpHidden())
            {
                this.label5.Text = this.label3.Text = Globals.Resources.GetString("Yes");
            }
            else
            {
                this.label5.Text = this.label3.Text = Globals.Resources.GetString("No");
            }
            if (this.HasServerProtocols())
            {
                this.label6.Text = Globals.Resources.GetString("EnabledText");
            }
            else
            {
                this.label6.Text = Globals.Resources.GetString("DisabledText");
            }
            string dynamicPorts = this.GetTcpDynamicPorts();
            // A null TcpDynamicPorts (value absent) or an empty one means a static port; any other
            // text counts as dynamic.
            if ((dynamicPorts == null) || (dynamicPorts == string.Empty))
            {
                this.label3.Text = Globals.Resources.GetString("TcpPortIsStatic");
                return;
            }
            this.label3.Text = Globals.Resources.GetString("TcpPortIsDynamic");
        }

        /// <summary>
        /// Expects both the Tcp key and its TcpPort value to exist. If either is missing, the null
        /// result is dereferenced and a NullReferenceException leaves this method, and through
        /// RefreshSettings the constructor.
        /// </summary>
        private string GetTcpPort()
        {
            RegistryKey localMachine = Registry.LocalMachine;
            using (RegistryKey subKey = localMachine.OpenSubKey(TcpPortKeyPath))
            {
                return subKey.GetValue(TcpPortValueName).ToString();
            }
        }

        /// <summary>
        /// A missing value gives null, as a static port may be set without one.
        /// </summary>
        private string GetTcpDynamicPorts()
        {
            RegistryKey localMachine = Registry.LocalMachine;
            using (RegistryKey subKey = localMachine.OpenSubKey(TcpDynamicPortsKeyPath))
            {
                object value = subKey.GetValue(TcpDynamicPortsValueName);
                return (value == null) ? null : value.ToString();
            }
        }

        /// <summary>
        /// Returns true only when TcpHideFlag parses as a nonzero integer, so "1" gives true. A
        /// missing key or value, non-numeric text or "0" gives false, because any exception is
        /// swallowed and i stays 0.
        /// </summary>
        private bool IsTcpHidden()
        {
            RegistryKey localMachine = Registry.LocalMachine;
            using (RegistryKey subKey = localMachine.OpenSubKey(TcpHideFlagKeyPath))
            {
                int i = 0;
                try
                {
                    i = int.Parse(subKey.GetValue(TcpHideFlagValueName).ToString());
                }
                catch (Exception)
                {
                }
                return (i != 0);
            }
        }

        /// <summary>
        /// ProtocolList must be a multi-string value, which reads as string[]. A missing value (the
        /// ArrayList constructor receives null) or a value of another type throws inside the try
        /// and leaves list null, so the result is false. An empty list also gives false.
        /// </summary>
        private bool HasServerProtocols()
        {
            RegistryKey localMachine = Registry.LocalMachine;
            using (RegistryKey subKey = localMachine.OpenSubKey(SuperSocketNetLibKeyPath))
            {
                ArrayList list = null;
                try
                {
                    list = new ArrayList((string[])subKey.GetValue("ProtocolList"));
                }
                catch (Exception)
                {
                }
                return ((list != null) && (list.Count > 0));
            }
        }

        /// <summary>
        /// Shows a new ԁ modally through ShowDialog, then rereads the registry so the labels show
        /// any change made while it was open.
        /// </summary>
        private void ConfigureTcpButton_Click(object sender, EventArgs e)
        {
            new ԁ().ShowDialog();
            this.RefreshSettings();
        }

        /// <summary>
        /// After OK, runs cliconfg.exe in a visible window and waits for it; unlike the password
        /// reset, this raises nothing and does not close ڗ.
        /// </summary>
        private void ClientProtocolsButton_Click(object sender, EventArgs e)
        {
            string caption = Globals.Resources.GetString("ConfigClientProtocolsText");
            if (MessageBox.Show(caption, Globals.Resources.GetString("ConfigClientProtocols"), MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) == DialogResult.Cancel)
            {
                return;
            }
            int num = 2;
            int num2 = 5;
            // The wait cursor is set before Start so it shows during the blocking wait; finally
            // restores the default cursor even when starting fails.
            Cursor.Current = Cursors.WaitCursor;
            // The Process is created outside the try so finally can dispose it; exception types
            // other than Win32Exception still reach the caller after finally runs.
            Process process = new Process();
            try
            {
                process.StartInfo.FileName = "cliconfg.exe";
                process.StartInfo.CreateNoWindow = false;
                process.StartInfo.UseShellExecute = false;
                process.Start();
                process.WaitForExit();
            }
            catch (Win32Exception exception)
            {
                Console.WriteLine(exception.Message);
                if (exception.NativeErrorCode == num)
                {
                    MessageBox.Show(exception.Message + Globals.Resources.GetString("SQLClientConfigCmdFileNotFound"));
                }
                else
                {
                    if (exception.NativeErrorCode == num2)
                    {
                        string text2 = exception.Message + Globals.Resources.GetString("SQLClientConfigCmdPermission");
                        MessageBox.Show(text2);
                    }
                    else
                    {
                        // Any other Win32 error shows only the system message text.
                        MessageBox.Show(exception.Message.ToString());
                    }
                }
            }
            finally
            {
                process.Dispose();
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Follows the same flow as ClientProtocolsButton_Click, but for svrnetcn.exe and with the
        /// server-side resource texts.
        /// </summary>
        private void ServerProtocolsButton_Click(object sender, EventArgs e)
        {
            string caption = Globals.Resources.GetString("ConfigSQLProtocolsText");
            if (MessageBox.Show(caption, Globals.Resources.GetString("ConfigSQLProtocols"), MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) == DialogResult.Cancel)
            {
                return;
            }
            int num = 2;
            int num2 = 5;
            Cursor current = Cursors.WaitCursor;
            Cursor.Current = current;
            Process process = new Process();
            try
            {
                process.StartInfo.FileName = "svrnetcn.exe";
                process.StartInfo.CreateNoWindow = false;
                process.StartInfo.UseShellExecute = false;
                process.Start();
                process.WaitForExit();
            }
            catch (Win32Exception exception)
            {
                Console.WriteLine(exception.Message);
                if (exception.NativeErrorCode == num)
                {
                    MessageBox.Show(exception.Message + Globals.Resources.GetString("SQLConfigCmdFileNotFound"));
                }
                else if (exception.NativeErrorCode == num2)
                {
                    MessageBox.Show(exception.Message + Globals.Resources.GetString("SQLConfigCmdPermission"));
                }
                else
                {
                    MessageBox.Show(exception.Message.ToString());
                }
            }
            finally
            {
                process.Dispose();
                Cursor.Current = Cursors.Default;
            }
        }

        /// <summary>
        /// Internal, so it is visible across the assembly. The three Tcp paths name the same key,
        /// so TcpPort, TcpDynamicPorts and TcpHideFlag all come from one subkey.
        /// </summary>
        internal static string TcpPortKeyPath = "SOFTWARE\\Microsoft\\Microsoft SQL Server\\ACT7\\MSSQLServer\\SuperSocketNetLib\\Tcp";
        private static string TcpPortValueName = "TcpPort";
        private static string TcpDynamicPortsKeyPath = "SOFTWARE\\Microsoft\\Microsoft SQL Server\\ACT7\\MSSQLServer\\SuperSocketNetLib\\Tcp";
        private static string TcpDynamicPortsValueName = "TcpDynamicPorts";
        private static string TcpHideFlagKeyPath = "SOFTWARE\\Microsoft\\Microsoft SQL Server\\ACT7\\MSSQLServer\\SuperSocketNetLib\\Tcp";
        private static string TcpHideFlagValueName = "TcpHideFlag";
        /// <summary>
        /// Parent of the Tcp key; HasServerProtocols reads ProtocolList from here.
        /// </summary>
        private static string SuperSocketNetLibKeyPath = "SOFTWARE\\Microsoft\\Microsoft SQL Server\\ACT7\\MSSQLServer\\SuperSocketNetLib";
    }
}
