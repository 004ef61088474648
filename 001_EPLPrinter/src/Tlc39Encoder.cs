/// <summary>
/// TCIF Linked Code 39 (TLC39, ANSI/TIA-556-B): the ECI number in Code 39 (Code39Encoder), and,
/// when a serial number follows it, the linkage flag "T" in Code 39 without start and stop to the
/// right of it and the serial number in a four-column MicroPDF417 symbol (Barcode) above it. As in
/// the other composite symbols, the content is the linear data, '|' and the 2D data.
/// </summary>
internal sealed class Tlc39Encoder : EncoderBase
{
    private double microPdfModuleWidth;
    private double microPdfRowHeight;

    public void SetMicroPdfModuleWidth(double value) { microPdfModuleWidth = value; }
    public void SetMicroPdfRowHeight(double value) { microPdfRowHeight = value; }

    internal override void Encode()
    {
        if (GetContent() == null || GetContent().Length == 0)
            throw new PrinterException(10000);

        // Only the text before the first '|' is the ECI number, and the text after it the serial
        // number. Any further '|' parts are dropped.
        string[] parts = GetContent().Split('|');
        string serial = parts.Length > 1 ? parts[1] : string.Empty;

        Code39Encoder linear = new Code39Encoder();
        linear.SetExtendedMode(false);
        linear.SetContent(parts[0]);
        linear.SetUnitWidth(GetUnitWidth());
        linear.SetWideRatio(GetWideRatio());
        linear.SetBarHeight(GetBarHeight());
        linear.SetQuietZone(GetQuietZone());
        linear.SetAutoLabel(GetAutoLabel());
        linear.SetShowLabel(GetShowLabel());
        linear.SetShowGuards(GetShowGuards());
        linear.Encode();

        Barcode microPdf = null;
        if (serial.Length > 0)
        {
            linear.AddElement(false, GetUnitWidth());
            linear.AddChar('T');
            microPdf = EncodeMicroPdf(serial);
        }

        base.Encode();
        if (microPdf != null)
        {
            // The MicroPDF417 symbol stands on the left edge of the Code 39 symbol, one narrow
            // module above it.
            double top = microPdf.GetRenderContext().GetCombinedBounds().GetImaginary() + GetUnitWidth();
            foreach (ModuleRect rect in linear.GetRenderContext().GetItems())
            {
                rect.SetY(rect.GetY() + top);
            }
            renderContext.GetItems().AddRange(microPdf.GetRenderContext().GetItems());
            foreach (object key in microPdf.GetProperties().Keys)
            {
                GetProperties().Add(key, microPdf.GetProperties()[key]);
            }
        }
        renderContext.GetItems().AddRange(linear.GetRenderContext().GetItems());
        SetLabel(linear.GetLabel());
    }

    /// <summary>
    /// The smallest four-column MicroPDF417 size that holds the serial number.
    /// </summary>
    private Barcode EncodeMicroPdf(string serial)
    {
        for (RectangularMatrixSize size = RectangularMatrixSize.V4X4; ; size++)
        {
            Barcode microPdf = new Barcode();
            microPdf.SetContent(serial);
            microPdf.SetUnitWidth(microPdfModuleWidth);
            microPdf.SetBarHeight(microPdfRowHeight);
            microPdf.SetQuietZone(GetQuietZone());
            microPdf.SetSize(size);
            try
            {
                microPdf.Encode();
                return microPdf;
            }
            catch (PrinterException e) when (e.GetErrorCode() == 15000 && size < RectangularMatrixSize.V4X44)
            {
            }
        }
    }
}
