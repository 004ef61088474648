/*
 * Holds three unrelated pieces. BracketMirror swaps a bracket or relation sign for its
 * mirror-image partner. EncodedBlock turns its title, flag, header, trailer and content into a
 * zero-separated byte layout and parses that layout back, passing the content through
 * BlobCodec.Transform when the flag is set. DataBarStackedOmniEncoder draws a top row, three
 * one-unit separator rows and a bottom row. When encodingMode is above zero, it also encodes
 * argument with a second encoder, places that output on top, and shifts its own rows below a
 * one-unit gap row.
 */
using System;
using System.IO;
using System.Text;

/// <summary>
/// Only a static member is shown, and the abstract modifier keeps the type from being instantiated.
/// </summary>
abstract class BracketMirror
{
	/// <summary>
	/// Looks up one UTF-16 char in a fixed table and returns its horizontal mirror, such as '(' to
	/// ')' or '≤' to '≥'. Every entry's partner is listed with the reverse mapping, so mirroring a
	/// mapped char twice returns it. Because the input is a single char, characters outside the
	/// Basic Multilingual Plane, which need surrogate pairs, cannot match.
	/// </summary>
	public static char MirrorBracket(char value)
	{
		switch (value)
		{
			case '(': return ')';
			case ')': return '(';
			case '<': return '>';
			case '>': return '<';
			case '[': return ']';
			case ']': return '[';
			case '{': return '}';
			case '}': return '{';
			case '«': return '»';
			case '»': return '«';
			case '༺': return '༻';
			case '༻': return '༺';
			case '༼': return '༽';
			case '༽': return '༼';
			case '᚛': return '᚜';
			case '᚜': return '᚛';
			case '‹': return '›';
			case '›': return '‹';
			case '⁅': return '⁆';
			case '⁆': return '⁅';
			case '⁽': return '⁾';
			case '⁾': return '⁽';
			case '₍': return '₎';
			case '₎': return '₍';
			case '∈': return '∋';
			case '∉': return '∌';
			case '∊': return '∍';
			case '∋': return '∈';
			case '∌': return '∉';
			case '∍': return '∊';
			case '∕': return '⧵';
			case '∼': return '∽';
			case '∽': return '∼';
			case '≃': return '⋍';
			case '≒': return '≓';
			case '≓': return '≒';
			case '≔': return '≕';
			case '≕': return '≔';
			case '≤': return '≥';
			case '≥': return '≤';
			case '≦': return '≧';
			case '≧': return '≦';
			case '≨': return '≩';
			case '≩': return '≨';
			case '≪': return '≫';
			case '≫': return '≪';
			case '≮': return '≯';
			case '≯': return '≮';
			case '≰': return '≱';
			case '≱': return '≰';
			case '≲': return '≳';
			case '≳': return '≲';
			case '≴': return '≵';
			case '≵': return '≴';
			case '≶': return '≷';
			case '≷': return '≶';
			case '≸': return '≹';
			case '≹': return '≸';
			case '≺': return '≻';
			case '≻': return '≺';
			case '≼': return '≽';
			case '≽': return '≼';
			case '≾': return '≿';
			case '≿': return '≾';
			case '⊀': return '⊁';
			case '⊁': return '⊀';
			case '⊂': return '⊃';
			case '⊃': return '⊂';
			case '⊄': return '⊅';
			case '⊅': return '⊄';
			case '⊆': return '⊇';
			case '⊇': return '⊆';
			case '⊈': return '⊉';
			case '⊉': return '⊈';
			case '⊊': return '⊋';
			case '⊋': return '⊊';
			case '⊏': return '⊐';
			case '⊐': return '⊏';
			case '⊑': return '⊒';
			case '⊒': return '⊑';
			case '⊘': return '⦸';
			case '⊢': return '⊣';
			case '⊣': return '⊢';
			case '⊦': return '⫞';
			case '⊨': return '⫤';
			case '⊩': return '⫣';
			case '⊫': return '⫥';
			case '⊰': return '⊱';
			case '⊱': return '⊰';
			case '⊲': return '⊳';
			case '⊳': return '⊲';
			case '⊴': return '⊵';
			case '⊵': return '⊴';
			case '⊶': return '⊷';
			case '⊷': return '⊶';
			case '⋉': return '⋊';
			case '⋊': return '⋉';
			case '⋋': return '⋌';
			case '⋌': return '⋋';
			case '⋍': return '≃';
			case '⋐': return '⋑';
			case '⋑': return '⋐';
			case '⋖': return '⋗';
			case '⋗': return '⋖';
			case '⋘': return '⋙';
			case '⋙': return '⋘';
			case '⋚': return '⋛';
			case '⋛': return '⋚';
			case '⋜': return '⋝';
			case '⋝': return '⋜';
			case '⋞': return '⋟';
			case '⋟': return '⋞';
			case '⋠': return '⋡';
			case '⋡': return '⋠';
			case '⋢': return '⋣';
			case '⋣': return '⋢';
			case '⋤': return '⋥';
			case '⋥': return '⋤';
			case '⋦': return '⋧';
			case '⋧': return '⋦';
			case '⋨': return '⋩';
			case '⋩': return '⋨';
			case '⋪': return '⋫';
			case '⋫': return '⋪';
			case '⋬': return '⋭';
			case '⋭': return '⋬';
			case '⋰': return '⋱';
			case '⋱': return '⋰';
			case '⋲': return '⋺';
			case '⋳': return '⋻';
			case '⋴': return '⋼';
			case '⋶': return '⋽';
			case '⋷': return '⋾';
			case '⋺': return '⋲';
			case '⋻': return '⋳';
			case '⋼': return '⋴';
			case '⋽': return '⋶';
			case '⋾': return '⋷';
			case '⌈': return '⌉';
			case '⌉': return '⌈';
			case '⌊': return '⌋';
			case '⌋': return '⌊';
			case '\u2329': return '\u232A';
			case '\u232A': return '\u2329';
			case '❨': return '❩';
			case '❩': return '❨';
			case '❪': return '❫';
			case '❫': return '❪';
			case '❬': return '❭';
			case '❭': return '❬';
			case '❮': return '❯';
			case '❯': return '❮';
			case '❰': return '❱';
			case '❱': return '❰';
			case '❲': return '❳';
			case '❳': return '❲';
			case '❴': return '❵';
			case '❵': return '❴';
			case '⟃': return '⟄';
			case '⟄': return '⟃';
			case '⟅': return '⟆';
			case '⟆': return '⟅';
			case '⟈': return '⟉';
			case '⟉': return '⟈';
			case '⟋': return '⟍';
			case '⟍': return '⟋';
			case '⟕': return '⟖';
			case '⟖': return '⟕';
			case '⟝': return '⟞';
			case '⟞': return '⟝';
			case '⟢': return '⟣';
			case '⟣': return '⟢';
			case '⟤': return '⟥';
			case '⟥': return '⟤';
			case '⟦': return '⟧';
			case '⟧': return '⟦';
			case '⟨': return '⟩';
			case '⟩': return '⟨';
			case '⟪': return '⟫';
			case '⟫': return '⟪';
			case '⟬': return '⟭';
			case '⟭': return '⟬';
			case '⟮': return '⟯';
			case '⟯': return '⟮';
			case '⦃': return '⦄';
			case '⦄': return '⦃';
			case '⦅': return '⦆';
			case '⦆': return '⦅';
			case '⦇': return '⦈';
			case '⦈': return '⦇';
			case '⦉': return '⦊';
			case '⦊': return '⦉';
			case '⦋': return '⦌';
			case '⦌': return '⦋';
			case '⦍': return '⦐';
			case '⦎': return '⦏';
			case '⦏': return '⦎';
			case '⦐': return '⦍';
			case '⦑': return '⦒';
			case '⦒': return '⦑';
			case '⦓': return '⦔';
			case '⦔': return '⦓';
			case '⦕': return '⦖';
			case '⦖': return '⦕';
			case '⦗': return '⦘';
			case '⦘': return '⦗';
			case '⦸': return '⊘';
			case '⧀': return '⧁';
			case '⧁': return '⧀';
			case '⧄': return '⧅';
			case '⧅': return '⧄';
			case '⧏': return '⧐';
			case '⧐': return '⧏';
			case '⧑': return '⧒';
			case '⧒': return '⧑';
			case '⧔': return '⧕';
			case '⧕': return '⧔';
			case '⧘': return '⧙';
			case '⧙': return '⧘';
			case '⧚': return '⧛';
			case '⧛': return '⧚';
			case '⧵': return '∕';
			case '⧸': return '⧹';
			case '⧹': return '⧸';
			case '⧼': return '⧽';
			case '⧽': return '⧼';
			case '⨫': return '⨬';
			case '⨬': return '⨫';
			case '⨭': return '⨮';
			case '⨮': return '⨭';
			case '⨴': return '⨵';
			case '⨵': return '⨴';
			case '⨼': return '⨽';
			case '⨽': return '⨼';
			case '⩤': return '⩥';
			case '⩥': return '⩤';
			case '⩹': return '⩺';
			case '⩺': return '⩹';
			case '⩽': return '⩾';
			case '⩾': return '⩽';
			case '⩿': return '⪀';
			case '⪀': return '⩿';
			case '⪁': return '⪂';
			case '⪂': return '⪁';
			case '⪃': return '⪄';
			case '⪄': return '⪃';
			case '⪋': return '⪌';
			case '⪌': return '⪋';
			case '⪑': return '⪒';
			case '⪒': return '⪑';
			case '⪓': return '⪔';
			case '⪔': return '⪓';
			case '⪕': return '⪖';
			case '⪖': return '⪕';
			case '⪗': return '⪘';
			case '⪘': return '⪗';
			case '⪙': return '⪚';
			case '⪚': return '⪙';
			case '⪛': return '⪜';
			case '⪜': return '⪛';
			case '⪡': return '⪢';
			case '⪢': return '⪡';
			case '⪦': return '⪧';
			case '⪧': return '⪦';
			case '⪨': return '⪩';
			case '⪩': return '⪨';
			case '⪪': return '⪫';
			case '⪫': return '⪪';
			case '⪬': return '⪭';
			case '⪭': return '⪬';
			case '⪯': return '⪰';
			case '⪰': return '⪯';
			case '⪳': return '⪴';
			case '⪴': return '⪳';
			case '⪻': return '⪼';
			case '⪼': return '⪻';
			case '⪽': return '⪾';
			case '⪾': return '⪽';
			case '⪿': return '⫀';
			case '⫀': return '⪿';
			case '⫁': return '⫂';
			case '⫂': return '⫁';
			case '⫃': return '⫄';
			case '⫄': return '⫃';
			case '⫅': return '⫆';
			case '⫆': return '⫅';
			case '⫍': return '⫎';
			case '⫎': return '⫍';
			case '⫏': return '⫐';
			case '⫐': return '⫏';
			case '⫑': return '⫒';
			case '⫒': return '⫑';
			case '⫓': return '⫔';
			case '⫔': return '⫓';
			case '⫕': return '⫖';
			case '⫖': return '⫕';
			case '⫞': return '⊦';
			case '⫣': return '⊩';
			case '⫤': return '⊨';
			case '⫥': return '⊫';
			case '⫬': return '⫭';
			case '⫭': return '⫬';
			case '⫷': return '⫸';
			case '⫸': return '⫷';
			case '⫹': return '⫺';
			case '⫺': return '⫹';
			case '⸂': return '⸃';
			case '⸃': return '⸂';
			case '⸄': return '⸅';
			case '⸅': return '⸄';
			case '⸉': return '⸊';
			case '⸊': return '⸉';
			case '⸌': return '⸍';
			case '⸍': return '⸌';
			case '⸜': return '⸝';
			case '⸝': return '⸜';
			case '⸠': return '⸡';
			case '⸡': return '⸠';
			case '⸢': return '⸣';
			case '⸣': return '⸢';
			case '⸤': return '⸥';
			case '⸥': return '⸤';
			case '⸦': return '⸧';
			case '⸧': return '⸦';
			case '⸨': return '⸩';
			case '⸩': return '⸨';
			case '\u3008': return '\u3009';
			case '\u3009': return '\u3008';
			case '《': return '》';
			case '》': return '《';
			case '「': return '」';
			case '」': return '「';
			case '『': return '』';
			case '』': return '『';
			case '【': return '】';
			case '】': return '【';
			case '〔': return '〕';
			case '〕': return '〔';
			case '〖': return '〗';
			case '〗': return '〖';
			case '〘': return '〙';
			case '〙': return '〘';
			case '〚': return '〛';
			case '〛': return '〚';
			case '﹙': return '﹚';
			case '﹚': return '﹙';
			case '﹛': return '﹜';
			case '﹜': return '﹛';
			case '﹝': return '﹞';
			case '﹞': return '﹝';
			case '﹤': return '﹥';
			case '﹥': return '﹤';
			case '（': return '）';
			case '）': return '（';
			case '＜': return '＞';
			case '＞': return '＜';
			case '［': return '］';
			case '］': return '［';
			case '｛': return '｝';
			case '｝': return '｛';
			case '｟': return '｠';
			case '｠': return '｟';
			case '｢': return '｣';
			case '｣': return '｢';
			// Any char with no partner, including letters, digits and symmetric signs, comes back
			// unchanged.
			default:
				return value;
		}
	}
}

