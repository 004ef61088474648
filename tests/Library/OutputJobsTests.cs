using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Neodynamic.SDK.EPLPrinter;
using SkiaSharp;
using Xunit;

public class OutputJobsTests
{
    // A 400 x 200 dot label with a 3-dot box from (20,40) to (300,150), two copies.
    private const string Label = "N\nq400\nQ200,24\nX20,40,3,300,150\nP2\n";

    private static List<byte[]> Render(RenderOutputFormat format, Action<EPLPrinter> setUp = null, string label = Label)
    {
        using (var printer = new EPLPrinter("", ""))
        {
            printer.RenderOutputFormat = format;
            setUp?.Invoke(printer);
            return printer.ProcessCommands(label);
        }
    }

    /// <summary>
    /// The colour most pixels of the area have; the evaluation tiles cover only a few of them.
    /// </summary>
    private static SKColor Dominant(byte[] png, int left, int top, int right, int bottom)
    {
        using (SKBitmap bitmap = SKBitmap.Decode(png))
        {
            var colors = new List<SKColor>();
            for (int y = top; y < bottom; y++)
                for (int x = left; x < right; x++)
                    colors.Add(bitmap.GetPixel(x, y).WithAlpha(255));
            return colors.GroupBy(c => c).OrderByDescending(g => g.Count()).First().Key;
        }
    }

    private static byte[] Png(SKColor color)
    {
        using (var bitmap = new SKBitmap(400, 200))
        {
            bitmap.Erase(color);
            return SKImage.FromBitmap(bitmap).Encode(SKEncodedImageFormat.Png, 100).ToArray();
        }
    }

    [Fact]
    public void PngIsOneImagePerLabelWithTheBoxInRibbonBlackAndTheDpiInPhys()
    {
        List<byte[]> pages = Render(RenderOutputFormat.PNG);

        Assert.Equal(2, pages.Count);
        using (SKBitmap bitmap = SKBitmap.Decode(pages[0]))
        {
            Assert.Equal(new SKSizeI(400, 200), bitmap.Info.Size);
        }
        Assert.Equal(SKColors.Black, Dominant(pages[0], 30, 40, 300, 43));
        Assert.Equal(SKColors.White, Dominant(pages[0], 330, 20, 390, 190));
        // pHYs: 203 dpi = 7992 pixels per metre on both axes, unit metre.
        string hex = BitConverter.ToString(pages[0]).Replace("-", "");
        Assert.Contains("00000009" + "70485973" + "00001F38" + "00001F38" + "01", hex);
    }

    [Fact]
    public void PngTextBlockReadsBackTheFieldsItWrote()
    {
        var block = new EncodedBlock(null);
        block.SetText("Title", "Body");
        block.WriteHeader("en");
        block.WriteTrailer("Name");
        var copy = new EncodedBlock(null);
        copy.Deserialize(block.Serialize());
        Assert.Equal(new[] { "Title", "en", "Name", "Body" }, new[] { copy.GetTitle(), copy.ReadHeader(), copy.ReadTrailer(), copy.GetContent() });
    }

    [Fact]
    public void JpgCarriesTheDpiInItsJfifHeader()
    {
        byte[] jpg = Render(RenderOutputFormat.JPG)[0];

        Assert.Equal(new byte[] { 0xFF, 0xD8 }, jpg.Take(2));
        Assert.Equal(new byte[] { 1, 0, 203, 0, 203 }, jpg.Skip(13).Take(5));
        using (SKBitmap bitmap = SKBitmap.Decode(jpg))
        {
            Assert.Equal(new SKSizeI(400, 200), bitmap.Info.Size);
        }
    }

    [Fact]
    public void PdfIsOneDocumentWithAPagePerLabel()
    {
        List<byte[]> pages = Render(RenderOutputFormat.PDF);

        Assert.Single(pages);
        string pdf = Encoding.ASCII.GetString(pages[0]);
        Assert.StartsWith("%PDF", pdf);
        Assert.Equal(2, Regex.Matches(pdf, @"/Type\s*/Page\b").Count);
        // 400 x 200 dots at 203 dpi, in points.
        Assert.Contains("/MediaBox [0 0 141.8", pdf);
    }

