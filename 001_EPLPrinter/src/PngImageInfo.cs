/// <summary>
/// The image header of a PNG: size, bit depth and colour model, with the row and pixel sizes
/// derived from them.
/// </summary>
internal sealed class PngImageInfo
{
    /// <summary>Columns (pixels per row).</summary>
    internal readonly int ahd;
    /// <summary>Rows.</summary>
    internal readonly int ahe;
    /// <summary>Bits per sample: 1, 2, 4, 8 or 16.</summary>
    internal readonly int ahf;
    /// <summary>Samples per pixel (channels).</summary>
    internal readonly int ahg;
    /// <summary>Bits per pixel.</summary>
    internal readonly int ahh;
    /// <summary>Bytes per pixel, at least 1 (the filter distance).</summary>
    internal readonly int ahi;
    /// <summary>Bytes per row, without the filter byte.</summary>
    internal readonly int ahj;
    /// <summary>Samples per row.</summary>
    internal readonly int ahk;
    /// <summary>Samples per row when packed: bytes per row for depths below 8.</summary>
    internal readonly int ahl;
    /// <summary>Has an alpha channel.</summary>
    internal readonly bool ahm;
    /// <summary>Greyscale.</summary>
    internal readonly bool ahn;
    /// <summary>Indexed (palette).</summary>
    internal readonly bool aho;
    /// <summary>Several pixels share a byte (depth below 8).</summary>
    internal readonly bool ahp;

    internal PngImageInfo(int cols, int rows, int bitDepth, bool alpha, bool greyscale, bool indexed)
    {
        ahd = cols;
        ahe = rows;
        ahf = bitDepth;
        ahm = alpha;
        ahn = greyscale;
        aho = indexed;
        ahg = (greyscale || indexed) ? (alpha ? 2 : 1) : (alpha ? 4 : 3);
        ahh = ahg * bitDepth;
        ahi = (ahh + 7) / 8;
        ahj = (ahh * cols + 7) / 8;
        ahk = ahg * cols;
        ahp = bitDepth < 8;
        ahl = ahp ? ahj : ahk;
    }

    /// <summary>Greyscale: the name some chunk classes use.</summary>
    internal bool IsSingleMode => ahn;

    /// <summary>Indexed: the name some chunk classes use.</summary>
    internal bool IsByteMode => aho;

    /// <summary>The PNG colour type byte of the header chunk.</summary>
    internal int GetColorType()
    {
        return aho ? 3 : (ahn ? 0 : 2) | (ahm ? 4 : 0);
    }
}
