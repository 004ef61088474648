/*
 * Looks up per-font data by exact font-name match against entries from StringTable. GetPageBytes
 * picks an embedded byte resource, and GetPageSize picks a pair of float dimensions. IsPortrait
 * and IsLandscape classify a name by orientation. Each lookup has its own list of names, and names
 * missing from a list take that method's default.
 */
using System;

internal sealed class FontPages
{
    /// <summary>
    /// Comparisons run in order and the first match wins. Any name not listed, including null,
    /// returns resource 04.
    /// </summary>
    internal static byte[] GetPageBytes(string fontName)
    {
        if (fontName == StringTable.bad(1869669730))
        {
            return BinaryResources.GetResourceBytes01();
        }

        if (fontName == StringTable.bad(1869670402))
        {
            return BinaryResources.GetResourceBytes02();
        }

        if (fontName == StringTable.bad(1869671418))
        {
            return BinaryResources.GetResourceBytes03();
        }

        if (fontName == StringTable.bad(1869671402))
        {
            return BinaryResources.GetResourceBytes05();
        }

        if (fontName == StringTable.bad(1869671394))
        {
            return BinaryResources.GetResourceBytes06();
        }

        if (fontName == StringTable.bad(1869671386))
        {
            return BinaryResources.GetResourceBytes07();
        }

        if (fontName == StringTable.bad(1869648200))
        {
            return BinaryResources.GetResourceBytes09();
        }
        return BinaryResources.GetResourceBytes04();
    }

    /// <summary>
    /// Passes straight through to GetPageBytes with no caching.
    /// </summary>
    internal static byte[] LoadPageBytes(string fontName)
    {
        return GetPageBytes(fontName);
    }

    /// <summary>
    /// This list has more names than GetPageBytes. A name such as entry 1869671410 therefore gets
    /// its own size (24, 14) but the default bytes. Unknown names return (12, 8), the same pair as
    /// the first entry.
    /// </summary>
    internal static Tuple<float, float> GetPageSize(string fontName)
    {
        if (fontName == StringTable.bad(1869669730))
        {
            return new Tuple<float, float>(12f, 8f);
        }
        if (fontName == StringTable.bad(1869670402))
        {
            return new Tuple<float, float>(16f, 10f);
        }
        if (fontName == StringTable.bad(1869671418))
        {
            return new Tuple<float, float>(20f, 12f);
        }
        if (fontName == StringTable.bad(1869671410))
        {
            return new Tuple<float, float>(24f, 14f);
        }
        if (fontName == StringTable.bad(1869671402))
        {
            return new Tuple<float, float>(48f, 32f);
        }
        if (fontName == StringTable.bad(1869671394))
        {
            return new Tuple<float, float>(17f, 12f);
        }
        if (fontName == StringTable.bad(1869671386))
        {
            return new Tuple<float, float>(24f, 18f);
        }
        if (fontName == StringTable.bad(1869671378) || fontName == StringTable.bad(1869671370))
        {
            return new Tuple<float, float>(24f, 24f);
        }
        return new Tuple<float, float>(12f, 8f);
    }

    /// <summary>
    /// Returns false for eight names and true for every other name, including unknown ones.
    /// </summary>
    internal static bool IsPortrait(string fontName)
    {
        if (fontName == StringTable.bad(1869670410) || fontName == StringTable.bad(1869671177) || fontName == StringTable.bad(1869671169) || fontName == StringTable.bad(1869671161) || fontName == StringTable.bad(1869671153) || fontName == StringTable.bad(1869671145) || fontName == StringTable.bad(1869671137) || fontName == StringTable.bad(1869671129))
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Lists seven of IsPortrait's eight names. Entry 1869670410 is the one left out, so it is
    /// neither portrait nor landscape, while unknown names count as portrait only.
    /// </summary>
    internal static bool IsLandscape(string fontName)
    {
        if (fontName == StringTable.bad(1869671177) || fontName == StringTable.bad(1869671169) || fontName == StringTable.bad(1869671161) || fontName == StringTable.bad(1869671153) || fontName == StringTable.bad(1869671145) || fontName == StringTable.bad(1869671137) || fontName == StringTable.bad(1869671129))
        {
            return true;
        }
        return false;
    }

}
