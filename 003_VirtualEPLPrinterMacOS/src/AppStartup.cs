using System.Windows.Forms;

/// <summary>
/// Provides utility methods for common Windows Forms setup operations.
/// </summary>
internal static class AppStartup
{
    /// <summary>
    /// Initializes global settings for Windows Forms applications, including visual styles, text rendering, and high DPI
    /// support.
    /// </summary>
    /// <remarks>Call this method at application startup, before creating or showing any forms.</remarks>
    public static void ConfigureApplication()
    {
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
#if NETCOREAPP3_0_OR_GREATER // net48 has no SetHighDpiMode; there DPI awareness comes from the manifest or app.config
        Application.SetHighDpiMode(HighDpiMode.SystemAware);
#endif
    }
}
