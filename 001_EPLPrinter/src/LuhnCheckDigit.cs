/*
 * Draws a numeric barcode with an optional weighted mod-10 check digit. Encode rejects null or
 * empty content with code 10000 and content not matching validChars with code 11000, then calls
 * base.Encode and EncodeBars. EncodeBars draws a fixed start pattern, then each digit's module
 * string from digitTable one character at a time, each followed by a fixed pattern. The check
 * digit follows in the same way when enabled, then a fixed end pattern and the label.
 */
using System;
using System.Collections;
using System.Globalization;

internal class LuhnCheckDigit : EncoderBase
{
    protected Hashtable digitTable;
    public static string validChars = StringTable.bad(1869676189);
    internal override void Encode()
    {
        if (GetContent() == null || GetContent().Length == 0)
            throw new PrinterException(10000);
        
        if (!EncoderBase.MatchesPattern(GetContent(), validChars))
            throw new PrinterException(11000);

        base.Encode();
        EncodeBars();

    }

    /// <summary>
    /// Walks the digits from the right, weighting the rightmost and every second one after it by 3
    /// and the rest by 1. It returns what brings the total up to a multiple of 10. For "123":
    /// evenSum = 3 + 1 = 4 and oddSum = 2, so 3*4 + 2 = 14, 14 % 10 = 4, and the result is 10 - 4 =
    /// 6.
    /// </summary>
    public int ComputeCheckDigit()
    {
        int oddSum;
        int evenSum;

        try
        {
            if (GetContent() != null && GetContent().Length > 0)
            {
                oddSum = 0;
                evenSum = 0;
                bool isEven = true;

                for (int i = GetContent().Length - 1; i >= 0; i--)
                {
                    if (isEven)
                        evenSum += int.Parse(GetContent()[i].ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                    else
                        oddSum += int.Parse(GetContent()[i].ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);

                    isEven = !isEven;
                }

                int result = (3 * evenSum + oddSum) % 10;
                
                if (result != 0)
                    result = 10 - result;

                return result;
            }

            throw new PrinterException(13000);
        }
        catch
        {
            // Any failure, including a non-digit that int.Parse rejects and the empty-content case
            // above, is reported as code 13000.
            throw new PrinterException(13000);
        }
    }

    protected virtual void EncodeBars()
    {
            AddPattern(StringTable.bad(1869662352), StringTable.bad(1869669758));

            for (int i = 0; i < GetContent().Length; i++)
            {

                string ascii7 = (string)digitTable[GetContent()[i]];

                for (int j = 0; j < ascii7.Length; j++)
                {
                    AddPattern(ascii7[j].ToString(CultureInfo.InvariantCulture), StringTable.bad(1869669722));
                    AddPattern(StringTable.bad(1869669683), StringTable.bad(1869676391));
                }
            }

            if (GetHasChecksum())
            {
                try
                {
                    // The 0 to 9 result becomes a single digit character so it can key digitTable
                    // and be stored with SetTag.
                    char c = char.Parse(ComputeCheckDigit().ToString(CultureInfo.InvariantCulture));
                    string ascii8 = (string)digitTable[c];

                    for (int k = 0; k < ascii8.Length; k++)
                    {
                        AddPattern(ascii8[k].ToString(CultureInfo.InvariantCulture), StringTable.bad(1869669722));
                        AddPattern(StringTable.bad(1869669683), StringTable.bad(1869676391));
                    }
                    SetTag(c);
                }
                catch (Exception e)
                {
                    throw e;
                }
            }

            AddPattern(StringTable.bad(1869668864), StringTable.bad(1869668888));

            if (GetAutoLabel())
            {
                // The check digit appears in the label only when ShowGuards is also on.
                if (GetHasChecksum() && GetShowGuards())
                    SetLabel(GetContent() + GetTag().ToString());
                else
                    SetLabel(GetContent());
            }


    }

    /// <summary>
    /// Fills digitTable with keys '0' through '9' for EncodeBars. Any other key gets null from the
    /// Hashtable.
    /// </summary>
    protected virtual void InitDigitTable()
    {
        digitTable = new Hashtable();

        digitTable.Add('0', StringTable.bad(1869668900));
        digitTable.Add('1', StringTable.bad(1869668864));
        digitTable.Add('2', StringTable.bad(1869671924));
        digitTable.Add('3', StringTable.bad(1869671912));
        digitTable.Add('4', StringTable.bad(1869671900));
        digitTable.Add('5', StringTable.bad(1869671888));
        digitTable.Add('6', StringTable.bad(1869671876));
        digitTable.Add('7', StringTable.bad(1869671864));
        digitTable.Add('8', StringTable.bad(1869671852));
        digitTable.Add('9', StringTable.bad(1869662341));
    }
}
