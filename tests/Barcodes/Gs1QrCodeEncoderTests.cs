using System.Linq;
using Xunit;

public class Gs1QrCodeEncoderTests
{
    private static string Modules(BarcodeSymbology symbology, string code, bool escapes)
    {
        var barcode = new BarcodeRenderer();
        barcode.SetSymbology(symbology);
        barcode.SetQrEscapeEnabled(escapes);
        barcode.SetCode(code);
        barcode.Render();
        return string.Join(";", barcode.GetBounds().GetItems().Select(r => r.GetX() + "," + r.GetY()));
    }

    [Fact]
    public void Gs1QrCode_EncodesTheElementStringInFnc1FirstPositionMode()
    {
        // AI 01 (GTIN) then AI 10 (batch, variable length) and AI 17 (expiry date): the GS1 symbol
        // is the QR symbol of the same digits led by FNC1 ("~1"), with an FNC1 after the batch.
        string gs1 = Modules(BarcodeSymbology.GS1QRCode, "0109501101020917" + "10ABC" + "\u00C8" + "17251231", false);

        Assert.Equal(Modules(BarcodeSymbology.QRCode, "~10109501101020917" + "10ABC~117251231", true), gs1);
        Assert.NotEqual(Modules(BarcodeSymbology.QRCode, "0109501101020917" + "10ABC17251231", false), gs1);
    }
}
