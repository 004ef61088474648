/// <summary>
/// Form store start (FS): names the form that the commands up to FE are stored under.
/// </summary>
internal sealed class FormatStartCommand : Dimensions
{
    private string name = string.Empty;

    internal override PrinterCommandCode GetCommandCode()
    {
        return PrinterCommandCode.FontSize;
    }

    internal string GetName()
    {
        return name;
    }

    /// <summary>
    /// The text is the form name, trimmed. Blank text keeps the current name.
    /// </summary>
    internal override void ReadFields(string text, char separator)
    {
        if (!string.IsNullOrWhiteSpace(text))
        {
            name = text.Trim();
        }
    }
}
