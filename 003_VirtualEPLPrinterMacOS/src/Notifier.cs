using System.Drawing;
using System.Threading;
using System.Windows.Forms;

/// <summary>
/// Provides a method for displaying system tray notification balloons to the user.
/// </summary>
internal sealed class Notifier
{
    /// <summary>
    /// Show a message on the tray balloon with an icon showing whether it is a warning or information
    /// </summary>
    /// <param name="a_title"></param>
    /// <param name="a_balloonText"></param>
    /// <param name="a_isInformation"></param>
    internal static void ShowNotification(string a_title, string a_balloonText, bool a_isInformation)
    {
        // Each call creates its own icon, separate from the main tray icon.
        NotifyIcon l_notifyIcon = new()
        {
            Visible = true,
            Icon = a_isInformation ? SystemIcons.Information : SystemIcons.Error,
            BalloonTipIcon = a_isInformation ? System.Windows.Forms.ToolTipIcon.Info : System.Windows.Forms.ToolTipIcon.Error,
        };
        if (a_title != null)
            l_notifyIcon.BalloonTipTitle = a_title;
        if (a_balloonText != null)
            l_notifyIcon.BalloonTipText = a_balloonText;
        l_notifyIcon.ShowBalloonTip(30000); // request a 30 second balloon tip
        // The calling thread is blocked for 10 seconds, and the icon is then disposed, so the
        // balloon shows for at most about 10 of the requested 30 seconds.
        Thread.Sleep(10000);                // don't return, or the notifyIcon will close
        l_notifyIcon.Dispose();
    }
}
