using System.Text;

/// <summary>
/// GS1 DataBar Stacked (ISO/IEC 24724, 5.3.2.1): the DataBar row of DataBarEncoder cut in two
/// halves, a top row 5 modules high and a bottom row 7 modules high, with a one-module separator
/// row between them. Its height is fixed by the symbology, so the bar height is not read.
/// </summary>
internal sealed class DataBarStackedEncoder : DataBarEncoder
{
    // The 2D component of a stacked composite has two columns.
    protected override short GetMaxMode() => 2;

    protected override void Expand()
    {
        isExtended = encodingMode > 0;
        // The linkage flag of a composite adds 10^13 to the value, as in the one-row DataBar.
        string value = (isExtended ? "1" : string.Empty) + GetContent().PadLeft(13, '0');
        string widths = EncodeValue(long.Parse(value));
        int half = widths.Length / 2;
        // The top row ends and the bottom row starts with a guard of one bar and one space.
        string top = EncodeDigits(widths.Substring(0, half) + "11", false);
        string bottom = EncodeDigits("11" + widths.Substring(half), true);
        double unit = GetUnitWidth();
        DataBarRows.Draw(this, top, 0.0, 5.0 * unit);
        DataBarRows.Draw(this, DataBarRows.Separator(top, bottom), 5.0 * unit, unit);
        DataBarRows.Draw(this, bottom, 6.0 * unit, 7.0 * unit);
        if (GetAutoLabel())
        {
            string digits = value.Substring(value.Length - 13);
            SetLabel(StringTable.Get(1869661914) + digits + EncoderBase.CalculateEanChecksum(digits).ToString());
        }
        if (encodingMode > 0)
        {
            encodingMode = DataBarRows.AddComposite(this, encodingMode, argument, GetMaxMode(), DataBarRows.Complement(top));
        }
    }
}

/// <summary>
/// Row drawing shared by the stacked and expanded DataBar encoders: module strings ('1' dark,
/// '0' light), the separator rows between stacked rows, and the 2D component of a composite.
/// </summary>
internal static class DataBarRows
{
    /// <summary>
    /// Draws each run of dark modules as one bar of the given height, starting at x = 0.
    /// </summary>
    internal static void Draw(EncoderBase encoder, string modules, double y, double height)
    {
        encoder.SetCursorX(0.0);
        int start = 0;
        for (int i = 1; i <= modules.Length; i++)
        {
            if (i == modules.Length || modules[i] != modules[start])
            {
                encoder.AddElement(modules[start] == '1', (i - start) * encoder.GetUnitWidth(), height, y);
                start = i;
            }
        }
    }

    /// <summary>
    /// The separator between the two rows of DataBar Stacked (ISO/IEC 24724, 5.3.2.1): modules 4
    /// to width - 5 are dark where both rows are light, light where both are dark, and alternate
    /// with the module on their left where the rows differ.
    /// </summary>
    internal static string Separator(string above, string below)
    {
        StringBuilder separator = new StringBuilder(new string('0', above.Length));
        for (int i = 4; i < above.Length - 4; i++)
        {
            if (above[i] == below[i])
            {
                separator[i] = above[i] == '1' ? '0' : '1';
            }
            else
            {
                separator[i] = separator[i - 1] == '1' ? '0' : '1';
            }
        }
        return separator.ToString();
    }

    /// <summary>
    /// The separator next to a row (ISO/IEC 24724, 5.3.2.2 and 7.2.8): the complement of the row,
    /// light in the first and last four modules.
    /// </summary>
    internal static string Complement(string row)
    {
        StringBuilder separator = new StringBuilder(row.Length);
        for (int i = 0; i < row.Length; i++)
        {
            separator.Append(i < 4 || i >= row.Length - 4 || row[i] == '1' ? '0' : '1');
        }
        return separator.ToString();
    }

    /// <summary>
    /// Encodes the 2D component as CC-A (PatternGenerator), or as CC-B (SecondaryEncoder) in mode 2
    /// or when CC-A fails, puts it above the linear rows one module to the right, moves the linear
    /// rows down by its height plus one module and draws the separator in that band. Returns the
    /// mode that was used.
    /// </summary>
    internal static short AddComposite(EncoderBase linear, short encodingMode, string argument, short columns, string separator)
    {
        EncoderBase encoder = null;
        if (encodingMode == 1)
        {
            try
            {
                PatternGenerator patternGenerator = new PatternGenerator();
                patternGenerator.channels = columns;
                encoder = patternGenerator;
                Encode(encoder, linear, argument);
            }
            catch
            {
                encodingMode = 2;
            }
        }
        if (encodingMode == 2)
        {
            SecondaryEncoder secondaryEncoder = new SecondaryEncoder();
            secondaryEncoder.mode = columns;
            encoder = secondaryEncoder;
            Encode(encoder, linear, argument);
        }
        if (encoder.GetRenderContext().GetItems().Count == 0)
        {
            return encodingMode;
        }
        double unit = linear.GetUnitWidth();
        double height = encoder.GetRenderContext().GetCombinedBounds().GetImaginary();
        foreach (ModuleRect rect in linear.GetRenderContext().GetItems())
        {
            rect.SetY(rect.GetY() + height + unit);
        }
        foreach (ModuleRect rect in encoder.GetRenderContext().GetItems())
        {
            rect.SetX(rect.GetX() + unit);
        }
        linear.GetRenderContext().GetItems().InsertRange(0, encoder.GetRenderContext().GetItems());
        Draw(linear, separator, height, unit);
        return encodingMode;
    }

    private static void Encode(EncoderBase encoder, EncoderBase linear, string argument)
    {
        encoder.SetContent(argument);
        encoder.SetUnitWidth(linear.GetUnitWidth());
        encoder.SetWideRatio(linear.GetWideRatio());
        encoder.Encode();
        foreach (object key in encoder.GetProperties().Keys)
        {
            linear.GetProperties().Add(key, encoder.GetProperties()[key]);
        }
    }
}
