using System.Drawing.Printing;
using Serilog;

/// <summary>
/// Installs and removes the program's printer queue through the Windows spooler (PrinterNative).
/// The queue prints raw data to a TCP port on this machine, where the program's server listens.
/// Other systems have no such spooler: there the queue is neither installed nor removed.
/// </summary>
internal static class PrinterManager
{
    /// <summary>
    /// Makes sure the spooler has the program's TCP port, pointing at the given port number: a new
    /// port is added, an existing one is set to the number. Returns the port's name.
    /// </summary>
    internal static string EnsureQueue(int a_portNumber)
    {
        string l_portName = Program.AppName;
        if (PlatformInfo.IsWindows())
        {
            PrinterNative.DocumentInfo l_portData = PrinterNative.CreateDocumentInfo(l_portName, a_portNumber);
            if (PrinterNative.PortExists(l_portName))
                PrinterNative.ConfigureMonitor(l_portData);
            else
                PrinterNative.ConfigurePort(l_portData);
        }
        return l_portName;
    }

    /// <summary>
    /// Adds the program's printer on the given port, unless it is installed already.
    /// </summary>
    internal static void RegisterPrinter(string a_portName)
    {
        if (PlatformInfo.IsWindows() && !IsInstalled(Program.AppLabel))
            PrinterNative.AddLocalPrinter(Program.AppLabel, a_portName);
    }

    /// <summary>
    /// Removes the program's printer, if it is installed.
    /// </summary>
    internal static void RemoveAllPrinters()
    {
        if (PlatformInfo.IsWindows() && IsInstalled(Program.AppLabel) && !PrinterNative.DeleteLocalPrinter(Program.AppLabel))
            Log.Error("The printer could not be removed: " + Program.AppLabel);
    }

    private static bool IsInstalled(string a_printerName)
    {
        foreach (string l_name in PrinterSettings.InstalledPrinters)
        {
            if (l_name == a_printerName)
                return true;
        }
        return false;
    }
}
