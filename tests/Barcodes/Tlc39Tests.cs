using System;
using System.Linq;
using Xunit;

/// <summary>
/// The TLC39 encoder that Render creates, driven through BarcodeRenderer with 1-inch MicroPDF417
/// modules and 2-inch rows.
/// </summary>
public class Tlc39Tests
{
    [Fact]
    public void Tlc39_SerialIsAFourColumnMicroPdf417OnTop_Code39PartIsHiddenStrings()
    {
        // The Code 39 check and bar patterns are hidden strings. Their stand-ins are their ids: the
        // standard-mode check passes only for its own id, and the stand-in patterns draw no bars.
        // So only the MicroPDF417 part is checked: the serial number of the Datamax TLC39 example,
        // as zint draws it in MicroPDF417 with four columns (1-14 characters give 4 rows).
        var barcode = new BarcodeRenderer();
        barcode.SetUnit(MeasureUnit.Inch);
        barcode.SetSymbology(BarcodeSymbology.Tlc39);
        barcode.SetBarWidth(1);
        barcode.SetBarHeight(10);
        barcode.SetTlcNarrowWidth(1);
        barcode.SetTlcRowHeight(2);
        barcode.SetCode("1869671632|ABCD123456789");

        barcode.Render();

        var rows = Bands.Of(barcode);
        Assert.Equal(new[]
        {
            "0:2:110100111010111111010110000111111010101110001001110110110101111110111101111000001000101011010010001",
            "2:2:110100110010100110011111000101000001000111101001110100101101100111100001011001110011111011010110001",
            "4:2:110100010011000101000110000100010011011000001001100100100100001100001101010001000001000011010111001",
            "6:2:110100011011101110111100010100011100101111101001100110111100101001000001011111001001110011010111101",
        }, rows);
    }
}
