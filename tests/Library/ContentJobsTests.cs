using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Neodynamic.SDK.EPLPrinter;
using SkiaSharp;
using Xunit;

// The library's label-content jobs, through the public EPLPrinter. Every label carries the
// evaluation watermark (tiles in random colours), so the checks count pure black pixels in an
// area: mostly black where something is drawn, none where nothing is.
public class ContentJobsTests
{
    static List<byte[]> Render(string epl, Action<EPLPrinter> setUp = null)
    {
        using (var printer = new EPLPrinter("", ""))
        {
            setUp?.Invoke(printer);
            return printer.ProcessCommands(Encoding.GetEncoding(28591).GetBytes(epl));
        }
    }

    // Share of pure black pixels in the w x h area at x, y.
    static double Black(byte[] png, int x, int y, int w, int h)
    {
        using (var bitmap = SKBitmap.Decode(png))
        {
            int black = 0;
            for (int i = x; i < x + w; i++)
                for (int j = y; j < y + h; j++)
                    if (bitmap.GetPixel(i, j) == SKColors.Black) black++;
            return black / (double)(w * h);
        }
    }

    static SKSizeI Size(byte[] png)
    {
        using (var bitmap = SKBitmap.Decode(png))
            return new SKSizeI(bitmap.Width, bitmap.Height);
    }

    [Fact]
    public void TextIsDrawnAtItsPosition()
    {
        // The font name is not among the built-in ones (their names are hidden strings), so the
        // text is drawn in the default font page rather than dropping the label.
        var label = Render("N\nq400\nQ100,24\nA20,20,0,4,2,2,N,\"HELLO\"\nP1\n").Single();
        Assert.True(Black(label, 20, 20, 60, 16) > 0.1);
        Assert.Equal(0, Black(label, 20, 50, 100, 40));
    }

    [Fact]
    public void LinesAndBoxesDarkenTheirStrokesInTheRibbonColour()
    {
        var label = Render("N\nq400\nQ200,24\nLO10,10,200,4\nX20,40,4,300,150\nLS20,170,6,300,190\nP1\n").Single();
        Assert.True(Black(label, 20, 10, 180, 4) > 0.5);   // LO bar
        Assert.True(Black(label, 20, 40, 280, 4) > 0.5);   // top edge of the box
        Assert.True(Black(label, 20, 50, 4, 90) > 0.5);    // left edge
        Assert.Equal(0, Black(label, 40, 60, 240, 70));    // inside stays blank
    }

    [Fact]
    public void WhiteLineErasesWhatIsUnderIt()
    {
        var label = Render("N\nq200\nQ100,24\nLO10,10,100,20\nLW10,10,50,20\nP1\n").Single();
        Assert.Equal(0, Black(label, 12, 12, 46, 16));
        Assert.True(Black(label, 62, 12, 46, 16) > 0.5);
    }

    [Fact]
    public void LabelSizeReferencePointTopBottomAndCopies()
    {
        var labels = Render("N\nq200\nQ100,24\nR20,30\nLO0,0,10,10\nZB\nP2\n");
        Assert.Equal(2, labels.Count);
        Assert.Equal(new SKSizeI(200, 100), Size(labels[0]));
        // R moves the bar to 20,30; ZB turns the label by 180 degrees.
        Assert.True(Black(labels[0], 171, 61, 8, 8) > 0.5);
        Assert.Equal(0, Black(labels[0], 21, 31, 8, 8));
    }

    [Fact]
    public void ResetGoesOnWithTheFollowingLabelAtDefaultSettings()
    {
        Assert.Equal(2, Render("N\nLO0,0,10,10\nP1\n^@\nN\nLO0,0,10,10\nP1\n").Count);
        var label = Render("N\nq200\nR20,30\n^@\nN\nLO0,0,10,10\nP1\n").Single();
        Assert.Equal(812, Size(label).Width);
        Assert.True(Black(label, 1, 1, 8, 8) > 0.5);
    }

    [Fact]
    public void DirectGraphicDrawsClearBitsBlack()
    {
        var epl = "N\nq100\nQ50,24\nGW10,20,2,2,\u0000\u00ff\u0000\u00ff\nP1\n";
        var label = Render(epl).Single();
        Assert.True(Black(label, 10, 20, 8, 2) > 0.5);
        Assert.Equal(0, Black(label, 18, 20, 8, 2));
    }

    // A 1-bit PCX of 16 x 4 pixels whose rows are the bytes 00 0D: the 0D (CR) byte is part of
    // the payload, which GM reads by its size.
    static byte[] Pcx()
    {
        var pcx = new byte[128];
        pcx[0] = 10; pcx[1] = 5; pcx[2] = 1; pcx[3] = 1;
        pcx[8] = 15; pcx[10] = 3; pcx[12] = 200; pcx[14] = 200;
        pcx[19] = pcx[20] = pcx[21] = 255;
        pcx[65] = 1; pcx[66] = 2; pcx[68] = 1;
        return pcx.Concat(Enumerable.Repeat(new byte[] { 0x00, 0x0D }, 4).SelectMany(b => b)).ToArray();
    }

