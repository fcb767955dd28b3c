namespace ActDiag
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using Microsoft.Win32;

    /// <summary>
    /// The Configure TCP dialog: a static port or dynamic ports, and whether the server hides from
    /// the network, saved to the instance's SuperSocketNetLib\Tcp values that SqlSettingsControl
    /// reads. Static: TcpPort is the port and TcpDynamicPorts is empty; dynamic: TcpDynamicPorts is
    /// "0" and TcpPort keeps its port. TcpHideFlag is 1 or 0.
    /// </summary>
    internal class ԁ : Form
    {
        internal RadioButton staticPort = new RadioButton();
        internal RadioButton dynamicPorts = new RadioButton();
        internal TextBox port = new TextBox();
        internal CheckBox hide = new CheckBox();
        internal Button ok = new Button();
        private Button cancel = new Button();

        public ԁ()
        {
            this.Text = "Configure TCP";
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = this.MinimizeBox = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ClientSize = new Size(300, 150);
            this.staticPort.Text = "Static port:";
            this.staticPort.SetBounds(12, 12, 110, 24);
            this.port.SetBounds(128, 12, 80, 24);
            this.dynamicPorts.Text = "Dynamic ports";
            this.dynamicPorts.SetBounds(12, 42, 200, 24);
            this.hide.Text = "Hide the server";
            this.hide.SetBounds(12, 72, 200, 24);
            this.ok.Text = "OK";
            this.ok.SetBounds(124, 112, 80, 26);
            this.cancel.Text = "Cancel";
            this.cancel.SetBounds(210, 112, 80, 26);
            this.cancel.DialogResult = DialogResult.Cancel;
            this.staticPort.CheckedChanged += delegate { this.port.Enabled = this.staticPort.Checked; };
            this.ok.Click += new EventHandler(this.OK_Click);
            this.AcceptButton = this.ok;
            this.CancelButton = this.cancel;
            this.Controls.AddRange(new Control[] { this.staticPort, this.port, this.dynamicPorts, this.hide, this.ok, this.cancel });
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(SqlSettingsControl.TcpPortKeyPath))
            {
                object dynamic = (key == null) ? null : key.GetValue("TcpDynamicPorts");
                this.port.Text = (key == null) ? string.Empty : Convert.ToString(key.GetValue("TcpPort"));
                this.staticPort.Checked = string.IsNullOrEmpty(Convert.ToString(dynamic));
                this.dynamicPorts.Checked = !this.staticPort.Checked;
                int flag;
                this.hide.Checked = int.TryParse((key == null) ? null : Convert.ToString(key.GetValue("TcpHideFlag")), out flag) && flag != 0;
            }
        }

        private void OK_Click(object sender, EventArgs e)
        {
            int number;
            if (this.staticPort.Checked && !(int.TryParse(this.port.Text, out number) && number > 0 && number < 65536))
            {
                MessageBox.Show("Enter a port number from 1 to 65535.", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(SqlSettingsControl.TcpPortKeyPath))
            {
                if (this.staticPort.Checked)
                {
                    key.SetValue("TcpPort", this.port.Text.Trim());
                }
                key.SetValue("TcpDynamicPorts", this.staticPort.Checked ? string.Empty : "0");
                key.SetValue("TcpHideFlag", this.hide.Checked ? 1 : 0, RegistryValueKind.DWord);
            }
            this.DialogResult = DialogResult.OK;
        }
    }
}
