using System;
using System.Linq;
using Xunit;

/// <summary>
/// The Code 49 encoder that Render creates, driven through BarcodeRenderer with 1-inch modules and
/// rows 8 modules tall. Each band reads as "top:height:modules", the modules dark ('1') or light
/// ('0') from the symbol's left edge up to its last dark module; the expected rows are those of
/// ANSI/AIM BC6-2000 for the same data.
/// </summary>
public class Code49Tests
{
    [Fact]
    public void ShiftsAndNumericRun_FourRowsBetweenSeparatorBars()
    {
        var barcode = new BarcodeRenderer();
        barcode.SetUnit(MeasureUnit.Inch);
        barcode.SetSymbology(BarcodeSymbology.Code49);
        barcode.SetBarWidth(1);
        barcode.SetBarHeight(8);
        // Small letters and ':' take shifts, the run of seven digits the numeric mode (4 + 3 digits).
        barcode.SetCode("Code 49: 1234567");
        barcode.Render();

        var rows = Bands.Of(barcode);

        string separator = new string('1', 70);
        Assert.Equal(new[]
        {
            "0:1:" + separator,
            "1:8:1011110110011001001110011011010000100110011000010010000011011100101111",
            "9:1:" + separator,
            "10:8:1010011001100100001111100100101100100001100001011011001011000001101111",
            "18:1:" + separator,
            "19:8:1011001100100001101100010111010000111110101111011010001101100010001111",
            "27:1:" + separator,
            "28:8:1011001111001011101011100111011100111001100100011011010000101111001111",
            "36:1:" + separator,
        }, rows);
    }
}
