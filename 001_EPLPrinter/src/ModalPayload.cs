/*
 * Holds one of three payload shapes, chosen by ModeFlags: a single 16-bit value, one byte, or
 * three 16-bit values. Serialize writes the active shape into a chunk of 2, 1 or 6 bytes, and
 * Deserialize reads the same layout back. The accessors throw FormatException when the current
 * flags do not select their shape, so the flags must be set before the accessors are used.
 * CopyFrom copies all five fields whatever the mode.
 */
using System;
internal sealed class ModalPayload : WrappedValue
{
	public ModalPayload(string id, PngImageInfo options) : base(id, options)
	{
	}

	private int single;

	private int first;

	private int second;

	private int third;

	private int modeByte;

	public override Record.RecordKind GetKind()
	{
		return Record.RecordKind.Modal;
	}

	public override ByteWriter Serialize()
	{
		ByteWriter result = null;
		// Single mode is tested before byte mode here and in Deserialize, so both methods agree on
		// the layout.
		if (ModeFlags.IsSingleMode)
		{
			result = CreateChunk(2, true);
			ByteConverter.WriteInt16(single, result.data, 0);
		}
		else if (ModeFlags.IsByteMode)
		{
			result = CreateChunk(1, true);
			// The cast keeps only the low 8 bits, so 300 is written as 44.
			result.data[0] = (byte)modeByte;
		}
		else
		{
			// This is the fallback when neither flag is set: the three values sit at offsets 0, 2
			// and 4 and fill the 6 bytes.
			result = CreateChunk(6, true);
			ByteConverter.WriteInt16(first, result.data, 0);
			ByteConverter.WriteInt16(second, result.data, 2);
			ByteConverter.WriteInt16(third, result.data, 4);
		}
		return result;
	}

	public override void Deserialize(ByteWriter block)
	{
		if (ModeFlags.IsSingleMode)
		{
			single = ByteConverter.ReadInt16(block.data, 0);
		}
		else if (ModeFlags.IsByteMode)
		{
			modeByte = block.data[0];
		}
		else
		{
			first = ByteConverter.ReadInt16(block.data, 0);
			second = ByteConverter.ReadInt16(block.data, 2);
			third = ByteConverter.ReadInt16(block.data, 4);
		}
	}

	public override void CopyFrom(Record source)
	{
		// The cast throws InvalidCastException if source is a different Record type.
		ModalPayload other = (ModalPayload)source;
		single = other.single;
		first = other.first;
		second = other.second;
		third = other.third;
		modeByte = other.modeByte;
	}

	public void SetSingle(int value)
	{
		if (!ModeFlags.IsSingleMode)
		{
			throw new FormatException(StringTable.Get(1869650435));
		}
		single = value;
	}

	public int GetSingle()
	{
		if (!ModeFlags.IsSingleMode)
		{
			throw new FormatException(StringTable.Get(1869650435));
		}
		return single;
	}

	public void SetModeByte(int value)
	{
		if (!ModeFlags.IsByteMode)
		{
			throw new FormatException(StringTable.Get(1869637087));
		}
		modeByte = value;
	}

	public int GetModeByte()
	{
		if (!ModeFlags.IsByteMode)
		{
			throw new FormatException(StringTable.Get(1869637087));
		}
		return modeByte;
	}

	public void SetTriple(int firstValue, int secondValue, int thirdValue)
	{
		if (ModeFlags.IsSingleMode || ModeFlags.IsByteMode)
		{
			throw new FormatException(StringTable.Get(1869637032));
		}
		first = firstValue;
		second = secondValue;
		third = thirdValue;
	}

	public int[] GetTriple()
	{
		if (ModeFlags.IsSingleMode)
		{
			throw new FormatException(StringTable.Get(1869637032));
		}
		if (ModeFlags.IsByteMode)
		{
			throw new FormatException(StringTable.Get(1869637032));
		}
		return new int[3]
		{
			first,
			second,
			third
		};
	}
}
