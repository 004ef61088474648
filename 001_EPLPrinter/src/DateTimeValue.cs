using System;

internal sealed class DateTimeValue : WrappedValue
{
    private int year;
    private int month;
    private int day;
    private int hour;
    private int minute;
    private int second;

    public override Record.RecordKind GetKind()
    {
        return Record.RecordKind.Time;
    }

    /// <summary>
    /// Seven bytes: year in bytes 0-1, then month, day, hour, minute and second in one byte each.
    /// Values above 255 in the single-byte fields wrap, and the decoder below must read the same
    /// layout.
    /// </summary>
    public override ByteWriter ToBlock()
    {
        ByteWriter block = this.aaf(7, true);
        ByteConverter.bhr(this.year, block.any, 0);
        block.any[2] = unchecked((byte)this.month);
        block.any[3] = unchecked((byte)this.day);
        block.any[4] = unchecked((byte)this.hour);
        block.any[5] = unchecked((byte)this.minute);
        block.any[6] = unchecked((byte)this.second);
        return block;
    }

    public override void __nb461c3f4fadb51a12f66a2a4(ByteWriter block)
    {
        // Only a block of exactly seven bytes is accepted; any other length throws.
        if (block.length != 7)
        {
            throw new FormatException("Time decoder called on the wrong object type. " + block);
        }
        this.year = ByteConverter.bhp(block.any, 0);
        this.month = ByteConverter.bho(block.any, 2);
        this.day = ByteConverter.bho(block.any, 3);
        this.hour = ByteConverter.bho(block.any, 4);
        this.minute = ByteConverter.bho(block.any, 5);
        this.second = ByteConverter.bho(block.any, 6);
    }

    public override void CopyFrom(Record source)
    {
        // Throws InvalidCastException when the source is not a DateTimeValue.
        DateTimeValue other = (DateTimeValue)source;
        this.year = other.year;
        this.month = other.month;
        this.day = other.day;
        this.hour = other.hour;
        this.minute = other.minute;
        this.second = other.second;
    }

    public void SetToNow(int mode)
    {
        // Local time, not UTC, to the whole second.
        DateTime now = DateTime.Now;
        this.year = now.Year;
        this.month = now.Month;
        this.day = now.Day;
        this.hour = now.Hour;
        this.minute = now.Minute;
        this.second = now.Second;
    }

    /// <summary>
    /// No range checks; values are stored as given.
    /// </summary>
    internal void Set(int year, int month, int day, int hour, int minute, int second)
    {
        this.year = year;
        this.month = month;
        this.day = day;
        this.hour = hour;
        this.minute = minute;
        this.second = second;
    }

    public int[] ToIntArray()
    {
        int[] values = new int[6] { 0, 0, 0, 0, 0, 0 };

        values[0] = this.year;
        values[1] = this.month;
        values[2] = this.day;
        values[3] = this.hour;
        values[4] = this.minute;
        values[5] = this.second;

        return values;
    }

    public string Format()
    {
        // Year pads to four digits and the rest to two, so 7 becomes "0007" or "07". The width of
        // 1 in each item has no effect.
        string format = "{0,0:d4}-{1,1:d2}-{2,2:d2} {3,3:d2}:{4,4:d2}:{5,5:d2}";
        object[] values = new object[6] { 0, 0, 0, 0, 0, 0 };

        values[0] = this.year;
        values[1] = this.month;
        values[2] = this.day;
        values[3] = this.hour;
        values[4] = this.minute;
        values[5] = this.second;

        string formatted = string.Format(format, values);
        return formatted;
    }
}
