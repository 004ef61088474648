/// <summary>
/// A Code 128 set C barcode with a checksum. It accepts only content matching a fixed pattern and
/// appends a check digit when exactly 19 characters are given. The auto label is formatted as
/// four-character groups.
/// </summary>
internal sealed class TextNode : ValueHolderBase
{
    public TextNode()
    {
        this.SetHasChecksum(true);
        this.SetCharSet(Code128CharSet.C);
    }

    public override string GetContent()
    {
        return base.GetContent();
    }

    public override void SetContent(string a)
    {
        if (EncoderBase.MatchesPattern(a, StringTable.bad(1869646522)))
        {
            // A 19-character value gets its check digit and becomes 20 characters; any other
            // matching length is stored unchanged.
            if (a.Length == 19)
            {
                this.fullValue = a + EncoderBase.CalculateEanChecksum(a).ToString();
            }
            else
            {
                this.fullValue = a;
            }
            base.SetContent(this.fullValue);
            return;
        }
        throw new PrinterException(11000);
    }

    internal override void Encode()
    {
        base.Encode();
        if (this.GetAutoLabel())
        {
            // Groups start at 0, 4, 8, 12 and 16, so fullValue needs at least 16 characters; a
            // 20-character value gives five groups of four.
            this.SetLabel(this.fullValue.Substring(0, 4) + StringTable.bad(1869669865) + this.fullValue.Substring(4, 4) + StringTable.bad(1869669865) + this.fullValue.Substring(8, 4) + StringTable.bad(1869669865) + this.fullValue.Substring(12, 4) + StringTable.bad(1869669865) + this.fullValue.Substring(16));
        }
    }

    private string fullValue = string.Empty;
}
