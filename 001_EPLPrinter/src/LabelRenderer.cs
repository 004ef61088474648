/*
 * Prepares GS1 content before the QR writer renders it: it optionally checks AI elements, fills an
 * empty automatic label, enables escapes, expands AI syntax and swaps each 'È' for a table string
 * that also prefixes the content.
 */
using System;
using SkiaSharp;

internal sealed class LabelRenderer : QrCodeWriter
{

    private bool printEnabled;
    public bool GetPrintEnabled()
    { return this.printEnabled; }
    public void SetPrintEnabled(bool v)
    { printEnabled = v; }

    protected override void RenderModules()
    {
        if (GetPrintEnabled())
            Gs1Encoder.ParseAiElements(this.GetContent());

        // The label is taken before SetContent below replaces the content.
        if (GetAutoLabel() && String.IsNullOrEmpty(GetLabel()))
            SetLabel(Gs1Encoder.FormatAiString(this.GetContent()));

        SetEscapeEnabled(true);

        string expanded = Gs1Encoder.ExpandAiSyntax(this.GetContent());
        
        this.SetContent(StringTable.bad(1869662052) + expanded.Replace('È'.ToString(), StringTable.bad(1869662052)));
        base.RenderModules();
    }

}
