/// <summary>
/// Represents a null value; it serializes to zero bytes and reads nothing back.
/// </summary>
internal sealed class NullValue : WrappedValue
{
    public override Record.ValueKind GetKind()
    {
        return Record.ValueKind.Null;
    }

    public override ByteWriter Serialize()
    {
        return new ByteWriter(0, BlobCodec.EmptyBytes, false);
    }

    public override void Deserialize(ByteWriter data)
    {
    }

    public override void CopyFrom(Record header)
    {
    }
}
