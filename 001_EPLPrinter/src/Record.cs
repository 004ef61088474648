using System.IO;

/// <summary>
/// One PNG chunk: its four-letter type (Name), the image it belongs to (ModeFlags), and how it
/// turns into raw chunk bytes (Serialize) and back (Deserialize).
/// </summary>
internal abstract class Record
{
    /// <summary>
    /// The kind of content a chunk class holds, one value per class family.
    /// </summary>
    public enum RecordKind
    {
        Binary,
        CodeTable,
        Modal,
        NamedPayload,
        RangeRecord,
        RawBlock,
        Time,
        Palette,
        Text,
        Integer,
        Null,
    }

    /// <summary>
    /// The chunk type, e.g. the one in BlobCodec.HeaderTag.
    /// </summary>
    public readonly string Name;

    /// <summary>
    /// The image header the chunk's layout depends on (greyscale and indexed images store some
    /// chunks differently).
    /// </summary>
    protected internal readonly PngImageInfo ModeFlags;

    protected Record(string id, PngImageInfo options)
    {
        Name = id;
        ModeFlags = options;
    }

    public abstract RecordKind GetKind();

    public abstract ByteWriter Serialize();

    public abstract void Deserialize(ByteWriter chunk);

    public abstract void CopyFrom(Record source);

    /// <summary>
    /// True when an image may hold more than one chunk of this type.
    /// </summary>
    public abstract bool IsContainer();

    /// <summary>
    /// An empty raw chunk of this record's type; its data is allocated only when asked for.
    /// </summary>
    protected ByteWriter CreateChunk(int length, bool limitToPrintCmd)
    {
        return new ByteWriter(length, Name, limitToPrintCmd);
    }

    internal void Write(Stream os)
    {
        Serialize().Write(os);
    }
}
