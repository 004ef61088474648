using System.Collections;
using Xunit;

public class Pdf417Tests
{
    // Exposes the codewords the encoders build, after Encode has run as BarcodeRenderer runs it.
    private sealed class Pdf417Probe : LookupTables { public ArrayList Codewords => dataCodewords; }
    private sealed class MicroPdf417Probe : Barcode { public ArrayList Codewords => codewords; public RectangularMatrixSize Size => size; }

    [Fact]
    public void Pdf417_MatchesTheSpecificationExample()
    {
        // ISO/IEC 15438 worked example: "PDF417" at error-correction level 1 gives the length
        // descriptor 5, text codewords 453 178 121 239 and the check codewords 452 327 657 619.
        var encoder = new Pdf417Probe();
        encoder.SetContent("PDF417");
        encoder.SetErrorCorrectionLevel(ErrorCorrectionLevel.Level1);
        encoder.SetRows(3);
        encoder.SetUnitWidth(0.01);
        encoder.SetWideRatio(3);

        encoder.Encode();

        Assert.Equal(new object[] { 5, 453, 178, 121, 239, 452, 327, 657, 619 }, encoder.Codewords.ToArray());
        // 3 rows of bars: 4 in the start pattern, 4 in each indicator and codeword, 5 in the stop.
        Assert.Equal(3 * (4 + 4 * 5 + 5), encoder.GetRenderContext().GetItems().Count);
    }

    [Fact]
    public void MicroPdf417_SmallestSizeWithItsSevenCheckCodewords()
    {
        // Text latch, the same text codewords, two pads to the 7 data codewords of 1 x 14, then
        // its 7 check codewords (the symbol matches zint's MicroPDF417 for the same input).
        var encoder = new MicroPdf417Probe();
        encoder.SetContent("PDF417");
        encoder.SetUnitWidth(0.01);
        encoder.SetBarHeight(0.02);

        encoder.Encode();

        Assert.Equal(RectangularMatrixSize.V1X14, encoder.Size);
        Assert.Equal(new object[] { 900, 453, 178, 121, 239, 900, 900, 393, 904, 95, 716, 3, 811, 744 }, encoder.Codewords.ToArray());
    }
}
