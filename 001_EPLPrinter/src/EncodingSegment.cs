using System.Collections.Generic;

/// <summary>
/// One run of the data in one character mode, as QrSymbolBuilder splits it: the mode and the number
/// of characters, or for an ECI segment the assignment number. GetTotalBits sizes a list of them
/// for one version: each segment costs its 3-bit mode indicator, its character-count field and its
/// data bits.
/// </summary>
internal sealed class EncodingSegment
{
    private CharacterMode mode;
    private int length;

    private EncodingSegment(CharacterMode mode, int length)
    {
        this.mode = mode;
        this.length = length;
    }

    internal static EncodingSegment Byte(int length)
    {
        return new EncodingSegment(CharacterMode.ByteVersioned, length);
    }

    internal static EncodingSegment Kanji(int length)
    {
        return new EncodingSegment(CharacterMode.KanjiVersioned, length);
    }

    internal static EncodingSegment Numeric(int length)
    {
        return new EncodingSegment(CharacterMode.NumericVersioned, length);
    }

    internal static EncodingSegment Alphanumeric(int length)
    {
        return new EncodingSegment(CharacterMode.AlphanumericVersioned, length);
    }

    internal static EncodingSegment Eci(int assignment)
    {
        return new EncodingSegment(CharacterMode.EciVersioned, assignment);
    }

    internal static EncodingSegment StructuredAppend()
    {
        return new EncodingSegment(CharacterMode.StructuredAppendVersioned, 0);
    }

    internal CharacterMode GetMode()
    {
        return mode;
    }

    /// <summary>
    /// The number of characters; for an ECI segment, the assignment number.
    /// </summary>
    internal int GetLength()
    {
        return length;
    }

    /// <summary>
    /// The bits the segments take at this version, or -1 when a segment holds more characters than
    /// its count field can state. Numeric data takes 10 bits per 3 digits (7 for 2 left over, 4 for
    /// 1), alphanumeric 11 bits per 2 chars (6 for 1 left over), byte 8 and kanji 13 bits per char.
    /// An ECI segment takes its 8, 16 or 24 bit assignment; a structured append marker takes only
    /// its indicator.
    /// </summary>
    internal static int GetTotalBits(List<EncodingSegment> segments, int version)
    {
        int total = 0;
        foreach (EncodingSegment segment in segments)
        {
            CharacterMode mode = segment.mode;
            int countBits = mode.GetCharCountBits(version);
            total += 3 + countBits;

            if (mode == CharacterMode.EciVersioned)
            {
                total += segment.length <= 127 ? 8 : segment.length <= 16383 ? 16 : 24;
                continue;
            }
            if (mode == CharacterMode.StructuredAppendVersioned)
                continue;

            if (segment.length >= 1 << countBits)
                return -1;

            if (mode == CharacterMode.NumericVersioned)
                total += segment.length / 3 * 10 + (segment.length % 3 == 2 ? 7 : segment.length % 3 == 1 ? 4 : 0);
            else if (mode == CharacterMode.AlphanumericVersioned)
                total += segment.length / 2 * 11 + segment.length % 2 * 6;
            else if (mode == CharacterMode.ByteVersioned)
                total += segment.length * 8;
            else
                total += segment.length * 13;
        }
        return total;
    }
}
