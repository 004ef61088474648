/*
 * Decodes base-32 text into bytes, taking each character's index in alphabet as 5 bits and packing
 * them least-significant first; the output holds length × 5 / 8 whole bytes, so 8 characters give
 * 5.
 */
using System;
using SkiaSharp;

internal sealed class Base32Decoder
{

    private static string alphabet = StringTable.bad(1869649041);

    public static byte[] Decode(string text)
    {
        int bitCount;
        byte[] result = new byte[text.Length * 5 / 8];
        text = text.ToUpper();


        if (text.Length < 3)
        {
            result[0] = (byte)(alphabet.IndexOf(text[0]) | alphabet.IndexOf(text[1]) << 5);
            return result;
        }

        int buffer = (alphabet.IndexOf(text[0]) | alphabet.IndexOf(text[1]) << 5);
        bitCount = 10; int i, j;

        // Each pass writes the low 8 buffered bits, then tops the buffer up 5 bits at a time until
        // at least 8 are held or the text runs out.
        for (j = 2, i = 0; i < result.Length; i++)
        {
            result[i] = (byte)buffer;
            buffer >>= 8;
            for (bitCount -= 8; bitCount < 8 && j < text.Length; bitCount += 5)
                buffer |= alphabet.IndexOf(text[j++]) << bitCount;
        }
        return result;
    }
}
