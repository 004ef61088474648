/*
 * Checks content against a regex and then emits a Code 39 style bar sequence. The sequence is a
 * start '*' pattern, one pattern per character from charPatterns with a unit-width separator
 * element after each, an optional check character, and a closing '*' pattern. In extended mode,
 * which the constructor turns on, each input character is first mapped through EncodeCharacter to
 * one of 128 extendedTable entries. Every character of that entry is drawn in its place, so one
 * input character can give several patterns. The check character is stored with SetTag so the
 * label step can append it.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;

internal sealed class Code39Encoder : EncoderBase
{
    /// <summary>
    /// Maps 44 character keys (digits, A to Z, seven symbols and '*') to the pattern strings that
    /// AddChar and EncodeBars pass to AddPattern. It is built once in the constructor.
    /// </summary>
    protected Hashtable charPatterns;
    /// <summary>
    /// Holds 128 strings indexed by the int value of EncodeCharacter; each character of an entry is
    /// looked up again in charPatterns through AddChar.
    /// </summary>
    private string[] extendedTable;
    /// <summary>
    /// Chooses the regex IsValidInput uses and whether EncodeBars and ComputeCheckChar expand
    /// characters through extendedTable. It is true after construction.
    /// </summary>
    private bool extendedMode;
    public Code39Encoder()
    {
        extendedMode = true;
        InitCharPatterns();
        InitExtendedTable();
    }

    /// <summary>
    /// Passed as the second argument to every AddPattern call in this class, for the start, data,
    /// check and stop patterns alike.
    /// </summary>
    protected static string barPattern = StringTable.bad(1869671648);
    private static string standardPattern = StringTable.bad(1869671632);
    private static string extendedPattern = StringTable.bad(1869671606);
    public bool GetExtendedMode()
    {
        return extendedMode;
    }

    /// <summary>
    /// Does not revalidate the current content; the new mode applies from the next Encode,
    /// IsValidInput or ComputeCheckChar call.
    /// </summary>
    public void SetExtendedMode(bool a)
    {
        extendedMode = a;
    }

    /// <summary>
    /// Null or empty content raises code 10000, and content failing the current mode's regex raises
    /// 11000. In both cases neither base.Encode nor EncodeBars runs.
    /// </summary>
    internal override void Encode()
    {
        if (GetContent() == null || GetContent().Length == 0)
            throw new PrinterException(10000);
        
        if (!IsValidInput(GetContent()))
            throw new PrinterException(11000);
        

        base.Encode();
        EncodeBars();

    }

    protected void EncodeBars()
    {
        // The start is the '*' entry, followed like every data character by a unit-width separator
        // element.
        AddPattern((string)charPatterns['*'], barPattern);
        AddElement(false, GetUnitWidth());

        for (int i = 0; i < GetContent().Length; i++)
        {

            if (extendedMode)
            {
                // The int value of EncodeCharacter indexes extendedTable. In this branch the input
                // character itself is never drawn, only the characters of its table entry.
                string val = extendedTable[(int)EncodeCharacter(GetContent()[i])];

                for (int j = 0; j < val.Length; j++)
                    AddChar(val[j]);
            }
            else
                AddChar(GetContent()[i]);
            
        }

        // The check character gets its own separator, and SetTag keeps it so the label step below
        // can append it.
        if (GetHasChecksum())
        {
            try
            {
                char c = ComputeCheckChar();
                AddPattern((string)charPatterns[c], barPattern);
                AddElement(false, GetUnitWidth());
                SetTag(c);
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        // The stop is the same '*' entry as the start but has no separator element after it.
        AddPattern((string)charPatterns['*'], barPattern);

        if (GetAutoLabel())
        {
            // The label starts from the raw content, not from the extended expansion that was
            // drawn.
            string result = GetContent();

            // The check character appears in the label only when a checksum was drawn and
            // ShowGuards is also on.
            if (GetHasChecksum() && GetShowGuards())
                result += GetTag().ToString();

            // ShowLabel puts the same StringTable string on both sides of the text.
            if (GetShowLabel())
                result = StringTable.bad(1869671587) + result + StringTable.bad(1869671587);


            SetLabel(result);
        }
    }

    /// <summary>
    /// A character that is not a key of charPatterns gets null from the Hashtable, and that null is
    /// passed to AddPattern unchanged.
    /// </summary>
    internal void AddChar(char a)
    {
            AddPattern((string)charPatterns[a], barPattern);
            AddElement(false, GetUnitWidth());
    }

    public bool IsValidInput(string a)
    {
        if (extendedMode)
            return Regex.IsMatch(a, extendedPattern);
        return Regex.IsMatch(a, standardPattern);
    }

    /// <summary>
    /// For each drawn character other than '*', adds its position in a fixed StringTable string,
    /// takes the sum modulo 43, and returns the character at that position. For example, positions
    /// summing to 50 give 50 % 43 = 7, so the character at position 7 is returned. In extended mode
    /// the sum runs over the expanded characters, the same ones EncodeBars draws.
    /// </summary>
    protected internal char ComputeCheckChar()
    {
        if (GetContent() != null && GetContent().Length > 0)
        {
            int oddSum = 0;
            int j;
            string val;
            for (int i = 0; i < GetContent().Length; i++)
            {
                if (extendedMode)
                {
                    val = extendedTable[(int)EncodeCharacter(GetContent()[i])];
                    for (j = 0; j < val.Length; j++)
                    {
                        if (val[j] != '*')
                            oddSum += StringTable.bad(1869671579).IndexOf(val[j]);
                    }

                }
                else
                {
                    if (GetContent()[i] != '*')
                        oddSum += StringTable.bad(1869671579).IndexOf(GetContent()[i]);
                }
            }

            int limit = oddSum % 43;
            // A negative sum gives a negative remainder in C#. Indexing with it, or past the end
            // of the string, throws, and that is caught here and reported as code 13000.
            try
            {

                if (limit > 42)
                    return '0';

                return StringTable.bad(1869671579)[limit];
            }
            catch
            {
                throw new PrinterException(13000);
            }
        }
        // Null or empty content also ends in code 13000.
        throw new PrinterException(13000);
    }

    /// <summary>
    /// Builds a new table on each call; Hashtable.Add would throw if a key were listed twice.
    /// </summary>
    private void InitCharPatterns()
    {
        charPatterns = new Hashtable();

        charPatterns.Add('0', StringTable.bad(1869671525));
        charPatterns.Add('1', StringTable.bad(1869671509));
        charPatterns.Add('2', StringTable.bad(1869671493));
        charPatterns.Add('3', StringTable.bad(1869671477));
        charPatterns.Add('4', StringTable.bad(1869671461));
        charPatterns.Add('5', StringTable.bad(1869671445));
        charPatterns.Add('6', StringTable.bad(1869671429));
        charPatterns.Add('7', StringTable.bad(1869672437));
        charPatterns.Add('8', StringTable.bad(1869672421));
        charPatterns.Add('9', StringTable.bad(1869672405));
        charPatterns.Add('A', StringTable.bad(1869672389));
        charPatterns.Add('B', StringTable.bad(1869672373));
        charPatterns.Add('C', StringTable.bad(1869672357));
        charPatterns.Add('D', StringTable.bad(1869672341));
        charPatterns.Add('E', StringTable.bad(1869672325));
        charPatterns.Add('F', StringTable.bad(1869672309));
        charPatterns.Add('G', StringTable.bad(1869672293));
        charPatterns.Add('H', StringTable.bad(1869672277));
        charPatterns.Add('I', StringTable.bad(1869672261));
        charPatterns.Add('J', StringTable.bad(1869672245));
        charPatterns.Add('K', StringTable.bad(1869672229));
        charPatterns.Add('L', StringTable.bad(1869672213));
        charPatterns.Add('M', StringTable.bad(1869672197));
        charPatterns.Add('N', StringTable.bad(1869672181));
        charPatterns.Add('O', StringTable.bad(1869672165));
        charPatterns.Add('P', StringTable.bad(1869672149));
        charPatterns.Add('Q', StringTable.bad(1869672133));
        charPatterns.Add('R', StringTable.bad(1869672117));
        charPatterns.Add('S', StringTable.bad(1869672101));
        charPatterns.Add('T', StringTable.bad(1869672085));
        charPatterns.Add('U', StringTable.bad(1869672069));
        charPatterns.Add('V', StringTable.bad(1869672053));
        charPatterns.Add('W', StringTable.bad(1869672037));
        charPatterns.Add('X', StringTable.bad(1869672021));
        charPatterns.Add('Y', StringTable.bad(1869672005));
        charPatterns.Add('Z', StringTable.bad(1869671989));
        charPatterns.Add('-', StringTable.bad(1869671973));
        charPatterns.Add('.', StringTable.bad(1869671957));
        charPatterns.Add(' ', StringTable.bad(1869671941));
        charPatterns.Add('$', StringTable.bad(1869670901));
        charPatterns.Add('/', StringTable.bad(1869670885));
        charPatterns.Add('+', StringTable.bad(1869670869));
        charPatterns.Add('%', StringTable.bad(1869670853));
        // '*' is the start and stop character drawn by EncodeBars and is skipped by
        // ComputeCheckChar.
        charPatterns.Add('*', StringTable.bad(1869670837));
    }

    /// <summary>
    /// The array holds 128 entries, reached by indices 0 to 127 from EncodeBars and
    /// ComputeCheckChar.
    /// </summary>
    private void InitExtendedTable()
    {
        extendedTable = new string[]
        {StringTable.bad(1869670821),StringTable.bad(1869670814),StringTable.bad(1869670807),StringTable.bad(1869670792),
        StringTable.bad(1869670785),StringTable.bad(1869670778),StringTable.bad(1869670771),StringTable.bad(1869670756),
        StringTable.bad(1869670749),StringTable.bad(1869670742),StringTable.bad(1869670735),StringTable.bad(1869670720),
        StringTable.bad(1869670713),StringTable.bad(1869670706),StringTable.bad(1869670699),StringTable.bad(1869670684),
        StringTable.bad(1869670677),StringTable.bad(1869670670),StringTable.bad(1869670663),StringTable.bad(1869670648),
        StringTable.bad(1869670641),StringTable.bad(1869670634),StringTable.bad(1869670627),StringTable.bad(1869670612),
        StringTable.bad(1869670605),StringTable.bad(1869670598),StringTable.bad(1869670591),StringTable.bad(1869670576),
        StringTable.bad(1869670569),StringTable.bad(1869670562),StringTable.bad(1869670555),StringTable.bad(1869670540),
        StringTable.bad(1869669865),StringTable.bad(1869670533),StringTable.bad(1869670526),StringTable.bad(1869670519),
        StringTable.bad(1869670504),StringTable.bad(1869670497),StringTable.bad(1869670490),StringTable.bad(1869670483),
        StringTable.bad(1869670468),StringTable.bad(1869670461),StringTable.bad(1869670454),StringTable.bad(1869670447),
        StringTable.bad(1869670432),StringTable.bad(1869668927),StringTable.bad(1869670425),StringTable.bad(1869670417),
        StringTable.bad(1869670410),StringTable.bad(1869669730),StringTable.bad(1869670402),StringTable.bad(1869671418),
        StringTable.bad(1869671410),StringTable.bad(1869671402),StringTable.bad(1869671394),StringTable.bad(1869671386),
        StringTable.bad(1869671378),StringTable.bad(1869671370),StringTable.bad(1869671362),StringTable.bad(1869671355),
        StringTable.bad(1869671340),StringTable.bad(1869671333),StringTable.bad(1869671326),StringTable.bad(1869671319),
        StringTable.bad(1869671304),StringTable.bad(1869671297),StringTable.bad(1869671289),StringTable.bad(1869671281),
        StringTable.bad(1869671273),StringTable.bad(1869671265),StringTable.bad(1869671257),StringTable.bad(1869671249),
        StringTable.bad(1869671241),StringTable.bad(1869671233),StringTable.bad(1869671225),StringTable.bad(1869671217),
        StringTable.bad(1869671209),StringTable.bad(1869671201),StringTable.bad(1869671193),StringTable.bad(1869671185),
        StringTable.bad(1869671177),StringTable.bad(1869671169),StringTable.bad(1869671161),StringTable.bad(1869671153),
        StringTable.bad(1869671145),StringTable.bad(1869671137),StringTable.bad(1869671129),StringTable.bad(1869671121),
        StringTable.bad(1869671113),StringTable.bad(1869671105),StringTable.bad(1869671097),StringTable.bad(1869671089),
        StringTable.bad(1869671082),StringTable.bad(1869671075),StringTable.bad(1869671060),StringTable.bad(1869671053),
        StringTable.bad(1869671046),StringTable.bad(1869671039),StringTable.bad(1869671024),StringTable.bad(1869671017),
        StringTable.bad(1869671010),StringTable.bad(1869671003),StringTable.bad(1869670988),StringTable.bad(1869670981),
        StringTable.bad(1869670974),StringTable.bad(1869670967),StringTable.bad(1869670952),StringTable.bad(1869670945),
        StringTable.bad(1869670938),StringTable.bad(1869670931),StringTable.bad(1869670916),StringTable.bad(1869673981),
        StringTable.bad(1869673974),StringTable.bad(1869673967),StringTable.bad(1869673952),StringTable.bad(1869673945),
        StringTable.bad(1869673938),StringTable.bad(1869673931),StringTable.bad(1869673916),StringTable.bad(1869673909),
        StringTable.bad(1869673902),StringTable.bad(1869673895),StringTable.bad(1869673880),StringTable.bad(1869673873),
        StringTable.bad(1869673866),StringTable.bad(1869673859),StringTable.bad(1869673844),StringTable.bad(1869673837)
        };
    }

}
