/// <summary>
/// Every subclass answers true here, and the sealed override stops them changing it.
/// </summary>
internal abstract class SerializableNode : Record
{
    public sealed override bool __n0d54fb68fb3ce8874bbfecca()
    {
        return true;
    }
}
