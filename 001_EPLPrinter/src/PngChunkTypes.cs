/*
 * Reads and writes three kinds of chunk record, each laid out differently in its byte array: a
 * captioned table of five-value entries, a fixed 13-byte record of two 32-bit and five 8-bit
 * fields, and a name followed by a payload. Serialize packs the fields into a ByteWriter,
 * Deserialize unpacks a ByteWriter's data into the fields, and CopyFrom takes field values from
 * another record of the same class. RawBlock keeps its bytes as they are.
 */
using System;
/// <summary>
/// Layout: caption bytes, a zero byte, one bit-width byte, then one record per entry. A record
/// holds four values (one byte each when the width is 8, otherwise 16-bit each) and one 16-bit
/// value, so 6 or 10 bytes.
/// </summary>
internal sealed class CodeTable : SerializableNode
{
	private string _caption;
	private int _bitWidth;
	/// <summary>
	/// Flat array in groups of five per entry; SetEntries must be called before Serialize, because
	/// EntryCount reads its length.
	/// </summary>
	private int[] _entries;

	public CodeTable(PngImageInfo options) : base(StringTable.Get(1869650589), options)
	{
		SetCaption(string.Empty);
	}

	public string GetCaption()
	{
		return _caption;
	}

	public void SetCaption(string caption)
	{
		_caption = caption;
	}

	public int GetBitWidth()
	{
		return _bitWidth;
	}

	public void SetBitWidth(int bitWidth)
	{
		_bitWidth = bitWidth;
	}

	public int[] GetEntries()
	{
		return _entries;
	}

	public void SetEntries(int[] entries)
	{
		_entries = entries;
	}

	public override Record.RecordKind GetKind()
	{
		return Record.RecordKind.CodeTable;
	}

	public override ByteWriter Serialize()
	{
		System.IO.MemoryStream stream = new System.IO.MemoryStream();
		BlobCodec.WriteBytes(stream, BlobCodec.GetBytes(GetCaption()));
		stream.WriteByte(0);
		stream.WriteByte((byte)GetBitWidth());

		// Only whole groups of five are written; with 12 entries, count is 2 and the last two
		// values are dropped.
		int count = EntryCount();
		for (int i = 0; i < count; i++)
		{
			for (int j = 0; j < 4; j++)
			{
				if (GetBitWidth() == 8)
				{
					// The cast keeps only the low 8 bits, so values above 255 wrap, for example
					// 300 becomes 44.
					ByteConverter.WriteByte(stream, (byte)GetEntries()[i * 5 + j]);
				}
				else
				{
					ByteConverter.WriteInt16(stream, GetEntries()[i * 5 + j]);
				}
			}
			// The fifth value of every entry is 16-bit whatever the bit width.
			ByteConverter.WriteInt16(stream, GetEntries()[i * 5 + 4]);
		}

		byte[] data = stream.ToArray();
		ByteWriter writer = CreateChunk(data.Length, false);
		writer.data = data;
		return writer;
	}

	public override void Deserialize(ByteWriter source)
	{
		// The first zero byte ends the caption; a zero inside the table does not matter because
		// the search stops here.
		int separator = -1;
		for (int i = 0; i < source.data.Length; i++)
		{
			if (source.data[i] == 0)
			{
				separator = i;
				break;
			}
		}

		// A zero at index 0 means an empty caption. A zero in one of the last two bytes leaves no
		// bit-width byte. Both are rejected.
		if (separator <= 0 || separator > source.data.Length - 2)
		{
			throw new FormatException(StringTable.Get(1869636674));
		}

		SetCaption(BlobCodec.GetString(source.data, 0, separator));
		SetBitWidth(ByteConverter.ReadByte(source.data, separator + 1));

		int offset = separator + 2;
		// Trailing bytes that do not fill a whole entry are ignored: 25 bytes with the zero at
		// index 4 leave 19 bytes from offset 6, so width 8 gives 3 entries and one byte is
		// skipped.
		int count = (source.data.Length - offset) / (GetBitWidth() == 8 ? 6 : 10);
		SetEntries(new int[count * 5]);

		int index = 0;
		for (int n = 0; n < count; n++)
		{
			int first, second, third, fourth;
			if (GetBitWidth() == 8)
			{
				first = ByteConverter.ReadByte(source.data, offset++);
				second = ByteConverter.ReadByte(source.data, offset++);
				third = ByteConverter.ReadByte(source.data, offset++);
				fourth = ByteConverter.ReadByte(source.data, offset++);
			}
			else
			{
				first = ByteConverter.ReadInt16(source.data, offset);
				offset += 2;
				second = ByteConverter.ReadInt16(source.data, offset);
				offset += 2;
				third = ByteConverter.ReadInt16(source.data, offset);
				offset += 2;
				fourth = ByteConverter.ReadInt16(source.data, offset);
				offset += 2;
			}

			int last = ByteConverter.ReadInt16(source.data, offset);
			offset += 2;

			GetEntries()[index++] = first;
			GetEntries()[index++] = second;
			GetEntries()[index++] = third;
			GetEntries()[index++] = fourth;
			GetEntries()[index++] = last;
		}
	}

