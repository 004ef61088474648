/*
 * Builds printer command records and encodes a numeric string into a two-row barcode.
 * DataBarEncoder splits the value into four parts and maps each part to an eight-element width
 * pattern using group tables and combination counts. A mod-79 checksum picks two check characters,
 * and the widths are drawn as rectangles or sent out as pattern chunks. When the content carries a
 * second part after '|', a secondary encoder draws a symbol that is stacked above the linear one,
 * with a separator row between them. ObjectFactory creates records named after the printer and
 * appends them to its chunk queue; Palette packs up to 256 RGB colours and serializes them as byte
 * triplets.
 */
using System.IO;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;

/// <summary>
/// Base record for text items: reports the Text kind and holds a title and content that SetText
/// assigns together.
/// </summary>
internal abstract class TextItem : SerializableNode
{
	protected TextItem(string id, PngImageInfo options) : base(id, options)
	{
	}

	public sealed class DisplayFields
	{
		public string Label;

		public string Value;

		public string Prefix;

		public string Suffix;

		public string Caption;

		public string Note;

		public string Footer;

		public string Header;

		public string Remark;
	}

	protected internal string Title;

	protected internal string Content;

	public override Record.RecordKind GetKind()
	{
		return Record.RecordKind.Text;
	}

	public string GetTitle()
	{
		return Title;
	}

	public string GetContent()
	{
		return Content;
	}

	public void SetText(string title, string content)
	{
		Title = title;
		Content = content;
	}
}

/// <summary>
/// Creates command records tagged with the printer's Name and appends them to the printer, which
/// must be a PngChunkQueue; the Get methods read records back through Execute.
/// </summary>
internal sealed class ObjectFactory
{
	private readonly PngChunkList printer;

	/// <summary>
	/// Fixed at construction: true whenever the printer is not a PngChunkQueue, and then Append
	/// refuses every record.
	/// </summary>
	private readonly bool incompatible;

	internal ObjectFactory(PngChunkList printer)
	{
		this.printer = printer;
		if (printer is PngChunkQueue)
		{
			incompatible = false;
			return;
		}
		incompatible = true;
	}

	/// <summary>
	/// With replace set, every queued record that an OwnerMatcher built from the new record selects
	/// is removed first, and then the new record is added.
	/// </summary>
	public void Append(Record record, bool replace)
	{
		PngChunkQueue target = GetTarget();
		if (incompatible)
		{
			// Any printer other than PngChunkQueue is rejected before anything changes.
			throw new FormatException(Commands.COMMAND_MANAGER_NA_ERROR_MSG);
		}
		if (replace)
		{
			BlobCodec.RemoveAll(target.GetRecords(), new OwnerMatcher(record));
		}
		target.AddRecord(record);
	}

	/// <summary>
	/// Defaults to replace, so the single-argument form never leaves an older matching record in
	/// place.
	/// </summary>
	public void Append(Record record)
	{
		Append(record, true);
	}

	private PngChunkQueue GetTarget()
	{
		return (PngChunkQueue)printer;
	}

	/// <summary>
	/// The query runs with noGet set; a null result becomes the pair -1, -1 instead of null.
	/// </summary>
	public double[] GetSize()
	{
		Record obj = printer.Execute(Commands.COMMAND_MANAGER_GET_PRINTER_COORD_SYS_R, noGet: true);
		if (obj == null)
		{
			return new double[2] { -1.0, -1.0 };
		}
		return ((ConfigCmd)obj).GetCoordsSize();
	}

	/// <summary>
	/// Wraps the two coordinates in a ConfigCmd and appends it with replace.
	/// </summary>
	public void AddSize(double x, double y)
	{
		ConfigCmd configCmd = new ConfigCmd(printer.Name);
		configCmd.SetCoordsSize(x, y);
		Append(configCmd);
	}

	public void AddSize(double xy)
	{
		AddSize(xy, xy);
	}

	/// <summary>
	/// The record is set from the current time plus the copy count, appended with replace, and
	/// returned to the caller.
	/// </summary>
	public DateTimeValue AddLine(int copies)
	{
		DateTimeValue endFormatCmd = new DateTimeValue(printer.Name);
		endFormatCmd.SetToNow(copies);
		Append(endFormatCmd);
		return endFormatCmd;
	}

	public DateTimeValue AddLine()
	{
		return AddLine(0);
	}

	/// <summary>
	/// Unlike AddLine, the six values are stored as given rather than taken from the clock.
	/// </summary>
	public DateTimeValue AddBarcode(int value1, int value2, int value3, int value4, int value5, int value6)
	{
		DateTimeValue endFormatCmd = new DateTimeValue(printer.Name);
		endFormatCmd.Set(value1, value2, value3, value4, value5, value6);
		Append(endFormatCmd, true);
		return endFormatCmd;
	}

