/// <summary>
/// Represents an empty record of kind Null: it serializes to a zero-length chunk over
/// BlobCodec.EmptyBytes, and reading or copying it changes nothing.
/// </summary>
internal sealed class NullValue : WrappedValue
{
    public NullValue(PngImageInfo options) : base(BlobCodec.EmptyBytes, options)
    {
    }

    public override Record.RecordKind GetKind()
    {
        return Record.RecordKind.Null;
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
