using System;

/// <summary>
/// Linear barcode (B): the data drawn at x, y as the barcode type named by its selector, with
/// its narrow and wide bar widths and height in dots, and human-readable text (B) or none (N).
/// </summary>
internal sealed class StringElement : Dimensions
{
    private int x;
    private int y;
    private int rotation;
    private string barcodeType = string.Empty;
    private float narrowBarWidth;
    private float wideBarWidth;
    private float height;
    private char humanReadable = 'N';
    private string text = string.Empty;

    internal override PrinterCommandCode GetCommandCode()
    {
        return PrinterCommandCode.Bold;
    }

    internal override bool IsActive()
    {
        return true;
    }

    internal int GetX()
    {
        return x;
    }

    internal void SetX(int value)
    {
        x = value;
    }

    internal int GetY()
    {
        return y;
    }

    internal void SetY(int value)
    {
        y = value;
    }

    /// <summary>
    /// 0 to 3 for 0°, 90°, 180° and 270° clockwise.
    /// </summary>
    internal int GetRotation()
    {
        return rotation;
    }

    /// <summary>
    /// The barcode selector as written, for example 3 or E30.
    /// </summary>
    internal string GetBarcodeType()
    {
        return barcodeType;
    }

    internal float GetNarrowBarWidth()
    {
        return narrowBarWidth;
    }

    internal float GetWideBarWidth()
    {
        return wideBarWidth;
    }

    internal float GetHeight()
    {
        return height;
    }

    internal char GetHumanReadable()
    {
        return humanReadable;
    }

    internal string GetText()
    {
        return text;
    }

    internal void SetText(string value)
    {
        text = value;
    }

    /// <summary>
    /// Fields are x, y, rotation, barcode selector, narrow bar width, wide bar width, height and
    /// human-readable flag. Blank or missing fields keep their current values, numbers are
    /// stored as absolute values, and only the first character of the flag counts.
    /// </summary>
    internal override void ReadFields(string fields, char separator)
    {
        string[] parts = fields.Split(separator);
        if (parts.Length > 0 && !string.IsNullOrWhiteSpace(parts[0]))
        {
            x = Math.Abs(NumberParser.ParseInt(parts[0], x));
        }
        if (parts.Length > 1 && !string.IsNullOrWhiteSpace(parts[1]))
        {
            y = Math.Abs(NumberParser.ParseInt(parts[1], y));
        }
        if (parts.Length > 2 && !string.IsNullOrWhiteSpace(parts[2]))
        {
            rotation = Math.Abs(NumberParser.ParseInt(parts[2], rotation));
        }
        if (parts.Length > 3 && !string.IsNullOrWhiteSpace(parts[3]))
        {
            barcodeType = parts[3].Trim();
        }
        if (parts.Length > 4 && !string.IsNullOrWhiteSpace(parts[4]))
        {
            narrowBarWidth = Math.Abs(NumberParser.ParseFloat(parts[4], narrowBarWidth));
        }
        if (parts.Length > 5 && !string.IsNullOrWhiteSpace(parts[5]))
        {
            wideBarWidth = Math.Abs(NumberParser.ParseFloat(parts[5], wideBarWidth));
        }
        if (parts.Length > 6 && !string.IsNullOrWhiteSpace(parts[6]))
        {
            height = Math.Abs(NumberParser.ParseFloat(parts[6], height));
        }
        if (parts.Length > 7 && !string.IsNullOrWhiteSpace(parts[7]))
        {
            humanReadable = parts[7].Trim()[0];
        }
    }
}
