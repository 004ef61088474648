using System.Collections;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using Xunit;

public class Gs1QrCodeEncoderTests
{
    // QrEncoderBase's constructor looks up encodings by hidden names, which throws at run time;
    // the encoder is made without it, and the state the constructors would set is set here.
    private static string Modules<T>(string code, bool escapes) where T : QrCodeEncoder
    {
        T encoder = (T)FormatterServices.GetUninitializedObject(typeof(T));
        typeof(EncoderBase).GetField("properties", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(encoder, new Hashtable());
        encoder.SetEncodingName("iso-8859-1");
        encoder.SetErrorCorrection(QrErrorCorrectionLevel.Medium);
        encoder.SetErrorRate(1);
        encoder.SetEscapesEnabled(escapes);
        encoder.SetContent(code);
        encoder.Encode();
        return string.Join(";", encoder.GetRenderContext().GetItems().Select(r => r.GetX() + "," + r.GetY()));
    }

    [Fact]
    public void Gs1QrCode_EncodesTheElementStringInFnc1FirstPositionMode()
    {
        // AI 01 (GTIN) then AI 10 (batch, variable length) and AI 17 (expiry date): the GS1 symbol
        // is the QR symbol of the same digits led by the FNC1 escape (written, as the GS1 Aztec
        // encoder writes it, through its string id), with another after the batch.
        string gs1 = Modules<Gs1QrCodeEncoder>("0109501101020917" + "10ABC" + "\u00C8" + "17251231", false);
        string fnc1 = StringTable.bad(1869662052);

        Assert.Equal(Modules<QrCodeEncoder>(fnc1 + "0109501101020917" + "10ABC" + fnc1 + "17251231", true), gs1);
        Assert.NotEqual(Modules<QrCodeEncoder>("0109501101020917" + "10ABC17251231", false), gs1);
    }
}
