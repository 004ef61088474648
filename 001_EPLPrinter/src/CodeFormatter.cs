/// <summary>
/// Formats data for one of several IdKind modes on top of DataMatrixEncoder. SetContent accepts
/// only values matching the mode's pattern and keeps them in rawData. DrawModules then computes a
/// check digit if the mode's flag is set, gives the base the mode's prefix plus rawData, draws, and
/// builds the label. SetMode must come before SetContent.
/// </summary>
internal sealed class CodeFormatter : DataMatrixEncoder
{
    private IdKind mode;
    private string checkDigit = string.Empty;
    private string rawData = string.Empty;
    public CodeFormatter() {}
    public IdKind GetMode()
    {
        return mode;
    }

    public void SetMode(IdKind a)
    {
        mode = a;
    }

    public override string GetContent()
    {
        return base.GetContent();
    }

    public override void SetContent(string value)
    {
        int index = (int)mode;
        // Rejected data leaves both rawData and the base content unchanged.
        if (EncoderBase.MatchesPattern(value, ChecksumIdentifier.Patterns[index]))
        {
            rawData = value;
            base.SetContent(value);
            return;
        }
        throw new PrinterException(11000);
    }

    protected override void DrawModules()
    {
        int i = (int)mode;
        if (ChecksumIdentifier.CheckDigitFlags[i])
        {
            string m1 = rawData;
            // Mode 0 leaves out the last two characters of rawData when computing the check digit.
            if (i == 0)
                m1 = rawData.Substring(0, rawData.Length - 2);
            
            checkDigit = ChecksumIdentifier.ComputeCheckChar(m1);
        }

        // The base content is replaced with the prefixed value, and the check digit is used only
        // in the label.
        base.SetContent(ChecksumIdentifier.Prefixes[i] + rawData);
        base.DrawModules();

        if (GetAutoLabel())
        {
            string sha = StringTable.bad(1869665408);
            if (i == 0)
            {
                // Mode 0 splits rawData plus the check digit into groups of 5, 2, 6, 2 and 1
                // characters, so at least 16 are needed.
                sha = StringTable.bad(1869665402);
                string str = rawData + checkDigit;
                SetLabel(string.Format(sha,
                    str.Substring(0, 5),
                    str.Substring(5, 2),
                    str.Substring(7, 6),
                    str.Substring(13, 2),
                    str.Substring(15, 1)));
            }
            else if (ChecksumIdentifier.CheckDigitFlags[i])
            {
                sha = StringTable.bad(1869665373);
                SetLabel(string.Format(sha, rawData, checkDigit));
            }
            else
                SetLabel(string.Format(sha, (rawData + checkDigit)));
        }
    }

}
