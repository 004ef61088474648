/// <summary>
/// Form store start (FS): names the form that the commands up to FE are stored under.
/// </summary>
internal sealed class FormatStartCommand : NamedFormCommand
{
    internal override PrinterCommandCode GetCommandCode()
    {
        return PrinterCommandCode.FontSize;
    }
}
