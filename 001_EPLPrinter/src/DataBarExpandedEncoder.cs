using System.Collections.Generic;
using System.Text;

/// <summary>
/// GS1 DataBar Expanded (ISO/IEC 24724, section 7): the element string goes into a bit string
/// (linkage flag, encodation method, variable length field, then the data), which is cut into
/// 12-bit data characters of 17 modules. A check character leads them, and each pair of characters
/// sits around a finder pattern. All pairs stand in one row here; the stacked form puts a number of
/// segments (characters) in each row.
/// </summary>
internal class DataBarExpandedEncoder : DataBarEncoder
{
    // Characters of 12-bit value v fall in one of five groups (ISO/IEC 24724, table 13): the
    // first value of the group, the number of even-element combinations, and the module count and
    // widest element of the odd and of the even elements.
    private static readonly int[] GroupStarts = { 0, 348, 1388, 2948, 3988 };
    private static readonly int[] EvenCombinations = { 4, 20, 52, 104, 204 };
    private static readonly int[] OddModules = { 12, 10, 8, 6, 4 };
    private static readonly int[] EvenModules = { 5, 7, 9, 11, 13 };
    private static readonly int[] OddWidest = { 7, 5, 4, 3, 1 };
    private static readonly int[] EvenWidest = { 2, 4, 5, 6, 8 };

    // Finder patterns A1, A2, B1, B2 ... F2 (x2 is x1 reversed).
    private static readonly string[] Finders = { "18411", "11481", "36411", "11463", "34611", "11643", "32811", "11823", "26511", "11562", "22911", "11922" };

    // The finder sequence for 2 to 11 finders (ISO/IEC 24724, table 15), 1 = A1 ... 12 = F2.
    private static readonly int[][] FinderSequences =
    {
        new int[] { 1, 2 },
        new int[] { 1, 4, 3 },
        new int[] { 1, 6, 3, 8 },
        new int[] { 1, 10, 3, 8, 5 },
        new int[] { 1, 10, 3, 8, 7, 12 },
        new int[] { 1, 10, 3, 8, 9, 12, 11 },
        new int[] { 1, 2, 3, 4, 5, 6, 7, 8 },
        new int[] { 1, 2, 3, 4, 5, 6, 7, 10, 9 },
        new int[] { 1, 2, 3, 4, 5, 6, 7, 10, 11, 12 },
        new int[] { 1, 2, 3, 4, 5, 8, 7, 10, 9, 12, 11 }
    };

    private const char Fnc1 = (char)29;

    // Segments (characters) per row; 22, the most a symbol holds, keeps every pair in one row.
    protected int segmentsPerRow = 22;

    // The 2D component of an expanded composite has four columns.
    protected override short GetMaxMode() => 4;

    internal override void Encode()
    {
        if (GetContent() == null || GetContent().Length == 0)
        {
            throw new PrinterException(10000);
        }
        string[] parts = GetContent().Split('|');
        argument = parts.Length > 1 ? parts[1] : string.Empty;
        if (argument.Length > 0)
        {
            if (GetAlternate())
            {
                Gs1Encoder.ParseAiElements(argument);
            }
            else if (!Gs1Encoder.AllCharactersValid(argument))
            {
                throw new PrinterException(11001);
            }
        }
        else
        {
            encodingMode = 0;
        }
        if (GetAlternate())
        {
            Gs1Encoder.ParseAiElements(parts[0]);
        }
        // The flat element string: AI digits and data, FNC1 after each variable-length element.
        string data = Gs1Encoder.ExpandAiSyntax(parts[0]).Replace('È', Fnc1);
        InitializeRenderContext();
        List<string> separators = new List<string>();
        List<string> rows = BuildRows(BuildBits(data), separators);
        double unit = GetUnitWidth();
        double y = 0.0;
        for (int i = 0; i < rows.Count; i++)
        {
            if (i > 0)
            {
                // Three one-module separator rows join two rows (ISO/IEC 24724, 7.2.8).
                DataBarRows.Draw(this, separators[i - 1], y, unit);
                DataBarRows.Draw(this, Alternating(rows[i - 1].Length), y + unit, unit);
                DataBarRows.Draw(this, separators[i], y + 2.0 * unit, unit);
                y += 3.0 * unit;
            }
            DataBarRows.Draw(this, rows[i], y, GetBarHeight());
            y += GetBarHeight();
        }
        if (GetAutoLabel())
        {
            SetLabel(parts[0]);
        }
        if (encodingMode > 0)
        {
            encodingMode = DataBarRows.AddComposite(this, encodingMode, argument, GetMaxMode(), separators[0]);
        }
    }