	public DateTimeValue GetLine()
	{
		return (DateTimeValue)printer.Execute(Commands.COMMAND_MANAGER_GET_FORMAT_END_R);
	}

	/// <summary>
	/// Returns an empty string rather than null when the printer holds no such record.
	/// </summary>
	public string GetLineText()
	{
		DateTimeValue endFormatCmd = GetLine();
		if (endFormatCmd != null)
		{
			return endFormatCmd.Format();
		}
		return string.Empty;
	}

	/// <summary>
	/// Selects the record type: binary with paired gives BlobPair, binary alone gives BinaryItem,
	/// and anything else gives EncodedBlock, whose header is written from the title before the text
	/// is set.
	/// </summary>
	public TextItem AddItem(string title, string content, bool binary, bool paired)
	{
		// Paired without binary is rejected before any record is built or appended.
		if (paired && !binary)
		{
			throw new FormatException(StringTable.Get(1869635992));
		}
		TextItem item;
		if (binary)
		{
			if (paired)
			{
				item = new BlobPair(printer.Name);
			}
			else
			{
				item = new BinaryItem(printer.Name);
			}
		}
		else
		{
			item = new EncodedBlock(printer.Name);
			((EncodedBlock)item).WriteHeader(title);
		}
		item.SetText(title, content);
		Append(item, true);
		return item;
	}

	public TextItem AddItem(string title, string content)
	{
		return AddItem(title, content, false, false);
	}

	/// <summary>
	/// Runs three lookups by title and appends their results in query order, with no removal of
	/// duplicates.
	/// </summary>
	public List<TextItem> GetItems(string title)
	{
		List<TextItem> items = new List<TextItem>();
		foreach (Record record in printer.ExecuteAll(StringTable.Get(1869650734), title))
		{
			items.Add((TextItem)record);
		}
		foreach (Record record in printer.ExecuteAll(StringTable.Get(1869650708), title))
		{
			items.Add((TextItem)record);
		}
		foreach (Record record in printer.ExecuteAll(StringTable.Get(1869650721), title))
		{
			items.Add((TextItem)record);
		}
		return items;
	}

	public string GetItemsText(string title)
	{
		string text = string.Empty;
		List<TextItem> items = GetItems(title);
		if (items.Count == 0)
		{
			return text;
		}
		foreach (TextItem item in items)
		{
			text = text + item.GetContent() + ",";
		}
		// Trim removes only whitespace, so the last comma stays: items "a" and "b" give "a,b,".
		return text.Trim();
	}

	public Palette GetTable()
	{
		return (Palette)printer.Execute(Commands.COMMAND_MANAGER_GET_PRINTER_CONFIG_R);
	}

	public Palette AddTable()
	{
		Palette palette = new Palette(printer.Name);
		Append(palette);
		return palette;
	}

	public PackedIntegers GetForm()
	{
		return (PackedIntegers)printer.Execute(Commands.COMMAND_MANAGER_GET_FIRMWARE_VERSION_R);
	}

	public PackedIntegers AddForm()
	{
		PackedIntegers firmwareVersionCmd = new PackedIntegers(printer.Name);
		Append(firmwareVersionCmd);
		return firmwareVersionCmd;
	}
}

/// <summary>
/// Encodes up to 13 digits (14 when extended) into a 46-digit width string, draws it, and can stack
/// a secondary symbol above it; Encode validates the input and Expand does the drawing.
/// </summary>
internal class DataBarEncoder : EncoderBase
{
	protected internal bool isExtended;

	/// <summary>
	/// 0 draws only the linear symbol, 1 tries PatternGenerator first, and 2 uses SecondaryEncoder;
	/// Expand changes 1 to 2 when PatternGenerator throws.
	/// </summary>
	protected internal short encodingMode;

	/// <summary>
	/// Chooses how Encode checks the argument: ParseAiElements when set, AllCharactersValid
	/// otherwise.
	/// </summary>
	private bool alternate;

	/// <summary>
	/// Five ranges for the outer values 0 to 2840: the start of each range, and the divisor that
	/// splits the offset into the two inputs of EncodeGroup.
	/// </summary>
	protected int[] groupStartValues = new int[5] { 0, 161, 961, 2015, 2715 };

	protected int[] groupWidthValues = new int[5] { 1, 10, 34, 70, 126 };

	/// <summary>
	/// Module totals and width limits for the two interleaved halves of an outer group; each odd
	/// and even pair adds up to 16 modules.
	/// </summary>
	protected int[] groupOddWidths = new int[5] { 12, 10, 8, 6, 4 };

	protected int[] groupEvenWidths = new int[5] { 4, 6, 8, 10, 12 };

