/// <summary>
/// Describes the data modes of a QR-style symbol. Each instance pairs a mode indicator value with
/// the width, in bits, of the character-count field that follows it. Plain instances hold three
/// widths, one for each version group. Versioned instances look up one width per version in static
/// tables of 32 entries. GetCharCountBits chooses between the two schemes by UsesVersionTables.
/// </summary>
internal sealed class CharacterMode
{
    private uint bits;
    private int[] countBits;
    internal bool UsesVersionTables;
    private CharacterMode(bool usesVersionTables, uint bits, params int[] countBits)
    {
        this.bits = bits;
        this.countBits = countBits;
        UsesVersionTables = usesVersionTables;
    }
    /// <summary>
    /// Widths for versions 1–9, 10–26 and 27–40, in that order. The ECI and structured append
    /// entries hold zeros, so their count width is 0.
    /// </summary>
    internal static readonly CharacterMode Numeric = new CharacterMode(false, 1u, new int[]{10, 12, 14});
    internal static readonly CharacterMode Alphanumeric = new CharacterMode(false, 2u, new int[]{9, 11, 13});
    internal static readonly CharacterMode Byte = new CharacterMode(false, 4u, new int[]{8, 16, 16});
    internal static readonly CharacterMode Kanji = new CharacterMode(false, 8u, new int[]{8, 10, 12});
    internal static readonly CharacterMode Eci = new CharacterMode(false, 7u, new int[3]);
    internal static readonly CharacterMode StructuredAppend = new CharacterMode(false, 5u, new int[3]);
    private static int[] numericTable = new int[]{4, 5, 6, 7, 7, 5, 6, 7, 7, 8, 5, 6, 7, 7, 8, 8, 5, 7, 7, 8, 8, 8, 7, 7, 8, 8, 9, 7, 8, 8, 8, 9};
    private static int[] alphanumericTable = new int[]{3, 5, 5, 6, 6, 5, 5, 6, 6, 7, 4, 5, 6, 6, 7, 7, 5, 6, 6, 7, 7, 8, 6, 7, 7, 7, 8, 6, 7, 7, 8, 8};
    private static int[] byteTable = new int[]{3, 4, 5, 5, 6, 4, 5, 5, 6, 6, 3, 5, 5, 6, 6, 7, 4, 5, 6, 6, 7, 7, 6, 6, 7, 7, 7, 6, 6, 7, 7, 8};
    private static int[] kanjiTable = new int[]{2, 3, 4, 5, 5, 3, 4, 5, 5, 6, 2, 4, 5, 5, 6, 6, 3, 5, 5, 6, 6, 7, 5, 5, 6, 6, 7, 5, 6, 6, 6, 7};
    /// <summary>
    /// These must stay below the table declarations. Static initializers run in textual order, and
    /// an earlier position would pass null tables to these constructors.
    /// </summary>
    internal static readonly CharacterMode NumericVersioned = new CharacterMode(true, 1u, numericTable);
    internal static readonly CharacterMode AlphanumericVersioned = new CharacterMode(true, 2u, alphanumericTable);
    internal static readonly CharacterMode ByteVersioned = new CharacterMode(true, 3u, byteTable);
    internal static readonly CharacterMode KanjiVersioned = new CharacterMode(true, 4u, kanjiTable);
    internal static readonly CharacterMode EciVersioned = new CharacterMode(true, 7u, new int[numericTable.Length]);
    internal static readonly CharacterMode StructuredAppendVersioned = new CharacterMode(true, 5u, new int[numericTable.Length]);
    internal uint GetBits()
    {
        return bits;
    }
    internal int[] GetCountBits()
    {
        return countBits;
    }
    /// <summary>
    /// For plain modes, (version + 7) / 17 maps versions 1–9 to index 0, 10–26 to 1 and 27–40 to 2;
    /// for example, version 10 gives 17 / 17 = 1. Versioned modes pick a table by indicator value,
    /// not by their own countBits, and index it by version − 1, so version must be 1 to 32.
    /// Indicators 5 and 7 return 0.
    /// </summary>
    internal int GetCharCountBits(int version)
    {
        if (!UsesVersionTables)
        {
            return GetCountBits()[(version + 7) / 17];
        }
        if (GetBits() == 1u)
        {
            return numericTable[version - 1];
        }
        if (GetBits() == 2u)
        {
            return alphanumericTable[version - 1];
        }
        if (GetBits() == 3u)
        {
            return byteTable[version - 1];
        }
        if (GetBits() == 4u)
        {
            return kanjiTable[version - 1];
        }
        return 0;
    }
}
