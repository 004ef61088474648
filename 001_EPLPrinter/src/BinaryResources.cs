/// <summary>
/// Stand-in for the library's embedded binary resources: the EPL font pages (01-07, 09) and the
/// watermark typeface (08). The font files are not part of the code base, so each is a blank
/// placeholder (an empty array); SkiaSharp then falls back to the default typeface.
/// </summary>
internal static class BinaryResources
{
    private static readonly byte[] Blank = new byte[0];

    internal static byte[] GetResourceBytes01() { return Blank; }
    internal static byte[] GetResourceBytes02() { return Blank; }
    internal static byte[] GetResourceBytes03() { return Blank; }
    internal static byte[] GetResourceBytes04() { return Blank; }
    internal static byte[] GetResourceBytes05() { return Blank; }
    internal static byte[] GetResourceBytes06() { return Blank; }
    internal static byte[] GetResourceBytes07() { return Blank; }
    internal static byte[] GetResourceBytes08() { return Blank; }
    internal static byte[] GetResourceBytes09() { return Blank; }
}