/// <summary>
/// A TextItem record whose payload is a Title, a one-byte flag, a header, a trailer and Content.
/// Serialize and Deserialize must keep the same field order and separators.
/// </summary>
sealed class EncodedBlock : TextItem
{
	/// <summary>
	/// The record's type string comes from StringTable and goes to the base together with the image
	/// options.
	/// </summary>
	public EncodedBlock(PngImageInfo options)
	: base(StringTable.Get(1869650721), options)
	{
	}

	/// <summary>
	/// Layout written: UTF-8 Title, 0, flag byte (1 or 0), 0, UTF-8 header, 0, ASCII trailer, 0,
	/// then the Content bytes with no terminator. For example, Title "k", flag false, header "h",
	/// empty trailer and Content "ab" produce k 0 0 0 h 0 0 a b.
	/// </summary>
	public override ByteWriter Serialize()
	{
		// An empty Title is rejected because Deserialize locates the end of the Title by its first
		// zero byte.
		if (this.Title.Length == 0)
		{
			throw new FormatException(StringTable.Get(1869636870));
		}
		MemoryStream memoryStream = new MemoryStream();
		BlobCodec.WriteBytes(memoryStream, BlobCodec.EncodeUtf8(this.Title));
		memoryStream.WriteByte(0);
		// The flag byte and the zero after it can both be zero, so Deserialize skips these two
		// bytes instead of treating them as separators.
		memoryStream.WriteByte((byte)(this.flag ? 1 : 0));
		memoryStream.WriteByte(0);
		BlobCodec.WriteBytes(memoryStream, BlobCodec.EncodeUtf8(this.header));
		memoryStream.WriteByte(0);
		BlobCodec.WriteBytes(memoryStream, BlobCodec.EncodeAscii(this.trailer));
		memoryStream.WriteByte(0);
		// With the flag set, the ASCII content bytes are passed through BlobCodec.Transform in the
		// true direction, and Deserialize reverses that with false.
		byte[] array = BlobCodec.EncodeAscii(this.Content);
		if (this.flag)
		{
			array = BlobCodec.Transform(array, true);
		}
		BlobCodec.WriteBytes(memoryStream, array);
		byte[] array2 = memoryStream.ToArray();
		// The chunk is created for the final payload length, and the payload array is then
		// attached as its data.
		ByteWriter writer = this.CreateChunk(array2.Length, false);
		writer.data = array2;
		return writer;
	}