    /// <summary>
    /// The bit string of 7.2.5: linkage flag, method "1" for a GTIN in (01) (its first digit in 4
    /// bits, the next twelve in four 10-bit groups, the check digit left out) or "00" for other
    /// data, the two-bit variable length field, the rest in general-purpose encodation, then the
    /// padding to whole characters (at least three).
    /// </summary>
    private string BuildBits(string data)
    {
        StringBuilder bits = new StringBuilder(encodingMode > 0 ? "1" : "0");
        string rest = data;
        int lengthField;
        if (data.Length >= 16 && data.StartsWith("01") && IsDigits(data.Substring(2, 14)))
        {
            bits.Append('1');
            lengthField = bits.Length;
            bits.Append("00");
            AppendValue(bits, data[2] - '0', 4);
            for (int i = 0; i < 4; i++)
            {
                AppendValue(bits, int.Parse(data.Substring(3 + 3 * i, 3)), 10);
            }
            rest = data.Substring(16);
        }
        else
        {
            bits.Append("00");
            lengthField = bits.Length;
            bits.Append("00");
        }
        bool numeric = EncodeGeneral(bits, rest);
        int padding = (12 - bits.Length % 12) % 12;
        if (bits.Length < 36)
        {
            padding = 36 - bits.Length;
        }
        // The last row must hold more than one character.
        if (((bits.Length + padding) / 12 + 1) % segmentsPerRow == 1)
        {
            padding += 12;
        }
        StringBuilder pad = new StringBuilder(rest.Length > 0 && numeric ? "0000" : string.Empty);
        while (pad.Length < padding)
        {
            pad.Append("00100");
        }
        bits.Append(pad.ToString(0, padding));
        int characters = bits.Length / 12 + 1;
        bits[lengthField] = characters % 2 == 1 ? '1' : '0';
        bits[lengthField + 1] = characters > 14 ? '1' : '0';
        return bits.ToString();
    }

    /// <summary>
    /// General-purpose encodation (7.2.5.5): numeric, alphanumeric and ISO/IEC 646 modes, starting
    /// numeric, with the latch rules of the standard. Returns whether it ended in numeric mode.
    /// </summary>
    private static bool EncodeGeneral(StringBuilder bits, string text)
    {
        int mode = 0;
        int i = 0;
        while (i < text.Length)
        {
            char c = text[i];
            if (mode == 0)
            {
                if (i + 1 < text.Length ? IsNumericPair(text, i) : char.IsDigit(c))
                {
                    if (i + 1 < text.Length)
                    {
                        AppendValue(bits, 11 * NumericValue(c) + NumericValue(text[i + 1]) + 8, 7);
                        i += 2;
                    }
                    else
                    {
                        // A last single digit takes 4 bits where that fills the character, else it
                        // is paired with FNC1.
                        int left = 12 - bits.Length % 12;
                        AppendValue(bits, left >= 4 && left <= 6 ? c - '0' + 1 : 11 * (c - '0') + 18, left >= 4 && left <= 6 ? 4 : 7);
                        i++;
                    }
                }
                else
                {
                    bits.Append("0000");
                    mode = 1;
                }
                continue;
            }
            if (c == Fnc1)
            {
                // FNC1 returns to numeric mode.
                bits.Append("01111");
                mode = 0;
                i++;
                continue;
            }
            int numeric = NumericRun(text, i);
            if (mode == 1)
            {
                if (!IsAlphanumeric(c))
                {
                    bits.Append("00100");
                    mode = 2;
                    continue;
                }
                if (numeric >= 6 || (numeric >= 4 && i + numeric == text.Length))
                {
                    bits.Append("000");
                    mode = 0;
                    continue;
                }
            }
            else if (NextIsoOnly(text, i) >= 10)
            {
                if (numeric >= 4)
                {
                    bits.Append("000");
                    mode = 0;
                    continue;
                }
                if (AlphanumericRun(text, i) >= 5)
                {
                    bits.Append("00100");
                    mode = 1;
                    continue;
                }
            }
            if (char.IsDigit(c))
            {
                AppendValue(bits, c - '0' + 5, 5);
            }
            else if (c >= 'A' && c <= 'Z')
            {
                AppendValue(bits, mode == 1 ? c - 33 : c - 1, mode == 1 ? 6 : 7);
            }
            else if (mode == 1)
            {
                AppendValue(bits, 58 + "*,-./".IndexOf(c), 6);
            }
            else if (c >= 'a' && c <= 'z')
            {
                AppendValue(bits, c - 7, 7);
            }
            else
            {
                int index = "!\"%&'()*+,-./:;<=>?_ ".IndexOf(c);
                if (index < 0)
                {
                    throw new PrinterException(11000);
                }
                AppendValue(bits, 232 + index, 8);
            }
            i++;
        }
        return mode == 0;
    }