    [Fact]
    public void PcxIsAOneBitImageWhoseRowsHoldTheBox()
    {
        byte[] pcx = Render(RenderOutputFormat.PCX)[0];

        // Maker 10, RLE, 1 bit; Xmax 399, Ymax 199, 203 x 203 dpi; 1 plane of 50 bytes a line.
        Assert.Equal(new byte[] { 10, 0, 1, 1, 0, 0, 0, 0, 0x8F, 1, 199, 0, 203, 0, 203, 0 }, pcx.Take(16));
        Assert.Equal(new byte[] { 1, 50, 0 }, pcx.Skip(65).Take(3));
        // Unpack the RLE rows; a clear bit is black.
        var rows = new List<byte>();
        for (int i = 128; i < pcx.Length; i++)
        {
            if (pcx[i] >= 0xC0)
                rows.AddRange(Enumerable.Repeat(pcx[++i], pcx[i - 1] & 0x3F));
            else
                rows.Add(pcx[i]);
        }
        Assert.Equal(200 * 50, rows.Count);
        Assert.True(rows.Skip(41 * 50 + 4).Take(33).Count(b => b == 0) > 25);
        Assert.True(rows.Skip(10 * 50).Take(50).Count(b => b == 0xFF) > 40);
    }

    [Fact]
    public void GrfListsTotalAndRowBytesThenOneCompressedRowALine()
    {
        // A vertical line at dot 160: each row is 40 '0', "FF" and zeros to its end (','), or
        // ':' when it repeats the row before.
        byte[] grf = Render(RenderOutputFormat.GRF, null, "N\nq400\nQ200,24\nLO160,0,8,200\nP1\n")[0];

        string text = Encoding.ASCII.GetString(grf);
        Assert.StartsWith("GW10000,50,", text);
        Assert.Contains("FF,", text);
        // The evaluation tiles count as black in the rare run whose random colour has no blue,
        // which can end a few rows on a dot instead of ','.
        Assert.InRange(text.Substring(11).Count(c => c == ',' || c == ':'), 190, 200);
    }

    [Fact]
    public void EplIsAGwGraphicWithBlackAsClearBits()
    {
        byte[] epl = Render(RenderOutputFormat.EPL)[0];

        byte[] head = Encoding.ASCII.GetBytes("GW50,200,");
        Assert.Equal(head, epl.Take(head.Length));
        Assert.Equal(head.Length + 50 * 200, epl.Length);
        // Row 10 is white but for the odd evaluation tile; row 41 is the box's top edge.
        Assert.True(epl.Skip(head.Length + 10 * 50).Take(50).Count(b => b == 0xFF) > 40);
        Assert.True(epl.Skip(head.Length + 41 * 50 + 4).Take(33).Count(b => b == 0x00) > 25);
    }

    [Fact]
    public void FpIsAGpGraphicOfRunLengthRows()
    {
        byte[] fp = Render(RenderOutputFormat.FP)[0];

        string text = Encoding.ASCII.GetString(fp);
        int comma = text.IndexOf(',');
        Assert.Equal("GP" + (fp.Length - comma - 1), text.Substring(0, comma));
        // Header 64, 2, then width 400 and height 200, big-endian.
        Assert.Equal(new byte[] { 64, 2, 1, 0x90, 0, 200 }, fp.Skip(comma + 1).Take(6));
    }

    [Fact]
    public void NvIsAGsLGraphicWithItsSizeAndBits()
    {
        byte[] nv = Render(RenderOutputFormat.NV)[0];

        Assert.Equal(new byte[] { 0x1D, 0x28, 0x4C }, nv.Take(3));
        // Length = 11 + 10000 bitmap bytes, low byte first; width 400 and height 200 likewise.
        Assert.Equal(nv.Length - 5, nv[3] | nv[4] << 8);
        Assert.Equal(new byte[] { 1, 0x90, 1, 200, 0, 0x31 }, nv.Skip(10).Take(6));
        Assert.Equal(0xFF, nv[16 + 41 * 50 + 10]);
    }

    [Fact]
    public void PclCarriesTheRasterAsRgbRows()
    {
        byte[] pcl = Render(RenderOutputFormat.PCL)[0];

        Assert.True(pcl.Length > 400 * 200 * 3);
    }

    [Fact]
    public void Rotation90TurnsTheLabelClockwise()
    {
        byte[] png = Render(RenderOutputFormat.PNG, p => p.RenderOutputRotation = RenderOutputRotation.Rot90Clockwise)[0];

        using (SKBitmap bitmap = SKBitmap.Decode(png))
        {
            Assert.Equal(new SKSizeI(200, 400), bitmap.Info.Size);
        }
        // The box's top edge (rows 40 to 42) becomes columns 157 to 159.
        Assert.Equal(SKColors.Black, Dominant(png, 157, 30, 160, 300));
    }

    [Fact]
    public void ThumbnailSizeFitsTheLabelIntoASquare()
    {
        byte[] png = Render(RenderOutputFormat.PNG, p => p.ThumbnailSize = 100)[0];

        using (SKBitmap bitmap = SKBitmap.Decode(png))
        {
            Assert.Equal(new SKSizeI(100, 100), bitmap.Info.Size);
            // 400 x 200 scales to 100 x 50 from row 25; the square around it is transparent.
            Assert.Equal(0, bitmap.GetPixel(50, 5).Alpha);
            Assert.Equal(255, bitmap.GetPixel(50, 50).Alpha);
        }
    }

