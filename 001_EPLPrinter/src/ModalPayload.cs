using System;
/// <summary>
/// The layout follows ModeFlags: single mode uses two bytes, byte mode one, and any other mode
/// three shorts at offsets 0, 2 and 4. Single mode is checked first, so it wins if both flags are
/// set.
/// </summary>
internal sealed class ModalPayload : WrappedValue
{
	private int single;

	private int first;

	private int second;

	private int third;

	private int modeByte;

	public override Record.RecordKind GetStateKind()
	{
		return Record.RecordKind.Modal;
	}

	public override ByteWriter ToBlock()
	{
		ByteWriter result = null;
		if (ModeFlags.IsSingleMode)
		{
			result = CreateWriter(2, true);
			ByteConverter.WriteShort(single, result.Buffer, 0);
		}
		else if (ModeFlags.IsByteMode)
		{
			result = CreateWriter(1, true);
			// The cast keeps only the low 8 bits, so 300 is stored as 44.
			result.Buffer[0] = (byte)modeByte;
		}
		else
		{
			result = CreateWriter(6, true);
			ByteConverter.WriteShort(first, result.Buffer, 0);
			ByteConverter.WriteShort(second, result.Buffer, 2);
			ByteConverter.WriteShort(third, result.Buffer, 4);
		}
		return result;
	}

	/// <summary>
	/// The mode must match the one used when writing, and the buffer must hold at least that mode's
	/// byte count.
	/// </summary>
	public override void FromBlock(ByteWriter block)
	{
		if (ModeFlags.IsSingleMode)
		{
			single = ByteConverter.ReadShort(block.Buffer, 0);
		}
		else if (ModeFlags.IsByteMode)
		{
			modeByte = block.Buffer[0];
		}
		else
		{
			first = ByteConverter.ReadShort(block.Buffer, 0);
			second = ByteConverter.ReadShort(block.Buffer, 2);
			third = ByteConverter.ReadShort(block.Buffer, 4);
		}
	}

	public override void CopyFrom(Record source)
	{
		// Throws InvalidCastException for any other record type; all fields are copied whatever
		// the current mode.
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

	/// <summary>
	/// Each accessor throws FormatException outside its mode; the triple exists only when neither
	/// flag is set.
	/// </summary>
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
