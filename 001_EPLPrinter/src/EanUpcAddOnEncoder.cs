/// <summary>
/// A stand-alone EAN/UPC add-on of two or five digits. BarcodeWriter draws it, with the parity
/// the digits select, as it draws the add-on after an EAN or UPC symbol.
/// </summary>
internal sealed class EanUpcAddOnEncoder : BarcodeWriter
{
    public EanUpcAddOnEncoder(int digits)
    {
        SetKind(digits == 2 ? EncodingKind.Ean2 : EncodingKind.Ean5);
    }

    internal override void Encode()
    {
        if (GetContent() == null || GetContent().Length == 0)
            throw new PrinterException(10000);

        if (GetContent().Length != (GetKind() == EncodingKind.Ean2 ? 2 : 5) || !ContainsOnly(GetContent(), "0123456789"))
            throw new PrinterException(11000);

        base.Encode();
        Encode(GetContent());

        if (GetAutoLabel())
            SetLabel(GetContent());
    }
}
