/*
 * Presents the data of a run of consecutive chunks that all have the type code in
 * BlobCodec.EncodedLabelThree as one forward-only stream. The caller has already read the first
 * chunk's length and type, so the constructor only seeds the CRC with that type code and records
 * the chunk. Read never returns more than the current chunk's remaining bytes, and adds them to
 * the CRC. When a chunk is used up, ReadNextChunkHeader checks the stored CRC, then reads the next
 * length and type. A chunk of any other type ends the stream. Along the way, offset tracks the
 * absolute position in the source, and chunks records every matching chunk.
 */
using System;
using System.Collections.Generic;
using System.IO;

internal sealed class ChunkDataStream : Stream
{

    // chunk data
    private readonly Stream source;

    // 32-bit CRC value
    private readonly Crc32 crc;

    // set to true to calculate the CRC for the chunk data
    private bool verifyCrc;

    // chunk length
    private int chunkLength;

    // 4-byte ASCII chunk type code.
    private byte[] chunkType;

    // bytes yet to be consumed
    private int remaining;

    // is the current chunk data the final chunk
    private bool ended;

    // total offset - used by clients to record where they are in the data stream
    private long offset = 0;

    private long position;

    public IList<ChunkDataStream.ChunkInfo> chunks;

    public ChunkDataStream(Stream source, int length, long offset)
    {
        this.chunkType = new byte[4];
        this.remaining = 0;
        this.ended = false;
        this.chunks = new List<ChunkDataStream.ChunkInfo>();
        this.offset = offset;
        this.verifyCrc = true;
        this.source = source;
        this.crc = new Crc32();
        this.chunkLength = length;
        this.remaining = length;
        // The CRC covers the type code as well as the data, so the type bytes go into it before
        // any data byte.
        Array.Copy(BlobCodec.EncodedLabelThree, 0, this.chunkType, 0, 4);
        this.crc.Update(this.chunkType, 0, 4);
        // offset points just past the 8-byte length and type header, so offset - 8 is where the
        // chunk starts; for example, offset 41 records start 33.
        this.chunks.Add(new ChunkInfo(this.chunkLength, offset - 8L));

        // A zero-length first chunk has no data to read, so the stream moves straight on to the
        // next header. This keeps Read from seeing remaining 0 while the stream has not ended.
        if (this.chunkLength == 0)
        {
            this.ReadNextChunkHeader();
        }
    }

    public override void Write(byte[] buffer, int offset, int count)
    {
    }

    public override void SetLength(long value)
    {
    }

    public override Int64 Seek(Int64 offset, SeekOrigin origin)
    {
        return -1;
    }

    public override void Flush()
    {
    }

    public override Int64 Position
    {
        get
        {
            return this.position;
        }
        set
        {
            this.position = value;
        }
    }

    public override long Length
    {
        get 
        {
            return 0;
        }
    }

    public override bool CanWrite
    {
        get 
        {
            return false;
        }
    }

    public override bool CanRead
    {
        get
        {
            return true;
        }
    }

    public override bool CanSeek
    {
        get 
        { 
            return false; 
        }
    }

    public override void Close()
    {
        base.Close();
    }

