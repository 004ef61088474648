/// <summary>
/// Holds a text string, a number and a byte list for a command that reports itself as graphic mode.
/// ReadFields fills the text and number from one command line.
/// </summary>
internal sealed class TextSegment : Dimensions
{
    private int number;
    private string text = string.Empty;
    private readonly System.Collections.Generic.List<byte> bytes = new System.Collections.Generic.List<byte>();
    public TextSegment()
    {
    }
    [System.Runtime.CompilerServices.SpecialName]
    internal override PrinterCommandCode GetCommandCode()
    {
        return PrinterCommandCode.GraphicMode;
    }
    internal string GetText()
    {
        return text;
    }
    internal void SetText(string value)
    {
        text = value;
    }
    internal int GetNumber()
    {
        return number;
    }
    internal void SetNumber(int value)
    {
        number = value;
    }
    internal System.Collections.Generic.List<byte> GetBytes()
    {
        return bytes;
    }
    /// <summary>
    /// Skips the first character and splits the rest at double quotes. For Ahello"5, the text is
    /// "hello" and the number comes from "5", made non-negative. Blank pieces keep the earlier
    /// values.
    /// </summary>
    internal override void ReadFields(string line, char separator)
    {
        string[] parts = line.Substring(1).Split(new char[]{'"'});
        if (parts.Length != 0)
        {
            if (!string.IsNullOrWhiteSpace(parts[0]))
            {
                SetText(parts[0].Trim());
            }
        }
        if (parts.Length > 1 && !string.IsNullOrWhiteSpace(parts[1]))
        {
            SetNumber(System.Math.Abs(NumberParser.ParseInt(parts[1], GetNumber())));
        }
    }
}
