using System.Collections.Generic;

/// <summary>
/// Plessey (UK): every hexadecimal digit is four bits, least significant first. A 0 bit is a
/// narrow bar and a wide space, a 1 bit a wide bar and a narrow space. The start is the bits
/// 1101; the check is the 8-bit CRC of the data bits (generator x^8+x^7+x^6+x^5+x^3+1), drawn as
/// bits the same way; the stop is a wide bar, a wide space and the reversed start, ending in a
/// bar.
/// </summary>
internal sealed class PlesseyEncoder : EncoderBase
{
    private const string HexDigits = "0123456789ABCDEF";

    // Generator coefficients from x^8 down to x^0.
    private static readonly int[] generator = { 1, 1, 1, 1, 0, 1, 0, 0, 1 };

    internal override void Encode()
    {
        if (GetContent() == null || GetContent().Length == 0)
            throw new PrinterException(10000);

        if (!ContainsOnly(GetContent(), HexDigits))
            throw new PrinterException(11000);

        base.Encode();

        AddPattern("wnwnnwwn", "bsbsbsbs");

        List<int> bits = new List<int>();
        foreach (char c in GetContent())
        {
            int value = HexDigits.IndexOf(c);
            for (int b = 0; b < 4; b++)
                bits.Add((value >> b) & 1);
        }

        foreach (int bit in bits)
            AddBit(bit);

        if (GetHasChecksum())
        {
            // Polynomial division of the data bits followed by eight zeros: the remainder is left
            // in the last eight places.
            int dataLength = bits.Count;
            int[] register = new int[dataLength + 8];
            bits.CopyTo(register);
            for (int i = 0; i < dataLength; i++)
            {
                if (register[i] == 1)
                {
                    for (int j = 0; j < generator.Length; j++)
                        register[i + j] ^= generator[j];
                }
            }

            int low = 0, high = 0;
            for (int i = 0; i < 8; i++)
            {
                AddBit(register[dataLength + i]);
                if (i < 4)
                    low |= register[dataLength + i] << i;
                else
                    high |= register[dataLength + i] << (i - 4);
            }

            // The check bits read as two more hexadecimal digits.
            SetTag(HexDigits[low].ToString() + HexDigits[high]);
        }

        AddPattern("wwnwnnwnw", "bsbsbsbsb");

        if (GetAutoLabel())
        {
            if (GetHasChecksum() && GetShowGuards())
                SetLabel(GetContent() + GetTag().ToString());
            else
                SetLabel(GetContent());
        }
    }

    private void AddBit(int bit)
    {
        AddPattern(bit == 1 ? "wn" : "nw", "bs");
    }
}