    /// <summary>
    /// Called once the current chunk's data is fully consumed. It reads the 4-byte stored CRC, then
    /// the 4-byte length and the 4-byte type, so offset grows by 12 in all. The loop skips matching
    /// chunks of length zero, so on return either remaining is above zero or ended is set.
    /// </summary>
    private void ReadNextChunkHeader()
    {
        do
        {
            Int32 storedCrc = ByteConverter.ReadInt32(this.source);
            this.offset += 4;

            if (this.verifyCrc)
            {
                // if this is set then the rest of the data should be the CRC for the chunk
                Int32 computedCrc = (Int32)this.crc.GetValue();

                // check the CRC is correct
                if (this.chunkLength > 0)
                {
                    if (storedCrc != computedCrc)
                    {
                        throw new CrcException("CRC Error. PNG Image chunk CRC check failed. Chunk End Offset: " + this.offset.ToString());
                    }
                }

                // The CRC is reset here so that the next chunk's check covers only its own type
                // and data.
                this.crc.Initialize();
            }

            this.chunkLength = ByteConverter.ReadInt32(this.source);

            if (this.chunkLength < 0)
            {
                throw new ReadException("Invalid Chunk Length. Length: " + this.chunkLength.ToString());
            }

            this.remaining = this.chunkLength;

            ByteConverter.ReadBytes(this.source, this.chunkType, 0, 4);
            this.offset += 8;
            // When the type differs, that chunk's header has already been consumed. chunkLength
            // and chunkType now describe that chunk, and it is not added to chunks.
            this.ended = !ByteArrays.MatchesHeader(chunkType, BlobCodec.EncodedLabelThree);

            if (!this.ended)
            {
                this.chunks.Add(new ChunkInfo(this.chunkLength, offset - 8));

                if (this.verifyCrc)
                {
                    this.crc.Update(this.chunkType, 0, 4);
                }
            }
                    // loop for subsequent IDAT chunks
        } while (this.chunkLength == 0 && !this.ended); 

    }

    /// <summary>
    /// Reads the rest of the current chunk into a buffer of exactly remaining bytes and feeds it to
    /// the CRC. It then moves to the next header as Read would. It does nothing once the stream has
    /// ended.
    /// </summary>
    public void SkipChunk()
    {
        if (!this.ended)
        {
            byte[] skipped = new byte[this.remaining];

            ByteConverter.ReadBytes(this.source, skipped, 0, this.remaining);

            if (this.verifyCrc)
            {
                this.crc.Update(skipped, 0, this.remaining);
            }

            this.ReadNextChunkHeader();
        }
        
    }

    public override int Read(byte[] buffer, int offset, int count)
    {
        if (this.ended)
        {
            return -1;
        }

        if (this.remaining == 0)
        {
            throw new Exception("IDAT Length is zero and IDAT should have been read until all image data has been read");
        }

        // Reads stop at the chunk boundary, so a caller can get fewer bytes than asked: with count
        // 100 and remaining 30, at most 30 bytes come back.
        int read = count >= this.remaining ? this.remaining : count;

        read = this.source.Read(buffer, offset, read);

        if (read == -1)
        {
            read = -2;
        }

        if (read > 0)
        {
            if (this.verifyCrc)
            {
                this.crc.Update(buffer, offset, read);
            }

            this.offset += read;
            this.remaining -= read;
        }

        if (read >= 0)
        {
            // The next header is read as soon as a chunk is exhausted, so IsAtEnd is already
            // current when this call returns.
            if (this.remaining == 0)
            {
                this.ReadNextChunkHeader();
            }
        }

        return read;
    }

    public int ReadInto(byte[] buffer)
    {
        return this.Read(buffer, 0, buffer.Length);
    }

    public override int ReadByte()
    {
        byte[] single = new byte[1];

        // Any result of 0 or less from Read, including the end marker, becomes -1.
        if (this.Read(single, 0, 1) > 0)
        {
            return single[0];
        }
        return -1;
    }

    public int GetChunkLength()
    {
        return this.chunkLength;
    }

    public byte[] GetChunkType()
    {
        return this.chunkType;
    }

    public long GetOffset()
    {
        return this.offset;
    }

    public bool IsAtEnd()
    {
        return this.ended;
    }

    /// <summary>
    /// Once verification is off, CRC fields are still read to keep the stream aligned, but they are
    /// neither computed nor compared.
    /// </summary>
    internal void DisableVerify()
    {
        this.verifyCrc = false;
    }

    // the length of each IDAT chunk and the offset where the chunk starts
    public sealed class ChunkInfo
    {
        public readonly int ChunkLength;

        public readonly long StartOffset;

        public ChunkInfo(int chunkLength, long startOffset)
        {
            this.ChunkLength = chunkLength;
            this.StartOffset = startOffset;
        }
    }
}
