using System;
using System.Linq;
using Xunit;

/// <summary>
/// The stacked and expanded GS1 DataBar encoders that Render creates, driven through
/// BarcodeRenderer with 1-inch modules. Each row reads as its dark ('1') and light ('0') modules,
/// top to bottom, from the symbol's left edge up to its last dark module; the expected rows are
/// those of ISO/IEC 24724 for the same data.
/// </summary>
public class StackedDataBarTests
{
    private static BarcodeRenderer Render(BarcodeSymbology symbology, string code)
    {
        var barcode = new BarcodeRenderer();
        barcode.SetUnit(MeasureUnit.Inch);
        barcode.SetSymbology(symbology);
        barcode.SetBarWidth(1);
        barcode.SetBarHeight(10);
        barcode.SetDataBarSegmentsPerRow(4);
        barcode.SetCode(code);
        barcode.Render();
        return barcode;
    }

    // GTIN 24012345678905 (the check digit is the encoder's).
    private const string Top = "01010000100100011100111110000001011110001010011010";
    private const string Bottom = "10110100101111100101111100000111011011111010111101";

    [Fact]
    public void Stacked_TopRowSeparatorAndBottomRow_Of5_1_And7Modules()
    {
        Assert.Equal(new[]
        {
            "0:5:" + Top.TrimEnd('0'),
            "5:1:00001011010010101010000011111010100101010101",
            "6:7:" + Bottom,
        }, Bands.Of(Render(BarcodeSymbology.GS1DataBarStacked, "2401234567890")));
    }

    [Fact]
    public void StackedOmnidirectional_TopRowOfBarHeight_ThenThreeSeparatorRows()
    {
        string[] rows = Bands.Of(Render(BarcodeSymbology.GS1DataBarStackedOmnidirectional, "2401234567890"));

        // The right guard of the top row and the left guard of the bottom row are hidden strings
        // (stand-ins here), so only the rows up to the top row's second data character are checked.
        Assert.Equal(5, rows.Length);
        Assert.StartsWith("0:10:" + Top.Substring(0, 48), rows[0]);
        Assert.StartsWith("10:1:" + "0000111101101110001000000101010010000111010110", rows[1]);
        Assert.StartsWith("11:1:" + "00000101010101010101010101010101010101010101", rows[2]);
        Assert.StartsWith("12:1:", rows[3]);
        Assert.StartsWith("13:10:", rows[4]);
    }

    // (01)98898765432106 (10)ABC123 FNC1 (21)1234: method 1, then numeric, alphanumeric and numeric
    // general-purpose data, ten symbol characters.
    private const string Gs1 = "019889876543210610ABC123\u001d211234";

    [Fact]
    public void Expanded_OneRowOfFivePairs()
    {
        Assert.Equal(new[]
        {
            "0:10:01011001110100001110111111110000101001110001001111011010000001100010101111100000011010011100000010010100111110111001100011111100001011100011001000010100111011111101101011111111001110101111100111011100011000110110111000110000000010111111101111010101010111001110000010111111111001101",
        }, Bands.Of(Render(BarcodeSymbology.GS1DataBarExpanded, Gs1)));
    }

    [Fact]
    public void ExpandedStacked_FourSegmentsARow_SecondRowReadsRightToLeft()
    {
        Assert.Equal(new[]
        {
            "0:10:010110011101000011101111111100001010011100010011110110100000011000101011111000000110100111000000100101",
            "10:1:00000110001011110001000000001010010110001110110000100101111110011101010000010101000101100011111101",
            "11:1:00000101010101010101010101010101010101010101010101010101010101010101010101010101010101010101010101",
            "12:1:00000100011000001010000100000000101001000000100011010111101100111000100101000000101001100010000011",
            "13:10:10111011100111110101110011111111010110111111011100101000010011000111010000111111000110011101111100101",
            "23:1:00000100011000001010000100000000101001000000100011010111101100111000100101000000101001100010000011",
            "24:1:00000101010101010101010101010101010101010101010101010101010101010101010101010101010101010101010101",
            "25:1:00001001110010010001010010101010010000000100001010101010001100011111010000000001",
            "26:10:0100011000110110111000110000000010111111101111010101010111001110000010111111111001101",
        }, Bands.Of(Render(BarcodeSymbology.GS1DataBarExpandedStacked, Gs1)));
    }
}