	protected int[] groupOddModules = new int[5] { 8, 6, 4, 3, 1 };

	protected int[] groupEvenModules = new int[5] { 1, 3, 5, 6, 8 };

	/// <summary>
	/// The same layout for the inner values 0 to 1596, in four ranges; each odd and even pair adds
	/// up to 15 modules.
	/// </summary>
	protected int[] childStarts = new int[4] { 0, 336, 1036, 1516 };

	protected int[] childWidths = new int[4] { 4, 20, 48, 81 };

	protected int[] childOddStarts = new int[4] { 5, 7, 9, 11 };

	protected int[] childOddWidths = new int[4] { 10, 8, 6, 4 };

	protected int[] childEvenStarts = new int[4] { 2, 4, 6, 8 };

	protected int[] childEvenWidths = new int[4] { 7, 5, 3, 1 };

	/// <summary>
	/// Nine five-element check characters of 15 modules each, indexed by the adjusted checksum
	/// divided by 9 and modulo 9.
	/// </summary>
	protected string[] checkCharacters = new string[9] { "38211", "35511", "33711", "31911", "27411", "25611", "23811", "15711", "13911" };

	/// <summary>
	/// One row per group and one column per digit of that group's eight-digit pattern.
	/// </summary>
	protected int[,] checksumWeights = new int[4, 8]
	{
		{ 1, 3, 9, 27, 2, 6, 18, 54 },
		{ 4, 12, 36, 29, 8, 24, 72, 58 },
		{ 16, 48, 65, 37, 32, 17, 51, 74 },
		{ 64, 34, 23, 69, 49, 68, 46, 59 }
	};

	/// <summary>
	/// Eight-digit width patterns left by the most recent EncodeValue call and read by
	/// ComputeChecksum.
	/// </summary>
	protected string group1Pattern = string.Empty;

	protected string group2Pattern = string.Empty;

	protected string group3Pattern = string.Empty;

	protected string group4Pattern = string.Empty;

	protected string leftPad = string.Empty;

	protected string rightPad = string.Empty;

	/// <summary>
	/// Text after the first '|' of the content; it becomes the input of the secondary encoder.
	/// </summary>
	protected string argument = string.Empty;

	/// <summary>
	/// The Code 128 character set plus the ASCII group separator (29).
	/// </summary>
	private static string acceptedCharacters = Commands.ACCEPTED_CHARS_CODE128_ONLY + ((char)29).ToString();

	public DataBarEncoder()
	{
	}

	/// <summary>
	/// Passed to the secondary encoder, and also selects the separator rule in Expand; only 3 and 4
	/// draw separator squares.
	/// </summary>
	protected virtual short GetMaxMode()
	{
		return 4;
	}

	[SpecialName]
	public override bool GetGS1CompliantFormat()
	{
		return encodingMode > 0;
	}

	public bool GetAlternate()
	{
		return alternate;
	}

	public void SetAlternate(bool value)
	{
		alternate = value;
	}

	/// <summary>
	/// Number of elements GetWidths produces; EncodeGroup interleaves two such arrays, so 4 gives
	/// eight digits.
	/// </summary>
	protected virtual int GetSegmentCount()
	{
		return 4;
	}

	/// <summary>
	/// Rejects null or empty content with code 10000, splits off the argument, and checks
	/// characters (code 11000, or 11001 for the argument). It then runs base.Encode and Expand in
	/// that order.
	/// </summary>
	internal override void Encode()
	{
		if (GetContent() == null || GetContent().Length == 0)
		{
			throw new PrinterException(10000);
		}
		// For example "123|abc" leaves content "123" and argument "abc"; any parts after the
		// second are dropped.
		string[] array = GetContent().Split('|');
		base.SetContent(array[0]);
		argument = ((array.Length <= 1) ? string.Empty : array[1]);
		if (!EncoderBase.ContainsOnly(GetContent(), acceptedCharacters))
		{
			throw new PrinterException(11000);
		}
		if (argument.Length > 0)
		{
			if (GetAlternate())
			{
				Gs1Encoder.ParseAiElements(argument);
			}
			else if (!Gs1Encoder.AllCharactersValid(argument))
			{
				throw new PrinterException(11001);
			}
		}
		else
		{
			// With no argument the mode is forced to 0, so Expand draws no secondary symbol
			// whatever mode was set before.
			encodingMode = 0;
		}
		base.Encode();
		Expand();
	}

