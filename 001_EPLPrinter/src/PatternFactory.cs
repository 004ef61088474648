/*
 * Renders a bitmap holding the text from TrialMarkers.TrialTagBytes, centred, in a random opaque
 * colour, using a typeface loaded once from embedded resource 08. One static Random serves both
 * NextInt and the colour choice.
 */
using System;
using System.Text;
using SkiaSharp;

internal static class PatternFactory
{
    private static readonly SKTypeface typeface;

    private static Random random;
    
    /// <summary>
    /// Runs once before first use, so every render shares the same typeface and random sequence.
    /// </summary>
    static PatternFactory()
    {
        PatternFactory.random = new Random();
        PatternFactory.typeface = SKTypeface.FromStream(new System.IO.MemoryStream(BinaryResources.GetResourceBytes08()), 0);
    }
    
    internal static int NextInt(int minValue, int maxValue)
    {
        // As with System.Random, maxValue is exclusive.
        return PatternFactory.random.Next(minValue, maxValue);
    }

    internal static SKColor RandomColor()
    {
        byte green;
        byte blue;
        // The upper bound 255 is exclusive, so each channel falls in 0–254. Alpha is fixed at 255.
        byte red = (byte)PatternFactory.random.Next(0, 255);
        byte next = (byte)PatternFactory.random.Next(0, 255);
        green = next;
        blue = (byte)PatternFactory.random.Next(0, 255);
        return new SKColor(red, green, blue, 255);
    }

    /// <summary>
    /// Returns a new bitmap that the caller owns. The text size is 20% of the shorter side, so
    /// 400×200 gives 40. The x offset centres the measured text width. Placing the baseline at half
    /// the height plus half the text size puts the glyphs roughly around the vertical middle.
    /// </summary>
    internal static SKBitmap RenderTextImage(int width, int height, bool antialias)
    {
        SKBitmap result = new SKBitmap(width, height, false);
        using (SKCanvas skcanvas = new SKCanvas(result))
        {
            using (SKPaint skpaint = new SKPaint())
            {
                skcanvas.Clear(SKColors.Transparent);
                skpaint.Style = SKPaintStyle.Fill;
                skpaint.Color = PatternFactory.RandomColor();
                skpaint.Typeface = PatternFactory.typeface;
                skpaint.FakeBoldText = true;
                skpaint.TextSize = Math.Min(width, height) * 0.2f;
                skpaint.IsAntialias = antialias;
                string text = Encoding.ASCII.GetString(TrialMarkers.TrialTagBytes);
                float textWidth = skpaint.MeasureText(text);
                skcanvas.DrawText(text, (width - textWidth) / 2f, height / 2f + skpaint.TextSize / 2f, skpaint);
            }
        }
        return result;
    }

}
