/// <summary>
/// Data Logic 2 of 5 (China Post): Matrix 2 of 5 digits, three bars and three spaces each with two
/// of the first five elements wide, between the start bar-space-bar-space, all narrow, and the
/// stop wide bar, narrow space, narrow bar.
/// </summary>
internal sealed class DataLogic2of5Encoder : EncoderBase
{
    private static readonly string[] digitWidths = { "nnwwnn", "wnnnwn", "nwnnwn", "wwnnnn", "nnwnwn", "wnwnnn", "nwwnnn", "nnnwwn", "wnnwnn", "nwnwnn" };

    internal override void Encode()
    {
        if (GetContent() == null || GetContent().Length == 0)
            throw new PrinterException(10000);

        if (!ContainsOnly(GetContent(), "0123456789"))
            throw new PrinterException(11000);

        base.Encode();

        AddPattern("nnnn", "bsbs");
        foreach (char c in GetContent())
            AddPattern(digitWidths[c - '0'], "bsbsbs");
        AddPattern("wnn", "bsb");

        if (GetAutoLabel())
            SetLabel(GetContent());
    }
}
