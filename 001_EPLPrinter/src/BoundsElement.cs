/// <summary>
/// The diagonal line (LS): a line of the given thickness from its start to its end point.
/// </summary>
internal sealed class BoundsElement : EndPointsElement
{
    internal override PrinterCommandCode GetCommandCode()
    {
        return PrinterCommandCode.LabelSize;
    }
}
