/// <summary>
/// Form store end (FE): closes the form opened by FS. It has no fields.
/// </summary>
internal sealed class GroupEndCommand : Dimensions
{
    internal override PrinterCommandCode GetCommandCode()
    {
        return PrinterCommandCode.FontEnlarge;
    }
}
