/*
 * A record for the firmware-version command whose payload layout follows the static flags
 * ModeFlags.ahn and ModeFlags.aho, with ahn checked first. With ahn it carries one 16-bit value in
 * 2 bytes, with aho one byte per entry of an int array, and otherwise three 16-bit values in 6
 * bytes. The accessors for each layout throw FormatException when the flags select another. The
 * flags are read on every call, so they must not change between Deserialize and reading the
 * values.
 */
using System;
using SkiaSharp;

internal sealed class PackedIntegers : WrappedValue
{
    public PackedIntegers(PngImageInfo options) : base(Commands.COMMAND_MANAGER_GET_FIRMWARE_VERSION_R, options)
    {
    }


    private int singleValue;
    private int firstValue;
    private int secondValue;
    private int thirdValue;
    private int[] values;

    public override Record.RecordKind GetKind()
    {
        return Record.RecordKind.Binary;
    }

    public override ByteWriter Serialize()
    {
        ByteWriter buffer = null;
        if (ModeFlags.ahn)
        {
            buffer = this.CreateChunk(2, true);
            ByteConverter.WriteInt16(singleValue, buffer.data, 0);
        }
        else if (ModeFlags.aho)
        {
            // Needs values set first. Each entry is cast to byte, so only its low 8 bits are
            // written; 300 becomes 44.
            buffer = this.CreateChunk(values.Length, true);
            for (int i = 0; i < buffer.length; ++i)
                buffer.data[i] = (byte)values[i];
        }
        else
        {
            buffer = this.CreateChunk(6, true);
            ByteConverter.WriteInt16(firstValue, buffer.data, 0);
            ByteConverter.WriteInt16(secondValue, buffer.data, 2);
            ByteConverter.WriteInt16(thirdValue, buffer.data, 4);
        }

        return buffer;
    }

    public override void Deserialize(ByteWriter buffer)
    {
        if (ModeFlags.ahn)
        {
            singleValue = ByteConverter.ReadInt16(buffer.data, 0);
        }
        else if (ModeFlags.aho)
        {
            values = new int[buffer.data.Length];
            // Each byte becomes an entry from 0 to 255.
            for (int i = 0; i < buffer.data.Length; ++i)
                values[i] = buffer.data[i] & 0xFF;
        }
        else
        {
            firstValue = ByteConverter.ReadInt16(buffer.data, 0);
            secondValue = ByteConverter.ReadInt16(buffer.data, 2);
            thirdValue = ByteConverter.ReadInt16(buffer.data, 4);
        }
    }

    public override void CopyFrom(Record record)
    {
        PackedIntegers other = (PackedIntegers)record;
        
        singleValue = other.singleValue;
        firstValue = other.firstValue;
        secondValue = other.secondValue;
        thirdValue = other.thirdValue;

        // When other has no array, this record keeps its own values; otherwise it gets a separate
        // copy.
        if (other.values != null)
        {
            this.values = new int[other.values.Length];
            Array.Copy(other.values, 0, values, 0, values.Length);
        }
    }

    public void SetValues(int first, int second, int third)
    {
        // The triple exists only when neither flag is set.
        if (ModeFlags.ahn || ModeFlags.aho)
        {
            throw new FormatException(StringTable.bad(1869637032));
        }
        firstValue = first;
        secondValue = second;
        thirdValue = third;
    }

    public int[] GetValueTriple()
    {
        if (ModeFlags.ahn || ModeFlags.aho)
        {
            throw new FormatException(StringTable.bad(1869637032));
        }

        return new int[] { firstValue, secondValue, thirdValue };
    }

    public void SetSingleValue(int value)
    {
        // Only the ahn layout carries a single value.
        if (!ModeFlags.ahn)
        {
            throw new FormatException(StringTable.bad(1869637583));
        }

        singleValue = value;
    }

    public int GetSingleValue()
    {
        if (!ModeFlags.ahn)
        {
            throw new FormatException(StringTable.bad(1869637583));
        }

        return singleValue;
    }

    public void SetValueArray(int[] array)
    {
        if (ModeFlags.aho == false)
        {
            throw new FormatException(StringTable.bad(1869637536));
        }
        // Stores the caller's array itself, so later changes to that array show up in Serialize.
        this.values = array;
    }

    public void SetNullTerminated(int count)
    {
        if (ModeFlags.aho == false)
        {
            throw new FormatException(StringTable.bad(1869637536));
        }

        // Builds count entries of 0xFF followed by a 0: count 3 gives [255, 255, 255, 0], and
        // count 0 gives just [0].
        this.values = new int[count + 1];
        for (int i = 0; i < count; ++i)
            this.values[i] = 0xFF;
        this.values[count] = 0;
    }

    public int[] GetValueArray()
    {
        if (!ModeFlags.aho)
        {
            throw new FormatException(StringTable.bad(1869637536));
        }

        return this.values;
    }
}
