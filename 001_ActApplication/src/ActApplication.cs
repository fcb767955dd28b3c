using System;
using System.Drawing;
using System.IO;
using System.Resources;
using System.Windows.Forms;

using Act.Shared.Utilities;

namespace Act.UI
{
    /// <summary>The main window of the application.</summary>
    public class ActApplication : Form
    {
        /// Sent (WM_APP + 1) by a second instance once it has written its arguments to DevCache.
        public const int WM_SHARED_COMMAND_LINE_INFO_READY = 0x8001;

        /// Set by -nooffice: the application leaves Office alone.
        public static bool NoOffice;

        /// Set once the user was locked out of the database; faults are then shown as network problems.
        public static bool WasLockedOut;

        internal static ActApplication Current;

        private static ResourceManager resources = new ResourceManager("Act.Application.Act", typeof(ActApplication).Assembly);
        private IDisposable splash;
        private FileStream file;

        public ActApplication(IDisposable splash)
        {
            this.splash = splash;
            Text = "ACT!";
            ClientSize = new Size(800, 600);
            Current = this;
        }

        public ActApplication(IDisposable splash, string[] args) : this(splash)
        {
            OpenFile(args);
        }

        /// Opens the first argument that names an existing file, and shows its path in the title.
        private void OpenFile(string[] args)
        {
            foreach (string arg in args)
            {
                if (File.Exists(arg))
                {
                    FileStream opened = new FileStream(arg, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    if (file != null)
                    {
                        file.Close();
                    }
                    file = opened;
                    Text = "ACT! - " + file.Name;
                    return;
                }
            }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            if (splash != null)
            {
                splash.Dispose();
                splash = null;
            }
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_SHARED_COMMAND_LINE_INFO_READY)
            {
                OpenFile((string[])new DevCache().ReadObject("ACT! Command Line Info"));
            }
            base.WndProc(ref m);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && file != null)
            {
                file.Close();
            }
            base.Dispose(disposing);
        }

        public static void ShowExceptionMessage(Exception e)
        {
            MessageBox.Show(string.Format(resources.GetString("ExceptionMessage"), e.Message), "ACT!", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static void ShowGeneralNetworkProblemsException()
        {
            MessageBox.Show(resources.GetString("GeneralNetworkProblems"), "ACT!", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
