using System.Linq;
using System.Text;
using Xunit;

/// <summary>
/// The encoders Render creates for symbologies that had no code, driven through BarcodeRenderer as
/// the drawers drive it. Narrow bars are 1 inch and wide ones 3, so bar and space widths read as
/// the digits of the symbology's published width patterns.
/// </summary>
public class OneDimensionalEncoderTests
{
    private static BarcodeRenderer Render(BarcodeSymbology symbology, string code)
    {
        var barcode = new BarcodeRenderer();
        barcode.SetUnit(MeasureUnit.Inch);
        barcode.SetSymbology(symbology);
        barcode.SetBarWidth(1);
        barcode.SetBarRatio(3);
        barcode.SetCode(code);
        barcode.Render();
        return barcode;
    }

    // Bar, space, bar, ... widths from the first bar to the last.
    private static string Widths(BarcodeRenderer barcode)
    {
        var text = new StringBuilder();
        double end = double.NaN;
        foreach (var bar in barcode.GetBounds().GetItems().OrderBy(r => r.GetX()))
        {
            if (!double.IsNaN(end))
                text.Append(bar.GetX() - end);
            text.Append(bar.GetWidth());
            end = bar.Right();
        }
        return text.ToString();
    }

    // '1' for a tall bar, '0' for a short one; every bar must end on the same baseline.
    private static string PostalBars(BarcodeRenderer barcode)
    {
        var bars = barcode.GetBounds().GetItems().OrderBy(r => r.GetX()).ToList();
        Assert.All(bars, r => Assert.Equal(0.125, r.Bottom(), 9));
        return string.Concat(bars.Select(r => r.GetHeight() > 0.1 ? '1' : '0'));
    }

    [Fact]
    public void Postnet_DrawsFrameDigitsAndSumCheckDigit()
    {
        var barcode = new BarcodeRenderer();
        barcode.SetSymbology(BarcodeSymbology.Postnet);
        barcode.SetPostalTallBarHeight(0.125);
        barcode.SetPostalShortBarHeight(0.05);
        barcode.SetCode("12345");
        barcode.Render();

        // 1+2+3+4+5 = 15, so the check digit is 5.
        Assert.Equal("1" + "00011" + "00101" + "00110" + "01001" + "01010" + "01010" + "1", PostalBars(barcode));
    }

    [Fact]
    public void Planet_DrawsInvertedDigitPatterns()
    {
        var barcode = new BarcodeRenderer();
        barcode.SetSymbology(BarcodeSymbology.Planet);
        barcode.SetPostalTallBarHeight(0.125);
        barcode.SetPostalShortBarHeight(0.05);
        barcode.SetCode("4090");
        barcode.Render();

        // 4+0+9+0 = 13, so the check digit is 7.
        Assert.Equal("1" + "10110" + "00111" + "01011" + "00111" + "01110" + "1", PostalBars(barcode));
    }

    [Fact]
    public void Plessey_DrawsStartHexDigitsCrcAndStop()
    {
        var barcode = Render(BarcodeSymbology.Plessey, "12");

        // Start 1101; '1' = 1000 and '2' = 0100, least significant bit first; the CRC of those
        // eight bits under x^8+x^7+x^6+x^5+x^3+1 is 00010111; then the stop.
        Assert.Equal("31311331" + "31131313" + "13311313" + "1313133113313131" + "331311313", Widths(barcode));
    }

    [Fact]
    public void DataLogic2of5_DrawsMatrixDigitsBetweenIataStartAndStop()
    {
        var barcode = Render(BarcodeSymbology.DataLogic2of5, "123");

        Assert.Equal("1111" + "311131" + "131131" + "331111" + "311", Widths(barcode));
    }

    [Fact]
    public void EanUpcAddOn_TakesExactlyItsNumberOfDigits()
    {
        Assert.Equal("12", Render(BarcodeSymbology.EanUpcAddOn2, "12").renderedText);

        var error = Assert.Throws<PrinterException>(() => Render(BarcodeSymbology.EanUpcAddOn5, "1234"));
        Assert.Equal(11000, error.GetErrorCode());
    }
}