	public override void CopyFrom(Record source)
	{
		CodeTable s = (CodeTable)source;
		SetCaption(s.GetCaption());
		SetBitWidth(s.GetBitWidth());
		// A new array is filled, so later changes to one table's entries do not reach the other.
		SetEntries(new int[s.GetEntries().Length]);
		System.Array.Copy(s.GetEntries(), 0, GetEntries(), 0, GetEntries().Length);
	}

	public int EntryCount()
	{
		return GetEntries().Length / 5;
	}
}

internal sealed class RawBlock : SerializableNode
{
	/// <summary>
	/// Stored bytes, returned by Serialize unchanged.
	/// </summary>
	private byte[] _dataBytes;

    private RawBlock(RawBlock source, PngImageInfo options) : base(source.Name, options)
	{
		_dataBytes = new byte[source._dataBytes.Length];
		System.Array.Copy(source._dataBytes,0,_dataBytes,0,source._dataBytes.Length);
	}

    public override Record.RecordKind GetKind()
	{
		return Record.RecordKind.RawBlock;
	}

	public override ByteWriter Serialize()
	{
		ByteWriter writer = CreateChunk(_dataBytes.Length, false);
		writer.data = _dataBytes;
		return writer;
	}

	public override void Deserialize(ByteWriter source)
	{
		// Keeps a reference to the source array instead of copying it.
		_dataBytes = source.data;
	}

	public byte[] GetData()
	{
		return _dataBytes;
	}
	
	public void SetData(byte[] dataBytes)
	{
		_dataBytes = dataBytes;
	}

	public override void CopyFrom(Record source)
	{
		RawBlock s = (RawBlock)source;
		// Both records now refer to the same byte array.
		this._dataBytes = s._dataBytes;
	}
}

/// <summary>
/// Serializes to exactly 13 bytes: start and stop as 32-bit values, then step, increment, limit,
/// padding and checksum as one byte each.
/// </summary>
internal sealed class RangeRecord : WrappedValue
{
	public RangeRecord(PngImageInfo options) : base(BlobCodec.HeaderTag, options)
	{
	}

	private int _start;
	private int _stop;
	private int _step;
	private int _increment;
	private int _limit;
	private int _padding;
	private int _checksum;

	public int GetStart()
	{
		return _start;
	}

	public void SetStart(int value)
	{
		_start = value;
	}

	public int GetStop()
	{
		return _stop;
	}

	public void SetStop(int value)
	{
		_stop = value;
	}

	public int GetStep()
	{
		return _step;
	}

	public void SetStep(int value)
	{
		_step = value;
	}

	public int GetIncrement()
	{
		return _increment;
	}

	public void SetIncrement(int value)
	{
		_increment = value;
	}

	public int GetLimit()
	{
		return _limit;
	}

	public void SetLimit(int value)
	{
		_limit = value;
	}

	public int GetPadding()
	{
		return _padding;
	}

	public void SetPadding(int value)
	{
		_padding = value;
	}

	public int GetChecksum()
	{
		return _checksum;
	}

	public void SetChecksum(int value)
	{
		_checksum = value;
	}

	public override Record.RecordKind GetKind()
	{
		return Record.RecordKind.RangeRecord;
	}

