using System.Diagnostics;
using System.Runtime.InteropServices;

/// <summary>
/// Tells the operating system apart and opens URLs and files with the system's default handler.
/// </summary>
internal static class PlatformInfo
{
    internal static bool IsWindows() => RuntimeInformation.IsOSPlatform(OSPlatform.Windows);

    internal static bool IsLinux() => RuntimeInformation.IsOSPlatform(OSPlatform.Linux);

    internal static bool IsMacOS() => RuntimeInformation.IsOSPlatform(OSPlatform.OSX);

    /// <summary>
    /// Opens a URL or a file. Under Mono a shell-execute start never reaches xdg-open, so Linux
    /// starts xdg-open itself, and macOS starts open.
    /// </summary>
    internal static void OpenTarget(string a_target)
    {
        if (IsLinux())
            Process.Start(new ProcessStartInfo("xdg-open", Quote(a_target)) { UseShellExecute = false });
        else if (IsMacOS())
            Process.Start(new ProcessStartInfo("open", Quote(a_target)) { UseShellExecute = false });
        else
            Process.Start(new ProcessStartInfo(a_target) { UseShellExecute = true });
    }

    private static string Quote(string a_text) => "\"" + a_text.Replace("\"", "\\\"") + "\"";
}
