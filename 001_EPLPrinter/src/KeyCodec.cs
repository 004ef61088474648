using System.Numerics;
using System.Text;

/// <summary>
/// USPS Intelligent Mail barcode (USPS-B-3200): turns the 20-digit tracking code and the 0, 5, 9 or
/// 11 digit routing code into the 65 bars, each 'F' (full), 'A' (ascender), 'D' (descender) or 'T'
/// (tracker). The digits become one number, protected by an 11-bit CRC, split into ten codewords,
/// mapped to ten 13-bit characters, and each bar takes one bit of one character for its descender
/// and one for its ascender.
/// </summary>
internal static class KeyCodec
{
    /// <summary>
    /// Characters (0 = A ... 9 = J) and bits giving each bar's descender, then its ascender; four
    /// numbers a bar, bars 1 to 65 from the left.
    /// </summary>
    private static readonly int[] barTable =
    {
        7, 2, 4, 3,    1, 10, 0, 0,   9, 12, 2, 8,   5, 5, 6, 11,   8, 9, 3, 1,
        0, 1, 5, 12,   2, 5, 1, 8,    4, 4, 9, 11,   6, 3, 8, 10,   3, 9, 7, 6,
        5, 11, 1, 4,   8, 5, 2, 12,   9, 10, 0, 2,   7, 1, 6, 7,    3, 6, 4, 9,
        0, 3, 8, 6,    6, 4, 2, 7,    1, 1, 9, 9,    7, 10, 5, 2,   4, 0, 3, 8,
        6, 2, 0, 4,    8, 11, 1, 0,   9, 8, 3, 12,   2, 6, 7, 7,    5, 1, 4, 10,
        1, 12, 6, 9,   7, 3, 8, 0,    5, 8, 9, 7,    4, 6, 2, 10,   3, 4, 0, 5,
        8, 4, 5, 7,    7, 11, 1, 9,   6, 0, 9, 6,    0, 6, 4, 8,    2, 1, 3, 2,
        5, 9, 8, 12,   4, 11, 6, 1,   9, 5, 7, 4,    3, 3, 1, 2,    0, 7, 2, 0,
        1, 3, 4, 1,    6, 10, 3, 5,   8, 7, 9, 4,    2, 11, 5, 6,   0, 8, 7, 12,
        4, 2, 8, 1,    5, 10, 3, 0,   9, 3, 0, 9,    6, 5, 2, 4,    7, 8, 1, 7,
        5, 0, 4, 5,    2, 3, 0, 10,   6, 12, 9, 2,   3, 11, 1, 6,   8, 8, 7, 9,
        5, 4, 0, 11,   1, 5, 2, 2,    9, 1, 4, 12,   8, 3, 6, 6,    7, 0, 3, 7,
        4, 7, 7, 5,    0, 12, 1, 11,  2, 9, 9, 0,    6, 8, 5, 3,    3, 10, 8, 2
    };

    private static readonly int[] fiveOfThirteen = BuildTable(5, 1287);
    private static readonly int[] twoOfThirteen = BuildTable(2, 78);

    /// <summary>
    /// The bars, or null when the tracking code is not 20 digits with a second digit of 0 to 4, or
    /// the routing code is not 0, 5, 9 or 11 digits.
    /// </summary>
    internal static string Decode(string trackingCode, string routingCode)
    {
        if (trackingCode.Length != 20 || trackingCode[1] > '4' || !AllDigits(trackingCode) || !AllDigits(routingCode))
            return null;

        BigInteger value;
        switch (routingCode.Length)
        {
            case 0: value = 0; break;
            case 5: value = BigInteger.Parse(routingCode) + 1; break;
            case 9: value = BigInteger.Parse(routingCode) + 100001; break;
            case 11: value = BigInteger.Parse(routingCode) + 1000100001; break;
            default: return null;
        }

        // The second digit of the barcode identifier only runs 0 to 4, so it takes base 5.
        value = value * 10 + (trackingCode[0] - '0');
        value = value * 5 + (trackingCode[1] - '0');
        for (int i = 2; i < 20; i++)
            value = value * 10 + (trackingCode[i] - '0');

        int crc = ComputeCrc(value);

        int[] codewords = new int[10];
        codewords[9] = (int)(value % 636);
        value /= 636;
        for (int i = 8; i > 0; i--)
        {
            codewords[i] = (int)(value % 1365);
            value /= 1365;
        }
        codewords[0] = (int)value;

        // J carries the orientation (it is doubled), A the top CRC bit.
        codewords[9] *= 2;
        if ((crc & 0x400) != 0)
            codewords[0] += 659;

        int[] characters = new int[10];
        for (int i = 0; i < 10; i++)
        {
            characters[i] = codewords[i] < 1287 ? fiveOfThirteen[codewords[i]] : twoOfThirteen[codewords[i] - 1287];
            if ((crc & (1 << i)) != 0)
                characters[i] = ~characters[i] & 0x1FFF;
        }

        StringBuilder bars = new StringBuilder();
        for (int bar = 0; bar < 65; bar++)
        {
            bool descender = (characters[barTable[bar * 4]] & (1 << barTable[bar * 4 + 1])) != 0;
            bool ascender = (characters[barTable[bar * 4 + 2]] & (1 << barTable[bar * 4 + 3])) != 0;
            bars.Append(descender ? (ascender ? 'F' : 'D') : (ascender ? 'A' : 'T'));
        }
        return bars.ToString();
    }

    private static bool AllDigits(string text)
    {
        foreach (char c in text)
        {
            if (c < '0' || c > '9')
                return false;
        }
        return true;
    }

    /// <summary>
    /// CRC-11 with generator 0xF35 and preset 0x7FF over the 102 data bits, taken as 13 bytes with
    /// the two top bits of the first byte left out.
    /// </summary>
    private static int ComputeCrc(BigInteger value)
    {
        int crc = 0x7FF;
        for (int bit = 101; bit >= 0; bit--)
        {
            int data = (int)((value >> bit) & 1) << 10;
            if (((crc ^ data) & 0x400) != 0)
                crc = (crc << 1) ^ 0xF35;
            else
                crc <<= 1;
            crc &= 0x7FF;
        }
        return crc;
    }

    /// <summary>
    /// The 13-bit values with n bits set, in ascending order: each one that is not its own mirror
    /// image is followed by its mirror image from the front, and the symmetric ones fill the table
    /// from the back.
    /// </summary>
    private static int[] BuildTable(int n, int length)
    {
        int[] table = new int[length];
        int lower = 0;
        int upper = length - 1;
        for (int value = 0; value < 8192; value++)
        {
            int bits = 0;
            int reverse = 0;
            for (int i = 0; i < 13; i++)
            {
                bits += (value >> i) & 1;
                reverse |= ((value >> i) & 1) << (12 - i);
            }
            if (bits != n || reverse < value)
                continue;
            if (reverse == value)
            {
                table[upper--] = value;
            }
            else
            {
                table[lower++] = value;
                table[lower++] = reverse;
            }
        }
        return table;
    }
}
