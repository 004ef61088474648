/// <summary>
/// Computes an Adler-32 checksum incrementally. Each byte adds to a low sum, and the running low
/// sum adds to a high sum. The modulo 65521 waits until 5550 bytes have built up, so the uint sums
/// stay small between reductions. Reset restores the start state. GetChecksum reduces any pending
/// bytes and packs the high sum over the low sum, so empty input yields 1.
/// </summary>
internal sealed class Adler32
{
    private uint sumHigh;
    private int pending;
    private uint sumLow = 1;
    
    public Adler32()
    {
    }
    
    public void UpdateByte(byte value)
    {
        if (pending >= 5550)
        {
            Reduce();
        }
        
        sumLow += value;
        sumHigh += sumLow;
        pending += 1;
    }
    
    public void Update(byte[] buffer)
    {
        UpdateRange(buffer, 0, buffer.Length);
    }
    
    public void UpdateRange(byte[] buffer, int offset, int count)
    {
        // Bytes left pending from earlier calls shorten the first stretch, so a reduction can fall
        // part-way through this range.
        int limit = 5550 - pending;
        int index;
        
        for (index = 0; index < count; index++)
        {
            if (index == limit)
            {
                Reduce();
                limit = index + 5550;
            }
            
            sumLow = sumLow + buffer[index + offset];
            sumHigh = sumHigh + sumLow;
            pending += 1;
        }
    }
    
    public void Reset()
    {
        sumLow = 1;
        sumHigh = 0;
        pending = 0;
    }
    
    private void Reduce()
    {
        sumLow = sumLow % 65521;
        sumHigh = sumHigh % 65521;
        pending = 0;
    }
    
    public uint GetChecksum()
    {
        if (pending > 0)
        {
            Reduce();
        }
        
        return (sumHigh << 16) | sumLow;
    }
}
