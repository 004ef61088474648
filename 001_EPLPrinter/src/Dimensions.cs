/// <summary>
/// Abstract base that keeps a command code and an active flag behind virtual accessors, with an
/// empty ReadFields hook and a MemberwiseClone shallow copy.
/// </summary>
internal abstract class Dimensions
{
    private readonly PrinterCommandCode commandCode;
    private readonly bool active;
    
    internal virtual PrinterCommandCode GetCommandCode()
    {
        return commandCode;
    }
    
    internal virtual bool IsActive()
    {
        return active;
    }
    
    internal virtual void ReadFields(string value, char symbol)
    {
    }
    
    protected internal virtual object CloneShallow()
    {
        return MemberwiseClone();
    }
}
