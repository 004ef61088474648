using System;

internal sealed class VariableCommand : Dimensions
{
    private string value = string.Empty;

    public VariableCommand()
    {
    }

    internal override PrinterCommandCode GetCommandCode()
    {
        return PrinterCommandCode.FontKern;
    }

    internal string GetValue()
    {
        return this.value;
    }

    internal void SetValue(string value)
    {
        this.value = value;
    }

    internal override void ReadFields(string command, char separator)
    {
        // Drops the first character (the opening quote) and keeps the trimmed text before the
        // next quote, so "name" gives name. Blank text keeps the previous value, and an empty
        // command throws.
        string[] parts = command.Substring(1).Split(new char[] { '"' });

        if (parts.Length != 0)
        {
            if (!string.IsNullOrWhiteSpace(parts[0]))
            {
                this.SetValue(parts[0].Trim());
            }
        }
    }
}