	/// <summary>
	/// Reads back the layout Serialize writes. It first finds three separator positions and then
	/// slices the fields between them. The bytes k 0 0 0 h 0 0 a b give separators at 1, 5 and 6,
	/// which yield Title "k", header "h", an empty trailer and Content "ab".
	/// </summary>
	public override void Deserialize(ByteWriter block)
	{
		int num = 0;
		// Holds the indexes of the Title terminator, the header terminator and the trailer
		// terminator, in that order.
		int[] array = new int[3];
		for (int num2 = 0; num2 < block.data.Length; num2 = num2 + 1)
		{
			if (block.data[num2] == 0)
			{
				array[num] = num2;
				num++;
				// After the first zero, two extra bytes are skipped (flag and the following byte).
				// With the loop increment, scanning resumes three bytes after the Title
				// terminator. In the example, the zero at 1 resumes the scan at 4.
				if (num == 1)
				{
					num2 += 2;
				}
				if (num == 3)
				{
					break;
				}
			}
		}
		// Fewer than three separators means the payload is truncated, so a FormatException is
		// thrown before any field is assigned.
		if (num != 3)
		{
			throw new FormatException(StringTable.Get(1869636829));
		}
		this.Title = BlobCodec.DecodeUtf8Range(block.data, 0, array[0]);
		int num3 = array[0] + 1;
		// Any nonzero flag byte counts as set, not just 1.
		this.flag = (block.data[num3] != 0);
		num3++;
		// When the flag is set, the byte after it must be zero; other values are refused with a
		// FormatException.
		if (this.flag && block.data[num3] != 0)
		{
			throw new FormatException(StringTable.Get(1869636793));
		}
		num3++;
		// The header starts three bytes after the Title terminator, after the flag and its
		// following byte, and runs up to the second separator.
		this.header = BlobCodec.DecodeUtf8Range(block.data, num3, array[1] - num3);
		// The trailer lies strictly between the second and third separators, so two adjacent zeros
		// give an empty trailer.
		this.trailer = BlobCodec.DecodeAsciiRange(block.data, array[1] + 1, array[2] - array[1] - 1);
		num3 = array[2] + 1;
		// Everything after the third separator is Content, so zero bytes inside Content are kept
		// rather than treated as separators.
		if (this.flag)
		{
			byte[] array2 = BlobCodec.Transform(block.data, num3, block.data.Length - num3, false);
			this.Content = BlobCodec.DecodeAscii(array2);
			return;
		}
		this.Content = BlobCodec.DecodeAsciiRange(block.data, num3, block.data.Length - num3);
	}

