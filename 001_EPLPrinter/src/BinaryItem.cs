/// <summary>
/// Uncompressed Latin-1 text chunk: keyword, a zero byte, then the text.
/// </summary>
internal sealed class BinaryItem : TextItem
{
    public BinaryItem(PngImageInfo options) : base(StringTable.Get(1869650734), options)
    {
    }

    public override ByteWriter Serialize()
    {
        // As for the other text chunks, the keyword must not be empty.
        if (Title.Length == 0)
        {
            throw new System.FormatException(StringTable.Get(1869636870));
        }
        byte[] bytes = BlobCodec.GetBytes(Title + "\0" + Content);
        ByteWriter writer = CreateChunk(bytes.Length, false);
        writer.data = bytes;
        return writer;
    }

    public override void Deserialize(ByteWriter chunk)
    {
        int separator = BlobCodec.IndexOfZero(chunk.data);
        if (separator < 0)
        {
            separator = chunk.data.Length;
        }
        Title = BlobCodec.GetString(chunk.data, 0, separator);
        Content = separator + 1 < chunk.data.Length ? BlobCodec.GetString(chunk.data, separator + 1, chunk.data.Length - separator - 1) : string.Empty;
    }

    public override void CopyFrom(Record source)
    {
        Title = ((BinaryItem)source).Title;
        Content = ((BinaryItem)source).Content;
    }
}
