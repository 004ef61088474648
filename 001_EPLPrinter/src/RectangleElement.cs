/// <summary>
/// The box (X): a stroked rectangle from its start to its end corner.
/// </summary>
internal sealed class RectangleElement : EndPointsElement
{
    internal override PrinterCommandCode GetCommandCode()
    {
        return PrinterCommandCode.Extended;
    }
}
