using System;

/// <summary>
/// The commands drawn between two points with a thickness: the box (X) and the diagonal line (LS).
/// </summary>
internal abstract class EndPointsElement : Dimensions
{
    private float startX;
    private float startY;
    private float thickness;
    private float endX;
    private float endY;

    internal override bool IsActive()
    {
        return true;
    }

    internal float GetStartX()
    {
        return startX;
    }

    internal float GetStartY()
    {
        return startY;
    }

    internal float GetThickness()
    {
        return thickness;
    }

    internal float GetEndX()
    {
        return endX;
    }

    internal float GetEndY()
    {
        return endY;
    }

    /// <summary>
    /// Fields are start x, start y, thickness, end x and end y. Blank or missing fields keep the
    /// current value, and negatives are made positive.
    /// </summary>
    internal override void ReadFields(string text, char separator)
    {
        string[] parts = text.Split(separator);
        if (parts.Length > 0 && !string.IsNullOrWhiteSpace(parts[0]))
        {
            startX = Math.Abs(NumberParser.ParseFloat(parts[0], startX));
        }
        if (parts.Length > 1 && !string.IsNullOrWhiteSpace(parts[1]))
        {
            startY = Math.Abs(NumberParser.ParseFloat(parts[1], startY));
        }
        if (parts.Length > 2 && !string.IsNullOrWhiteSpace(parts[2]))
        {
            thickness = Math.Abs(NumberParser.ParseFloat(parts[2], thickness));
        }
        if (parts.Length > 3 && !string.IsNullOrWhiteSpace(parts[3]))
        {
            endX = Math.Abs(NumberParser.ParseFloat(parts[3], endX));
        }
        if (parts.Length > 4 && !string.IsNullOrWhiteSpace(parts[4]))
        {
            endY = Math.Abs(NumberParser.ParseFloat(parts[4], endY));
        }
    }
}
