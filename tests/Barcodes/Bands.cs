using System;
using System.Linq;

internal static class Bands
{
    /// <summary>
    /// "top:height:modules" for each band of a rendered symbol, top to bottom; the modules are dark
    /// ('1') or light ('0') from the symbol's left edge up to the band's last dark module.
    /// </summary>
    internal static string[] Of(BarcodeRenderer barcode)
    {
        return barcode.GetBounds().GetItems().GroupBy(r => r.GetY()).OrderBy(g => g.Key).Select(g =>
        {
            var modules = new char[(int)Math.Round(g.Max(r => r.Right()))];
            for (int i = 0; i < modules.Length; i++)
                modules[i] = '0';
            foreach (var r in g)
                for (int x = (int)Math.Round(r.GetX()); x < (int)Math.Round(r.Right()); x++)
                    modules[x] = '1';
            return g.Key + ":" + g.First().GetHeight() + ":" + new string(modules);
        }).ToArray();
    }
}
