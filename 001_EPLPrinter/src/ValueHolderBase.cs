using System.Collections.Generic;
using System.Text;

/// <summary>
/// Code 128 encoder (ISO/IEC 15417), and the base of the Code 128 variants (TextNode for USPS PIC,
/// ChecksumIdentifier for ISBT 128). The content becomes a list of symbol values: a start value,
/// the data with any code-set switches, the mod-103 check value and the stop value. Each value is
/// drawn from its six bar/space widths (seven for the stop), 11 modules per value and 13 for the
/// stop. Chars 300 to 303 in the content stand for FNC1 to FNC4, as the EPL drawers write them.
/// </summary>
internal class ValueHolderBase : EncoderBase
{
    internal const int ShiftValue = 98;
    internal const int CodeCValue = 99;
    internal const int CodeBValue = 100;
    internal const int CodeAValue = 101;
    internal const int Fnc1Value = 102;
    internal const int StartAValue = 103;
    internal const int StopValue = 106;
    internal const char Fnc1 = (char)300;
    internal const char Fnc4 = (char)303;

    /// <summary>
    /// Bar, space, bar, space, bar, space widths in modules, indexed by symbol value; 103 to 105 are
    /// Start A, B and C, 106 is the stop with its final two-module bar.
    /// </summary>
    internal static readonly string[] patterns =
    {
        "212222", "222122", "222221", "121223", "121322", "131222", "122213", "122312", "132212", "221213",
        "221312", "231212", "112232", "122132", "122231", "113222", "123122", "123221", "223211", "221132",
        "221231", "213212", "223112", "312131", "311222", "321122", "321221", "312212", "322112", "322211",
        "212123", "212321", "232121", "111323", "131123", "131321", "112313", "132113", "132311", "211313",
        "231113", "231311", "112133", "112331", "132131", "113123", "113321", "133121", "313121", "211331",
        "231131", "213113", "213311", "213131", "311123", "311321", "331121", "312113", "312311", "332111",
        "314111", "221411", "431111", "111224", "111422", "121124", "121421", "141122", "141221", "112214",
        "112412", "122114", "122411", "142112", "142211", "241211", "221114", "413111", "241112", "134111",
        "111242", "121142", "121241", "114212", "124112", "124211", "411212", "421112", "421211", "212141",
        "214121", "412121", "111143", "111341", "131141", "114113", "114311", "411113", "411311", "113141",
        "114131", "311141", "411131", "211412", "211214", "211232", "2331112"
    };

    private Code128CharSet charSet;

    public void SetCharSet(Code128CharSet value)
    {
        charSet = value;
    }

    internal override void Encode()
    {
        if (GetContent() == null || GetContent().Length == 0)
            throw new PrinterException(10000);

        // Every char must be encodable in the chosen code set (in any set when it is Auto), or
        // the content is rejected before any bar is drawn.
        List<int> values = charSet == Code128CharSet.Auto ? EncodeAuto(GetContent()) : EncodeFixed(GetContent(), charSet);

        base.Encode();
        EncodeBars(values);
    }

    /// <summary>
    /// Appends the check value and the stop, draws every value and sets the readable text: the
    /// content without its function chars.
    /// </summary>
    protected void EncodeBars(List<int> values)
    {
        // Mod 103: the start value has weight 1 and the value at position i has weight i.
        int checksum = values[0];
        for (int i = 1; i < values.Count; i++)
            checksum += i * values[i];
        values.Add(checksum % 103);
        values.Add(StopValue);

        foreach (int value in values)
            AddPattern(patterns[value], value == StopValue ? "bsbsbsb" : "bsbsbs");

        if (GetAutoLabel())
        {
            StringBuilder text = new StringBuilder();
            foreach (char c in GetContent())
            {
                if (c < Fnc1 || c > Fnc4)
                    text.Append(c);
            }
            SetLabel(text.ToString());
        }
    }

    /// <summary>
    /// The whole content in one code set, which must hold every char: digit pairs and FNC1 for C.
    /// </summary>
    private static List<int> EncodeFixed(string data, Code128CharSet set)
    {
        List<int> values = new List<int>();
        values.Add(StartAValue + (int)set - 1);
        int pos = 0;
        while (pos < data.Length)
        {
            if (set == Code128CharSet.C)
            {
                if (data[pos] == Fnc1)
                {
                    values.Add(Fnc1Value);
                    pos++;
                }
                else if (DigitRun(data, pos) >= 2)
                {
                    values.Add((data[pos] - '0') * 10 + data[pos + 1] - '0');
                    pos += 2;
                }
                else
                {
                    throw new PrinterException(11000);
                }
            }
            else
            {
                int value = ValueIn(set, data[pos++]);
                if (value < 0)
                    throw new PrinterException(11000);
                values.Add(value);
            }
        }
        return values;
    }