    /// <summary>
    /// The data characters after the check character, each pair around its finder, cut into rows
    /// of segmentsPerRow characters (7.2.7): the left guard, the pairs of the row, the right guard.
    /// In an even-numbered row of a symbol with an even number of pairs per row the pairs read
    /// right to left, and such a row starts with a dark module.
    /// </summary>
    private List<string> BuildRows(string bits, List<string> separators)
    {
        int count = bits.Length / 12;
        if (count > 21)
        {
            throw new PrinterException(11000);
        }
        int[][] characters = new int[count + 1][];
        int checksum = 0;
        int[] sequence = FinderSequences[(count + 1 + 1) / 2 - 2];
        for (int i = 1; i <= count; i++)
        {
            characters[i] = CharacterWidths(System.Convert.ToInt32(bits.Substring(12 * (i - 1), 12), 2));
            // The weight row follows the finder beside the character and its side of it.
            int finder = sequence[i / 2];
            int row = 2 * (finder - 1) + (i % 2) - 1;
            for (int j = 0; j < 8; j++)
            {
                checksum += characters[i][7 - j] * Weight(8 * row + j);
            }
        }
        characters[0] = CharacterWidths(211 * (count + 1 - 4) + checksum % 211);
        List<string> pairs = new List<string>();
        for (int p = 0; p < sequence.Length; p++)
        {
            StringBuilder pair = new StringBuilder();
            for (int j = 7; j >= 0; j--)
            {
                pair.Append(characters[2 * p][j]);
            }
            pair.Append(Finders[sequence[p] - 1]);
            if (2 * p + 1 <= count)
            {
                for (int j = 0; j < 8; j++)
                {
                    pair.Append(characters[2 * p + 1][j]);
                }
            }
            pairs.Add(pair.ToString());
        }
        int perRow = segmentsPerRow / 2;
        List<string> rows = new List<string>();
        for (int first = 0, number = 1; first < pairs.Count; first += perRow, number++)
        {
            StringBuilder elements = new StringBuilder();
            int columns = System.Math.Min(perRow, pairs.Count - first);
            for (int p = first; p < first + columns; p++)
            {
                elements.Append(pairs[p]);
            }
            // In a symbol with an even number of pairs per row the even-numbered rows read right
            // to left, but for a last row with an odd number of pairs.
            bool shifted = perRow % 2 == 0 && number % 2 == 0 && first + columns == pairs.Count && columns % 2 == 1;
            bool reversed = perRow % 2 == 0 && number % 2 == 0 && !shifted;
            string row = reversed ? StringExtensions.Reverse(elements.ToString()) : elements.ToString();
            // Pairs start light and dark in turn; a reversed row starts with the colour of its
            // last element.
            bool darkFirst = (first % 2 == 1) ^ (reversed && row.Length % 2 == 0);
            string modules = EncodeDigits("11" + row + "11", darkFirst);
            // Above and below the finders the separator alternates in the light runs (7.2.8).
            StringBuilder separator = new StringBuilder(DataBarRows.Complement(modules));
            int width = modules.Length - 4;
            for (int p = 0; p < columns; p++)
            {
                int start = 2 + (reversed ? width - 49 * p - 32 : 49 * p + 17);
                // A reversed row is read, and so alternated, from the right.
                bool dark = true;
                for (int n = 0; n < 15; n++)
                {
                    int i = reversed ? start + 14 - n : start + n;
                    separator[i] = modules[i] == '0' && dark ? '1' : '0';
                    dark = modules[i] == '1' || !dark;
                }
            }
            // Such a last row that is read left to right moves one module to the right.
            rows.Add(shifted ? "0" + modules : modules);
            separators.Add(shifted ? "0" + separator : separator.ToString());
        }
        return rows;
    }

