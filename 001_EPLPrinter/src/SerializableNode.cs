/// <summary>
/// Record base whose sealed IsContainer returns true for every subclass.
/// </summary>
internal abstract class SerializableNode : Record
{
    protected SerializableNode(string id, PngImageInfo options) : base(id, options)
    {
    }

    public sealed override bool IsContainer()
    {
        return true;
    }
}
