/*
 * Turns the content string into a chain of bar patterns: the start group's letter, each content
 * character, an optional check character, then the stop group's letter. Each pattern comes from a
 * per-character table and is appended through AddPattern. Encode validates the input, builds the
 * patterns, then optionally sets the readable label. ComputeCheckChar reads the same content and
 * group settings, and Encode also calls it.
 */
using System.Collections;

namespace Neodynamic.SDK.EPLPrinter;

internal sealed class CheckedCode : EncoderBase
{
	/// <summary>
	/// Maps each accepted character, including the group letters, to its pattern string. The
	/// constructor fills it once.
	/// </summary>
	private Hashtable _patterns;

	private Quadrant _startCode;

	private Quadrant _stopCode;

	private static string CharacterFormat = StringTable.bad(1869669747);

	private static string ValidCharacters = StringTable.bad(1869669714);

	/// <summary>
	/// By default the start letter is A and the stop letter is B.
	/// </summary>
	public CheckedCode()
	{
		InitializePatterns();
		_startCode = Quadrant.First;
		_stopCode = Quadrant.Second;
	}

	public Quadrant GetPrimaryGroup()
	{
		return _startCode;
	}

	public void SetPrimaryGroup(Quadrant value)
	{
		_startCode = value;
	}

	public Quadrant GetSecondaryGroup()
	{
		return _stopCode;
	}

	public void SetSecondaryGroup(Quadrant value)
	{
		_stopCode = value;
	}

	/// <summary>
	/// Values outside the four groups fall back to the enum's name.
	/// </summary>
	private static string GetCodeLetter(Quadrant value)
	{
		switch (value)
		{
		case Quadrant.First:
			return "A";
		case Quadrant.Second:
			return "B";
		case Quadrant.Third:
			return "C";
		case Quadrant.Fourth:
			return "D";
		default:
			return value.ToString();
		}
	}

	internal override void Encode()
	{
		if (GetContent() == null || GetContent().Length == 0)
		{
			throw new PrinterException(10000);
		}
		// The start and stop letters are validated together with the content before base.Encode
		// runs.
		if (!MatchesPattern(GetCodeLetter(_startCode) + GetContent() + GetCodeLetter(_stopCode), ValidCharacters))
		{
			throw new PrinterException(11000);
		}
		base.Encode();
		char c = 'A';
		switch (_startCode)
		{
		case Quadrant.First:
			c = 'A';
			break;
		case Quadrant.Second:
			c = 'B';
			break;
		case Quadrant.Third:
			c = 'C';
			break;
		case Quadrant.Fourth:
			c = 'D';
			break;
		}
		// Every pattern except the stop one gets the same suffix and format. The stop pattern is
		// added without the suffix and uses its own format.
		string text = (string)_patterns[c] + StringTable.bad(1869669683);
		AddPattern(text, CharacterFormat);
		for (int i = 0; i < GetContent().Length; i++)
		{
			string text2 = (string)_patterns[GetContent()[i]] + StringTable.bad(1869669683);
			AddPattern(text2, CharacterFormat);
		}
		if (GetHasChecksum())
		{
			try
			{
				// Any failure here is rethrown as 13000 with the inner message appended. SetTag
				// keeps the check character for the label.
				char c2 = ComputeCheckChar();
				string text3 = (string)_patterns[c2] + StringTable.bad(1869669683);
				AddPattern(text3, CharacterFormat);
				SetTag(c2);
			}
			catch (global::System.Exception ex)
			{
				throw new PrinterException(13000, PrinterException.GetErrorMessages()[13000] + StringTable.bad(1869669865) + ex.Message);
			}
		}
		switch (_stopCode)
		{
		case Quadrant.First:
			c = 'A';
			break;
		case Quadrant.Second:
			c = 'B';
			break;
		case Quadrant.Third:
			c = 'C';
			break;
		case Quadrant.Fourth:
			c = 'D';
			break;
		}
		AddPattern((string)_patterns[c], StringTable.bad(1869669675));
		if (GetAutoLabel())
		{
			string text4 = GetContent();
			// The check character appears in the label only when both the checksum and guard
			// display are on. With ShowLabel on, default groups wrap content 123 and tag 5 as
			// A1235B.
			if (GetHasChecksum() && GetShowGuards())
			{
				text4 += GetTag();
			}
			if (GetShowLabel())
			{
				text4 = GetCodeLetter(GetPrimaryGroup()) + text4 + GetCodeLetter(GetSecondaryGroup());
			}
			SetLabel(text4);
		}
	}

	/// <summary>
	/// Adds the positions of the start letter, the stop letter and every content character in one
	/// lookup string. It then picks the character that raises the total to a multiple of 16.
	/// </summary>
	public char ComputeCheckChar()
	{
		char result;
		if (GetContent() != null && GetContent().Length > 0)
		{
			int num = 0;
			char c = 'A';
			switch (_startCode)
			{
			case Quadrant.First:
				c = 'A';
				break;
			case Quadrant.Second:
				c = 'B';
				break;
			case Quadrant.Third:
				c = 'C';
				break;
			case Quadrant.Fourth:
				c = 'D';
				break;
			}
			num += StringTable.bad(1869669657).IndexOf(c);
			switch (_stopCode)
			{
			case Quadrant.First:
				c = 'A';
				break;
			case Quadrant.Second:
				c = 'B';
				break;
			case Quadrant.Third:
				c = 'C';
				break;
			case Quadrant.Fourth:
				c = 'D';
				break;
			}
			num += StringTable.bad(1869669657).IndexOf(c);
			for (int i = 0; i < GetContent().Length; i++)
			{
				num += StringTable.bad(1869669657).IndexOf(GetContent()[i]);
			}
			// A sum of 37 leaves 5, so index 11 is chosen. A sum of 32 leaves 0, so index 0 is
			// chosen.
			int num2 = num % 16;
			if (num2 != 0)
			{
				num2 = 16 - num2;
			}
			try
			{
				result = StringTable.bad(1869669657)[num2];
				return result;
			}
			catch
			{
				throw new PrinterException(13000);
			}
		}
		// Null or empty content has no check character and throws 13000.
		throw new PrinterException(13000);
	}

	private void InitializePatterns()
	{
		// Twenty entries: ten digits, six symbols and the letters A to D.
		_patterns = new Hashtable();
		_patterns.Add('0', StringTable.bad(1869669628));
		_patterns.Add('1', StringTable.bad(1869669618));
		_patterns.Add('2', StringTable.bad(1869669600));
		_patterns.Add('3', StringTable.bad(1869669590));
		_patterns.Add('4', StringTable.bad(1869669572));
		_patterns.Add('5', StringTable.bad(1869669562));
		_patterns.Add('6', StringTable.bad(1869669544));
		_patterns.Add('7', StringTable.bad(1869669534));
		_patterns.Add('8', StringTable.bad(1869669516));
		_patterns.Add('9', StringTable.bad(1869669506));
		_patterns.Add('-', StringTable.bad(1869669488));
		_patterns.Add('$', StringTable.bad(1869669478));
		_patterns.Add(':', StringTable.bad(1869669460));
		_patterns.Add('/', StringTable.bad(1869669450));
		_patterns.Add('.', StringTable.bad(1869669432));
		_patterns.Add('+', StringTable.bad(1869669422));
		_patterns.Add('A', StringTable.bad(1869669404));
		_patterns.Add('B', StringTable.bad(1869669394));
		_patterns.Add('C', StringTable.bad(1869669376));
		_patterns.Add('D', StringTable.bad(1869670390));
	}
}
