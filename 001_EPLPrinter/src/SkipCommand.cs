/// <summary>
/// Form recall (FR): names the stored form whose commands replace it in its label.
/// </summary>
internal sealed class SkipCommand : Dimensions
{
    private string name = string.Empty;

    internal override PrinterCommandCode GetCommandCode()
    {
        return PrinterCommandCode.FontRotate;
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
