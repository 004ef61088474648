using System;
using System.Linq;
using Xunit;

/// <summary>
/// The Codablock F encoder that Render creates, driven through BarcodeRenderer with 1-inch modules
/// and rows 10 modules high. Each band reads as its dark ('1') and light ('0') modules, top to
/// bottom, up to its last dark module; the expected rows are those of AIM USS Codablock F for the
/// same data (as zint gives them).
/// </summary>
public class CodablockFTests
{
    [Fact]
    public void FourRowsOfFourColumns_RowIndicators_CodeCRow_AndK1K2InTheLastRow()
    {
        var barcode = new BarcodeRenderer();
        barcode.SetUnit(MeasureUnit.Inch);
        barcode.SetSymbology(BarcodeSymbology.CodablockF);
        barcode.SetBarWidth(1);
        barcode.SetBarHeight(10);
        barcode.SetCode("Codablock F 2024");
        barcode.Render();

        string[] bands = Bands.Of(barcode);

        string edge = new string('1', 101);
        string separator = new string('0', 11) + new string('1', 77);
        Assert.Equal(new[]
        {
            "0:1:" + edge,
            // Start A, Code B, row count 4 - 2, "Coda", check, stop.
            "1:10:11010000100101111011101001000011010001000110100011110101000010011010010110000100011011101100011101011",
            "11:1:" + separator,
            // Row indicator 43, "bloc".
            "12:10:11010000100101111011101100010010010010000110110010100001000111101010000101100100100111101100011101011",
            "22:1:" + separator,
            "23:10:11010000100101111011101011001110011000010010110110011001000110001011011001100111010011001100011101011",
            "33:1:" + separator,
            // Start A, Code C, row indicator 45, 20 24, K1 81, K2 53.
            "34:10:11010000100101110111101011101100011001001110111010011001001011110011011101110100011000101100011101011",
            "44:1:" + edge,
        }, bands);
    }
}
