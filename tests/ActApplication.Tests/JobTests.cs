using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Threading;
using System.Windows.Forms;

using Act.Shared.Diagnostics.DefectLogger;
using Xunit;

namespace ActApplication.Tests
{
    /// Each job of ActApplication, started as the README starts it where it needs a process of its
    /// own (with a private atom table in WIN32_ATOM_FILE), or through its classes in this process.
    /// A window that needs an answer gets the focus and its key from xdotool; no window manager is
    /// there to close the main window, so that start is followed as far as the shown window.
    public class JobTests : IDisposable
    {
        private static readonly string Bin = Path.GetDirectoryName(new Uri(typeof(JobTests).Assembly.CodeBase).LocalPath);
        private readonly string work = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ActApplication.Tests-" + Guid.NewGuid().ToString("N"))).FullName;

        private string Atoms
        {
            get { return Path.Combine(work, "atoms"); }
        }

        public void Dispose()
        {
            Directory.Delete(work, true);
        }

        [Fact]
        public void StartShowsTheMainWindowAndAddsBothAtoms()
        {
            using (Process act = Start(true, "-nooffice", "-e"))
            {
                try
                {
                    Assert.NotEmpty(Window("^ACT!$"));
                    Thread.Sleep(2000);
                    Assert.Single(Run("xdotool", "search --onlyvisible --name ^ACT!$").Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries));
                    string atoms = File.ReadAllText(Atoms);
                    Assert.Contains(" ACTISRUNNING", atoms);
                    Assert.Contains(" " + WindowsIdentity.GetCurrent().Name, atoms);
                }
                finally
                {
                    act.Kill();
                    act.WaitForExit();
                }
            }
        }

        [Fact]
        public void FileArgumentIsOpenedInTheMainWindow()
        {
            string file = Contacts();
            using (Act.UI.ActApplication main = new Act.UI.ActApplication(null, new string[] { "-nooffice", file }))
            {
                Assert.Equal("ACT! - " + file, main.Text);
            }
        }

        [Fact]
        public void MissingDefaultFontEndsTheStartWithMinusOne()
        {
            using (Process act = Start(false))
            {
                Answer("^ACT!$", "Return");
                Assert.True(act.WaitForExit(30000));
                Assert.Equal(255, act.ExitCode);
                Assert.False(File.Exists(Atoms) && File.ReadAllText(Atoms).Length > 0);
            }
        }

        [Fact]
        public void AnotherSessionRunningEndsTheStartAndLeavesTheAtoms()
        {
            string otherSession = "49152 1 ACTISRUNNING\n";
            File.WriteAllText(Atoms, otherSession);
            using (Process act = Start(true))
            {
                Answer("^ACT!$", "Return");
                Assert.True(act.WaitForExit(30000));
                Assert.Equal(otherSession, File.ReadAllText(Atoms));
            }
        }

        [Fact]
        public void DefectDialogSendPostsTheLogToTheErrorLogService()
        {
            string logs = Path.Combine(work, "logs");
            using (Process service = Process.Start(new ProcessStartInfo("mono", Quote(Path.Combine(Bin, "ErrorLogService.exe")) + " http://localhost:8732/ErrorLogService/ " + Quote(logs)) { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                try
                {
                    Assert.StartsWith("ErrorLogService serves", service.StandardOutput.ReadLine());
                    using (LogDefectDialog dialog = new LogDefectDialog())
                    {
                    dialog.DefectException = new InvalidOperationException("The contact list broke.");
                    dialog.BuildVersion = "7.0.1.2";
                    dialog.Shown += delegate { ((IButtonControl)dialog.AcceptButton).PerformClick(); };
                    Assert.Equal(DialogResult.OK, dialog.ShowDialog());
                    string log = File.ReadAllText(Directory.GetFiles(logs).Single());
                    Assert.Contains("7.0.1.2", log);
                    Assert.Contains("The contact list broke.", log);
                    }
                }
                finally
                {
                    service.Kill();
                    service.WaitForExit();
                }
            }
        }

        [Fact]
        public void SecondInstanceArgumentsReachTheMainWindowThroughDevCache()
        {
            string file = Contacts();
            string second = Path.Combine(work, "second.cs");
            File.WriteAllText(second, "typeof(Act.UI.ActApplication).Assembly.GetType(\"Act.Application.Act\").GetMethod(\"PassArgumentsToFirstInstance\")"
                + ".Invoke(null, new object[] { new string[] { \"-nosplash\", \"" + file + "\" } });");
            Run("csharp", "-r:" + Quote(Path.Combine(Bin, "ActApplication.exe")) + " " + Quote(second));
            using (Act.UI.ActApplication main = new Act.UI.ActApplication(null))
            {
                Message notice = Message.Create(main.Handle, Act.UI.ActApplication.WM_SHARED_COMMAND_LINE_INFO_READY, IntPtr.Zero, IntPtr.Zero);
                typeof(Act.UI.ActApplication).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(main, new object[] { notice });
                Assert.Equal("ACT! - " + file, main.Text);
            }
        }

        // A fault during the start is traced and reported, Yes opens the defect dialog, and both
        // atoms go all the same. The fault: a file argument that exists but can't be opened (the
        // X server's socket).
        [Fact]
        public void FaultDuringTheStartIsTracedAndStillRemovesTheAtoms()
        {
            string socket = "/tmp/.X11-unix/X" + Environment.GetEnvironmentVariable("DISPLAY").TrimStart(':').Split('.')[0];
            using (Process act = Start(true, "-nosplash", socket))
            {
                Answer("^ACT!$", "Return");
                Answer("^ACT! error$", "Return");
                Answer("^Report a problem$", "Escape");
                Assert.True(act.WaitForExit(30000));
                Assert.Equal("", File.ReadAllText(Atoms));
                Assert.Contains("Error UserInterface: System.IO.IOException", File.ReadAllText(Path.Combine(work, "ActTrace.log")));
            }
        }

        private Process Start(bool tahoma, params string[] args)
        {
            ProcessStartInfo info = new ProcessStartInfo("mono", Quote(Path.Combine(Bin, "ActApplication.exe")) + " " + string.Join(" ", args.Select(Quote)));
            info.UseShellExecute = false;
            info.WorkingDirectory = work;
            info.EnvironmentVariables["WIN32_ATOM_FILE"] = Atoms;
            info.EnvironmentVariables.Remove("FONTCONFIG_FILE");
            if (tahoma)
            {
                info.EnvironmentVariables["FONTCONFIG_FILE"] = Path.Combine(Bin, "fonts.conf");
            }
            return Process.Start(info);
        }

        private string Contacts()
        {
            string file = Path.Combine(work, "Contacts.pad");
            File.WriteAllText(file, "");
            return file;
        }

        /// The first visible window whose name matches, once it is there.
        private static string Window(string name)
        {
            return Run("timeout", "60 xdotool search --sync --onlyvisible --name " + Quote(name)).Split('\n')[0];
        }

        /// Presses the key in the window, again while the window is there (it may not take keys yet).
        private static void Answer(string name, string key)
        {
            string window = Window(name);
            for (int i = 0; i < 20 && Run("xdotool", "search --onlyvisible --name " + Quote(name)).Split('\n').Contains(window); i++)
            {
                Run("xdotool", "windowfocus --sync " + window + " key " + key);
                Thread.Sleep(500);
            }
        }

        private static string Run(string file, string args)
        {
            using (Process process = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true }))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.StandardError.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        private static string Quote(string text)
        {
            return "\"" + text + "\"";
        }
    }
}
