/// <summary>
/// Form recall (FR): names the stored form whose commands replace it in its label.
/// </summary>
internal sealed class SkipCommand : NamedFormCommand
{
    internal override PrinterCommandCode GetCommandCode()
    {
        return PrinterCommandCode.FontRotate;
    }
}
