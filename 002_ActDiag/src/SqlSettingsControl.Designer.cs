namespace ActDiag
{
    using System.Drawing;
    using System.Windows.Forms;

    public partial class SqlSettingsControl
    {
        private Button button4;

        /// <summary>
        /// textBox1 shows the TCP port, label3 static or dynamic, label5 the hide flag and label6
        /// the server protocols; textBox3 and textBox2 explain the TCP and password buttons.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.textBox3 = new System.Windows.Forms.TextBox();
            this.button2 = new System.Windows.Forms.Button();
            this.button3 = new System.Windows.Forms.Button();
            this.button4 = new System.Windows.Forms.Button();
            this.textBox2 = new System.Windows.Forms.TextBox();
            this.button1 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            this.label1.Location = new System.Drawing.Point(8, 16);
            this.label1.Size = new System.Drawing.Size(128, 20);
            this.label1.Text = "TCP Port:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.textBox1.Location = new System.Drawing.Point(144, 16);
            this.textBox1.Name = "textBox1";
            this.textBox1.ReadOnly = true;
            this.textBox1.Size = new System.Drawing.Size(100, 20);
            this.label2.Location = new System.Drawing.Point(8, 44);
            this.label2.Size = new System.Drawing.Size(128, 20);
            this.label2.Text = "TCP Port Type:";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.label3.Location = new System.Drawing.Point(144, 44);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(400, 20);
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.label4.Location = new System.Drawing.Point(8, 72);
            this.label4.Size = new System.Drawing.Size(128, 20);
            this.label4.Text = "Hide Server:";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.label5.Location = new System.Drawing.Point(144, 72);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(400, 20);
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.label7.Location = new System.Drawing.Point(8, 100);
            this.label7.Size = new System.Drawing.Size(128, 20);
            this.label7.Text = "Server Protocols:";
            this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.label6.Location = new System.Drawing.Point(144, 100);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(400, 20);
            this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.textBox3.Location = new System.Drawing.Point(8, 132);
            this.textBox3.Multiline = true;
            this.textBox3.ReadOnly = true;
            this.textBox3.Size = new System.Drawing.Size(380, 64);
            this.button2.Location = new System.Drawing.Point(400, 132);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(150, 24);
            this.button2.Text = "Configure TCP...";
            this.button2.Click += new System.EventHandler(this.ConfigureTcpButton_Click);
            this.button3.Location = new System.Drawing.Point(8, 208);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(150, 24);
            this.button3.Text = "Client Protocols...";
            this.button3.Click += new System.EventHandler(this.ClientProtocolsButton_Click);
            this.button4.Location = new System.Drawing.Point(166, 208);
            this.button4.Name = "button4";
            this.button4.Size = new System.Drawing.Size(150, 24);
            this.button4.Text = "Server Protocols...";
            this.button4.Click += new System.EventHandler(this.ServerProtocolsButton_Click);
            this.textBox2.Location = new System.Drawing.Point(8, 244);
            this.textBox2.Multiline = true;
            this.textBox2.ReadOnly = true;
            this.textBox2.Size = new System.Drawing.Size(380, 64);
            this.button1.Location = new System.Drawing.Point(400, 244);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(150, 24);
            this.button1.Text = "Reset SQL Password";
            this.button1.Click += new System.EventHandler(this.ResetPasswordButton_Click);
            this.AutoScroll = true;
            this.Controls.AddRange(new Control[] { this.label1, this.textBox1, this.label2, this.label3, this.label4, this.label5, this.label7, this.label6, this.textBox3, this.button2, this.button3, this.button4, this.textBox2, this.button1 });
            this.Name = "SqlSettingsControl";
            this.Size = new System.Drawing.Size(560, 376);
            this.Click += new System.EventHandler(this.Control_Click);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
