/*
 * Validates, prefixes and check-digits an identifier whose kind selects one row across three
 * parallel tables, then hands the result to the base encoder. The kind must be set before content:
 * SetContent checks the value against the kind's pattern and keeps the raw value, and Encode later
 * reads the same kind to pick the flag and prefix. Encode computes a mod-37 check character only
 * when the kind's flag is set. It then encodes the prefixed raw value and, if auto-labelling is
 * on, builds a human-readable label that shows the check character.
 */
using SkiaSharp;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


internal sealed class ChecksumIdentifier : ValueHolderBase {

    /// <summary>
    /// Indexed by kind, like Prefixes and Patterns, and all three hold 34 entries, so a kind's
    /// integer value must stay below 34. True means Encode computes a check character for that
    /// kind.
    /// </summary>
    internal static bool[] CheckDigitFlags =
    {
        true, false, false, false, false, false, false, false, false, false,
        true, true, true, true, true, true, false, false, true, false,
        false, false, false, false, false, false, true, false, false, false,
        false, false, false, false
    };

    /// <summary>
    /// Encode puts the entry for the current kind in front of the raw value to form the content
    /// passed to the base encoder.
    /// </summary>
    internal static string[] Prefixes =
    {
        StringTable.bad(1869662329), StringTable.bad(1869662321), StringTable.bad(1869662314), StringTable.bad(1869662307),
        StringTable.bad(1869662292), StringTable.bad(1869662285), StringTable.bad(1869662278), StringTable.bad(1869662271),
        StringTable.bad(1869662256), StringTable.bad(1869662249), StringTable.bad(1869662242), StringTable.bad(1869662235),
        StringTable.bad(1869662220), StringTable.bad(1869662213), StringTable.bad(1869663230), StringTable.bad(1869663223),
        StringTable.bad(1869663208), StringTable.bad(1869663201), StringTable.bad(1869663194), StringTable.bad(1869663187),
        StringTable.bad(1869663172), StringTable.bad(1869674354), StringTable.bad(1869663165), StringTable.bad(1869663158),
        StringTable.bad(1869663151), StringTable.bad(1869663136), StringTable.bad(1869663129), StringTable.bad(1869663122),
        StringTable.bad(1869674102), StringTable.bad(1869674073), StringTable.bad(1869663115), StringTable.bad(1869663100),
        StringTable.bad(1869674080), StringTable.bad(1869663093)
    };

    /// <summary>
    /// SetContent accepts a value only if it matches the entry for the current kind. Several kinds
    /// share the same entry.
    /// </summary>
    internal static string[] Patterns =
    {
        StringTable.bad(1869663086), StringTable.bad(1869663028), StringTable.bad(1869663005), StringTable.bad(1869662958),
        StringTable.bad(1869662940), StringTable.bad(1869662958), StringTable.bad(1869662940), StringTable.bad(1869662958),
        StringTable.bad(1869662940), StringTable.bad(1869662931), StringTable.bad(1869662911), StringTable.bad(1869662911),
        StringTable.bad(1869662911), StringTable.bad(1869662911), StringTable.bad(1869662911), StringTable.bad(1869662911),
        StringTable.bad(1869662894), StringTable.bad(1869662871), StringTable.bad(1869662854), StringTable.bad(1869662796),
        StringTable.bad(1869662732), StringTable.bad(1869665774), StringTable.bad(1869665750), StringTable.bad(1869662940),
        StringTable.bad(1869665732), StringTable.bad(1869662958), StringTable.bad(1869662911), StringTable.bad(1869665710),
        StringTable.bad(1869665652), StringTable.bad(1869665635), StringTable.bad(1869665610), StringTable.bad(1869665593),
        StringTable.bad(1869665573), StringTable.bad(1869665512)
    };

    /// <summary>
    /// Defaults to the IdKind member whose value is 0, which is also the only kind that trims the
    /// value and uses the five-part label.
    /// </summary>
    private IdKind kind;
    /// <summary>
    /// Set by Encode for flagged kinds. It is used only in the label and is never added to the
    /// encoded content.
    /// </summary>
    private string checkCharacter = string.Empty;
    private string rawValue = string.Empty;

    public ChecksumIdentifier(){

    }

    /// <summary>
    /// Computes a mod-37 check character over the digits and uppercase letters in value. For "A1",
    /// 'A' gives 10 and sum (0+10)*2%37=20, then '1' gives (20+1)*2%37=5, and (38-5)%37=33 selects
    /// alphabet[33].
    /// </summary>
    internal static string ComputeCheckChar(string value)
    {
        string alphabet = StringTable.bad(1869665452);
        int sum = 0;
        int digit;

        for (int i = 0; i < value.Length; i++)
        {
            int code = (byte)value[i];
            bool isDigit = code >= 48 && code <= 57;
            bool isLetter = code >= 65 && code <= 90;

            // Any other character, including a lowercase letter, is skipped and does not change
            // the sum.
            if (isDigit | isLetter)
            {
                if (isDigit)
                    digit = code - 48;
                else
                    digit = code - 65 + 10;

                sum = (sum + digit) * 2 % 37;
            }
        }

        // The sum is always 0..36, so the result is also 0..36. A sum of 1 maps to 0 and a sum of
        // 0 maps to 1, so the alphabet needs at least 37 characters.
        digit = (38 - sum) % 37;
        return alphabet[digit].ToString();
    }

    public IdKind GetKind()
    {
        return kind;
    }

    public void SetKind(IdKind value)
    {
        kind = value;
    }

    public override string GetContent()
    {
        return base.GetContent();
    }

    public override void SetContent(string value)
    {
        // A value that fails the pattern throws error 11000 and leaves the earlier raw value and
        // content unchanged.
        int index = (int)kind;
        if (EncoderBase.MatchesPattern(value, Patterns[index]))
        {
            rawValue = value;
            base.SetContent(value);
            return;
        }
        throw new PrinterException(11000);
    }

    internal override void Encode()
    {
        int index = (int)kind;

        if (CheckDigitFlags[index])
        {
            string data = rawValue;
            // For kind 0 the last two characters of the raw value are left out of the check
            // computation.
            if (index == 0)
                data = rawValue.Substring(0, rawValue.Length - 2);

            checkCharacter = ComputeCheckChar(data);
        }

        base.SetContent(Prefixes[index] + rawValue);
        base.Encode();

        if (GetAutoLabel())
        {
            string format = StringTable.bad(1869665408);

            // Kind 0 splits rawValue plus the check character into groups of 5, 2, 6, 2 and 1, so
            // that string needs at least 16 characters.
            if (index == 0)
            {
                format = StringTable.bad(1869665402);
                string full = rawValue + checkCharacter;
                SetLabel(string.Format(format, new object[] { full.Substring(0, 5), full.Substring(5, 2), full.Substring(7, 6), full.Substring(13, 2), full.Substring(15, 1) }));
                return;
            }

            if (CheckDigitFlags[index])
            {
                format = StringTable.bad(1869665373);
                SetLabel(string.Format(format, new object[] { rawValue, checkCharacter }));
                return;
            }

            // Unflagged kinds get a single-argument label of the raw value followed by
            // checkCharacter.
            SetLabel(string.Format(format, (object)(rawValue + checkCharacter)));
        }
    }
}
