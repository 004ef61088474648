using System;
using System.Collections.Generic;
using Xunit;

public class MaxiCodeMicroQrTests
{
    private static List<ModuleRect> Render(BarcodeSymbology symbology, string code, Action<BarcodeRenderer> setUp)
    {
        BarcodeRenderer renderer = new BarcodeRenderer();
        renderer.SetSymbology(symbology);
        renderer.SetCode(code);
        setUp(renderer);
        renderer.Render();
        return renderer.GetBounds().GetItems();
    }

    [Fact]
    public void MaxiCodeMode4PlacesModeAndFirstCharacterWhereFigure5Says()
    {
        List<ModuleRect> modules = Render(BarcodeSymbology.MaxiCode, "ABC", r => r.SetMaxiCodeMode(MaxiCodeMode.Mode4));

        // Odd rows sit half a hexagon to the right; rows overlap by a quarter of the width.
        const double width = 0.03464567, pitch = 0.040157482 - 0.03464567 / 4;
        HashSet<int> dark = new HashSet<int>();
        foreach (ModuleRect m in modules)
        {
            int row = (int)Math.Round(m.GetY() / pitch);
            dark.Add(row * 30 + (int)Math.Round((m.GetX() - (row % 2) * width / 2) / width));
        }

        // Codeword 1 is the mode, 4 = 000100: of its bits 1 to 6, only bit 4 (row 10, column 16)
        // is dark. Codeword 2 is 'A', value 1 in code set A: only bit 12 (row 22, column 16).
        int[][] bits = { new[] { 15, 19 }, new[] { 17, 19 }, new[] { 9, 16 }, new[] { 10, 16 }, new[] { 11, 17 }, new[] { 11, 16 },
                         new[] { 22, 13 }, new[] { 22, 12 }, new[] { 23, 13 }, new[] { 23, 12 }, new[] { 21, 17 }, new[] { 22, 16 } };
        for (int i = 0; i < bits.Length; i++)
        {
            Assert.Equal(i == 3 || i == 11, dark.Contains(bits[i][0] * 30 + bits[i][1]));
        }
        // Orientation marks are always dark; the bullseye's centre holds no module.
        Assert.Contains(0 * 30 + 28, dark);
        Assert.Contains(16 * 30 + 20, dark);
        Assert.Contains(23 * 30 + 17, dark);
        Assert.DoesNotContain(16 * 30 + 14, dark);
    }

    [Fact]
    public void MicroQrM2LMatchesTheStandardsExample()
    {
        List<ModuleRect> modules = Render(BarcodeSymbology.MicroQRCode, "01234567", r =>
        {
            r.SetMicroQrVersion(MicroQRVersion.M2);
            r.SetQrErrorCorrection(QrErrorCorrectionLevel.Low);
        });

        // ISO/IEC 18004 Annex I: "01234567" in M2-L gives data codewords 40 18 AC C3 00 and error
        // correction codewords 86 0D 22 AE 30, placed under mask 01.
        string[] expected =
        {
            "XXXXXXX X X X",
            "X     X XXX X",
            "X XXX X  XX X",
            "X XXX X  XXXX",
            "X XXX X XXX  ",
            "X     X X   X",
            "XXXXXXX  XXXX",
            "         XX  ",
            "XX X    X   X",
            " XX X X X X X",
            "XXX  XXXXXXX ",
            "   X X    XX ",
            "XXX X  XX XXX",
        };
        double size = modules[0].GetWidth();
        char[][] actual = new char[13][];
        for (int row = 0; row < 13; row++)
        {
            actual[row] = new string(' ', 13).ToCharArray();
        }
        foreach (ModuleRect m in modules)
        {
            actual[(int)Math.Round(m.GetY() / size)][(int)Math.Round(m.GetX() / size)] = 'X';
        }
        Assert.Equal(expected, Array.ConvertAll(actual, line => new string(line)));
    }
}
