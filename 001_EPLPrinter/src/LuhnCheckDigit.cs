using System;
using System.Collections;
using System.Globalization;

/// <summary>
/// Encoder with a weighted mod-10 check digit. Each digit is mapped through digitTable to a pattern
/// string, and every pattern character becomes one element.
/// </summary>
internal class LuhnCheckDigit : EncoderBase
{
    protected Hashtable digitTable;
    public static string validChars = StringTable.bad(1869676189);
    internal override void Validate()
    {
        if (__n368ffb93d49db4ef8439c2e9() == null || __n368ffb93d49db4ef8439c2e9().Length == 0)
            throw new PrinterException(10000);
        
        if (!EncoderBase.bsm(__n368ffb93d49db4ef8439c2e9(), validChars))
            throw new PrinterException(11000);

        base.Validate();
        // Encode runs only after both checks pass and the base validation has run.
        Encode();

    }

    /// <summary>
    /// Weights the digits from the right as 3,1,3,…: (3·evenSum + oddSum) mod 10, then subtracted
    /// from 10 unless it is zero. Example: for "123", evenSum = 3+1 = 4 and oddSum = 2, giving
    /// (12+2) % 10 = 4, so the digit is 6. Any parse failure, including a non-digit character, is
    /// rethrown as PrinterException 13000.
    /// </summary>
    public int ComputeCheckDigit()
    {
        int oddSum;
        int evenSum;

        try
        {
            if (__n368ffb93d49db4ef8439c2e9() != null && __n368ffb93d49db4ef8439c2e9().Length > 0)
            {
                oddSum = 0;
                evenSum = 0;
                bool isEven = true;

                for (int i = __n368ffb93d49db4ef8439c2e9().Length - 1; i >= 0; i--)
                {
                    if (isEven)
                        evenSum += int.Parse(__n368ffb93d49db4ef8439c2e9()[i].ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                    else
                        oddSum += int.Parse(__n368ffb93d49db4ef8439c2e9()[i].ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);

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
            throw new PrinterException(13000);
        }
    }

    protected virtual void Encode()
    {
            brt(StringTable.bad(1869662352), StringTable.bad(1869669758));

            for (int i = 0; i < __n368ffb93d49db4ef8439c2e9().Length; i++)
            {

                // Uses digitTable, which InitDigitTable fills. If it has not run, the table is
                // null and this line throws.
                string ascii7 = (string)digitTable[__n368ffb93d49db4ef8439c2e9()[i]];

                for (int j = 0; j < ascii7.Length; j++)
                {
                    brt(ascii7[j].ToString(CultureInfo.InvariantCulture), StringTable.bad(1869669722));
                    brt(StringTable.bad(1869669683), StringTable.bad(1869676391));
                }
            }

            if (bqv())
            {
                try
                {
                    // The computed digit is 0-9, so it turns into a single char that is a key of
                    // digitTable.
                    char c = char.Parse(ComputeCheckDigit().ToString(CultureInfo.InvariantCulture));
                    string ascii8 = (string)digitTable[c];

                    for (int k = 0; k < ascii8.Length; k++)
                    {
                        brt(ascii8[k].ToString(CultureInfo.InvariantCulture), StringTable.bad(1869669722));
                        brt(StringTable.bad(1869669683), StringTable.bad(1869676391));
                    }
                    bqi(c);
                }
                catch (Exception e)
                {
                    throw e;
                }
            }

            brt(StringTable.bad(1869668864), StringTable.bad(1869668888));

            if (bqt())
            {
                // The check digit is appended to the human-readable text only when both bqv and
                // bqr are true.
                if (bqv() && bqr())
                    bqg(__n368ffb93d49db4ef8439c2e9() + bqh().ToString());
                else
                    bqg(__n368ffb93d49db4ef8439c2e9());
            }


    }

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