	public override void CopyFrom(Record source)
	{
		// The cast throws InvalidCastException when source is not an EncodedBlock. All five
		// payload fields are copied so the copy serializes identically.
		EncodedBlock other = (EncodedBlock)source;
		this.Title = other.Title;
		this.Content = other.Content;
		this.flag = other.flag;
		this.header = other.header;
		this.trailer = other.trailer;
	}

	public bool ReadFlag() => this.flag;

	public void WriteFlag(bool value)
	{
		this.flag = value;
	}

	public string ReadHeader() => this.header;

	public void WriteHeader(string value)
	{
		this.header = value;
	}

	public string ReadTrailer() => this.trailer;

	public void WriteTrailer(string value)
	{
		this.trailer = value;
	}

	/// <summary>
	/// Decides both the flag byte written and whether Content goes through BlobCodec.Transform in
	/// each direction.
	/// </summary>
	private bool flag;

	/// <summary>
	/// Header and trailer start empty, so a new block serializes with zero-length sections between
	/// its separators.
	/// </summary>
	private string header = string.Empty;

	private string trailer = string.Empty;
}

/// <summary>
/// Builds its module rectangles in renderContext through Expand. The linear part has five
/// horizontal bands, and an optional second symbol comes from another encoder.
/// </summary>
sealed class DataBarStackedOmniEncoder : DataBarEncoder
{
	/// <summary>
	/// This value is also passed to the second encoder as its channels or mode setting.
	/// </summary>
	protected override short GetMaxMode() => 2;

