/*
 * Holds a date and time as six integers and converts them to and from a 7-byte record block. The
 * year is a 16-bit value at byte 0, and month, day, hour, minute and second take one byte each at
 * bytes 2 to 6. The fields can also be filled by copying, from the local clock or by Set. They can
 * be read out as an array or as formatted text.
 */
using System;

internal sealed class DateTimeValue : WrappedValue
{
    public DateTimeValue(PngImageInfo options) : base(Commands.COMMAND_MANAGER_GET_FORMAT_END_R, options)
    {
    }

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

    public override ByteWriter Serialize()
    {
        ByteWriter block = this.CreateChunk(7, true);
        ByteConverter.WriteInt16(this.year, block.data, 0);
        // The unchecked casts keep only the low 8 bits, so a value of 300 would be stored as 44.
        block.data[2] = unchecked((byte)this.month);
        block.data[3] = unchecked((byte)this.day);
        block.data[4] = unchecked((byte)this.hour);
        block.data[5] = unchecked((byte)this.minute);
        block.data[6] = unchecked((byte)this.second);
        return block;
    }

    public override void Deserialize(ByteWriter block)
    {
        // Any block that is not exactly 7 bytes is rejected before a field is changed.
        if (block.length != 7)
        {
            throw new FormatException("Time decoder called on the wrong object type. " + block);
        }
        this.year = ByteConverter.ReadInt16(block.data, 0);
        this.month = ByteConverter.ReadByte(block.data, 2);
        this.day = ByteConverter.ReadByte(block.data, 3);
        this.hour = ByteConverter.ReadByte(block.data, 4);
        this.minute = ByteConverter.ReadByte(block.data, 5);
        this.second = ByteConverter.ReadByte(block.data, 6);
    }

    public override void CopyFrom(Record source)
    {
        // The cast throws InvalidCastException if source is a record of another type.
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
        // DateTime.Now gives local time, not UTC.
        DateTime now = DateTime.Now;
        this.year = now.Year;
        this.month = now.Month;
        this.day = now.Day;
        this.hour = now.Hour;
        this.minute = now.Minute;
        this.second = now.Second;
    }

    /// <summary>
    /// No ranges are checked here, and Serialize keeps only the low byte of every field but the
    /// year.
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
        // The year is padded to four digits and the other fields to two, so year 5 gives 0005 and
        // minute 7 gives 07.
        string format = "{0,1:d4}-{1,1:d2}-{2,1:d2} {3,1:d2}:{4,1:d2}:{5,1:d2}";
        object[] values = new object[6] { 0, 0, 0, 0, 0, 0 };

        values[0] = this.year;
        values[1] = this.month;
        values[2] = this.day;
        values[3] = this.hour;
        values[4] = this.minute;
        values[5] = this.second;

        return string.Format(format, values);
    }
}
