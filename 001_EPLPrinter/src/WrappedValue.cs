/// <summary>
/// Base for leaf records that are never containers. Their equality and hash depend only on Name.
/// </summary>
internal abstract class WrappedValue : Record
{
    protected WrappedValue(string id, PngImageInfo options) : base(id, options)
    {
    }

    public sealed override bool IsContainer()
    {
        return false;
    }
    public override int GetHashCode()
    {
        // A null Name hashes to 31.
        int result = 1;
        result = 31 * result + (Name == null ? 0 : Name.GetHashCode());
        return result;
    }
    public override bool Equals(object obj)
    {
        // A null Name never equals anything, not even another wrapper holding null.
        if (!(obj is WrappedValue) || Name == null)
        {
            return false;
        }
        return Name.Equals(((WrappedValue)obj).Name);
    }
}
