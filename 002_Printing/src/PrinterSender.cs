/*
 * Delivers raw printer command bytes to the destination chosen by a printer-settings object.
 * SendToPrinter may first ask lpstat for the default printer, then switches on the communication
 * type. Driver and USB jobs go into a temp file that lp prints in raw mode. Network jobs are
 * written over a TCP connection kept in fields across calls. Stream jobs go to a caller-supplied
 * stream, and parallel and serial jobs throw. OutputCapture parses lpstat's redirected output line
 * by line.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Diagnostics;

using Neodynamic.SDK.EPLPrinter;
using Neodynamic.SDK.EPLPrinter.Printing;

internal sealed class PrinterSender : IDisposable
{
    /// <summary>
    /// Created on the first network send and reused by later sends until Dispose closes it.
    /// </summary>
    private TcpClient _socket;
    private NetworkStream _ntwStream;

    /// <summary>
    /// Escapes embedded double quotes and wraps the value in quotes, so a"b becomes "a\"b" and
    /// stays a single lp argument.
    /// </summary>
    private static string QuoteArgument(string value)
    {
        return "\"" + value.Replace("\"", "\\\"") + "\"";
    }

    /// <summary>
    /// Writes rawData to a new temp file and runs lp with -o raw so the bytes pass unfiltered. The
    /// call blocks until lp exits. Spaces in the printer name become underscores, so Label Printer
    /// is sent as "Label_Printer".
    /// </summary>
    internal void SendRawViaTempFile(string printerName, byte[] rawData)
    {
        //Create temporary file
        string tempFilePath = Path.GetTempFileName();

        //Save raw data into temporary file
        File.WriteAllBytes(tempFilePath, rawData);

        ProcessStartInfo psi = new ProcessStartInfo()
        {
            FileName = "/usr/bin/lp",
            Arguments = "-d " + QuoteArgument(printerName.Replace(' ', '_')) + " -o raw " + tempFilePath,
            UseShellExecute = false,
            CreateNoWindow = false
        };

        System.Diagnostics.Process p = new System.Diagnostics.Process();
        p.StartInfo = psi;

        using (System.Diagnostics.Process proc = p)
        {
            proc.Start();
            proc.WaitForExit();
        }
    }

    /// <summary>
    /// Same flow as SendRawViaTempFile, plus -n for a copy count. For example, jobCopies 3 with
    /// printer P builds -d "P" -n 3 -o raw followed by the temp path.
    /// </summary>
    internal void SendRawViaTempFileWithCopies(string printerName, byte[] rawData, int jobCopies)
    {
        //Create temporary file
        string tempFilePath = Path.GetTempFileName();

        //Save raw data into temporary file
        File.WriteAllBytes(tempFilePath, rawData);

        ProcessStartInfo psi = new ProcessStartInfo()
        {
            FileName = "/usr/bin/lp",
            Arguments = string.Format("-d {0} -n {1} -o raw {2}", QuoteArgument(printerName.Replace(' ', '_')), jobCopies, tempFilePath),
            UseShellExecute = false,
            CreateNoWindow = false
        };

        System.Diagnostics.Process p = new System.Diagnostics.Process();
        p.StartInfo = psi;

        using (System.Diagnostics.Process proc = p)
        {
            proc.Start();
            proc.WaitForExit();
        }
    }

    /// <summary>
    /// Connects only when the cached client is not already connected, so repeated calls reuse one
    /// connection. IPAddress.None makes it connect by hostName instead of by address.
    /// </summary>
    internal void SendOverTcp(IPAddress ipAddress, string hostName, int port, byte[] rawData, int networkTimeout)
    {
        if (_socket == null)
            _socket = new TcpClient();

        // Timeouts in milliseconds are reapplied on every call, so the latest networkTimeout
        // governs the shared socket.
        _socket.SendTimeout = networkTimeout;
        _socket.ReceiveTimeout = networkTimeout;

        if (!_socket.Connected)
        {
            if (ipAddress != IPAddress.None)
                _socket.Connect(ipAddress, port);
            else
                _socket.Connect(hostName, port);
        }

        try
        {
            // The stream is fetched once and cached, and Dispose closes it before the socket.
            if (_ntwStream == null)
                _ntwStream = _socket.GetStream();

            _ntwStream.Write(rawData, 0, rawData.Length);
            
            _ntwStream.Flush();
        }
        catch (Exception ex)
        {
            throw (ex);
        }
    }

    internal void SendToParallelPort(string printerName, string portName, byte[] rawData)
    {
        // Always throws, so the Parallel communication type fails in SendToPrinter.
        throw (new Exception("PrintRawDataInLptPort method is not supported on this operating system."));
    }

    internal void SendToSerialPort(string portName, int baudRate, SerialPortParity parity, SerialPortStopBits stopBits, int dataBits, SerialPortHandshake handshake, byte[] rawData)
    {
        // Always throws, so the Serial communication type fails in SendToPrinter.
        throw (new Exception("PrintRawDataInComPort method is not supported on this operating system."));
    }

    /// <summary>
    /// A null stream is skipped without error. The stream is neither flushed nor closed, so its
    /// lifetime stays with the caller.
    /// </summary>
    internal void SendToStream(Stream outStream, byte[] rawData)
    {
        if (outStream != null)
        {
            outStream.Write(rawData, 0, rawData.Length);                
        }
    }        

    /// <summary>
    /// Runs lpstat -d with stdout redirected and returns the name parsed by OutputCapture. The
    /// result is empty when no output line contains a colon.
    /// </summary>
    internal string GetDefaultPrinterName()
    {
        OutputCapture stReader = new OutputCapture();

        ProcessStartInfo psi = new ProcessStartInfo();
        psi.FileName = "/usr/bin/lpstat";
        psi.Arguments = "-d";
        psi.UseShellExecute = false;
        psi.CreateNoWindow = false;
        psi.RedirectStandardOutput = true;

        System.Diagnostics.Process p = new System.Diagnostics.Process();
        p.StartInfo = psi;

        using (System.Diagnostics.Process proc = p)
        {

            stReader.Output = string.Empty;

            // The handler is attached before Start and reading begins after it, as asynchronous
            // output capture requires.
            proc.OutputDataReceived += new DataReceivedEventHandler(stReader.OnOutputReceived);
            proc.Start();
            proc.BeginOutputReadLine();
            // The parameterless wait also waits for the redirected output to finish, so Output is
            // complete when it is returned.
            proc.WaitForExit();

            return stReader.Output;
        }
    }

    /// <summary>
    /// With usePrintFile true, lp gets no copy count and jobCopies is not used. With usePrintFile
    /// false, jobCopies is passed to lp with -n.
    /// </summary>
    internal void SendToPrinter(PrinterSettings printerSettings, byte[] rawData, bool usePrintFile, int jobCopies)
    {
        CommunicationType commType = printerSettings.Communication.CommunicationType;

        if (printerSettings.UseDefaultPrinter)
        {
            string defaultPrinterName = GetDefaultPrinterName();

            // A non-empty default printer name overrides the configured communication type with
            // PrinterDriver. An empty result keeps the configured type and printer name.
            if (!string.IsNullOrEmpty(defaultPrinterName))
            {
                // This writes into the caller's settings object, so the default name stays in it
                // after the call.
                printerSettings.PrinterName = defaultPrinterName;
                commType = CommunicationType.PrinterDriver;
            }
        }

        // Communication types not listed here match no case and send nothing.
        switch (commType)
        {
            case CommunicationType.PrinterDriver:
            case CommunicationType.USB:
                if (usePrintFile)
                    SendRawViaTempFile(printerSettings.PrinterName, rawData);
                else
                    SendRawViaTempFileWithCopies(printerSettings.PrinterName, rawData, jobCopies);
                break;
            case CommunicationType.Parallel:
                SendToParallelPort(printerSettings.PrinterName, printerSettings.Communication.ParallelPortName, rawData);
                break;
            case CommunicationType.Network:
                // PrinterName doubles as the host name when no IP address is set.
                SendOverTcp(printerSettings.Communication.NetworkIPAddress, printerSettings.PrinterName, printerSettings.Communication.NetworkPort, rawData, printerSettings.Communication.NetworkTimeout);
                break;
            case CommunicationType.Serial:
                SendToSerialPort(printerSettings.Communication.SerialPortName, printerSettings.Communication.SerialPortBaudRate, printerSettings.Communication.SerialPortParity, printerSettings.Communication.SerialPortStopBits, printerSettings.Communication.SerialPortDataBits,  printerSettings.Communication.SerialPortFlowControl, rawData);
                break;
            case CommunicationType.Stream:
                SendToStream(printerSettings.Communication.Stream, rawData);                    
                break;
        }
    }

    /// <summary>
    /// Closes the stream before the socket and swallows any exception raised while closing, so
    /// Dispose itself does not throw.
    /// </summary>
    public void Dispose()
    {
        try
        {
            if (_ntwStream != null)
                _ntwStream.Close();

            if (_socket != null)
                _socket.Close();
        }
        catch
        {
        }
    }

    private sealed class OutputCapture
    {
        public string Output;

        internal void OnOutputReceived(object sendingProcess,
            DataReceivedEventArgs outLine)
        {
            var output = outLine.Data;
            // A null Data value marks the end of the output stream.
            if (output == null)
                return;
            // Skips the first colon and the single character after it, so a line "x: name" yields
            // "name". Each non-null line with a colon overwrites Output, so the last such line wins.
            int colonIndex = output.IndexOf(':');
            if (colonIndex < 0)
                return;
            Output = output.Substring(colonIndex + 2);
        }
    }
}