	protected virtual void Expand()
	{
		// Draws the linear symbol from the padded value, builds a module bitmap, and sets the
		// label. When the mode is above 0 it stacks the secondary symbol and a separator row above
		// the linear one.
		isExtended = encodingMode > 0;
		EncoderBase encoder;
		int num4;
		StringBuilder stringBuilder;
		bool flag;
		int num14;
		string value;
		if (isExtended)
		{
			// The extended form puts a 1 in front of the padded digits: "12345" becomes
			// 10000000012345 instead of 12345.
			value = "1" + GetContent().PadLeft(13, '0');
		}
		else
		{
			value = GetContent().PadLeft(13, '0');
		}
		long num15 = long.Parse(value);
		string text = EncodeValue(num15);
		stringBuilder = new StringBuilder();
		flag = false;
		int length = text.Length;
		// The cursor starts one unit to the left, and bars and spaces alternate beginning with a
		// space.
		SetCursorX(-GetUnitWidth());
		for (num14 = 0; num14 < length; num14++)
		{
			// With a zero value, modules go out as text chunks. Otherwise bar rectangles are
			// drawn, each widened by GetQuietZone() for the bar width adjustment.
			if (GetQuietZone() == 0.0)
			{
				AddPattern(text.Substring(num14, 1), flag ? "1" : "0");
			}
			else
			{
				if (flag)
				{
					GetRenderContext().GetItems().Add(new ModuleRect(GetCursorX(), 0.0, (double)(text[num14] - 48) * GetUnitWidth() + GetQuietZone(), GetBarHeight()));
				}
				SetCursorX(GetCursorX() + (double)(text[num14] - 48) * GetUnitWidth());
			}
			// Expands each width into modules: a width of 3 adds "111" or "000". The 46 digits add
			// up to 96 characters, which the separator loop reads later.
			stringBuilder.Append(flag ? "1".PadRight(text[num14] - 48, '1') : "0".PadRight(text[num14] - 48, '0'));
			flag = !flag;
		}
		if (GetAutoLabel())
		{
			// A 14-digit value is the extended form, so its leading 1 is skipped and the label
			// shows only the 13 data digits followed by their check digit.
			int num5 = 0;
			if (value.Length == 14)
			{
				num5 = 1;
			}
			string val = value.Substring(num5, 13);
			SetLabel(StringTable.Get(1869661914) + val + EncoderBase.CalculateEanChecksum(val).ToString());
		}
		if (encodingMode <= 0)
		{
			return;
		}
		encoder = null;
		if (encodingMode == 1)
		{
			try
			{
				encoder = new PatternGenerator();
				((PatternGenerator)encoder).channels = GetMaxMode();
				encoder.SetContent(argument);
				encoder.SetUnitWidth(GetUnitWidth());
				encoder.SetBarHeight(GetBarHeight());
				encoder.Encode();
				if (encoder.GetProperties().Count > 0)
				{
					foreach (object key in encoder.GetProperties().Keys)
					{
						GetProperties().Add(key, encoder.GetProperties()[key]);
					}
				}
			}
			catch
			{
				// Any exception from the first encoder switches to SecondaryEncoder, and
				// encodingMode stays 2 afterwards.
				encodingMode = 2;
			}
		}
		if (encodingMode == 2)
		{
			encoder = new SecondaryEncoder();
			((SecondaryEncoder)encoder).mode = GetMaxMode();
			encoder.SetContent(argument);
			encoder.SetUnitWidth(GetUnitWidth());
			encoder.SetBarHeight(GetBarHeight());
			encoder.Encode();
			if (encoder.GetProperties().Count > 0)
			{
				foreach (object key2 in encoder.GetProperties().Keys)
				{
					GetProperties().Add(key2, encoder.GetProperties()[key2]);
				}
			}
		}
		// When the secondary encoder drew nothing, the linear rectangles stay where they were
		// drawn.
		if (encoder.GetRenderContext().GetItems().Count <= 0)
		{
			return;
		}
		// The linear rectangles are moved into a separate list so they can be shifted down and
		// across before they are added back.
		BoundsCollector boundsCollector = new BoundsCollector();
		boundsCollector.GetItems().AddRange(GetRenderContext().GetItems());
		GetRenderContext().GetItems().Clear();
		Complex coord = encoder.GetRenderContext().GetCombinedBounds();
		Complex coord2 = boundsCollector.GetCombinedBounds();
		double num = 0.0;
		double num2 = 0.0;
		// The narrower symbol is moved right to centre it. A linear width of 100 against 80 shifts
		// the secondary by 20 minus one unit; 80 against 100 shifts the linear by 20 plus one
		// unit.
		if (coord2.GetReal() > coord.GetReal())
		{
			num2 = coord2.GetReal() - coord.GetReal() - GetUnitWidth();
		}
		else if (coord2.GetReal() < coord.GetReal())
		{
			num = coord.GetReal() - coord2.GetReal() + GetUnitWidth();
		}
		else
		{
			num = GetUnitWidth();
		}
		// The secondary's vertical extent becomes the y position of the separator row, and the
		// linear rows go one unit below it.
		double num3 = coord.GetImaginary();
		if (num2 != 0.0)
		{
			for (num4 = 0; num4 < encoder.GetRenderContext().GetItems().Count; num4++)
			{
				ModuleRect value3 = encoder.GetRenderContext().GetItems()[num4];
				value3.SetX(value3.GetX() + num2);
				encoder.GetRenderContext().GetItems()[num4] = value3;
			}
		}
		GetRenderContext().GetItems().AddRange(encoder.GetRenderContext().GetItems());
		for (num4 = 0; num4 < boundsCollector.GetItems().Count; num4++)
		{
			ModuleRect value2 = boundsCollector.GetItems()[num4];
			value2.SetX(value2.GetX() + num);
			value2.SetY(value2.GetY() + (num3 + GetUnitWidth()));
			boundsCollector.GetItems()[num4] = value2;
		}
		GetRenderContext().GetItems().AddRange(boundsCollector.GetItems());
		// The separator starts three units right of the linear shift and covers modules 4 through
		// 91, leaving the four modules at each end bare.
		double num16 = num + 3.0 * GetUnitWidth();
		for (num4 = 4; num4 < stringBuilder.Length - 4; num4++)
		{
			// With mode 3, a square goes over every space module of the linear symbol.
			if (GetMaxMode() == 3)
			{
				if (stringBuilder[num4] == '0')
				{
					GetRenderContext().GetItems().Add(new ModuleRect(num16, num3, GetUnitWidth(), GetUnitWidth(), true));
				}
			}
			else if (GetMaxMode() == 4)
			{
				// With mode 4, ranges 4–17, 33–64 and 78–91 fill every space; ranges 18–32 and
				// 65–77 fill every other space, starting at a space that follows a bar.
				if (num4 <= 17 && stringBuilder[num4] == '0')
				{
					GetRenderContext().GetItems().Add(new ModuleRect(num16, num3, GetUnitWidth(), GetUnitWidth(), true));
				}
				else if (num4 > 17 && num4 <= 32)
				{
					// A space just after a bar sets the flag, and each space toggles it, so in a
					// run of four spaces the first and third get squares.
					if (stringBuilder[num4] == '0' && stringBuilder[num4 - 1] == '1')
					{
						flag = true;
					}
					if (stringBuilder[num4] == '0' & flag)
					{
						GetRenderContext().GetItems().Add(new ModuleRect(num16, num3, GetUnitWidth(), GetUnitWidth(), true));
					}
					if (stringBuilder[num4] == '0')
					{
						flag = !flag;
					}
				}
				else if (num4 > 32 && num4 <= 64 && stringBuilder[num4] == '0')
				{
					GetRenderContext().GetItems().Add(new ModuleRect(num16, num3, GetUnitWidth(), GetUnitWidth(), true));
				}
				else if (num4 > 64 && num4 <= 77)
				{
					if (stringBuilder[num4] == '0' && stringBuilder[num4 - 1] == '1')
					{
						flag = true;
					}
					if (stringBuilder[num4] == '0' & flag)
					{
						GetRenderContext().GetItems().Add(new ModuleRect(num16, num3, GetUnitWidth(), GetUnitWidth(), true));
					}
					if (stringBuilder[num4] == '0')
					{
						flag = !flag;
					}
				}
				else if (num4 > 77 && stringBuilder[num4] == '0')
				{
					GetRenderContext().GetItems().Add(new ModuleRect(num16, num3, GetUnitWidth(), GetUnitWidth(), true));
				}
			}
			num16 += GetUnitWidth();
		}
	}

