/*
 * Text helpers for SkiaSharp drawing. One measures a string's bounds so that its leading and
 * trailing spaces add width. The other returns a copy of a string without the listed characters.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SkiaSharp;

internal sealed class TextUtils
{
    internal static SKRect MeasureTextBounds(string text, SKPaint font)
    {
        font.SubpixelText = true;
        // Leading spaces are counted here; trailing spaces count as zero for all-whitespace text,
        // so an all-space string is not counted twice.
        int num = text.Length - text.TrimStart(new char[]
        {
            ' '
        }).Length;
        float num2 = string.IsNullOrWhiteSpace(text) ? 0f : ((float)(text.Length - text.TrimEnd(new char[]
        {
            ' '
        }).Length));
        float num3 = 0f;
        SKRect skrect = SKRect.Empty;
        if (num > 0 || num2 > 0f)
        {
            // The width per space is the difference between two reference measurements, multiplied
            // by the number of edge spaces.
            num3 = (font.MeasureText(StringTable.bad(1869639479)) - font.MeasureText(StringTable.bad(1869676204))) * ((float)num + num2);
        }
        font.MeasureText(text, ref skrect);
        // The bounds are widened by the space allowance plus 2 units, and the height is left
        // unchanged.
        skrect.Size = new SKSize(skrect.Width + num3 + 2f, skrect.Height);
        return skrect;
    }

    internal static string RemoveChars(string text, List<char> list)
    {
        StringBuilder stringBuilder = new StringBuilder();
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            if (!list.Contains(c))
            {
                stringBuilder.Append(c);
            }
        }
        return stringBuilder.ToString();
    }
}
