/// <summary>
/// GS1 QR Code: the QR Code encoder in FNC1 first-position mode. As the GS1 DataMatrix and GS1 Aztec
/// encoders do, it checks the AI content when GS1 is enabled, labels the symbol with the bracketed
/// AIs and encodes the element string with an FNC1 first and one after each variable-length
/// element, as the GS1 Aztec encoder (LabelRenderer) writes them.
/// </summary>
internal sealed class Gs1QrCodeEncoder : QrCodeEncoder
{
    private bool gs1Enabled;

    public void SetGs1Enabled(bool v)
    { gs1Enabled = v; }

    internal override void Encode()
    {
        // Empty content is left to the QR Code encoder, which rejects it.
        if (!string.IsNullOrEmpty(GetContent()))
        {
            if (gs1Enabled)
                Gs1Encoder.ParseAiElements(GetContent());

            if (GetAutoLabel() && string.IsNullOrEmpty(GetLabel()))
                SetLabel(Gs1Encoder.FormatAiString(GetContent()));

            SetEscapesEnabled(true);
            SetContent(StringTable.bad(1869662052) + Gs1Encoder.ExpandAiSyntax(GetContent()).Replace("È", StringTable.bad(1869662052)));
        }
        base.Encode();
    }
}
