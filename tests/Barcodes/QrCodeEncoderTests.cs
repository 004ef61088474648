using System;
using System.Collections;
using System.Reflection;
using System.Runtime.Serialization;
using Xunit;

public class QrCodeEncoderTests
{
    [Fact]
    public void Version1MMatchesTheStandardsExample()
    {
        // QrEncoderBase's constructor looks up encodings by hidden names, which throws at run time;
        // the encoder is made without it, and the state the constructors would set is set here.
        QrCodeEncoder encoder = (QrCodeEncoder)FormatterServices.GetUninitializedObject(typeof(QrCodeEncoder));
        typeof(EncoderBase).GetField("properties", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(encoder, new Hashtable());
        encoder.SetEncodingName("iso-8859-1");
        encoder.SetErrorCorrection(QrErrorCorrectionLevel.Medium);
        encoder.SetErrorRate(1);
        encoder.SetContent("01234567");
        encoder.Encode();

        // ISO/IEC 18004 Annex I: "01234567" in 1-M gives data codewords 10 20 0C 56 61 80 EC 11 ...
        // and error correction codewords A5 24 D4 C1 ED 36 C7 87 2C 55, under mask 010.
        string[] expected =
        {
            "XXXXXXX  X XX XXXXXXX",
            "X     X  XXXX X     X",
            "X XXX X X     X XXX X",
            "X XXX X XX    X XXX X",
            "X XXX X X XXX X XXX X",
            "X     X X   X X     X",
            "XXXXXXX X X X XXXXXXX",
            "        X  XX        ",
            "X XXXXX  X  X XXXXX  ",
            "   X X XX X X  X XX  ",
            "  X   XX X X X  XXXXX",
            "    X    X     XXXX  ",
            "   XXXXXX  X X  X    ",
            "        X XXXXX  XX  ",
            "XXXXXXX  XX X XX     ",
            "X     X X XXXXX   X X",
            "X XXX X X   X  X XX  ",
            "X XXX X XX  X  X     ",
            "X XXX X X XX X  X X  ",
            "X     X        XX XX ",
            "XXXXXXX XXXX X  X X  ",
        };
        char[][] actual = new char[21][];
        for (int row = 0; row < 21; row++)
        {
            actual[row] = new string(' ', 21).ToCharArray();
        }
        foreach (ModuleRect m in encoder.GetRenderContext().GetItems())
        {
            actual[(int)Math.Round(m.GetY())][(int)Math.Round(m.GetX())] = 'X';
        }
        Assert.Equal(expected, Array.ConvertAll(actual, line => new string(line)));
    }
}
