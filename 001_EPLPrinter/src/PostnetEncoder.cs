using System.Text;

/// <summary>
/// POSTNET (USPS): a tall frame bar, five bars per digit (two tall, three short), the check
/// digit that brings the digit sum to a multiple of ten, and a closing tall frame bar. The bars
/// are drawn by AddBinaryString, '1' tall and '0' short, so their heights are the tall and short
/// heights and their pitch is the unit width times one plus the wide ratio.
/// </summary>
internal class PostnetEncoder : EncoderBase
{
    /// <summary>
    /// Bars of the digits 0 to 9, tall bar '1' and short bar '0'.
    /// </summary>
    protected string[] digitBars = { "11000", "00011", "00101", "00110", "01001", "01010", "01100", "10001", "10010", "10100" };

    internal override void Encode()
    {
        if (GetContent() == null || GetContent().Length == 0)
            throw new PrinterException(10000);

        if (!ContainsOnly(GetContent(), "0123456789"))
            throw new PrinterException(11000);

        base.Encode();

        StringBuilder bars = new StringBuilder("1");
        int sum = 0;
        foreach (char c in GetContent())
        {
            bars.Append(digitBars[c - '0']);
            sum += c - '0';
        }

        if (GetHasChecksum())
        {
            int check = (10 - sum % 10) % 10;
            bars.Append(digitBars[check]);
            SetTag(check);
        }

        bars.Append('1');
        AddBinaryString(bars.ToString());

        if (GetAutoLabel())
        {
            if (GetHasChecksum() && GetShowGuards())
                SetLabel(GetContent() + GetTag().ToString());
            else
                SetLabel(GetContent());
        }
    }
}
