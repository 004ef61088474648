/// <summary>
/// Turns content made of digits and '-' into a sequence of character patterns, optionally followed
/// by computed check characters. Encode rejects empty content or content that fails the
/// validCharacters pattern, runs the base encoding, then WriteResult. When a checksum is wanted,
/// WriteResult calls AppendCheckDigits, which uses the tag as scratch space and may temporarily
/// lengthen the content before restoring it. Each output character is then looked up in the table
/// that InitializePatterns fills in the constructor, and the label is set afterwards if
/// auto-labelling is on.
/// </summary>
internal sealed class CheckDigitCalculator : EncoderBase
{
    /// <summary>
    /// Maps each char '0' to '9' and '-' to its pattern string; WriteResult reads it once per
    /// output character.
    /// </summary>
    private System.Collections.Hashtable characterPatterns;
    public bool AppendSecondCheck;

    public CheckDigitCalculator()
    {
        InitializePatterns();
    }

    private static string outputSection = StringTable.bad(1869669758);

    private static string validCharacters = StringTable.bad(1869668942);

    internal override void Encode()
    {
        if (GetContent() == null ||
            GetContent().Length == 0)
        {
            throw new PrinterException(10000);
        }
        if (!EncoderBase.MatchesPattern(GetContent(), validCharacters))
        {
            throw new PrinterException(11000);
        }
        base.Encode();
        WriteResult();
    }

    public string AppendCheckDigits()
    {
        // Saved because the AppendSecondCheck branch appends to the content; it is restored so
        // callers see the unchanged value.
        string originalValue = GetContent();
        SetTag(string.Empty);
        if (AppendSecondCheck)
        {
            // The content's own check characters are stored in the tag and appended to the
            // content, so the next ComputeCheckDigits call works on the lengthened string and the
            // tag ends up holding both results.
            SetTag(ComputeCheckDigits());
            base.SetContent(base.GetContent() + ComputeCheckDigits());
        }
        SetTag(GetTag()?.ToString() + ComputeCheckDigits());
        base.SetContent(originalValue);
        return GetTag().ToString();
    }

    public string ComputeCheckDigits()
    {
        if (GetContent() != null &&
            GetContent().Length > 0)
        {
            int weight;
            weight = 1;
            int sum;
            sum = 0;
            for (int index = GetContent().Length - 1; index >= 0; index--)
            {
                int digit;
                // '-' counts as 10; any other character goes through int.Parse as a single digit.
                digit = (GetContent()[index] == '-') ? 10 : int.Parse(GetContent()[index].ToString(System.Globalization.CultureInfo.InvariantCulture), System.Globalization.CultureInfo.InvariantCulture);
                sum += digit * weight;
                // Weights run 1 to 10 from the rightmost character, then wrap back to 1.
                if (++weight == 11)
                {
                    weight = 1;
                }
            }
            int firstCheck;
            // Example for "12": 2*1 + 1*2 = 4, giving "4"; a remainder of 10 is written with a
            // separate string.
            firstCheck = sum % 11;
            string firstText;
            firstText = ((firstCheck == 10) ? StringTable.bad(1869668927) : firstCheck.ToString(System.Globalization.CultureInfo.InvariantCulture));
            // Content of up to 10 characters gets one check character; longer content gets two.
            if (GetContent().Length <= 10)
            {
                return firstText;
            }
            int secondCheck;
            // The second sum starts with firstCheck at weight 1, and the content characters start
            // at weight 2.
            sum = firstCheck;
            weight = 2;
            
            for (int position = GetContent().Length - 1; position >= 0; position--)
            {
                int value;
                value = (GetContent()[position] == '-') ? 10 : int.Parse(GetContent()[position].ToString(System.Globalization.CultureInfo.InvariantCulture), System.Globalization.CultureInfo.InvariantCulture);
                sum += value * weight;
                if (++weight == 10)
                {
                    weight = 1;
                }
            }
            secondCheck = sum % 11;
            string secondText;
            secondText = ((secondCheck == 10) ? StringTable.bad(1869668927) : secondCheck.ToString(System.Globalization.CultureInfo.InvariantCulture));

            return firstText + secondText;
        }
        throw new PrinterException(13000);
    }

    protected void WriteResult()
    {
        AddPattern(StringTable.bad(1869668919), outputSection);
        string text;
        text = GetContent();
        // Check characters go into the output text only; the content itself is left as it was.
        if (GetHasChecksum())
        {
            try
            {
                string checkDigits;
                checkDigits = AppendCheckDigits();
                SetTag(checkDigits);
                text = text + GetTag().ToString();
            }
            catch (System.Exception e)
            {
                throw e;
            }            
        }
        for (int i = 0; i < text.Length; i++)
        {
            // A character missing from the table gives null, so only the suffix is added for it.
            string pattern = (string)characterPatterns[text[i]] + StringTable.bad(1869669683);
            AddPattern(pattern, outputSection);
        }
        AddPattern(StringTable.bad(1869668900), StringTable.bad(1869668888));
        if (GetAutoLabel())
        {
            // The label includes the check characters only when both the checksum flag and the
            // guards flag are set.
            if (GetHasChecksum() && GetShowGuards())
            {
                SetLabel(GetContent() + GetTag().ToString());
            }
            else
            {
                SetLabel(GetContent());
            }
        }
    }

    private void InitializePatterns()
    {
        characterPatterns = new System.Collections.Hashtable();
        characterPatterns.Add('0', StringTable.bad(1869668876));
        characterPatterns.Add('1', StringTable.bad(1869668864));
        characterPatterns.Add('2', StringTable.bad(1869671924));
        characterPatterns.Add('3', StringTable.bad(1869671912));
        characterPatterns.Add('4', StringTable.bad(1869671900));
        characterPatterns.Add('5', StringTable.bad(1869671888));
        characterPatterns.Add('6', StringTable.bad(1869671876));
        characterPatterns.Add('7', StringTable.bad(1869671864));
        characterPatterns.Add('8', StringTable.bad(1869671852));
        characterPatterns.Add('9', StringTable.bad(1869671840));
        characterPatterns.Add('-', StringTable.bad(1869671828));
    }
}
