using System;
using SkiaSharp;

/// <summary>
/// Sized graphic element with a width, a height and an optional caption, filled in by Report.
/// </summary>
internal sealed class MarkerElement : Dimensions
{
    public MarkerElement()
    {
    }

    internal override PrinterCommandCode __nc14dfaee306d096badf87d2f()
    { return PrinterCommandCode.GraphicGroup; }

    internal override bool IsActive()
    { return true; }

    private float width;
    internal float GetWidth()
    { return this.width; }
    internal void SetWidth(float v)
    { width = v; }

    private float height;
    internal float GetHeight()
    { return this.height; }
    internal void SetHeight(float v)
    { height = v; }

    private string caption = String.Empty;
    internal string GetCaption()
    { return this.caption; }
    internal void SetCaption(string v)
    { caption = v; }


    /// <summary>
    /// Reads "width, height, caption" split on the separator. Missing or blank fields keep their
    /// current values, so input with only a width changes only the width.
    /// </summary>
    internal override void Report(string text, char separator)
    {
        string[] parts = text.Split(separator);

        if (parts.Length > 0)
        {

            if (!string.IsNullOrWhiteSpace(parts[0]))
            {
                // Stored as an absolute value, so "-3" and "3" give the same width.
                SetWidth(Math.Abs(NumberParser.ParseFloat(parts[0], GetWidth())));
            }

        }

        if (parts.Length > 1)
        {
            if (!string.IsNullOrWhiteSpace(parts[1]))
            {
                SetHeight(Math.Abs(NumberParser.ParseFloat(parts[1], GetHeight())));
            }
        }

        if (parts.Length > 2)
        {
            if (!string.IsNullOrWhiteSpace(parts[2]))
            {
                // Trimmed before storing. A blank third field leaves the earlier caption
                // unchanged.
                SetCaption(parts[2].Trim());
            }
        }

    }
}
