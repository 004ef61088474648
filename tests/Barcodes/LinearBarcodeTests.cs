using System;
using System.Collections.Generic;
using System.Text;
using Neodynamic.SDK.EPLPrinter;
using Xunit;

public class Code128Tests
{
    /// <summary>
    /// The bar and space widths, in modules, of the rectangles an encoder drew left to right.
    /// </summary>
    private static string Widths(EncoderBase encoder)
    {
        var widths = new StringBuilder();
        double x = 0;
        foreach (ModuleRect bar in encoder.GetRenderContext().GetItems())
        {
            if (bar.GetX() > x)
                widths.Append((int)Math.Round((bar.GetX() - x) / encoder.GetUnitWidth()));
            widths.Append((int)Math.Round(bar.GetWidth() / encoder.GetUnitWidth()));
            x = bar.GetX() + bar.GetWidth();
        }
        return widths.ToString();
    }

    [Fact]
    public void Encode_Auto_StartsInBAndSwitchesToCForFourDigits()
    {
        var encoder = new ValueHolderBase();
        encoder.SetUnitWidth(0.01);
        encoder.SetContent("AB1234");
        encoder.Encode();

        // Start B, A, B, Code C, 12, 34, the check value 102 ((104 + 33 + 2*34 + 3*99 + 4*12 +
        // 5*34) % 103) and the stop.
        Assert.Equal("211214" + "111323" + "131123" + "113141" + "112232" + "131123" + "411131" + "2331112", Widths(encoder));
        Assert.Equal("AB1234", encoder.GetLabel());
    }

    [Fact]
    public void Encode_FixedSetC_RejectsAnOddDigitCount()
    {
        var encoder = new ValueHolderBase();
        encoder.SetCharSet(Code128CharSet.C);
        encoder.SetContent("12345");
        Assert.Throws<PrinterException>(() => encoder.Encode());
    }

    [Fact]
    public void PrefixedText_RejectedContentLeavesTheLastValidOne()
    {
        var encoder = new PrefixedText();
        encoder.SetContent(PrefixedText.Signature);
        Assert.Throws<PrinterException>(() => encoder.SetContent("x"));
        encoder.Encode();
        Assert.Equal(PrefixedText.Signature, encoder.GetLabel());
    }
}

public class IntelligentMailTests
{
    [Fact]
    public void Encode_TrackingAndRoutingCode_GivesTheBarsOfTheSpecificationExample()
    {
        var encoder = new ProductKeyValidator();
        encoder.SetContent("01234567094987654321-01234567891");
        encoder.Encode();

        // Full bars start at the top and are three guard heights tall, ascenders two from the
        // top, descenders two from one guard height down, trackers one.
        double unit = encoder.GetGuardHeight();
        var bars = new StringBuilder();
        foreach (ModuleRect bar in encoder.GetRenderContext().GetItems())
        {
            bool top = bar.GetY() < unit / 2;
            int height = (int)Math.Round(bar.GetHeight() / unit);
            bars.Append(top ? (height == 3 ? 'F' : 'A') : (height == 2 ? 'D' : 'T'));
        }
        Assert.Equal("AADTFFDFTDADTAADAATFDTDDAAADDTDTTDAFADADDDTFFFDDTTTADFAAADFTDAADA", bars.ToString());
    }
}