    private int[] CharacterWidths(int value)
    {
        int group = 0;
        while (group < 4 && value >= GroupStarts[group + 1])
        {
            group++;
        }
        int odd = (value - GroupStarts[group]) / EvenCombinations[group];
        int even = (value - GroupStarts[group]) % EvenCombinations[group];
        int[] oddWidths = GetWidths(odd, OddModules[group], OddWidest[group], 0);
        int[] evenWidths = GetWidths(even, EvenModules[group], EvenWidest[group], 1);
        int[] widths = new int[8];
        for (int i = 0; i < 4; i++)
        {
            widths[7 - 2 * i] = oddWidths[i];
            widths[6 - 2 * i] = evenWidths[i];
        }
        return widths;
    }

    // The weight of element n is 3^n mod 211 (ISO/IEC 24724, annex: 23 rows of eight).
    private static int Weight(int n)
    {
        int weight = 1;
        for (int i = 0; i < n; i++)
        {
            weight = weight * 3 % 211;
        }
        return weight;
    }

    private static string Alternating(int length)
    {
        StringBuilder row = new StringBuilder("0000");
        while (row.Length < length - 4)
        {
            row.Append(row.Length % 2 == 0 ? '0' : '1');
        }
        return row.Append("0000").ToString(0, length);
    }

    private static void AppendValue(StringBuilder bits, int value, int length)
    {
        bits.Append(System.Convert.ToString(value, 2).PadLeft(length, '0'));
    }

    private static bool IsDigits(string text)
    {
        foreach (char c in text)
        {
            if (!char.IsDigit(c))
            {
                return false;
            }
        }
        return true;
    }

    private static bool IsNumeric(char c) => char.IsDigit(c) || c == Fnc1;

    private static bool IsNumericPair(string text, int i) => IsNumeric(text[i]) && IsNumeric(text[i + 1]) && (text[i] != Fnc1 || text[i + 1] != Fnc1);

    private static int NumericValue(char c) => c == Fnc1 ? 10 : c - '0';

    private static bool IsAlphanumeric(char c) => char.IsDigit(c) || c == Fnc1 || (c >= 'A' && c <= 'Z') || "*,-./".IndexOf(c) >= 0;

    // The characters in numeric pairs from i on.
    private static int NumericRun(string text, int i)
    {
        int n = 0;
        while (i + n + 1 < text.Length && IsNumericPair(text, i + n))
        {
            n += 2;
        }
        return n;
    }

    private static int AlphanumericRun(string text, int i)
    {
        int n = 0;
        while (i + n < text.Length && IsAlphanumeric(text[i + n]))
        {
            n++;
        }
        return n;
    }

    // The characters before the next one that only ISO/IEC 646 mode holds (many at the end).
    private static int NextIsoOnly(string text, int i)
    {
        int n = 0;
        while (i + n < text.Length && IsAlphanumeric(text[i + n]))
        {
            n++;
        }
        return i + n == text.Length ? 9999 : n;
    }
}

/// <summary>
/// GS1 DataBar Expanded Stacked (ISO/IEC 24724, 7.2.7): the expanded symbol with an even number
/// of segments, 2 to 22, in each row.
/// </summary>
internal sealed class DataBarExpandedStackedEncoder : DataBarExpandedEncoder
{
    public DataBarExpandedStackedEncoder()
    {
        segmentsPerRow = 4;
    }

    public void SetSegmentsPerRow(int value)
    {
        segmentsPerRow = value;
    }
}
