/*
 * Holds an int that is written to and read from a one-byte chunk; CopyFrom takes the value of
 * another IntegerValue.
 */
using System;
internal sealed class IntegerValue : WrappedValue
{
    public IntegerValue(string id, PngImageInfo options) : base(id, options)
    {
    }

    private int value;

    public int ReadValue()
    {
        return this.value;
    }

    public void WriteValue(int value)
    {
        this.value = value;
    }

    public override Record.RecordKind GetKind()
    {
        return Record.RecordKind.Integer;
    }

    public override ByteWriter Serialize()
    {
        ByteWriter buffer = base.CreateChunk(1, true);
        // The cast keeps only the low eight bits, so 300 is written as the byte 44.
        buffer.data[0] = (byte)this.ReadValue();
        return buffer;
    }

    public override void Deserialize(ByteWriter data)
    {
        // Any other length is rejected, with the chunk's text added to the message.
        if (data.length != 1)
        {
            string message = StringTable.Get(1869636735);
            ByteWriter buffer = data;
            throw new FormatException(message + ((buffer != null) ? buffer.ToString() : null));
        }
        this.WriteValue(ByteConverter.ReadByte(data.data, 0));
    }

    public override void CopyFrom(Record header)
    {
        this.WriteValue(((IntegerValue)header).ReadValue());
    }
}
