/// <summary>
/// Leaf record that holds one value and compares by that value alone.
/// </summary>
internal abstract class WrappedValue : Record
{
    public sealed override bool IsContainer()
    {
        return false;
    }
    public override int GetHashCode()
    {
        int result = 1;
        result = 31 * result + (Value == null ? 0 : Value.GetHashCode());
        return result;
    }
    public override bool Equals(object obj)
    {
        // A null Value never equals anything, not even another wrapper holding null.
        if (!(obj is WrappedValue) || Value == null)
        {
            return false;
        }
        return Value.Equals(((WrappedValue)obj).Value);
    }
}
