using System;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using Serilog;

/// <summary>
/// Provides the main entry point of the application: logging setup, command line handling,
/// single instance enforcement, and start of the print server and the tray application.
/// </summary>
internal static class Program
{
    internal static string AppName = EmbeddedStringResolver.ResolveString(-1157643595);
    internal static string AppLabel = EmbeddedStringResolver.ResolveString(-1157643603);
    private static Mutex m_appMutex = null;

    [STAThread]
    ///<summary>
    /// Handles command-line arguments and starts the application unless the application is already running.
    /// </summary>
    /// <param name="a_args"></param>
    internal static void Main(string[] a_args)
    {
        // Log files roll daily; each is capped at 1 << 30 = 1,073,741,824 bytes, and the 31 newest
        // are kept.
        Log.Logger = new LoggerConfiguration()
        .MinimumLevel.Information()
        .WriteTo.File(UserSettings.GetLocalLogFilePath(), rollingInterval: RollingInterval.Day, outputTemplate: EmbeddedStringResolver.ResolveString(-1157643567), fileSizeLimitBytes: 1 << 30, retainedFileCountLimit: 31)
        .CreateLogger();

        if (a_args.Length > 0)
        {
            // The first argument must not be empty, or indexing [0] throws. A switch is handled
            // and the process returns without taking the mutex, so switches work while another
            // instance runs; an unknown switch does nothing.
            if (a_args[0][0] == '/' || a_args[0][0] == '-')
            {
                UserSettings l_appInstance = UserSettings.Load();
                string l_setting = a_args[0].Substring(1);
                if (l_setting == EmbeddedStringResolver.ResolveString(-1157640688) || l_setting == EmbeddedStringResolver.ResolveString(-1157640700))
                {
                    PlatformInfo.OpenTarget($"{EmbeddedStringResolver.ResolveString(-1157641726)}{l_appInstance.GetTcpPort()}{EmbeddedStringResolver.ResolveString(-1157641670)}");
                }
                else if (l_setting == EmbeddedStringResolver.ResolveString(-1157640606))
                {
                    PlatformInfo.OpenTarget($"{EmbeddedStringResolver.ResolveString(-1157641726)}{l_appInstance.GetTcpPort()}{EmbeddedStringResolver.ResolveString(-1157642437)}");
                }
                else if (l_setting == EmbeddedStringResolver.ResolveString(-1157640572))
                {
                    PlatformInfo.OpenTarget($"{EmbeddedStringResolver.ResolveString(-1157641726)}{l_appInstance.GetTcpPort()}{EmbeddedStringResolver.ResolveString(-1157642365)}");
                }
                else if (l_setting == EmbeddedStringResolver.ResolveString(-1157643467))
                {
                    PrinterManager.RemoveAllPrinters();
                }
                return;
            }
        }
        // Kept in a static field so the mutex stays referenced, and owned, for the lifetime of the
        // process.
        m_appMutex = new Mutex(true, AppName, out bool l_createdNew);    // Create a unique Mutex for this process
        if (!l_createdNew)  // Another instance is already running
            return;

        Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
        AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(UnhandledExceptionHandler);

        // The server must be running before the tray UI starts; on failure the error is logged and
        // the process ends without a tray icon.
        if (!InitializeServer())
            return;

        AppStartup.ConfigureApplication();
        Application.Run(new MainForm());  // Run the TrayApp to handle tray icon events.
    }

    ///<summary>
    /// Starts the print server, updates the port in the application settings and sets up the printer.
    /// </summary>
    static bool InitializeServer()
    {
        PrinterApi l_printerApi;
        UserSettings l_applicationSettings = UserSettings.Load();
        int l_portNumber = l_applicationSettings.GetTcpPort();
        // Set up the port and http server
        try
        {
            l_printerApi = new PrinterApi(l_portNumber);
            // If listening failed, GetPort returns 0 and 0 is saved. If 0 was requested, the port
            // the system picked is saved.
            if (l_printerApi.Routes.GetPort() != l_portNumber)      // returns 0 if it is not possible to listen.
            {
                l_applicationSettings.SetTcpPort(l_printerApi.Routes.GetPort());
                l_applicationSettings.Save();
            }

            // The printer queue is set up with the port just saved, not with the one that was
            // requested.
            string result = PrinterManager.EnsureQueue(l_applicationSettings.GetTcpPort());
            PrinterManager.RegisterPrinter(result);
        }
        catch (Exception ex)
        {
            Log.Error(EmbeddedStringResolver.ResolveString(-1157643483) + ex.Message);
            return false;
        }
        return true;
    }

    // Application UnHandledException handler
    private static void UnhandledExceptionHandler(object sender, UnhandledExceptionEventArgs e) { }
}