	/// <summary>
	/// Splits the value by 4537077 into a left and right half, and each half by 1597 into an outer
	/// part (0 to 2840) and an inner part (0 to 1596).
	/// </summary>
	protected virtual string EncodeValue(long chunk)
	{
		long high = chunk / 4537077L;
		long low = chunk % 4537077L;
		int num4 = (int)(high / 1597L);
		int num5 = (int)(high % 1597L);
		int num7 = (int)(low / 1597L);
		int num8 = (int)(low % 1597L);
		int num9 = GetGroupIndex(num4);
		int num10 = GetChildIndex(num5);
		int num11 = GetGroupIndex(num7);
		int num12 = GetChildIndex(num8);
		// An outer quotient above 2840, meaning a value of at least 4537077 squared, has no range
		// and is rejected with code 11000.
		if (num9 == -1 || num10 == -1 || num11 == -1 || num12 == -1)
		{
			throw new PrinterException(11000);
		}
		// Example: an outer value of 200 falls in range 1 (offset 39, divisor 10), giving inputs 3
		// and 9.
		int rowVal_Even = (num4 - groupStartValues[num9]) / groupWidthValues[num9];
		int colGroup_Even = (num4 - groupStartValues[num9]) % groupWidthValues[num9];
		int rowVal_Odd = (num7 - groupStartValues[num11]) / groupWidthValues[num11];
		int colGroup_Odd = (num7 - groupStartValues[num11]) % groupWidthValues[num11];
		int rowVal_Even2 = (num5 - childStarts[num10]) / childWidths[num10];
		int colGroup_Even2 = (num5 - childStarts[num10]) % childWidths[num10];
		int rowVal_Odd2 = (num8 - childStarts[num12]) / childWidths[num12];
		int colGroup_Odd2 = (num8 - childStarts[num12]) % childWidths[num12];
		group1Pattern = EncodeGroup(1, num9, rowVal_Even, colGroup_Even);
		// For the inner groups, the remainder goes in as the first width input and the quotient as
		// the second.
		group2Pattern = EncodeGroup(2, num10, colGroup_Even2, rowVal_Even2);
		group3Pattern = EncodeGroup(3, num11, rowVal_Odd, colGroup_Odd);
		group4Pattern = EncodeGroup(4, num12, colGroup_Odd2, rowVal_Odd2);
		int val = ComputeChecksum(new string[4] { group1Pattern, group2Pattern, group3Pattern, group4Pattern });
		// The two increments move the checksum range 0 to 78 onto 0 to 80, skipping 8 and 72: 8
		// becomes 9, giving check indices 1 and 0.
		if (val >= 8)
		{
			val++;
		}
		if (val >= 72)
		{
			val++;
		}
		int num2 = val / 9;
		int num3 = val % 9;
		leftPad = checkCharacters[num2];
		rightPad = checkCharacters[num3];
		// The symbol starts and ends with a guard of a single-width space and bar. Groups 2 and 3 and
		// the right check character are reversed so the two halves of the row mirror each other.
		StringBuilder stringBuilder = new StringBuilder("11");
		stringBuilder.Append(group1Pattern);
		stringBuilder.Append(leftPad);
		stringBuilder.Append(StringExtensions.Reverse(group2Pattern));
		stringBuilder.Append(group4Pattern);
		stringBuilder.Append(StringExtensions.Reverse(rightPad));
		stringBuilder.Append(StringExtensions.Reverse(group3Pattern));
		stringBuilder.Append("11");
		return stringBuilder.ToString();
	}

