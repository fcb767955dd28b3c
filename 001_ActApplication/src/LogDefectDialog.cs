using System;
using System.Configuration;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

namespace Act.Shared.Diagnostics.DefectLogger
{
    /// <summary>Asks the user what happened and sends the fault's log, with the build version, to the error-log service.</summary>
    public class LogDefectDialog : Form
    {
        public Exception DefectException;
        public string BuildVersion;

        private TextBox description = new TextBox();

        public LogDefectDialog()
        {
            ResourceManager rm = new ResourceManager("Act.Application.Act", typeof(LogDefectDialog).Assembly);
            Label label = new Label();
            Button send = new Button();
            Button cancel = new Button();
            Text = rm.GetString("LogDefectCaption");
            ClientSize = new Size(400, 240);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            label.Text = rm.GetString("LogDefectText");
            label.SetBounds(12, 12, 376, 40);
            description.Multiline = true;
            description.SetBounds(12, 56, 376, 136);
            send.Text = rm.GetString("LogDefectSend");
            send.SetBounds(232, 204, 75, 24);
            send.Click += new EventHandler(Send_Click);
            cancel.Text = rm.GetString("LogDefectCancel");
            cancel.SetBounds(313, 204, 75, 24);
            cancel.DialogResult = DialogResult.Cancel;
            Controls.AddRange(new Control[] { label, description, send, cancel });
            AcceptButton = send;
            CancelButton = cancel;
        }

        /// The service's address is the ErrorLogServiceUrl setting.
        private void Send_Click(object sender, EventArgs e)
        {
            // Read before the client is made: under Mono, System.Web.Services then hides the settings.
            string url = ConfigurationManager.AppSettings["ErrorLogServiceUrl"];
            ErrorLogService service = new ErrorLogService();
            service.Url = url;
            service.LogError("Build " + BuildVersion + Environment.NewLine + description.Text + Environment.NewLine + DefectException);
            DialogResult = DialogResult.OK;
        }
    }
}
