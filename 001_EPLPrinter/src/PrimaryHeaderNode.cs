using System;
using System.Globalization;
using System.Text.RegularExpressions;

internal sealed class PrimaryHeaderNode : PairedKeyGenerator
{
    public override string get_Identifier()
    {
        return base.get_Identifier();
    }

    public override void set_Identifier(string a)
    {
        // The identifier is stored only when it matches the pattern. Anything else throws
        // PrinterException 11000 and leaves the old value in place.
        if (Regex.IsMatch(a, StringTable.bad(1869665356)))
        {
            base.set_Identifier(a);
            return;
        }
        throw new PrinterException(11000);
    }

    public HriIndicator GetPrimaryHeader()
    {
        return this.primaryHeader;
    }

    public void SetPrimaryHeader(HriIndicator a)
    {
        this.primaryHeader = a;
    }

    public HriIndicator GetSecondaryHeader()
    {
        return this.secondaryHeader;
    }

    public void SetSecondaryHeader(HriIndicator a)
    {
        this.secondaryHeader = a;
    }

    /// <summary>
    /// Appends one character from dwv() to the identifier. char.Parse needs a one-character string,
    /// so dwv() must return 0 to 9.
    /// </summary>
    protected override void Encode()
    {
        string key;
        try
        {
            int num = this.dwv();
            char c = char.Parse(num.ToString(CultureInfo.InvariantCulture));
            key = base.get_Identifier() + c.ToString();
        }
        catch (Exception ex)
        {
            throw ex;
        }
        this.AddPattern(StringTable.bad(1869676409), StringTable.bad(1869676396));
        // Characters are taken in pairs, so the key length must be even. The five elements of the
        // first character alternate with the five of the second.
        for (int num3 = 0; num3 < key.Length; num3 += 2)
        {
            string text2 = (string)this.dwt[key[num3]];
            string text3 = (string)this.dwt[key[num3 + 1]];
            for (int num4 = 0; num4 < 5; num4++)
            {
                char c2 = text2[num4];
                this.AddPattern(c2.ToString(CultureInfo.InvariantCulture), StringTable.bad(1869669722));
                c2 = text3[num4];
                this.AddPattern(c2.ToString(CultureInfo.InvariantCulture), StringTable.bad(1869676391));
            }
        }
        this.AddPattern(StringTable.bad(1869676383), StringTable.bad(1869676369));
        if (this.GetAutoLabel())
        {
            char c = key[0];
            // The label is grouped as 1, 2, 5, 5 and the rest, so the key needs at least 13
            // characters.
            this.SetLabel(c.ToString() + StringTable.bad(1869669865) + key.Substring(1, 2) + StringTable.bad(1869669865) + key.Substring(3, 5) + StringTable.bad(1869669865) + key.Substring(8, 5) + StringTable.bad(1869669865) + key.Substring(13));
        }
    }

    private HriIndicator primaryHeader;

    private HriIndicator secondaryHeader;
}
