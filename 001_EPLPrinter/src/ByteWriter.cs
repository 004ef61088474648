/*
 * Holds one block made of a length prefix, a four-byte type tag, a payload and a CRC-32 trailer,
 * and moves it to or from a stream. Write recomputes the CRC over the type tag and the payload,
 * then emits length, tag, payload and CRC in that order. Read fills the payload and reads the
 * stored CRC, and can compare it with a freshly computed one. The constructor fixes the length and
 * type name and allocates the buffer only when asked.
 */
using System.IO;

internal sealed class ByteWriter
{
    internal ByteWriter(int length, string typeName, bool allocate)
    {
        this.typeName = typeName;
        this.typeBytes = BlobCodec.EncodeUtf8(this.typeName);
        this.data = null;
        this.crcval = 0;
        this.length = length;
        if (allocate)
        {
            this.ensureLoaded();
        }
    }

    private int computeCrc()
    {
        Crc32 crc = new Crc32();
        crc.Initialize();
        // The checksum covers the first four type bytes and then the payload; the length prefix is
        // not included.
        crc.Update(this.typeBytes, 0, 4);
        if (this.length > 0)
        {
            crc.Update(this.data, 0, this.length);
        }
        return (int)crc.GetValue();
    }

    internal void Write(Stream os)
    {
        // Only a type tag that encodes to exactly four bytes is accepted; any other size throws
        // before anything reaches the stream.
        if (this.typeBytes.Length != 4)
        {
            throw new WriteException(StringTable.bad(1869648907) + BlobCodec.DecodeUtf8(this.typeBytes) + StringTable.bad(1869649911));
        }
        // The CRC is recomputed on every write, so it always matches the current contents of data.
        this.crcval = this.computeCrc();
        ByteConverter.WriteInt32(os, this.length);
        ByteConverter.WriteBytes(os, this.typeBytes);
        if (this.length > 0)
        {
            ByteConverter.WriteBytes(os, this.data, 0, this.length);
        }
        ByteConverter.WriteInt32(os, this.crcval);
    }

    internal int Read(Stream stream, bool checkCrc)
    {
        // Fills data in place, so the buffer must already hold at least length bytes, as it does
        // when the constructor ran with allocate true.
        ByteConverter.ReadBytes(stream, this.data, 0, this.length);
        this.crcval = ByteConverter.ReadInt32(stream);
        if (checkCrc)
        {
            int computed = this.computeCrc();
            if (computed != this.crcval)
            {
                throw new CrcException(StringTable.bad(1869649903) + this.ToString() + StringTable.bad(1869649868) + computed.ToString() + StringTable.bad(1869649857) + this.crcval.ToString());
            }
        }
        // Returns the payload bytes plus the four CRC bytes this call consumed; for a length of 10
        // it returns 14.
        return this.length + 4;
    }

    internal MemoryStream ToStream()
    {
        return new MemoryStream(this.data);
    }

    public void SetOffset(long offset)
    {
        this.offset = offset;
    }

    private void ensureLoaded()
    {
        // A new buffer is made only when none exists or the current one is shorter than length; a
        // longer buffer is kept as is.
        if (this.data == null || this.data.Length < this.length)
        {
            this.data = new byte[this.length];
        }
    }

    public override string ToString()
    {
        int len = this.length;
        string str = StringTable.bad(1869649846);
        string str2 = BlobCodec.DecodeUtf8(this.typeBytes);
        string str3 = StringTable.bad(1869649829);
        int num = len;
        return str + str2 + str3 + num.ToString();
    }

    public readonly int length;

    public readonly byte[] typeBytes;

    public readonly string typeName;

    public byte[] data;

    private int crcval;

    private long offset;
}
