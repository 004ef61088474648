/// <summary>
/// Accepts only records that BlobCodec.IsEquivalent finds equivalent to the stored owner.
/// </summary>
internal sealed class OwnerMatcher : IRenderFilter
{
    private readonly Record owner;
    public OwnerMatcher(Record a)
    {
        owner = a;
    }

    public bool Accepts(Record a)
    {
        return BlobCodec.IsEquivalent(a, owner);
    }
}
