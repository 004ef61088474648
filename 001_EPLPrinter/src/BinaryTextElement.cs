using System;
using System.Collections.Generic;

/// <summary>
/// ASCII text (A): the text bytes drawn at x, y in a font, rotated and scaled by whole
/// multipliers, normal (N) or reversed (R). A TT or TD suffix after the quoted data asks for
/// the time or the date to be appended when the label is drawn.
/// </summary>
internal sealed class BinaryTextElement : Dimensions
{
    private int x;
    private int y;
    private int rotation;
    private char font = '1';
    private int horizontalMultiplier = 1;
    private int verticalMultiplier = 1;
    private char mode = 'N';
    private List<byte> data = new List<byte>();
    private string ttSuffix;
    private string tdSuffix;

    /// <summary>
    /// The time token the renderer reads: {time:now}, or {time:+n}/{time:-n} for n minutes
    /// from now. Null when the text has no TT suffix.
    /// </summary>
    internal string TimeToken;

    /// <summary>
    /// The date token, like TimeToken, with n in days: {date:now}, {date:+n} or {date:-n}.
    /// </summary>
    internal string DateToken;

    internal override PrinterCommandCode GetCommandCode()
    {
        return PrinterCommandCode.Anchor;
    }

    internal override bool IsActive()
    {
        return true;
    }

    /// <summary>
    /// The raw suffix as written after the data, for example TT or TT+60. Setting it sets
    /// TimeToken.
    /// </summary>
    internal string TtSuffix
    {
        get { return ttSuffix; }
        set { ttSuffix = value; TimeToken = ToToken("time", value); }
    }

    /// <summary>
    /// The raw suffix as written after the data, for example TD or TD-1. Setting it sets
    /// DateToken.
    /// </summary>
    internal string TdSuffix
    {
        get { return tdSuffix; }
        set { tdSuffix = value; DateToken = ToToken("date", value); }
    }

    /// <summary>
    /// Drops the two command letters: "TT" gives {time:now} and "TT+60" gives {time:+60}.
    /// </summary>
    private static string ToToken(string name, string suffix)
    {
        if (suffix == null)
        {
            return null;
        }

        string offset = suffix.Length > 2 ? suffix.Substring(2).Trim() : string.Empty;
        return "{" + name + ":" + (offset.Length == 0 ? "now" : offset) + "}";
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

    internal char GetFont()
    {
        return font;
    }

    internal void SetFont(char value)
    {
        font = value;
    }

    internal int GetHorizontalMultiplier()
    {
        return horizontalMultiplier;
    }

    internal int GetVerticalMultiplier()
    {
        return verticalMultiplier;
    }

    internal char GetMode()
    {
        return mode;
    }

    internal List<byte> GetBytes()
    {
        return data;
    }

    /// <summary>
    /// Fields are x, y, rotation, font, horizontal multiplier, vertical multiplier and mode.
    /// Blank or missing fields keep their current values, numbers are stored as absolute
    /// values, and only the first character of the font and the mode counts.
    /// </summary>
    internal override void ReadFields(string text, char separator)
    {
        string[] parts = text.Split(separator);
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
            font = parts[3].Trim()[0];
        }
        if (parts.Length > 4 && !string.IsNullOrWhiteSpace(parts[4]))
        {
            horizontalMultiplier = Math.Abs(NumberParser.ParseInt(parts[4], horizontalMultiplier));
        }
        if (parts.Length > 5 && !string.IsNullOrWhiteSpace(parts[5]))
        {
            verticalMultiplier = Math.Abs(NumberParser.ParseInt(parts[5], verticalMultiplier));
        }
        if (parts.Length > 6 && !string.IsNullOrWhiteSpace(parts[6]))
        {
            mode = parts[6].Trim()[0];
        }
    }

    /// <summary>
    /// The copy gets its own data list, so filling in a copy of a stored form leaves the form
    /// unchanged.
    /// </summary>
    protected internal override object CloneShallow()
    {
        var copy = (BinaryTextElement)base.CloneShallow();
        copy.data = new List<byte>(data);
        return copy;
    }
}