	/// <summary>
	/// Maps an outer value to its range in groupStartValues, or to -1 outside 0 to 2840.
	/// </summary>
	protected int GetGroupIndex(int val)
	{
		if (val >= 0 && val <= 160)
		{
			return 0;
		}
		if (val >= 161 && val <= 960)
		{
			return 1;
		}
		if (val >= 961 && val <= 2014)
		{
			return 2;
		}
		if (val >= 2015 && val <= 2714)
		{
			return 3;
		}
		if (val >= 2715 && val <= 2840)
		{
			return 4;
		}
		return -1;
	}

	/// <summary>
	/// Maps an inner value to its range in childStarts, or to -1 outside 0 to 1596.
	/// </summary>
	protected int GetChildIndex(int val)
	{
		if (val >= 0 && val <= 335)
		{
			return 0;
		}
		if (val >= 336 && val <= 1035)
		{
			return 1;
		}
		if (val >= 1036 && val <= 1515)
		{
			return 2;
		}
		if (val >= 1516 && val <= 1596)
		{
			return 3;
		}
		return -1;
	}

	/// <summary>
	/// Computes number choose divisor by multiplying from number down and dividing by 1, 2, … along
	/// the way, which keeps intermediate results small. Example: Combination(5,2) goes 5, then 20/2
	/// = 10, and returns 10.
	/// </summary>
	protected int Combination(int number, int divisor)
	{
		int num2;
		int num3;
		int num4;
		if (number - divisor > divisor)
		{
			num3 = divisor;
			num4 = number - divisor;
		}
		else
		{
			num3 = number - divisor;
			num4 = divisor;
		}
		int num = 1;
		num2 = 1;
		for (int i = number; i > num4; i--)
		{
			num *= i;
			if (num2 <= num3)
			{
				num /= num2;
				num2++;
			}
		}
		while (num2 <= num3)
		{
			num /= num2;
			num2++;
		}
		return num;
	}

