using System;

/// <summary>
/// The XOR line (LE): a filled rectangle at x, y whose pixels invert what lies below them.
/// </summary>
internal sealed class OverlayElement : Dimensions
{
    private float x;
    private float y;
    private float width;
    private float height;

    internal override PrinterCommandCode GetCommandCode()
    {
        return PrinterCommandCode.LabelEnd;
    }

    internal override bool IsActive()
    {
        return true;
    }

    internal float GetX()
    {
        return x;
    }

    internal float GetY()
    {
        return y;
    }

    internal float GetWidth()
    {
        return width;
    }

    internal float GetHeight()
    {
        return height;
    }

    /// <summary>
    /// Fields are x, y, horizontal length and vertical length. Blank or missing fields keep the
    /// current value, and negatives are made positive.
    /// </summary>
    internal override void ReadFields(string text, char separator)
    {
        string[] parts = text.Split(separator);
        if (parts.Length > 0 && !string.IsNullOrWhiteSpace(parts[0]))
        {
            x = Math.Abs(NumberParser.ParseFloat(parts[0], x));
        }
        if (parts.Length > 1 && !string.IsNullOrWhiteSpace(parts[1]))
        {
            y = Math.Abs(NumberParser.ParseFloat(parts[1], y));
        }
        if (parts.Length > 2 && !string.IsNullOrWhiteSpace(parts[2]))
        {
            width = Math.Abs(NumberParser.ParseFloat(parts[2], width));
        }
        if (parts.Length > 3 && !string.IsNullOrWhiteSpace(parts[3]))
        {
            height = Math.Abs(NumberParser.ParseFloat(parts[3], height));
        }
    }
}