    /// <summary>
    /// The shortest symbol by the rules of ISO/IEC 15417 Annex E: start in C for two digits alone
    /// or a run of four or more, else in A when a control char comes before any lower-case char,
    /// else in B. In A or B a run of four or more digits switches to C (after its first digit when
    /// the run is odd). A lone char of the other set among A and B is shifted; otherwise the set
    /// changes.
    /// </summary>
    private static List<int> EncodeAuto(string data)
    {
        List<int> values = new List<int>();
        Code128CharSet set;
        // Leading FNC1s (GS1-128) are encodable in every set, so they do not spoil a start in C.
        int first = 0;
        while (first < data.Length && data[first] == Fnc1)
            first++;
        int run = DigitRun(data, first);
        if (run >= 4 || (run == 2 && first + 2 == data.Length))
            set = Code128CharSet.C;
        else
            set = NextSingleSet(data, first) == Code128CharSet.A ? Code128CharSet.A : Code128CharSet.B;
        values.Add(StartAValue + (int)set - 1);

        int pos = 0;
        while (pos < data.Length)
        {
            char c = data[pos];
            if (set == Code128CharSet.C)
            {
                if (c == Fnc1)
                {
                    values.Add(Fnc1Value);
                    pos++;
                }
                else if (DigitRun(data, pos) >= 2)
                {
                    values.Add((c - '0') * 10 + data[pos + 1] - '0');
                    pos += 2;
                }
                else
                {
                    set = NextSingleSet(data, pos) == Code128CharSet.A ? Code128CharSet.A : Code128CharSet.B;
                    values.Add(set == Code128CharSet.A ? CodeAValue : CodeBValue);
                }
                continue;
            }

            run = DigitRun(data, pos);
            if (run >= 4)
            {
                if (run % 2 == 1)
                {
                    values.Add(ValueIn(set, c));
                    pos++;
                }
                set = Code128CharSet.C;
                values.Add(CodeCValue);
                continue;
            }

            int value = ValueIn(set, c);
            if (value < 0)
            {
                Code128CharSet other = set == Code128CharSet.A ? Code128CharSet.B : Code128CharSet.A;
                value = ValueIn(other, c);
                if (value < 0)
                    throw new PrinterException(11000);

                // A shift covers one char when the current set is needed again before the other
                // set is: a lower-case char comes before the next control char, or the reverse.
                if (NextSingleSet(data, pos + 1) == set)
                {
                    values.Add(ShiftValue);
                }
                else
                {
                    set = other;
                    values.Add(set == Code128CharSet.A ? CodeAValue : CodeBValue);
                }
            }
            values.Add(value);
            pos++;
        }
        return values;
    }

    /// <summary>
    /// The value of c in code set A or B, or -1 when that set has no such char. A holds ASCII 0 to
    /// 95, B holds 32 to 127, and both hold FNC1 to FNC4 (FNC4 has a value of its own in each).
    /// </summary>
    internal static int ValueIn(Code128CharSet set, char c)
    {
        switch (c)
        {
            case Fnc1: return Fnc1Value;
            case (char)301: return 97;
            case (char)302: return 96;
            case Fnc4: return set == Code128CharSet.A ? CodeAValue : CodeBValue;
        }
        if (c >= 32 && c <= 95)
            return c - 32;
        if (set == Code128CharSet.A && c < 32)
            return c + 64;
        if (set == Code128CharSet.B && c >= 96 && c <= 127)
            return c - 32;
        return -1;
    }

    internal static int DigitRun(string data, int pos)
    {
        int count = 0;
        while (pos + count < data.Length && data[pos + count] >= '0' && data[pos + count] <= '9')
            count++;
        return count;
    }

    /// <summary>
    /// A when the first char from pos on that only one of A and B holds is a control char, B when
    /// it is a lower-case char, Auto when there is none.
    /// </summary>
    internal static Code128CharSet NextSingleSet(string data, int pos)
    {
        for (int i = pos; i < data.Length; i++)
        {
            if (data[i] < 32)
                return Code128CharSet.A;
            if (data[i] >= 96 && data[i] <= 127)
                return Code128CharSet.B;
        }
        return Code128CharSet.Auto;
    }
}