	/// <summary>
	/// Turns a value into segmentCount element widths that add up to eis modules, with kis as the
	/// width limit. Each element's width is chosen by counting how many patterns each candidate
	/// width covers.
	/// </summary>
	protected int[] GetWidths(int codewds, int eis, int kis, int key)
	{
		int segmentCount = GetSegmentCount();
		int[] array = new int[segmentCount];
		int num = 0;
		int num2 = 0;
		while (num2 < segmentCount - 1)
		{
			int num3 = 1;
			int num4;
			// A bit stays set only for elements that ended at width 1; with key 0 and no such
			// element yet, the count is reduced by the extra Combination.
			num |= 1 << num2;
			while (true)
			{
				num4 = Combination(eis - num3 - 1, segmentCount - num2 - 2);
				if (key == 0 && num == 0 && eis - num3 - (segmentCount - num2 - 1) >= segmentCount - num2 - 1)
				{
					num4 -= Combination(eis - num3 - (segmentCount - num2), segmentCount - num2 - 2);
				}
				int num5;
				if (segmentCount - num2 - 1 <= 1)
				{
					if (eis - num3 > kis)
					{
						num4--;
					}
				}
				else
				{
					num5 = 0;
					for (int num6 = eis - num3 - (segmentCount - num2 - 2); num6 > kis; num6--)
					{
						num5 += Combination(eis - num3 - num6 - 1, segmentCount - num2 - 3);
					}
					num4 -= num5 * (segmentCount - 1 - num2);
				}
				// Widens the current element until the value falls below the number of patterns
				// left; the count is then added back and the width is fixed.
				codewds -= num4;
				if (codewds < 0)
				{
					break;
				}
				num3++;
				num &= ~(1 << num2);
			}
			codewds += num4;
			eis -= num3;
			array[num2] = num3;
			num2++;
		}
		// The last element gets whatever modules remain, so the widths always add up to eis.
		array[num2] = eis;
		return array;
	}

	/// <summary>
	/// Columns 1 and 3 use the outer tables and columns 2 and 4 the inner ones; the odd and even
	/// widths are written alternately, one digit each, giving eight digits.
	/// </summary>
	protected virtual string EncodeGroup(int columnNumber, int columnIndex, int rowVal, int colGroup)
	{
		int[] array;
		int[] array2;
		if (columnNumber == 1 || columnNumber == 3)
		{
			array = GetWidths(rowVal, groupOddWidths[columnIndex], groupOddModules[columnIndex], 1);
			array2 = GetWidths(colGroup, groupEvenWidths[columnIndex], groupEvenModules[columnIndex], 0);
		}
		else
		{
			array = GetWidths(rowVal, childOddStarts[columnIndex], childEvenStarts[columnIndex], 0);
			array2 = GetWidths(colGroup, childOddWidths[columnIndex], childEvenWidths[columnIndex], 1);
		}
		StringBuilder stringBuilder = new StringBuilder();
		for (int i = 0; i < array.Length; i++)
		{
			stringBuilder.Append(array[i].ToString());
			stringBuilder.Append(array2[i].ToString());
		}
		return stringBuilder.ToString();
	}

	/// <summary>
	/// Weighted sum of the 32 width digits, modulo 79.
	/// </summary>
	protected virtual int ComputeChecksum(string[] patterns)
	{
		int num = 0;
		for (int i = 0; i < 4; i++)
		{
			for (int j = 0; j < 8; j++)
			{
				num += ToDigit(patterns[i][j]) * checksumWeights[i, j];
			}
		}
		return num % 79;
	}

	/// <summary>
	/// Converts an ASCII digit character to its value ('7' gives 7).
	/// </summary>
	protected int ToDigit(char c)
	{
		return c - 48;
	}

	/// <summary>
	/// Expands width digits into modules, starting with bars when the flag is set: "21" with true
	/// gives "110".
	/// </summary>
	protected string EncodeDigits(string str, bool bNotSimetric)
	{
		StringBuilder stringBuilder = new StringBuilder();
		int length = str.Length;
		bool flag = bNotSimetric;
		for (int i = 0; i < length; i++)
		{
			if (flag)
			{
				stringBuilder.Append("1".PadRight(ToDigit(str[i]), '1'));
			}
			else
			{
				stringBuilder.Append("0".PadRight(ToDigit(str[i]), '0'));
			}
			flag = !flag;
		}
		return stringBuilder.ToString();
	}
}

/// <summary>
/// Colour table of 1 to 256 entries, each stored as a packed 0xRRGGBB int and serialized as red,
/// green and blue bytes.
/// </summary>
internal sealed class Palette : WrappedValue
{
	private int count;

	private int[] colors;

	public Palette(PngImageInfo options) : base(Commands.COMMAND_DM_R, options)
	{
		count = 0;
	}

	public override Record.RecordKind GetKind()
	{
		return Record.RecordKind.Palette;
	}