	/// <summary>
	/// Data flows from content to a 13-digit number, to EncodeValue's width digits, to two halves
	/// drawn as top and bottom rows. Each digit character counts unit widths, so '3' becomes 3 *
	/// GetUnitWidth(). The separator rows between the halves come from BuildRowPattern.
	/// </summary>
	protected override void Expand()
	{
		// Any positive encodingMode marks the symbol as extended and later triggers the second
		// encoder.
		this.isExtended = (this.encodingMode > 0);
		string text;
		if (this.isExtended)
		{
			// PadLeft only adds zeros and never truncates, so "123" becomes "0000000000123".
			// long.Parse throws on non-digit content or on a value too large for a long.
			text = StringTable.Get(1869669730) + this.GetContent().PadLeft(13, '0');
		}
		else
		{
			text = this.GetContent().PadLeft(13, '0');
		}
		long num = long.Parse(text);
		string text2 = this.EncodeValue(num);
		// The width string is split in half. A StringTable string is appended to the first half
		// for the top row and prepended to the second half for the bottom row, and EncodeDigits
		// builds the matching module patterns.
		int num2 = text2.Length / 2;
		string text3 = text2.Substring(0, num2) + StringTable.Get(1869674765);
		string text4 = StringTable.Get(1869674765) + text2.Substring(num2);
		string text5 = this.EncodeDigits(text2.Substring(0, num2) + StringTable.Get(1869674765), false);
		string text6 = this.EncodeDigits(StringTable.Get(1869674765) + text2.Substring(num2), true);
		int length = text5.Length;
		// num5 is the height of the three one-unit rows between the top and bottom rows. Row tops
		// are 0, B, B+u, B+2u and B+3u, with B = GetBarHeight() and u = GetUnitWidth(). For B = 20
		// and u = 2 that gives 0, 20, 22, 24 and 26.
		double num5 = this.GetUnitWidth();
		StringBuilder stringBuilder = new StringBuilder();
		// Bars and spaces alternate, starting with a bar. stringBuilder records the top row as a
		// module string that is later used to draw the gap row under the second symbol.
		bool flag = true;
		// The top row starts one unit in and skips index 0 of text3, while the bottom row below
		// starts at 0 and uses every character of text4.
		this.SetCursorX(this.GetUnitWidth());
		for (int num6 = 1; num6 < text3.Length; num6++)
		{
			// A digit character becomes a count by subtracting 48 ('0'); for example, '2' with
			// unit 1.5 gives a 3.0-wide element of full bar height at y = 0.
			this.AddElement(flag, this.GetUnitWidth() * (double)((byte)text3[num6] - 48), this.GetBarHeight(), 0.0);
			stringBuilder.Append(flag ? StringTable.Get(1869669730).PadRight((int)((byte)text2[num6] - 48), '1') : StringTable.Get(1869670410).PadRight((int)((byte)text2[num6] - 48), '0'));
			flag = !flag;
		}
		// text7 is the first separator row, drawn at y = B and derived from the top-half module
		// pattern text5.
		string text7 = this.BuildRowPattern(true, text5);
		this.SetCursorX(0.0);
		for (int num7 = 0; num7 < length; num7++)
		{
			// With a zero quiet zone, each module is a plain element. Otherwise dark modules are
			// drawn as rectangles raised by the quiet-zone value, and only the last module of a
			// dark run is also widened by it.
			if (this.GetQuietZone() == 0.0)
			{
				this.AddElement(text7[num7] == '1', this.GetUnitWidth(), num5, this.GetBarHeight());
			}
			else
			{
				if (text7[num7] == '1')
				{
					if (num7 < length - 1 && text7[num7 + 1] == '1')
					{
						this.renderContext.GetItems().Add(new ModuleRect(this.GetCursorX(), this.GetBarHeight() - this.GetQuietZone(), this.GetUnitWidth(), this.GetUnitWidth() + this.GetQuietZone()));
					}
					else
					{
						this.renderContext.GetItems().Add(new ModuleRect(this.GetCursorX(), this.GetBarHeight() - this.GetQuietZone(), this.GetUnitWidth() + this.GetQuietZone(), this.GetUnitWidth() + this.GetQuietZone()));
					}
				}
				// The cursor is stepped one unit per module whether or not a rectangle was added.
				this.SetCursorX(this.GetCursorX() + this.GetUnitWidth());
			}
		}
		// The middle separator row skips four modules at each end and alternates space, bar,
		// starting with a space at index 4.
		this.SetCursorX(this.GetUnitWidth() * 4.0);
		flag = false;
		// stringBuilder2 records this middle row between two StringTable strings. The bottom
		// separator loop reads it by module index to decide how its rectangles join.
		StringBuilder stringBuilder2 = new StringBuilder(StringTable.Get(1869669822));
		for (int num8 = 4; num8 < length - 4; num8++)
		{
			if (this.GetQuietZone() == 0.0)
			{
				this.AddElement(flag, this.GetUnitWidth(), num5, this.GetBarHeight() + num5);
			}
			else
			{
				// A dark middle module under a dark first-separator module keeps its top edge;
				// under a light one it is raised by the quiet-zone value.
				if (flag)
				{
					if (text7[num8] == '1')
					{
						this.renderContext.GetItems().Add(new ModuleRect(this.GetCursorX(), this.GetBarHeight() + num5, this.GetUnitWidth() + this.GetQuietZone(), this.GetUnitWidth()));
					}
					else
					{
						this.renderContext.GetItems().Add(new ModuleRect(this.GetCursorX(), this.GetBarHeight() + num5 - this.GetQuietZone(), this.GetUnitWidth() + this.GetQuietZone(), this.GetUnitWidth() + this.GetQuietZone()));
					}
				}
				this.SetCursorX(this.GetCursorX() + this.GetUnitWidth());
			}
			flag = !flag;
			stringBuilder2.Append(flag ? StringTable.Get(1869669730) : StringTable.Get(1869670410));
		}
		stringBuilder2.Append(StringTable.Get(1869674667));
		// text8 is the second separator row at y = B + 2u, derived from the bottom-half pattern
		// text6 with the lower alternation range.
		string text8 = this.BuildRowPattern(false, text6);
		this.SetCursorX(0.0);
		for (int num9 = 0; num9 < length; num9++)
		{
			if (this.GetQuietZone() == 0.0)
			{
				this.AddElement(text8[num9] == '1', this.GetUnitWidth(), num5, this.GetBarHeight() + num5 * 2.0);
			}
			else
			{
				// Rectangle shape depends on the matching middle-row module and on whether the
				// next bottom-separator module is dark. Light middle modules let the rectangle
				// rise by the quiet-zone value, and the end of a dark run widens it.
				if (text8[num9] == '1')
				{
					if (stringBuilder2[num9] == '1')
					{
						if (num9 < length - 1 && text8[num9 + 1] == '1')
						{
							if (stringBuilder2[num9 + 1] == '1')
							{
								this.renderContext.GetItems().Add(new ModuleRect(this.GetCursorX(), this.GetBarHeight() + num5 * 2.0, this.GetUnitWidth(), this.GetUnitWidth()));
							}
							else
							{
								this.renderContext.GetItems().Add(new ModuleRect(this.GetCursorX(), this.GetBarHeight() + num5 * 2.0, this.GetUnitWidth() + this.GetQuietZone(), this.GetUnitWidth()));
								// When the middle row turns light after this module, an extra
								// strip of width |quiet zone| is added to the right, raised into
								// the middle row.
								this.renderContext.GetItems().Add(new ModuleRect(this.GetCursorX() + this.GetUnitWidth() + this.GetQuietZone(), this.GetBarHeight() + num5 * 2.0 - this.GetQuietZone(), Math.Abs(this.GetQuietZone()), this.GetUnitWidth() + this.GetQuietZone()));
							}
						}
						else
						{
							this.renderContext.GetItems().Add(new ModuleRect(this.GetCursorX(), this.GetBarHeight() + num5 * 2.0, this.GetUnitWidth() + this.GetQuietZone(), this.GetUnitWidth()));
						}
					}
					else if (num9 < length - 1 && text8[num9 + 1] == '1')
					{
						this.renderContext.GetItems().Add(new ModuleRect(this.GetCursorX(), this.GetBarHeight() + num5 * 2.0 - this.GetQuietZone(), this.GetUnitWidth(), this.GetUnitWidth() + this.GetQuietZone()));
					}
					else
					{
						this.renderContext.GetItems().Add(new ModuleRect(this.GetCursorX(), this.GetBarHeight() + num5 * 2.0 - this.GetQuietZone(), this.GetUnitWidth() + this.GetQuietZone(), this.GetUnitWidth() + this.GetQuietZone()));
					}
				}
				this.SetCursorX(this.GetCursorX() + this.GetUnitWidth());
			}
		}
		this.SetCursorX(0.0);
		bool flag2 = true;
		// The bottom row starts at x = 0 with a bar, full bar height, placed below the three
		// one-unit rows at y = 3u + B.
		for (int num10 = 0; num10 < text4.Length; num10++)
		{
			this.AddElement(flag2, this.GetUnitWidth() * (double)((byte)text4[num10] - 48), this.GetBarHeight(), num5 * 3.0 + this.GetBarHeight());
			flag2 = !flag2;
		}
		// A 14-character text (extended prefix plus 13 digits) drops its first character. The
		// label is a StringTable prefix, 13 digits and the EAN check digit computed over them.
		if (this.GetAutoLabel())
		{
			int num11 = 0;
			if (text.Length == 14)
			{
				num11 = 1;
			}
			string text9 = text.Substring(num11, 13);
			this.SetLabel(StringTable.Get(1869661914) + text9 + EncoderBase.CalculateEanChecksum(text9).ToString());
		}
		// Modes 0 and below end here with only the linear rows drawn.
		if (this.encodingMode <= 0)
		{
			return;
		}
		EncoderBase encoder = null;
		// Mode 1 tries PatternGenerator first. Any exception during its setup or encoding switches
		// encodingMode to 2, so the SecondaryEncoder block below runs instead.
		if (this.encodingMode == 1)
		{
			try
			{
				encoder = new PatternGenerator();
				PatternGenerator patternGenerator = (PatternGenerator)encoder;
				patternGenerator.channels = this.GetMaxMode();
				encoder.SetContent(this.argument);
				encoder.SetUnitWidth(this.GetUnitWidth());
				encoder.SetWideRatio(this.GetWideRatio());
				encoder.Encode();
				if (encoder.GetProperties().Count > 0)
				{
					foreach (var key in encoder.GetProperties().Keys)
					{
						this.GetProperties().Add(key, encoder.GetProperties()[key]);
					}
				}
			}
			catch
			{
				this.encodingMode = 2;
			}
		}
		// Reached for mode 2 directly or after mode 1 failed. The second encoder's properties are
		// merged into this encoder's.
		if (this.encodingMode == 2)
		{
			encoder = new SecondaryEncoder();
			SecondaryEncoder secondaryEncoder = (SecondaryEncoder)encoder;
			secondaryEncoder.mode = this.GetMaxMode();
			encoder.SetContent(this.argument);
			encoder.SetUnitWidth(this.GetUnitWidth());
			encoder.SetWideRatio(this.GetWideRatio());
			encoder.Encode();
			if (encoder.GetProperties().Count > 0)
			{
				foreach (var key in encoder.GetProperties().Keys)
				{
					this.GetProperties().Add(key, encoder.GetProperties()[key]);
				}
			}
		}
		// Assembles the symbol. The linear rects are set aside in boundsCollector, the second
		// encoder's rects are shifted one unit right and added, and the linear rects are shifted
		// down below them.
		if (encoder.GetRenderContext().GetItems().Count > 0)
		{
			BoundsCollector boundsCollector = new BoundsCollector();
			boundsCollector.GetItems().AddRange(this.GetRenderContext().GetItems());
			this.GetRenderContext().GetItems().Clear();
			// The imaginary part of the second encoder's combined bounds, num13, serves as the
			// vertical offset where the gap row begins.
			Complex bounds = encoder.GetRenderContext().GetCombinedBounds();
			boundsCollector.GetCombinedBounds();
			double num12 = this.GetUnitWidth();
			double num13 = bounds.GetImaginary();
			for (int num14 = 0; num14 < encoder.GetRenderContext().GetItems().Count; num14++)
			{
				ModuleRect rect = encoder.GetRenderContext().GetItems()[num14];
				rect.SetX(rect.GetX() + num12);
				encoder.GetRenderContext().GetItems()[num14] = rect;
			}
			this.GetRenderContext().GetItems().AddRange(encoder.GetRenderContext().GetItems());
			for (int num15 = 0; num15 < boundsCollector.GetItems().Count; num15++)
			{
				ModuleRect rect2 = boundsCollector.GetItems()[num15];
				// Linear rects move down by num13 plus one unit, leaving a one-unit band at y =
				// num13 for the gap row.
				rect2.SetY(rect2.GetY() + (num13 + this.GetUnitWidth()));
				boundsCollector.GetItems()[num15] = rect2;
			}
			this.GetRenderContext().GetItems().AddRange(boundsCollector.GetItems());
			// The gap row starts at x = 5u and reads stringBuilder from index 4 to four before its
			// end. Light modules are filled at indexes 17 and below and above 32. From 18 to 32,
			// only alternating light modules are filled.
			double num16 = 5.0 * this.GetUnitWidth();
			for (int num17 = 4; num17 < stringBuilder.Length - 4; num17++)
			{
				if (num17 <= 17 && stringBuilder[num17] == '0')
				{
					this.GetRenderContext().GetItems().Add(new ModuleRect(num16, num13, this.GetUnitWidth(), this.GetUnitWidth(), true));
				}
				else if (num17 > 17 && num17 <= 32)
				{
					// flag2 carries over from the bottom-row loop. It is reset to true whenever a
					// light module follows a dark one and toggled at each light module, so light
					// runs are filled on alternate modules.
					if (stringBuilder[num17] == '0' && stringBuilder[num17 - 1] == '1')
					{
						flag2 = true;
					}
					if (stringBuilder[num17] == '0' && flag2)
					{
						this.GetRenderContext().GetItems().Add(new ModuleRect(num16, num13, this.GetUnitWidth(), this.GetUnitWidth(), true));
					}
					if (stringBuilder[num17] == '0')
					{
						flag2 = !flag2;
					}
				}
				else if (num17 > 32 && stringBuilder[num17] == '0')
				{
					this.GetRenderContext().GetItems().Add(new ModuleRect(num16, num13, this.GetUnitWidth(), this.GetUnitWidth(), true));
				}
				num16 += this.GetUnitWidth();
			}
		}
	}

