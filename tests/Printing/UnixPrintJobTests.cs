using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Neodynamic.SDK.EPLPrinter.Printing;
using Xunit;

public class UnixPrintJobStreamTests
{
    [Fact]
    public void PrintRawCommands_ToStream_WritesEachBufferInOrder()
    {
        var sink = new MemoryStream();
        var settings = new PrinterSettings();
        settings.Communication.CommunicationType = CommunicationType.Stream;
        settings.Communication.Stream = sink;
        using (var job = new UnixPrintJob(settings))
            job.PrintRawCommands(new List<byte[]> { new byte[] { 78, 10 }, new byte[] { 80, 49, 10 } });
        Assert.Equal(new byte[] { 78, 10, 80, 49, 10 }, sink.ToArray());
    }

    [Fact]
    public void PrintRawCommands_WithoutPrinterSettings_UsesTheDefaultSettings()
    {
        // The default settings get past the settings check, up to the check of the buffers.
        using (var job = new UnixPrintJob())
            Assert.Throws<ArgumentNullException>(() => job.PrintRawCommands(null));
    }
}

public class UnixPrintJobSenderTests
{
    [Fact]
    public void PrintRawCommands_ToNetwork_DeliversEveryBufferOnOneConnection()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        try
        {
            var settings = new PrinterSettings();
            settings.Communication.CommunicationType = CommunicationType.Network;
            settings.Communication.NetworkIPAddress = IPAddress.Loopback;
            settings.Communication.NetworkPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            using (var job = new UnixPrintJob(settings))
                job.PrintRawCommands(new List<byte[]> { new byte[] { 78, 10 }, new byte[] { 80, 49, 10 } });
            var received = new MemoryStream();
            using (var client = listener.AcceptTcpClient())
                client.GetStream().CopyTo(received);
            Assert.Equal(new byte[] { 78, 10, 80, 49, 10 }, received.ToArray());
        }
        finally
        {
            listener.Stop();
        }
    }

    [Theory]
    [InlineData(CommunicationType.Parallel)]
    [InlineData(CommunicationType.Serial)]
    public void PrintRawCommands_ToLptOrCom_IsUnsupported(CommunicationType type)
    {
        var settings = new PrinterSettings();
        settings.Communication.CommunicationType = type;
        using (var job = new UnixPrintJob(settings))
            Assert.Contains("not supported", Assert.Throws<Exception>(() => job.PrintRawCommands(new List<byte[]> { new byte[] { 1 } })).Message);
    }

    [Fact]
    public void PrintPDF_WithLessThanOneCopy_Throws()
    {
        using (var job = new UnixPrintJob(new PrinterSettings()))
            Assert.Throws<ArgumentException>(() => job.PrintPDF(new List<byte[]> { new byte[] { 1 } }, 0));
    }
}
