/*
 * Holds a title and a content text as one record, stored as the title's bytes, two zero bytes,
 * then the content passed through BlobCodec.Transform. Deserialize splits that layout at the first
 * zero byte and undoes the transform by calling it with false.
 */
using System;
using System.IO;

internal sealed class BlobPair : TextItem
{
    public BlobPair(PngImageInfo options) : base(StringTable.Get(1869650708), options)
    {
    }

    public override ByteWriter Serialize()
    {
        if (this.Title.Length == 0)
        {
            throw new FormatException(StringTable.Get(1869636870));
        }
        MemoryStream memoryStream = new MemoryStream();
        byte[] titleBytes = BlobCodec.GetBytes(this.Title);
        BlobCodec.WriteBytes(memoryStream, titleBytes);
        memoryStream.WriteByte(0);
        memoryStream.WriteByte(0);
        byte[] contentBytes = BlobCodec.Transform(BlobCodec.GetBytes(this.Content), true);
        BlobCodec.WriteBytes(memoryStream, contentBytes);
        byte[] array = memoryStream.ToArray();
        ByteWriter buffer = base.CreateChunk(array.Length, false);
        buffer.data = array;
        return buffer;
    }

    public override void Deserialize(ByteWriter data)
    {
        // The first zero byte ends the title, so a title comes back whole only if its encoded
        // bytes contain no zero.
        int separator = -1;
        for (int i = 0; i < data.data.Length; i++)
        {
            if (data.data[i] == 0)
            {
                separator = i;
                break;
            }
        }
        // The separator must leave room for the second zero: for the bytes A B 0 0 x y z,
        // separator is 2 and length 7, so content starts at index 4 with length 3.
        if (separator < 0 || separator > data.data.Length - 2)
        {
            throw new FormatException(StringTable.Get(1869637503));
        }
        this.Title = BlobCodec.GetString(data.data, 0, separator);
        if (data.data[separator + 1] != 0)
        {
            throw new FormatException(StringTable.Get(1869637456));
        }
        byte[] bytes = BlobCodec.Transform(data.data, separator + 2, data.data.Length - separator - 2, false);
        this.Content = BlobCodec.GetString(bytes);
    }

    public override void CopyFrom(Record header)
    {
        this.Title = ((BlobPair)header).Title;
        this.Content = ((BlobPair)header).Content;
    }
}