	public override ByteWriter Serialize()
	{
		int num;
		int[] array2 = new int[3];
		ByteWriter writer = CreateChunk(3 * count, limitToPrintCmd: true);
		num = 0;
		for (int i = 0; i < count; i++)
		{
			ReadColor(i, array2);
			writer.data[num++] = (byte)array2[0];
			writer.data[num++] = (byte)array2[1];
			writer.data[num++] = (byte)array2[2];
		}
		return writer;
	}

	/// <summary>
	/// Three bytes per colour, so 9 bytes give 3 colours; fewer than 3 bytes give a count of 0,
	/// which SetCount rejects.
	/// </summary>
	public override void Deserialize(ByteWriter writer)
	{
		SetCount(writer.length / 3);
		int num = 0;
		for (int j = 0; j < count; j++)
		{
			SetColor(j, writer.data[num++] & 0xFF, writer.data[num++] & 0xFF, writer.data[num++] & 0xFF);
		}
	}

	/// <summary>
	/// The target's array is resized to the source's count first, so the copy fits.
	/// </summary>
	public override void CopyFrom(Record value)
	{
		Palette palette = (Palette)value;
		SetCount(palette.GetCount());
		System.Array.Copy(palette.colors, 0, colors, 0, count);
	}

	/// <summary>
	/// An array of the same length is reused and keeps its colours; any other length gets a new
	/// zeroed array.
	/// </summary>
	public void SetCount(int value)
	{
		count = value;
		if (value < 1 || value > 256)
		{
			throw new FormatException(Commands.COMMAND_RANGE_ERROR_MSG + value.ToString());
		}
		if (colors == null || colors.Length != value)
		{
			colors = new int[value];
		}
	}

	public int GetCount()
	{
		return count;
	}

	public void SetColor(int index, int red, int green, int blue)
	{
		// Example: red 255, green 128, blue 0 packs to 0xFF8000.
		colors[index] = red << 16 | (green << 8) | blue;
	}

	public int GetColor(int index)
	{
		return colors[index];
	}

	public void ReadColor(int index, int[] rgb, int offset)
	{
		int color = colors[index];
		rgb[offset] = (color & 0xFF0000) >> 16;
		rgb[offset + 1] = (color & 0xFF00) >> 8;
		rgb[offset + 2] = color & 0xFF;
	}

	public void ReadColor(int index, int[] rgb)
	{
		ReadColor(index, rgb, 0);
	}

	/// <summary>
	/// Smallest bit depth among 1, 2, 4 and 8 that can index the colours; for example 5 colours
	/// need 4 bits.
	/// </summary>
	public int GetBitDepth()
	{
		if (count <= 2)
		{
			return 1;
		}
		if (count <= 4)
		{
			return 2;
		}
		if (count <= 16)
		{
			return 4;
		}
		return 8;
	}
}

/// <summary>
/// Opens file streams with existence checks and wraps them in the PNG reader or writer.
/// </summary>
internal sealed class FileHelper
{
	public static System.IO.Stream OpenRead(string filePath)
	{
		if (filePath == null || !System.IO.File.Exists(filePath))
		{
			throw new FileNotFoundException(Commands.FILE_NOT_FOUND_ERROR_MSG + filePath + Commands.FILE_NOT_FOUND_ERROR_MSG_SUFFIX);
		}
		// FileMode.Open with read access only.
		return new System.IO.FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
	}

	/// <summary>
	/// FileMode.Create empties an existing file, so overwrite must be true to replace it.
	/// </summary>
	public static System.IO.Stream OpenWrite(string filePath, bool overwrite)
	{
		if (System.IO.File.Exists(filePath) && !overwrite)
		{
			throw new FileAlreadyExistsException(Commands.FILE_ALREADY_EXISTS_ERROR_MSG + filePath + Commands.FILE_ALREADY_EXISTS_ERROR_MSG_SUFFIX);
		}
		return new System.IO.FileStream(filePath, System.IO.FileMode.Create);
	}

	public static PngWriter CreateWriter(string filePath, PngImageInfo options, bool overwrite)
	{
		System.IO.Stream output = OpenWrite(filePath, overwrite);
		return new PngWriter(output, options, filePath);
	}

	public static PngReader OpenDocument(string filePath)
	{
		System.IO.Stream inputStream = OpenRead(filePath);
		return new PngReader(inputStream, filePath);
	}
}

/// <summary>
/// Distinct powers of two, so they combine with bitwise OR; no flag uses the value 2.
/// </summary>
internal sealed class StyleFlags
{
	public static readonly int None = 0;

	public static readonly int Underline = 1;

	public static readonly int Strike = 4;

	public static readonly int Italic = 8;

	public static readonly int Bold = 16;

	public static readonly int Shadow = 32;

	public static readonly int Outline = 64;

	public static readonly int Hidden = 128;

	public static readonly int Raised = 256;
}
