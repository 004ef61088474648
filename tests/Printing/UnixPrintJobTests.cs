using System;
using System.Collections.Generic;
using System.IO;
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
    public void PrintRawCommands_WithoutPrinterSettings_Throws()
    {
        using (var job = new UnixPrintJob())
            Assert.Throws<Exception>(() => job.PrintRawCommands(new List<byte[]> { new byte[] { 1 } }));
    }
}
