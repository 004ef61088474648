/*
 * Buffers bytes from a Stream and hands them to IStreamReader callbacks in chunks. offset marks
 * the next unconsumed byte and available counts how many remain. FillBuffer refills only when
 * nothing remains, and Read advances both fields by whatever the callback reports it consumed.
 * Close releases the buffer and, if owned, the stream; SetStream makes the reader usable again.
 */
using System;

internal sealed class BufferedStreamReader
{
    private System.IO.Stream stream;
    private byte[] buffer;
    private int available;
    private int offset;

    private bool ownsStream =
      true;
    /// <summary>
    /// When true, a Read that consumes nothing throws ReadException instead of returning 0.
    /// </summary>
    private bool strict;
    private bool closed;
    private int bufferSize;



    public BufferedStreamReader(System.IO.Stream stream, int bufferSize)
    {
        this.stream = stream;
        this.bufferSize = bufferSize;
        buffer = new byte[bufferSize];
    }



    public System.IO.Stream GetStream()
    {
        return stream;
    }



    public int Read(IStreamReader reader)
    {
        // A count of -1 offers the reader everything currently buffered.
        return Read(reader, -1);
    }



    public int Read(IStreamReader reader, int count)
    {
        int read = 0;

        if (available == 0)
            FillBuffer();

        int toRead;

        // A positive count smaller than what is buffered limits the slice; otherwise the whole
        // remainder is offered, so one call never spans a refill.
        if
          (
          (count > 0) &&
          (count < available)
          )
        {
            toRead = count;
        }
        else
            toRead = available;

        if (toRead > 0)
        {
            read =
              reader.Read(buffer, offset, toRead);

            if (read > 0)
            {
                offset += read;
                available -= read;
            }
        }

        if (read < 1 && strict)
        {
            throw new ReadException
              (StringTable.bad(1869649000));
        }

        return read;
    }

    /// <summary>
    /// Returns false as soon as a Read consumes nothing, and the bytes consumed before that stay
    /// consumed; in strict mode that Read throws instead.
    /// </summary>
    public bool ReadExactly(IStreamReader reader, int count)
    {
        while (count > 0)
        {
            var read = Read(reader, count);

            if (read >= 1)
            {
                count -= read;
                continue;
            }
            else
                return false;
        }

        return true;
    }


    protected void FillBuffer()
    {
        if (
          available >
          0 ||
          closed
          )
        {
            return;
        }
        else
        {
            try
            {
                // offset is reset so new data starts at index 0; at end of stream Stream.Read
                // returns 0, which leaves available at 0.
                offset = 0;

                available
                  =
                  stream.Read
                  (buffer,
                  offset,
                  buffer.Length);

                if (available < 0)
                {
                    Close();
                }
            }
            catch (System.IO.IOException ex)
            {
                throw new ReadException(ex);
            }
        }
    }



    public bool HasMoreData()
    {
        // Close sets available to 0, so a closed reader reports false.
        if (closed)
            return available > 0;
        else
        {
            FillBuffer();
            return available > 0;
        }
    }



    public void SetOwnsStream(bool value)
    {
        ownsStream = value;
    }

    /// <summary>
    /// The stream is disposed only when owned. A failure during disposal goes to ByteConverter.Log
    /// rather than being thrown.
    /// </summary>
    public void Close()
    {
        closed = true;

        buffer = null;
        available = 0;
        offset = 0;

        try
        {
            if (stream != null && ownsStream)
                stream.Dispose();
        }
        catch (Exception x)
        {
            ByteConverter.Log(StringTable.bad(1869648976), x);
        }

        stream = null;
    }

    /// <summary>
    /// Reallocates the buffer if Close released it and clears the closed flag; the counters are
    /// left as they are, so bytes still buffered from a previous stream that was not closed are
    /// read first.
    /// </summary>
    public void SetStream(
      System.IO.Stream stream)
    {
        this.stream =
          stream;

        if (buffer == null)
            buffer = new byte[bufferSize];

        closed = false;
    }
    public bool IsClosed()
    {
        return closed;
    }
    public void SetStrict(bool value)
    {
        strict = value;
    }
}
