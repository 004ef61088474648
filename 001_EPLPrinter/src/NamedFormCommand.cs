/// <summary>
/// The form commands that carry a form name: store start (FS) and recall (FR).
/// </summary>
internal abstract class NamedFormCommand : Dimensions
{
    private string name = string.Empty;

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