	/// <summary>
	/// Builds a separator row as the complement of a row pattern, with the ends cleared. For
	/// example, "0011" becomes "1100" outside the alternation range but "1000" inside it.
	/// </summary>
	private string BuildRowPattern(bool upper, string pattern)
	{
		StringBuilder stringBuilder = new StringBuilder();
		int length = pattern.Length;
		// The alternation range is indexes 18 to 30 for the upper separator and 19 to 31 for the
		// lower one, both inclusive.
		int num = upper ? 18 : 19;
		int num2 = upper ? 30 : 31;
		bool flag = true;
		for (int num3 = 0; num3 < length; num3++)
		{
			// Inside the range, dark input modules give '0'. Light runs alternate '1' and '0',
			// restarting with '1' after each dark module.
			if (num3 >= num && num3 <= num2)
			{
				if (pattern[num3] == '1')
				{
					stringBuilder.Append('0');
					flag = true;
				}
				else
				{
					stringBuilder.Append(flag ? '1' : '0');
					flag = !flag;
				}
			}
			else
			{
				stringBuilder.Append((pattern[num3] == '1') ? '0' : '1');
			}
		}
		// The first and last four modules are always '0', which requires the pattern to be at
		// least four characters long.
		for (int num4 = 0; num4 < 4; num4++)
		{
			stringBuilder[num4] = '0';
			stringBuilder[length - (num4 + 1)] = '0';
		}
		return stringBuilder.ToString();
	}
}