    [Fact]
    public void ForcedLabelSizeOverridesQAndQCommands()
    {
        byte[] png = Render(RenderOutputFormat.PNG, p =>
        {
            p.LabelWidth = 300;
            p.LabelHeight = 100;
            p.ForceLabelWidth = true;
            p.ForceLabelHeight = true;
        })[0];

        using (SKBitmap bitmap = SKBitmap.Decode(png))
        {
            Assert.Equal(new SKSizeI(300, 100), bitmap.Info.Size);
        }
    }

    [Fact]
    public void LabelAndRibbonColoursAreRgbaAndInvalidOnesAreRejected()
    {
        byte[] png = Render(RenderOutputFormat.PNG, p =>
        {
            p.RibbonColor = "#FF0000FF";
            p.LabelBackColor = "#00F";
        })[0];

        Assert.Equal(SKColors.Red, Dominant(png, 30, 40, 300, 43));
        Assert.Equal(SKColors.Blue, Dominant(png, 330, 20, 390, 190));
        using (var printer = new EPLPrinter("", ""))
        {
            Assert.Throws<ArgumentException>(() => printer.RibbonColor = "FF0000FF");
            Assert.Throws<ArgumentException>(() => printer.LabelBackColor = "#12345");
        }
    }

    [Fact]
    public void BackgroundImageFileLiesUnderTheLabel()
    {
        string file = Path.GetTempFileName();
        File.WriteAllBytes(file, Png(SKColors.Lime));
        try
        {
            byte[] png = Render(RenderOutputFormat.PNG, p =>
            {
                p.LabelBackColor = "#FFFFFF00";
                p.BackgroudImageFile = file;
            })[0];

            Assert.Equal(SKColors.Lime, Dominant(png, 330, 20, 390, 190));
            Assert.Equal(SKColors.Black, Dominant(png, 30, 40, 300, 43));
        }
        finally
        {
            File.Delete(file);
        }
    }

    [Fact]
    public void WatermarkImageLiesOverTheLabelAtItsOpacity()
    {
        byte[] png = Render(RenderOutputFormat.PNG, p => p.WatermarkImageBase64 = Convert.ToBase64String(Png(SKColors.Blue)))[0];

        // Blue at the default 50 % over white and over the black box.
        SKColor paper = Dominant(png, 330, 20, 390, 190);
        SKColor box = Dominant(png, 30, 40, 300, 43);
        Assert.InRange(paper.Red, 120, 135);
        Assert.Equal(255, paper.Blue);
        Assert.Equal(0, box.Red);
        Assert.InRange(box.Blue, 120, 135);
    }

    [Fact]
    public void InvertColorsTurnsTheContentsWhite()
    {
        byte[] png = Render(RenderOutputFormat.PNG, p =>
        {
            p.LabelBackColor = "#808080FF";
            p.InvertColors = true;
        })[0];

        Assert.Equal(SKColors.White, Dominant(png, 30, 40, 300, 43));
    }

    [Fact]
    public void RenderedElementsListEachLabelsElementsAndOnlyWhenTraced()
    {
        using (var printer = new EPLPrinter("", ""))
        {
            printer.ProcessCommands(Label, true);

            Assert.Equal(2, printer.RenderedElements.Count);
            EPLElement box = printer.RenderedElements[1].Single();
            Assert.Equal("X", box.Name);
            Assert.Equal(new[] { 20, 40, 280, 110 }, new[] { box.X, box.Y, box.Width, box.Height });
            Assert.Contains("{\"name\":\"X\",\"content\":\"\",\"x\":20,\"y\":40,\"width\":280,\"height\":110}", printer.RenderedElementsAsJson);

            printer.ProcessCommands(Label);
            Assert.Null(printer.RenderedElements);
        }
    }

    [Fact]
    public void RenderEventHandsOnEachLabel()
    {
        using (var printer = new EPLPrinter("", ""))
        {
            var seen = new List<byte[]>();
            printer.Render += (sender, e) => seen.Add(e.Buffer);

            List<byte[]> pages = printer.ProcessCommands(Label);

            Assert.Equal(pages, seen);
        }
    }

    [Fact]
    public void EveryKeyIsEvaluationAndGetsTheTrialTiles()
    {
        using (var printer = new EPLPrinter("Owner", "ANY-KEY-1234"))
        {
            byte[] png = printer.ProcessCommands(Label)[0];

            // The tiles are drawn in a random colour: some pixels are neither white nor black.
            using (SKBitmap bitmap = SKBitmap.Decode(png))
            {
                Assert.Contains(bitmap.Pixels, c => c.Red != c.Green || c.Green != c.Blue);
            }
        }
    }
}
