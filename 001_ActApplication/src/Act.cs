using System;
using System.Collections;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Resources;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Threading;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Windows.Forms;

using Act.Application.Interop;
using Act.Framework;
using Act.Shared.Diagnostics.DefectLogger;
using Act.Shared.Licensing;
using Act.Shared.Utilities;
using Act.Shared.Win32;
using Act.UI;
using Act.UI.Email;

using ActTrace = Act.Shared.Diagnostics.Trace;
using TraceCategory = Act.Shared.Diagnostics.TraceCategory;

/// <summary>
/// SOAP client proxy with one remote operation, LogError, which sends a single string. It offers a
/// blocking call and a Begin/End asynchronous pair, and both forms go through the same wrapped,
/// literal document binding declared on the method.
/// </summary>
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.Web.Services.WebServiceBindingAttribute(Name="ErrorLogServiceSoap", Namespace="http://errorlog.example")]
[System.ComponentModel.DesignerCategoryAttribute("code")]
public class ErrorLogService : System.Web.Services.Protocols.SoapHttpClientProtocol {
    
    /// <remarks/>
    public ErrorLogService() {
        // Each new proxy starts with this fixed endpoint, and a caller can reassign Url before
        // invoking.
        this.Url = "http://errorlog.example/ErrorLogService/ErrorLogService.asmx";
    }
    
    /// <remarks/>
    [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://errorlog.example/LogError", RequestNamespace="http://errorlog.example", ResponseNamespace="http://errorlog.example", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
    public void LogError(string log) {
        // The operation name and the one-element argument array must match the SoapDocumentMethod
        // attribute, because the base class serializes the call from that attribute.
        this.Invoke("LogError", new object[] {
                    log});
    }
    
    /// <remarks/>
    public System.IAsyncResult BeginLogError(string log, System.AsyncCallback callback, object asyncState) {
        // Starts the same call without blocking and returns the handle that EndLogError needs.
        return this.BeginInvoke("LogError", new object[] {
                    log}, callback, asyncState);
    }
    
    /// <remarks/>
    public void EndLogError(System.IAsyncResult asyncResult) {
        // Completes a call started by BeginLogError, and it must receive that call's IAsyncResult.
        this.EndInvoke(asyncResult);
    }
}

namespace Act.Application
{
    /// <summary>
    /// Startup host. Main decides whether this process runs the application or hands its arguments
    /// to the instance that is already running, and it sets up culture, font, session marker,
    /// splash and error handlers before the message loop.
    /// </summary>
    internal sealed class Act
    {
        private const string DISABLE_SPLASH_SWITCH = "-nosplash";
        private const string LOGFILE = "ACTLOG.XML";
        private const string LAUNCHED_BY_EMAIL = "-e";
        private const int WM_ACTIVATE = 6;
        private const int WA_ACTIVE = 1;
        private const string DISABLE_OFFICE_SWITCH = "-nooffice";
        private const uint SPI_SETFOREGROUNDLOCKTIMEOUT = 0x2001;