    [Fact]
    public void StoredGraphicIsPrintedAndDeleted()
    {
        var pcx = Pcx();
        string store = "GM\"LOGO\"" + pcx.Length + "\n" + Encoding.GetEncoding(28591).GetString(pcx) + "\n";
        string print = "N\nq100\nQ50,24\nGG30,10,LOGO\nP1\n";
        // GG's name keeps its quotes: what strips them is a hidden string, so the name is unquoted.
        Assert.True(Black(Render(store + print).Single(), 30, 10, 8, 4) > 0.5);
        Assert.Equal(0, Black(Render(store + "GK\"LOGO\"\n" + print).Single(), 30, 10, 8, 4));
    }

    [Fact]
    public void AddedPictureIsConvertedAndPrinted()
    {
        var picture = new SKBitmap(8, 4);
        picture.Erase(SKColors.White);
        using (var canvas = new SKCanvas(picture))
            canvas.DrawRect(0, 0, 4, 4, new SKPaint { Color = SKColors.Black });
        byte[] png;
        using (var image = SKImage.FromBitmap(picture))
        using (var data = image.Encode(SKEncodedImageFormat.Png, 100))
            png = data.ToArray();

        var label = Render("N\nq100\nQ50,24\nGG30,10,PIC\nP1\n", p => p.AddGraphic("PIC", png)).Single();
        Assert.True(Black(label, 30, 10, 4, 4) > 0.5);
        Assert.Equal(0, Black(label, 34, 10, 4, 4));
    }

    [Fact]
    public void AddGraphicRejectsAnEmptyBuffer()
    {
        using (var printer = new EPLPrinter("", ""))
            Assert.Throws<ArgumentException>(() => printer.AddGraphic("PIC", new byte[0]));
    }

    [Fact]
    public void StoredFormsAreRecalledAndDeleted()
    {
        string forms = "FS\"F1\"\nLO10,10,50,4\nFE\nFS\"F2\"\nLO10,50,50,4\nFE\n";
        var label = Render(forms + "N\nq200\nQ100,24\nFR\"F2\"\nP1\n").Single();
        Assert.True(Black(label, 12, 50, 46, 4) > 0.5);
        Assert.Equal(0, Black(label, 12, 10, 46, 4));
        Assert.Empty(Render(forms + "FK\"F2\"\nN\nq200\nQ100,24\nFR\"F2\"\nP1\n"));
    }

    [Fact]
    public void RecalledFormTakesItsVariableAndCounterFromTheData()
    {
        // Field lengths 3 and 4, left-justified: "AB" is padded to "AB " and "0007" stays.
        string form = "FS\"F1\"\nV00,3,L,\"Name\"\nC0,4,L,+1,\"Count\"\nA20,20,0,4,2,2,N,\"{V0}\"\nA20,60,0,4,2,2,N,\"{T0}\"\nFE\n";
        var recalled = Render(form + "FR\"F1\"\n?\nAB\n0007\n\"\"\nP1\n").Single();
        var typed = Render("N\nA20,20,0,4,2,2,N,\"AB \"\nA20,60,0,4,2,2,N,\"0007\"\nP1\n").Single();
        Assert.True(Black(typed, 20, 20, 100, 80) > 0.02);
        Assert.Equal(Black(typed, 20, 20, 100, 40), Black(recalled, 20, 20, 100, 40));
        Assert.Equal(Black(typed, 20, 60, 100, 40), Black(recalled, 20, 60, 100, 40));
    }

    [Fact]
    public void CounterDataPrintsOneLabelPerCount()
    {
        // The data lines after ? run up to a line wholly in quotes.
        string epl = "FS\"F1\"\nC0,4,L,+1,\"Count\"\nq200\nQ100,24\nLO10,10,50,4\nFE\nFR\"F1\"\n?\n0005\n\"\"\nP3\n";
        var labels = Render(epl);
        Assert.Equal(3, labels.Count);
        Assert.True(Black(labels[2], 12, 10, 46, 4) > 0.5);
    }

    [Fact]
    public void SetClockCommandSetsTheRealTimeClock()
    {
        using (var printer = new EPLPrinter("", ""))
        {
            printer.ProcessCommands("TS03,15,21,10,30,00\n");
            Assert.InRange(printer.RTC.Now, new DateTime(2021, 3, 15, 10, 30, 0), new DateTime(2021, 3, 15, 10, 31, 0));
        }
    }

    [Fact]
    public void BarcodeAndUnknownLinesLeaveTheRestOfTheLabel()
    {
        var label = Render("N\nq200\nQ100,24\nB10,60,0,1,2,4,30,B,\"12345\"\nb10,60,Q,\"HI\"\nY1,2,3\nLO10,10,50,4\nP1\n").Single();
        Assert.True(Black(label, 12, 10, 46, 4) > 0.5);
    }
}
