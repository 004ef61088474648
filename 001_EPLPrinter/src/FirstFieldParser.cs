/*
 * Parses a separated line by keeping only its first field, trimmed, as the value for the
 * GraphicKey command.
 */
using System;

internal sealed class FirstFieldParser : Dimensions
{
    private string fieldValue = string.Empty;

    public FirstFieldParser()
    {
    }

    internal override PrinterCommandCode GetCommandCode()
    {
        return PrinterCommandCode.GraphicKey;
    }

    internal string GetFieldValue()
    {
        return this.fieldValue;
    }

    internal void SetFieldValue(string value)
    {
        this.fieldValue = value;
    }

    internal override void ReadFields(string line, char separator)
    {
        string[] strArrays = line.Split(new char[] { separator });
        if (strArrays.Length != 0)
        {
            string str = strArrays[0];
            // A blank or whitespace-only first field leaves the previous value in place, which
            // starts as an empty string.
            if (!string.IsNullOrWhiteSpace(str))
            {
                this.SetFieldValue(str.Trim());
            }
        }
    }
}
