/*
 * Posts a macOS user notification with a title and body through the default notification center.
 */
using Foundation;
using AppKit;
using CoreGraphics;

#pragma warning disable CA1416

namespace VirtualEPLPrinterMacOS
{
	internal class SystemTools
    {
        internal static void ShowNotification(string title, string body, bool info)
        {
            //See: https://learn.microsoft.com/en-us/dotnet/api/appkit.nsusernotification
            var nu = new NSUserNotification
            {
                Title = title,
                InformativeText = body,
                DeliveryDate = NSDate.Now
            };

            // Only notifications that are not informational get the system caution icon.
            if (!info)
                nu.ContentImage = NSImage.ImageNamed(NSImageName.Caution);

            // DeliveryDate is set to now, so the scheduled notification is delivered right away.
            NSUserNotificationCenter.DefaultUserNotificationCenter.ScheduleNotification(nu);
        }
    }
}
