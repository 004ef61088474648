/*
 * Collects written bytes in memory and passes them to the subclass's ProcessBlock in chunks of
 * blockSize bytes as soon as enough are buffered. Flush, Close and Dispose hand whatever remains
 * over as final, shorter blocks. totalFlushed counts every byte passed on.
 */
using System;
internal abstract class BufferedStreamBase : System.IO.MemoryStream
{
    private readonly int blockSize;
    private long totalFlushed;
    
    public BufferedStreamBase(int size)
    {
        blockSize = size;
        
        if (blockSize < 8)
        {
            throw new FormatException(StringTable.bad(1869638773) + blockSize.ToString());
        }
    }
    
    public override void Close()
    {
        if (CanWrite)
        {
            Flush();
        }
        
        base.Close();
    }
    
    public override void Flush()
    {
        base.Flush();
        FlushBlocks(true);
    }
    
    public override void Write(byte[] buffer, int offset, int count)
    {
        base.Write(buffer, offset, count);
        FlushBlocks(false);
    }
    
    public void WriteAll(byte[] buffer)
    {
        Write(buffer, 0, buffer.Length);
        FlushBlocks(false);
    }
    
    private void FlushBlocks(bool final)
    {
        // Position marks the end of unprocessed data. After each block the leftover tail is copied
        // back to the start and Position rewinds. For example, with blockSize 8 and 20 bytes
        // buffered, two 8-byte blocks go out and 4 bytes move to the front. A final pass also
        // sends those 4, then stops when nothing is left.
        int available = (int)this.Position;
        
        while (final || available >= blockSize)
        {
            int length = blockSize;
            
            if (length > available)
            {
                length = available;
            }
            
            if (length == 0)
            {
                return;
            }
            
            byte[] data = ToArray();
            ProcessBlock(data, length);
            totalFlushed += length;
            int remaining = available - length;
            available = remaining;
            this.Position = 0L;
            
            if (remaining > 0)
            {
                base.Write(data, length, remaining);
            }
        }
    }
    
    public long GetTotalFlushed()
    {
        return totalFlushed;
    }
    
    protected override void Dispose(bool disposing)
    {
        if (disposing && CanWrite)
        {
            Flush();
        }
        
        base.Dispose(disposing);
    }

    protected abstract void ProcessBlock(System.Byte[] block, System.Int32 length);
}
