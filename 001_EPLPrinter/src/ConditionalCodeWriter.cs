/*
 * Turns the content into GS1 form before the base Data Matrix drawing runs. It validates AI
 * elements when enabled and derives a readable label when auto-labelling finds none. It then turns
 * on escapes, expands the AI syntax, replaces 'È' with the GS control character (0x1D) and adds a
 * prefix.
 */
using System;

internal sealed class ConditionalCodeWriter : DataMatrixEncoder
{
    public bool IsEnabled()
    {
        return this.enabled;
    }

    public void SetEnabled(bool a)
    {
        this.enabled = a;
    }

    protected override void DrawModules()
    {
        if (this.IsEnabled())
        {
            Gs1Encoder.ParseAiElements(this.GetContent());
        }
        if (this.GetAutoLabel() && string.IsNullOrEmpty(this.GetLabel()))
        {
            this.SetLabel(Gs1Encoder.FormatAiString(this.GetContent()));
        }
        this.SetEscapeEnabled(true);
        string text = Gs1Encoder.ExpandAiSyntax(this.GetContent());
        this.SetContent(StringTable.bad(1869662052) + text.Replace('È', '\u001D'));
        base.DrawModules();
    }

    private bool enabled;
}