        [DllImport("kernel32", EntryPoint = "GlobalAddAtomW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern uint AddAtom(string name);

        [DllImport("kernel32", EntryPoint = "GlobalFindAtomW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern uint FindAtom(string name);

        [DllImport("kernel32", EntryPoint = "GlobalDeleteAtom", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern uint DeleteAtom(uint atom);

        /// <summary>The main entry point for the application.</summary>
        [STAThread]
        public static int Main(string[] args)
        {
            // Singleton Application lets only one instance of Act! be run at a time.
            if (SingletonApp.IsFirstInstance())
            {
                try
                {
                    // Sets the system foreground lock timeout to zero, which lets this process
                    // bring its windows forward. Any failure is swallowed so that startup goes on.
                    User32.SystemParametersInfo(SPI_SETFOREGROUNDLOCKTIMEOUT, 0u, 0L, 0u);
                }
                catch (Exception)
                {
                }

                ActApplication app = null;
                SplashScreen splash = null;
                bool showSplash = true;
                bool openFile = false;
                // Fallback culture, kept when the Installation section is missing or reading it
                // throws.
                string language = "en-us";
                Hashtable installation;
                try
                {
                    installation = (Hashtable)ConfigurationSettings.GetConfig("Installation");
                    if (installation != null)
                    {
                        language = Convert.ToString(installation["installedLanguage"]);
                    }
                }
                catch (Exception)
                {
                }
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(language);
                AysncThreadCultureInfo.ThreadUICultureInfo = Thread.CurrentThread.CurrentUICulture;

                // Switches are compared exactly and case-sensitively, so "-NoSplash" is not a
                // switch and is only tested as a file path. Arguments that match nothing are
                // ignored.
                for (int index = 0; index < args.Length; index++)
                {
                    if (args[index].Equals(DISABLE_SPLASH_SWITCH))
                    {
                        showSplash = false;
                    }
                    else if (args[index].Equals(DISABLE_OFFICE_SWITCH))
                    {
                        ActApplication.NoOffice = true;
                    }
                    else if (args[index].Equals(LAUNCHED_BY_EMAIL))
                    {
                        EmailConnector.NotifyEmailWhenLoggedOn = true;
                    }
                    else if (File.Exists(args[index]))
                    {
                        openFile = true;
                    }
                }

                bool fontFound = false;
                ResourceManager rm = new ResourceManager(typeof(Act));
                string fontName;
                Font font;
                try
                {
                    fontName = rm.GetString("DefaultFont");
                    // A missing font family is replaced by a substitute, so the name comparison
                    // below is what detects absence. A null resource string throws and lands in
                    // the empty catch, which also counts as not found.
                    font = new Font(fontName, 10f);
                    if (font != null && font.Name == fontName)
                    {
                        fontFound = true;
                        font.Dispose();
                    }
                }
                catch
                {
                }
                if (!fontFound)
                {
                    MessageBox.Show(rm.GetString("DefaultFontNotPresent"), "ACT!", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    // This returns before the atoms or handlers exist, so nothing needs undoing
                    // and the exit code stays -1.
                    return exitCode;
                }

                string userName = WindowsIdentity.GetCurrent().Name.ToString();
                // Example: user A is running the application and user B starts it. B's name has no
                // atom, but the running atom exists, so B gets the error and exits. If A starts it
                // again, A's atom exists and the whole block is skipped.
                if (FindAtom(userName) == 0u)
                {
                    if (FindAtom(atomString) != 0u)
                    {
                        MessageBox.Show(rm.GetString("FASTUSERSWITCHINGERROR"), "ACT!", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                        return exitCode;
                    }
                    AddAtom(atomString);
                    AddAtom(userName);
                }

                if (showSplash)
                {
                    Image splashImage = null;
                    string caption = "";
                    LicenseManager licenseManager = new LicenseManager();
                    splashImage = Image.FromFile(AppDomain.CurrentDomain.BaseDirectory + "splash.jpg");
                    // For any tier other than Premium or Standard, the caption stays empty.
                    switch (licenseManager.ProductTier)
                    {
                        case ProductTier.Premium:
                            caption = rm.GetString("ACT!2PfW");
                            break;
                        case ProductTier.Standard:
                            caption = rm.GetString("ACT!2fW");
                            break;
                    }
                    // The constructor blocks until the splash has painted once, so the image is
                    // visible before the main form starts building.
                    splash = new SplashScreen(splashImage, caption);
                }

                try
                {
                    try
                    {
                        // Both handlers are attached before the main form is constructed, so
                        // failures during construction and during the message loop both reach
                        // them.
                        AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(OnUnhandledException);
                        System.Windows.Forms.Application.ThreadException += new ThreadExceptionEventHandler(Application_ThreadException);
                        // The splash is passed in as IDisposable, so this code does not close it
                        // itself.
                        app = !openFile ? new ActApplication((IDisposable)splash) : new ActApplication((IDisposable)splash, args);
                        new ActApplicationInterop();
                        SingletonApp.Run((Form)app);
                        // Reached only when the message loop returns normally. Any exception
                        // leaves exitCode at -1.
                        exitCode = 0;
                    }
                    catch (Exception e)
                    {
                        ActTrace.WriteLine(e, TraceCategory.UserInterface, TraceLevel.Error);
                        ActApplication.ShowExceptionMessage(e);
                        // Offers to file a defect report after the message box. The user can
                        // decline.
                        SubmitToSupportClient(e);
                    }
                }
                finally
                {
                    // Each atom is looked up again by name rather than kept from AddAtom. This
                    // cleanup also runs when startup throws.
                    if (FindAtom(atomString) != 0u)
                    {
                        DeleteAtom(FindAtom(atomString));
                    }
                    if (FindAtom(WindowsIdentity.GetCurrent().Name.ToString()) != 0u)
                    {
                        DeleteAtom(FindAtom(WindowsIdentity.GetCurrent().Name.ToString()));
                    }
                    // Flushes and closes the trace listeners as the last step before Main returns.
                    System.Diagnostics.Trace.Close();
                }
            }
            else
            {
                // Brings the running instance forward before sending the arguments, so it is
                // active when it handles them.
                ActivateFirstInstance();
                PassArgumentsToFirstInstance(args);
            }
            return exitCode;
        }

        public static void PassArgumentsToFirstInstance(string[] args)
        {
            IntPtr mainWindow = GetFirstInstanceMainWindow();
            DevCache devCache = new DevCache();
            // The arguments are written under this key before the message is sent. SendMessage is
            // synchronous, so the running instance reads them while handling the notification.
            devCache.WriteObject("ACT! Command Line Info", args);
            User32.SendMessage(mainWindow, ActApplication.WM_SHARED_COMMAND_LINE_INFO_READY, 0, 0);
        }

        public static void ActivateFirstInstance()
        {
            IntPtr mainWindow = GetFirstInstanceMainWindow();
            if (mainWindow != IntPtr.Zero)
            {
                // Sent only when a window was found. A zero handle means no other process with
                // this name exists.
                User32.SendMessage(mainWindow, WM_ACTIVATE, WA_ACTIVE, IntPtr.Zero);
            }
        }

        public static IntPtr GetFirstInstanceMainWindow()
        {
            String currentname = Process.GetCurrentProcess().ProcessName;
            Process[] processes = Process.GetProcessesByName(currentname);
            // Example: the list is [this process, B], so index 0 is this process and index is set
            // to 1, giving B. With the list [B, this process], index stays 0.
            if (processes.Length > 1)
            {
                Process cp = Process.GetCurrentProcess();
                int index = 0;
                if (processes[0].Id == cp.Id)
                {
                    index = 1;
                }
                return processes[index].MainWindowHandle;
            }
            return IntPtr.Zero;
        }

        private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // Writes only the stack trace to the trace log, then offers the same report path used
            // for startup failures.
            ActTrace.WriteLine(((Exception)e.ExceptionObject).StackTrace, TraceCategory.UserInterface, TraceLevel.Error);
            SubmitToSupportClient(e.ExceptionObject as Exception);
        }

        private static void SubmitToSupportClient(Exception exception)
        {
            ResourceManager rm = new ResourceManager(typeof(Act));
            // The defect dialog opens only when the user answers Yes. Otherwise the exception is
            // not submitted.
            if (DialogResult.Yes == MessageBox.Show(rm.GetString("UnhandledErrorText"), rm.GetString("UnhandledErrorCaption"), MessageBoxButtons.YesNo, MessageBoxIcon.Stop))
            {
                LogDefectDialog defectClient = new LogDefectDialog();
                defectClient.DefectException = exception;
                // The reported version is the framework assembly's version, not this executable's.
                defectClient.BuildVersion = typeof(ActFramework).Assembly.GetName().Version.ToString();
                ((Form)defectClient).ShowDialog();
            }
        }

        private static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            // A lockout is treated as a network problem, so the user sees the general network
            // message instead of the exception details.
            if (!ActApplication.WasLockedOut)
            {
                ActApplication.ShowExceptionMessage(e.Exception);
                return;
            }
            ActApplication.ShowGeneralNetworkProblemsException();
        }

        /// Atom string marking that the application is running.
        private static string atomString = "ACTISRUNNING";

        ///Defines the exit code for the application.
        private static int exitCode = -1;

        public Act()
        {
        }
    }

    /// <summary>
    /// Process-wide guard built on a named mutex. The first IsFirstInstance call decides ownership,
    /// later calls reuse that answer, and the ApplicationExit handler releases the mutex.
    /// </summary>
    internal sealed class SingletonApp
    {
        /// <summary>
        /// Stays null until the first IsFirstInstance call. OnApplicationExit relies on it having
        /// been set by then.
        /// </summary>
        private static Mutex mutex;
        /// <summary>
        /// Result of the only ownership attempt, returned to every later caller.
        /// </summary>
        private static bool owned;

        private SingletonApp()
        {
        }

        /// Run the application with the specified application context.
        public static void Run(ApplicationContext context)
        {
            // After Main's own check this answers from that check, with the one handle it took.
            if (IsFirstInstance())
            {
                // Hooked before Run so that the mutex is released when the message loop ends.
                System.Windows.Forms.Application.ApplicationExit += new EventHandler(OnApplicationExit);
                System.Windows.Forms.Application.Run(context);
            }
        }

        /// Run the application with the specified form as main form.
        public static void Run(Form startupForm)
        {
            if (IsFirstInstance())
            {
                System.Windows.Forms.Application.ApplicationExit += new EventHandler(OnApplicationExit);
                // Blocks until the main form's message loop exits.
                System.Windows.Forms.Application.Run(startupForm);
            }
        }

        // determines whether the application is the first instance.
        public static bool IsFirstInstance()
        {
            // A later check keeps the handle and the ownership of the first, so the mutex is
            // taken once and released once at exit.
            if (mutex != null)
            {
                return owned;
            }
            // The mutex is not owned when created. Ownership comes only from the WaitOne below, so
            // a second process that opens the same name gets false.
            mutex = new Mutex(false, "ACT! Application SingletonApp Mutex");
            bool first = false;
            // Requests ownership of mutex, does not wait
            first = mutex.WaitOne(TimeSpan.Zero, false);
            owned = first;
            return first;
        }

        private static void OnApplicationExit(object sender, EventArgs e)
        {
            // Release comes before Close, because once the handle is closed it can no longer be
            // released.
            mutex.ReleaseMutex();
            mutex.Close();
        }
    }

    /// <summary>
    /// Borderless window that shows an image centred on the primary screen. The window is owned by
    /// the code that later calls Dispose.
    /// </summary>
    internal class SplashScreen : NativeWindow, IDisposable
    {
        private const int WS_POPUP = unchecked((int)0x80000000);
        private const int WS_VISIBLE = 0x10000000;
        private const int SW_SHOW = 5;
        private const int WM_PAINT = 0x000F;

        private Image image;
        private bool painted = false;

        public SplashScreen(Image image, string strCaption)
        {
            this.image = image;
            Rectangle screenBounds = Screen.PrimaryScreen.Bounds;
            CreateParams createParams = new CreateParams();
            createParams.Width = image.Width;
            createParams.Height = image.Height;
            // Example: on a 1920x1080 screen with a 400x300 image, X is (1920-400)/2 = 760 and Y
            // is (1080-300)/2 = 390. An image larger than the screen gives negative offsets.
            createParams.X = (screenBounds.Width - createParams.Width) / 2;
            createParams.Y = (screenBounds.Height - createParams.Height) / 2;
            // Shown by ShowWindow below: Mono cannot map a plain NativeWindow made with WS_VISIBLE.
            createParams.Style = WS_POPUP;
            createParams.Caption = strCaption;
            CreateHandle(createParams);
            User32.ShowWindow(Handle, SW_SHOW);

            MSG msg = default(MSG);
            // Pumps only this window's messages until the first paint completes, or until
            // GetMessage returns false.
            while (!painted && User32.GetMessage(ref msg, Handle, 0, 0))
            {
                User32.TranslateMessage(ref msg);
                User32.DispatchMessage(ref msg);
            }
        }

        public void Dispose()
        {
            // Mono cannot destroy a plain NativeWindow itself: the handle is let go, then destroyed.
            IntPtr handle = Handle;
            ReleaseHandle();
            User32.DestroyWindow(handle);
            if (image != null)
            {
                // The image is disposed only once and then set to null, so a second Dispose skips
                // it.
                image.Dispose();
                image = null;
            }
        }

        private void DoPainting(ref Message m)
        {
            PAINTSTRUCT paintStruct = default(PAINTSTRUCT);
            // BeginPaint and EndPaint bracket the drawing, and the window is validated on
            // EndPaint.
            IntPtr hdc = User32.BeginPaint(Handle, ref paintStruct);
            try
            {
                using (Graphics graphics = Graphics.FromHdc(hdc))
                {
                    graphics.DrawImage(image, 0, 0);
                }
            }
            finally
            {
                User32.EndPaint(Handle, ref paintStruct);
                // Set in finally so that the constructor's message loop ends even if drawing
                // throws.
                painted = true;
            }
        }

        protected override void WndProc(ref Message m)
        {
            // Only WM_PAINT is intercepted. Every message, including the paint message, still goes
            // on to base.WndProc.
            if (m.Msg == WM_PAINT)
            {
                DoPainting(ref m);
            }
            base.WndProc(ref m);
        }
    }
}
