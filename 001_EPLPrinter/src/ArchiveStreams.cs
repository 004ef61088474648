using System;
using System.IO;
using System.IO.Compression;

/// <summary>
/// Deflate strategy of a zlib writer. DeflateStream offers only its default one.
/// </summary>
internal enum ArchiveMode
{
    Default,
}

/// <summary>
/// Forward-only write stream that compresses into InnerStream.
/// </summary>
internal abstract class IArchiveWriter : Stream
{
    protected readonly Stream InnerStream;

    protected readonly bool OwnsInnerStream;

    protected IArchiveWriter(Stream innerStream, bool ownsInnerStream)
    {
        InnerStream = innerStream;
        OwnsInnerStream = ownsInnerStream;
    }

    public override bool CanRead => false;

    public override bool CanWrite => true;

    public override bool CanSeek => false;

    public override long Length => throw new NotImplementedException();

    public override long Position
    {
        get => throw new NotImplementedException();
        set => throw new NotImplementedException();
    }

    public override int Read(byte[] buffer, int offset, int count) => throw new NotImplementedException();

    public override long Seek(long offset, SeekOrigin origin) => throw new NotImplementedException();

    public override void SetLength(long value) => throw new NotImplementedException();
}

/// <summary>
/// Reads a zlib stream (RFC 1950): the two header bytes, then the deflate data through
/// DeflateStream. The Adler-32 trailer is left unread.
/// </summary>
internal sealed class ArchiveReader : IArchiveReader
{
    private DeflateStream deflate;

    public ArchiveReader(Stream stream, bool leaveOpen) : base(stream, !leaveOpen)
    {
    }

    public override string GetStreamName()
    {
        return "zlib-deflatestream";
    }

    public override int Read(byte[] buffer, int offset, int count)
    {
        if (deflate == null)
        {
            byte[] header = new byte[2];
            ByteConverter.ReadBytes(InnerStream, header, 0, 2);
            // CM 8 (deflate) and a header that is a multiple of 31, as RFC 1950 requires.
            if ((header[0] & 0x0F) != 8 || ((header[0] << 8) | header[1]) % 31 != 0)
            {
                throw new ReadException("Bad zlib header");
            }
            deflate = new DeflateStream(InnerStream, CompressionMode.Decompress, true);
        }
        return deflate.Read(buffer, offset, count);
    }

    public override void Flush()
    {
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            deflate?.Dispose();
            if (OwnsInnerStream)
            {
                InnerStream.Dispose();
            }
        }
        base.Dispose(disposing);
    }
}

/// <summary>
/// Writes a zlib stream (RFC 1950): header, deflate data, and the Adler-32 of the uncompressed
/// bytes. The level (0-9) picks DeflateStream's nearest level and the header's level bits.
/// </summary>
internal sealed class ArchiveWriter : IArchiveWriter
{
    private readonly int level;

    private readonly Adler32 adler = new Adler32();

    private DeflateStream deflate;

    private bool closed;

    public ArchiveWriter(Stream stream, int level, ArchiveMode mode, bool leaveOpen) : base(stream, !leaveOpen)
    {
        this.level = level;
    }

    public override void Write(byte[] buffer, int offset, int count)
    {
        if (deflate == null)
        {
            Start();
        }
        adler.UpdateRange(buffer, offset, count);
        deflate.Write(buffer, offset, count);
    }

    private void Start()
    {
        int flevel = level <= 1 ? 0 : (level <= 5 ? 1 : (level == 6 ? 2 : 3));
        int header = (0x78 << 8) | (flevel << 6);
        header += 31 - header % 31;
        InnerStream.WriteByte((byte)(header >> 8));
        InnerStream.WriteByte((byte)header);
        CompressionLevel compression = level == 0 ? CompressionLevel.NoCompression : (level <= 5 ? CompressionLevel.Fastest : CompressionLevel.Optimal);
        deflate = new DeflateStream(InnerStream, compression, true);
    }

    public override void Flush()
    {
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && !closed)
        {
            closed = true;
            if (deflate == null)
            {
                Start();
            }
            deflate.Dispose();
            ByteConverter.WriteInt32(InnerStream, (int)adler.GetChecksum());
            if (OwnsInnerStream)
            {
                InnerStream.Close();
            }
        }
        base.Dispose(disposing);
    }
}
