using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Neodynamic.SDK.EPLPrinter.Printing;
using Xunit;

// Print jobs against CUPS: .ci/run starts cupsd and makes the default queue EPLCapture on the
// stubs/capture backend, which appends every job it gets to CaptureFile.
[Collection("CUPS")]
public class CupsPrintingTests
{
    const string Queue = "EPLCapture";
    const string CaptureFile = "/tmp/epl-capture.prn";

    static long CaptureLength() => File.Exists(CaptureFile) ? new FileInfo(CaptureFile).Length : 0;

    // Waits (up to 20 s) until CUPS has no job left on the queue and the capture file has grown
    // past start, then returns what the jobs appended.
    static byte[] WaitForCapture(long start)
    {
        for (int i = 0; i < 100; i++)
        {
            if (CaptureLength() > start && Run("lpstat", "-o " + Queue).Trim().Length == 0)
                return File.ReadAllBytes(CaptureFile).Skip((int)start).ToArray();
            Thread.Sleep(200);
        }
        throw new TimeoutException("no job reached " + CaptureFile);
    }

    static string Run(string file, string args)
    {
        var psi = new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true };
        psi.EnvironmentVariables["LC_ALL"] = "C";
        using (var p = Process.Start(psi))
        {
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return output;
        }
    }

    [Fact]
    public void PrintRawCommands_OnDefaultPrinter_ReachesTheQueueByteForByte()
    {
        long start = CaptureLength();
        var settings = new PrinterSettings { UseDefaultPrinter = true };
        using (var job = new UnixPrintJob(settings))
            job.PrintRawCommands(new List<byte[]> { new byte[] { 0, 78, 10, 255, 80, 49, 10 } });
        Assert.Equal(new byte[] { 0, 78, 10, 255, 80, 49, 10 }, WaitForCapture(start));
    }

    [Fact]
    public void PrintPDF_OnNamedPrinter_PrintsEachCopy()
    {
        long start = CaptureLength();
        byte[] pdf = Encoding.ASCII.GetBytes("%PDF-1.4\n%%EOF\n");
        var settings = new PrinterSettings { PrinterName = Queue };
        settings.Communication.CommunicationType = CommunicationType.PrinterDriver;
        using (var job = new UnixPrintJob(settings))
            job.PrintPDF(new List<byte[]> { pdf }, 2);
        Assert.Equal(pdf.Concat(pdf).ToArray(), WaitForCapture(start));
    }

    [Fact]
    public void GetInstalledPrinters_ListsTheQueue()
    {
        Assert.Contains(Queue, Utils.GetInstalledPrinters());
    }

    [Fact]
    public void WindowsPrintJob_PrintImage_PrintsOnePageOnTheDefaultPrinter()
    {
        // 192 x 96 pixels at 96 dpi (System.Drawing's resolution for a PNG that names none): 2 x 1 inches.
        byte[] png;
        using (var bitmap = new Bitmap(192, 96))
        using (var ms = new MemoryStream())
        {
            using (var g = Graphics.FromImage(bitmap))
            {
                g.Clear(Color.White);
                g.FillRectangle(Brushes.Black, 0, 0, 96, 48);
            }
            bitmap.Save(ms, ImageFormat.Png);
            png = ms.ToArray();
        }
        long start = CaptureLength();
        using (var job = new WindowsPrintJob(new PrinterSettings { UseDefaultPrinter = true }))
            job.PrintImage(new List<byte[]> { png }, 1, string.Empty, -1d, -1d);
        string printed = Encoding.ASCII.GetString(WaitForCapture(start));
        Assert.StartsWith("%!PS", printed);
        Assert.Contains("%%Pages: 1\n", printed);
        Assert.Contains("%%BoundingBox: 0 0 144 72\n", printed);
    }
}
