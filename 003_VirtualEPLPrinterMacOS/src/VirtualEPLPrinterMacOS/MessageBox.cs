/*
 * Shows modal macOS alerts titled with the application name, offering either one OK button or Yes
 * and No buttons.
 */
using System;
using Foundation;
using AppKit;

namespace VirtualEPLPrinterMacOS
{
	internal class MessageBox
    {
        internal static nint Show(string text, NSAlertStyle style = NSAlertStyle.Informational)
        {
            var alert = new NSAlert
            {
                AlertStyle = style,
                InformativeText = text,
                MessageText = MainProgram.NAME
            };

            alert.AddButton("OK");

            // RunModal blocks until the user clicks, then returns that button's code.
            return alert.RunModal();
        }

        internal static nint ShowYesNo(string text, NSAlertStyle style = NSAlertStyle.Informational)
        {
            var alert = new NSAlert
            {
                AlertStyle = style,
                InformativeText = text,
                MessageText = MainProgram.NAME
            };

            alert.AddButton("Yes");
            alert.AddButton("No");

            // Buttons number in the order they were added, so Yes returns NSAlertFirstButtonReturn
            // (1000) and No returns NSAlertSecondButtonReturn (1001); callers compare against
            // these.
            return alert.RunModal();
        }
    }
}