	public override ByteWriter Serialize()
	{
		ByteWriter writer = new ByteWriter(13, BlobCodec.HeaderTag, true);
		int offset = 0;
		ByteConverter.WriteInt32(GetStart(), writer.data, offset);
		offset += 4;
		ByteConverter.WriteInt32(GetStop(), writer.data, offset);
		offset += 4;
		// Each of the five trailing fields is cut to its low 8 bits when written.
		writer.data[offset++] = (byte)GetStep();
		writer.data[offset++] = (byte)GetIncrement();
		writer.data[offset++] = (byte)GetLimit();
		writer.data[offset++] = (byte)GetPadding();
		writer.data[offset++] = (byte)GetChecksum();
		return writer;
	}

	public override void Deserialize(ByteWriter source)
	{
		// Any length other than 13 is rejected, and the message includes the actual length.
		if (source.length != 13)
		{
			throw new FormatException(StringTable.Get(1869636890) + source.length.ToString());
		}

		System.IO.MemoryStream stream = source.ToStream();
		SetStart(ByteConverter.ReadInt32(stream));
		SetStop(ByteConverter.ReadInt32(stream));
		SetStep(ByteConverter.ReadByte(stream));
		SetIncrement(ByteConverter.ReadByte(stream));
		SetLimit(ByteConverter.ReadByte(stream));
		SetPadding(ByteConverter.ReadByte(stream));
		SetChecksum(ByteConverter.ReadByte(stream));
	}

	public override void CopyFrom(Record source)
	{
		RangeRecord s = (RangeRecord)source;
		SetStart(s.GetStart());
		SetStop(s.GetStop());
		SetStep(s.GetStep());
		SetIncrement(s.GetIncrement());
		SetLimit(s.GetLimit());
		SetPadding(s.GetPadding());
		SetChecksum(s.GetChecksum());
	}
}

/// <summary>
/// Layout: name bytes, two zero bytes, then the payload. The payload is kept in transformed form
/// and converted back on read.
/// </summary>
internal sealed class NamedPayload : WrappedValue
{
	public NamedPayload(string id, PngImageInfo options) : base(id, options)
	{
	}

	private string _name;
	private byte[] _payload;

	public override Record.RecordKind GetKind()
	{
		return Record.RecordKind.NamedPayload;
	}

	public override ByteWriter Serialize()
	{
		// The two extra bytes hold the zero separator pair.
		ByteWriter writer = CreateChunk(_name.Length + _payload.Length + 2, true);
		System.Array.Copy(BlobCodec.GetBytes(_name), 0, writer.data, 0, _name.Length);
		writer.data[_name.Length] = 0;
		writer.data[_name.Length + 1] = 0;
		System.Array.Copy(_payload, 0, writer.data, _name.Length + 2, _payload.Length);
		return writer;
	}

	public override void Deserialize(ByteWriter source)
	{
		int separator = BlobCodec.IndexOfZero(source.data);
		_name = ByteConverter.Latin1.GetString(source.data, 0, separator);

		// The byte after the name terminator must also be zero, matching the pair that Serialize
		// writes.
		if ((source.data[separator + 1] & 255) != 0)
		{
			throw new System.Exception(StringTable.Get(1869636930));
		}

		int length = source.data.Length - (separator + 2);
		_payload = new byte[length];
		System.Array.Copy(source.data, separator + 2, _payload, 0, length);
	}

	public override void CopyFrom(Record source)
	{
		NamedPayload s = (NamedPayload)source;
		_name = s._name;
		_payload = new byte[s._payload.Length];
		System.Array.Copy(s._payload, _payload, _payload.Length);
	}

	public void Assign(string name, string text)
	{
		Assign(name, BlobCodec.GetBytes(text));
	}

	/// <summary>
	/// The payload is stored after BlobCodec.Transform with true; GetPayload applies Transform with
	/// false, so callers see the original bytes.
	/// </summary>
	public void Assign(string name, byte[] payload)
	{
		_name = name;
		_payload = BlobCodec.Transform(payload, true);
	}

	public string GetName()
	{
		return _name;
	}

	public byte[] GetPayload()
	{
		return BlobCodec.Transform(_payload, false);
	}

	public string GetPayloadText()
	{
		return BlobCodec.GetString(GetPayload());
	}
}
