/*
 * Turns the content string into a sequence of bar patterns through AddPattern: a start pattern,
 * one pattern per symbol, two optional check symbols and a stop pattern. Symbols are string keys
 * shared by two tables built in the constructor: patternTable gives each key's bar pattern and
 * checkValues its number from 0 to 46. In short form each content character is first mapped
 * through charTable to one or two keys; otherwise each character is itself a key. The check
 * symbols come from two weighted sums of symbol values modulo 47, turned back into keys by
 * searching checkValues by value. useShortForm must be set before Encode, since validation,
 * mapping and the checksum all read it.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Text.RegularExpressions;

internal sealed class ChecksumEncoder : EncoderBase
{
	// Fields
	private static string patternFormat = StringTable.Get(1869669758);

	/// <summary>
	/// Regex that IsValidInput uses when useShortForm is false.
	/// </summary>
	private static string defaultPattern = StringTable.Get(1869671632);

	/// <summary>
	/// Regex that IsValidInput uses when useShortForm is true, the mode the constructor starts in.
	/// </summary>
	private static string shortFormPattern = StringTable.Get(1869671606);

	/// <summary>
	/// Maps a symbol key to its bar pattern; it holds 47 keys, the same ones as checkValues except
	/// the extra key added last there.
	/// </summary>
	private Hashtable patternTable;

	/// <summary>
	/// Maps a symbol key to its check value, 0 to 46; the extra key added last also maps to 0, so 0
	/// is the one value owned by two keys.
	/// </summary>
	private Hashtable checkValues;

	/// <summary>
	/// Filled by InitCharTable and read only when useShortForm is true.
	/// </summary>
	private string[] charTable;

	private bool useShortForm;

	public ChecksumEncoder()
	{
		this.useShortForm = true;
		this.InitPatternTable();
		this.InitCheckValueTable();
		this.InitCharTable();
	}

	public bool GetUseShortForm()
	{
		return this.useShortForm;
	}

	public void SetUseShortForm(bool a)
	{
		this.useShortForm = a;
	}

	internal override void Encode()
	{
		// Null or empty content fails with code 10000, and content the current mode's regex
		// rejects fails with 11000, before any pattern is added.
		if (this.GetContent() == null || this.GetContent().Length == 0)
		{
			throw new PrinterException(10000);
		}
		if (!this.IsValidInput(this.GetContent()))
		{
			throw new PrinterException(11000);
		}
		// base.Encode runs before EncodeBars adds any pattern.
		base.Encode();
		this.EncodeBars();
	}

	/// <summary>
	/// The same string can pass in one mode and fail in the other, because the regex is chosen by
	/// useShortForm at call time.
	/// </summary>
	public bool IsValidInput(string a)
	{
		if (!this.useShortForm)
		{
			return Regex.IsMatch(a, defaultPattern);
		}
		return Regex.IsMatch(a, shortFormPattern);
	}

	/// <summary>
	/// Returns the keys of the two check symbols joined together, each key one or two characters
	/// long; throws 13000 on empty content or when a sum matches no key.
	/// </summary>
	public string ComputeCheckSymbols()
	{
		char start = '\0';
		if (this.GetContent() != null && this.GetContent().Length > 0)
		{
			ArrayList arrayList = new ArrayList();
			// Walks the content from last to first, so the array holds symbol values in the
			// reverse of the order EncodeBars emits them.
			for (int i = this.GetContent().Length - 1; i >= 0; i--)
			{
				// As in EncodeBars, only short form maps the character through charTable.
				string text = this.useShortForm ? this.charTable[this.EncodeCharacter(this.GetContent()[i])] : this.GetContent()[i].ToString(CultureInfo.InvariantCulture);
				// The one-character key is added before the two-character key, which keeps the
				// reverse order inside a three-character entry as well.
				if (text.Length == 3)
				{
					start = text[2];
					arrayList.Add((int)this.checkValues[start.ToString(CultureInfo.InvariantCulture)]);
					arrayList.Add((int)this.checkValues[text.Substring(0, 2)]);
				}
				else
				{
					start = text[0];
					arrayList.Add((int)this.checkValues[start.ToString(CultureInfo.InvariantCulture)]);
				}
			}
			int[] array = (int[])arrayList.ToArray(typeof(int));
			// The first sum weights values 1 to 20 and then wraps, the second starts at 2 and
			// wraps after 15. Example with values [3, 5]: num3 = 3*1 + 5*2 = 13 and num4 = 3*2 +
			// 5*3 = 21.
			int num = 1;
			int num2 = 2;
			int num3 = 0;
			int num4 = 0;
			for (int i = 0; i < array.Length; i++)
			{
				num3 += array[i] * num;
				num4 += array[i] * num2;
				num++;
				num2++;
				if (num > 20)
				{
					num = 1;
				}
				if (num2 > 15)
				{
					num2 = 1;
				}
			}
			// Continuing the example: num5 = 13 % 47 = 13 and num6 = (21 + 13) % 47 = 34, so the
			// second check also folds in the first sum.
			int num5 = num3 % 47;
			int num6 = (num4 + num3) % 47;
			bool flag = true;
			// A zero result keeps this key without searching, which a search could not settle
			// because two keys map to 0.
			string str = StringTable.Get(1869670410);
			if (num5 != 0)
			{
				flag = false;
				// Reverse lookup by value; each of 1 to 46 belongs to exactly one key, so the
				// first match is the only one.
				foreach (string key in this.checkValues.Keys)
				{
					if ((int)this.checkValues[key] == num5)
					{
						str = key;
						flag = true;
						break;
					}
				}
			}
			// flag is false here only when no key carries num5.
			if (!flag)
			{
				throw new PrinterException(13000);
			}
			string str2 = StringTable.Get(1869670410);
			if (num6 != 0)
			{
				flag = false;
				foreach (string key2 in this.checkValues.Keys)
				{
					if ((int)this.checkValues[key2] == num6)
					{
						str2 = key2;
						flag = true;
						break;
					}
				}
			}
			if (!flag)
			{
				throw new PrinterException(13000);
			}
			// The result is 2 to 4 characters long, and EncodeBars splits it back into the two
			// keys.
			return str + str2;
		}
		throw new PrinterException(13000);
	}

	protected void EncodeBars()
	{
		// The start pattern goes out before any data symbol.
		this.AddPattern(StringTable.Get(1869672853), patternFormat);
		for (int i = 0; i < this.GetContent().Length; i++)
		{
			// A three-character charTable entry yields two symbols, the two-character key first
			// and then the one-character key.
			if (this.useShortForm)
			{
				string text = this.charTable[this.EncodeCharacter(this.GetContent()[i])];
				string value;
				if (text.Length == 3)
				{
					value = text.Substring(0, 2);
					this.AddSymbol(value);
					value = text[2].ToString(CultureInfo.InvariantCulture);
				}
				else
				{
					value = text[0].ToString(CultureInfo.InvariantCulture);
				}
				this.AddSymbol(value);
			}
			else
			{
				// In long form the character itself is looked up as a key in patternTable.
				this.AddSymbol(this.GetContent()[i].ToString(CultureInfo.InvariantCulture));
			}
		}
		// Check symbols go between the data symbols and the stop pattern, and only when the base
		// reports a checksum.
		if (this.GetHasChecksum())
		{
			try
			{
				string text2 = this.ComputeCheckSymbols();
				string key = string.Empty;
				string key2 = string.Empty;
				// The joined keys are split by length: 2 gives two one-character keys and 4 gives
				// two two-character keys. For 3, a leading '_' marks a two-character first key.
				// Any other length leaves both keys empty.
				int length = text2.Length;
				if (length != 2)
				{
					if (length != 3)
					{
						if (length == 4)
						{
							key = text2.Substring(0, 2);
							key2 = text2.Substring(2, 2);
						}
					}
					else
					{
						if (text2[0] == '_')
						{
							key = text2.Substring(0, 2);
							key2 = text2.Substring(2, 1);
						}
						else
						{
							key = text2.Substring(0, 1);
							key2 = text2.Substring(1, 2);
						}
					}
				}
				else
				{
					key = text2[0].ToString();
					key2 = text2[1].ToString();
				}
				this.AddPattern((string)this.patternTable[key], patternFormat);
				this.AddPattern((string)this.patternTable[key2], patternFormat);
				// Sets the first character of each check key as the label; the auto-label step
				// below replaces it when enabled.
				this.SetLabel(key.Substring(0, 1) + key2.Substring(0, 1));
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}
		// Stop pattern, passed patternFormat plus an extra suffix, unlike every other pattern.
		this.AddPattern(StringTable.Get(1869672842), patternFormat + StringTable.Get(1869669722));
		// The auto label is the content; the tag is appended only when both checksum and guards
		// are on. When ShowLabel is set, the label is wrapped on both sides in the same string
		// that serves as the extra 0-valued key in checkValues.
		if (this.GetAutoLabel())
		{
			string text3 = this.GetContent();
			if (this.GetHasChecksum() && this.GetShowGuards())
			{
				text3 += this.GetTag().ToString();
			}
			if (this.GetShowLabel())
			{
				text3 = StringTable.Get(1869671587) + text3 + StringTable.Get(1869671587);
			}
			this.SetLabel(text3);
		}
	}

	/// <summary>
	/// Every data and check symbol goes through patternTable with the shared format.
	/// </summary>
	private void AddSymbol(string a)
	{
		this.AddPattern((string)this.patternTable[a], patternFormat);
	}

	/// <summary>
	/// Keys here and in InitCheckValueTable come from the same StringTable ids in the same order,
	/// so a key's position here matches its check value.
	/// </summary>
	private void InitPatternTable()
	{
		this.patternTable = new Hashtable();
		this.patternTable.Add(StringTable.Get(1869670410), StringTable.Get(1869672824));
		this.patternTable.Add(StringTable.Get(1869669730), StringTable.Get(1869672813));
		this.patternTable.Add(StringTable.Get(1869670402), StringTable.Get(1869672802));
		this.patternTable.Add(StringTable.Get(1869671418), StringTable.Get(1869672791));
		this.patternTable.Add(StringTable.Get(1869671410), StringTable.Get(1869672772));
		this.patternTable.Add(StringTable.Get(1869671402), StringTable.Get(1869672761));
		this.patternTable.Add(StringTable.Get(1869671394), StringTable.Get(1869672750));
		this.patternTable.Add(StringTable.Get(1869671386), StringTable.Get(1869672739));
		this.patternTable.Add(StringTable.Get(1869671378), StringTable.Get(1869672720));
		this.patternTable.Add(StringTable.Get(1869671370), StringTable.Get(1869672709));
		this.patternTable.Add(StringTable.Get(1869671297), StringTable.Get(1869672698));
		this.patternTable.Add(StringTable.Get(1869671289), StringTable.Get(1869672687));
		this.patternTable.Add(StringTable.Get(1869671281), StringTable.Get(1869672668));
		this.patternTable.Add(StringTable.Get(1869671273), StringTable.Get(1869672657));
		this.patternTable.Add(StringTable.Get(1869671265), StringTable.Get(1869672646));
		this.patternTable.Add(StringTable.Get(1869671257), StringTable.Get(1869672635));
		this.patternTable.Add(StringTable.Get(1869671249), StringTable.Get(1869672616));
		this.patternTable.Add(StringTable.Get(1869671241), StringTable.Get(1869672605));
		this.patternTable.Add(StringTable.Get(1869671233), StringTable.Get(1869672594));
		this.patternTable.Add(StringTable.Get(1869671225), StringTable.Get(1869672583));
		this.patternTable.Add(StringTable.Get(1869671217), StringTable.Get(1869672564));
		this.patternTable.Add(StringTable.Get(1869671209), StringTable.Get(1869672553));
		this.patternTable.Add(StringTable.Get(1869671201), StringTable.Get(1869672542));
		this.patternTable.Add(StringTable.Get(1869671193), StringTable.Get(1869672531));
		this.patternTable.Add(StringTable.Get(1869671185), StringTable.Get(1869672512));
		this.patternTable.Add(StringTable.Get(1869671177), StringTable.Get(1869672501));
		this.patternTable.Add(StringTable.Get(1869671169), StringTable.Get(1869672490));
		this.patternTable.Add(StringTable.Get(1869671161), StringTable.Get(1869672479));
		this.patternTable.Add(StringTable.Get(1869671153), StringTable.Get(1869672460));
		this.patternTable.Add(StringTable.Get(1869671145), StringTable.Get(1869672449));
		this.patternTable.Add(StringTable.Get(1869671137), StringTable.Get(1869673462));
		this.patternTable.Add(StringTable.Get(1869671129), StringTable.Get(1869673451));
		this.patternTable.Add(StringTable.Get(1869671121), StringTable.Get(1869673432));
		this.patternTable.Add(StringTable.Get(1869671113), StringTable.Get(1869673421));
		this.patternTable.Add(StringTable.Get(1869671105), StringTable.Get(1869673410));
		this.patternTable.Add(StringTable.Get(1869671097), StringTable.Get(1869673399));
		this.patternTable.Add(StringTable.Get(1869668927), StringTable.Get(1869673380));
		this.patternTable.Add(StringTable.Get(1869670425), StringTable.Get(1869673369));
		this.patternTable.Add(StringTable.Get(1869669865), StringTable.Get(1869673358));
		this.patternTable.Add(StringTable.Get(1869673513), StringTable.Get(1869673347));
		this.patternTable.Add(StringTable.Get(1869674463), StringTable.Get(1869673328));
		this.patternTable.Add(StringTable.Get(1869674478), StringTable.Get(1869673317));
		this.patternTable.Add(StringTable.Get(1869673505), StringTable.Get(1869673306));
		this.patternTable.Add(StringTable.Get(1869673295), StringTable.Get(1869673280));
		this.patternTable.Add(StringTable.Get(1869673269), StringTable.Get(1869673262));
		this.patternTable.Add(StringTable.Get(1869673251), StringTable.Get(1869673236));
		this.patternTable.Add(StringTable.Get(1869673225), StringTable.Get(1869673218));
	}

	/// <summary>
	/// Values 0 to 46 follow insertion order; the final line adds a further key also worth 0 that
	/// has no entry in patternTable.
	/// </summary>
	private void InitCheckValueTable()
	{
		this.checkValues = new Hashtable();
		this.checkValues.Add(StringTable.Get(1869670410), 0);
		this.checkValues.Add(StringTable.Get(1869669730), 1);
		this.checkValues.Add(StringTable.Get(1869670402), 2);
		this.checkValues.Add(StringTable.Get(1869671418), 3);
		this.checkValues.Add(StringTable.Get(1869671410), 4);
		this.checkValues.Add(StringTable.Get(1869671402), 5);
		this.checkValues.Add(StringTable.Get(1869671394), 6);
		this.checkValues.Add(StringTable.Get(1869671386), 7);
		this.checkValues.Add(StringTable.Get(1869671378), 8);
		this.checkValues.Add(StringTable.Get(1869671370), 9);
		this.checkValues.Add(StringTable.Get(1869671297), 10);
		this.checkValues.Add(StringTable.Get(1869671289), 11);
		this.checkValues.Add(StringTable.Get(1869671281), 12);
		this.checkValues.Add(StringTable.Get(1869671273), 13);
		this.checkValues.Add(StringTable.Get(1869671265), 14);
		this.checkValues.Add(StringTable.Get(1869671257), 15);
		this.checkValues.Add(StringTable.Get(1869671249), 16);
		this.checkValues.Add(StringTable.Get(1869671241), 17);
		this.checkValues.Add(StringTable.Get(1869671233), 18);
		this.checkValues.Add(StringTable.Get(1869671225), 19);
		this.checkValues.Add(StringTable.Get(1869671217), 20);
		this.checkValues.Add(StringTable.Get(1869671209), 21);
		this.checkValues.Add(StringTable.Get(1869671201), 22);
		this.checkValues.Add(StringTable.Get(1869671193), 23);
		this.checkValues.Add(StringTable.Get(1869671185), 24);
		this.checkValues.Add(StringTable.Get(1869671177), 25);
		this.checkValues.Add(StringTable.Get(1869671169), 26);
		this.checkValues.Add(StringTable.Get(1869671161), 27);
		this.checkValues.Add(StringTable.Get(1869671153), 28);
		this.checkValues.Add(StringTable.Get(1869671145), 29);
		this.checkValues.Add(StringTable.Get(1869671137), 30);
		this.checkValues.Add(StringTable.Get(1869671129), 31);
		this.checkValues.Add(StringTable.Get(1869671121), 32);
		this.checkValues.Add(StringTable.Get(1869671113), 33);
		this.checkValues.Add(StringTable.Get(1869671105), 34);
		this.checkValues.Add(StringTable.Get(1869671097), 35);
		this.checkValues.Add(StringTable.Get(1869668927), 36);
		this.checkValues.Add(StringTable.Get(1869670425), 37);
		this.checkValues.Add(StringTable.Get(1869669865), 38);
		this.checkValues.Add(StringTable.Get(1869673513), 39);
		this.checkValues.Add(StringTable.Get(1869674463), 40);
		this.checkValues.Add(StringTable.Get(1869674478), 41);
		this.checkValues.Add(StringTable.Get(1869673505), 42);
		this.checkValues.Add(StringTable.Get(1869673295), 43);
		this.checkValues.Add(StringTable.Get(1869673269), 44);
		this.checkValues.Add(StringTable.Get(1869673251), 45);
		this.checkValues.Add(StringTable.Get(1869673225), 46);
		this.checkValues.Add(StringTable.Get(1869671587), 0);
	}

	/// <summary>
	/// Indexed by EncodeCharacter. Each entry is one or three characters long: a single symbol key, or a
	/// two-character key followed by a one-character key. All of them must exist in both tables.
	/// </summary>
	private void InitCharTable()
	{
		this.charTable = new string[]
		{
		StringTable.Get(1869673207),
		StringTable.Get(1869673193),
		StringTable.Get(1869673187),
		StringTable.Get(1869673173),
		StringTable.Get(1869673167),
		StringTable.Get(1869673153),
		StringTable.Get(1869673147),
		StringTable.Get(1869673133),
		StringTable.Get(1869673127),
		StringTable.Get(1869673113),
		StringTable.Get(1869673107),
		StringTable.Get(1869673093),
		StringTable.Get(1869673087),
		StringTable.Get(1869673073),
		StringTable.Get(1869673067),
		StringTable.Get(1869673053),
		StringTable.Get(1869673047),
		StringTable.Get(1869673033),
		StringTable.Get(1869673027),
		StringTable.Get(1869673013),
		StringTable.Get(1869673007),
		StringTable.Get(1869672993),
		StringTable.Get(1869672987),
		StringTable.Get(1869672973),
		StringTable.Get(1869672967),
		StringTable.Get(1869676025),
		StringTable.Get(1869676019),
		StringTable.Get(1869676005),
		StringTable.Get(1869675999),
		StringTable.Get(1869675985),
		StringTable.Get(1869675979),
		StringTable.Get(1869675965),
		StringTable.Get(1869669865),
		StringTable.Get(1869675959),
		StringTable.Get(1869675945),
		StringTable.Get(1869675939),
		StringTable.Get(1869675925),
		StringTable.Get(1869675919),
		StringTable.Get(1869675905),
		StringTable.Get(1869675899),
		StringTable.Get(1869675885),
		StringTable.Get(1869675879),
		StringTable.Get(1869675865),
		StringTable.Get(1869675859),
		StringTable.Get(1869675845),
		StringTable.Get(1869668927),
		StringTable.Get(1869670425),
		StringTable.Get(1869675839),
		StringTable.Get(1869670410),
		StringTable.Get(1869669730),
		StringTable.Get(1869670402),
		StringTable.Get(1869671418),
		StringTable.Get(1869671410),
		StringTable.Get(1869671402),
		StringTable.Get(1869671394),
		StringTable.Get(1869671386),
		StringTable.Get(1869671378),
		StringTable.Get(1869671370),
		StringTable.Get(1869675825),
		StringTable.Get(1869675819),
		StringTable.Get(1869675805),
		StringTable.Get(1869675799),
		StringTable.Get(1869675785),
		StringTable.Get(1869675779),
		StringTable.Get(1869675765),
		StringTable.Get(1869671297),
		StringTable.Get(1869671289),
		StringTable.Get(1869671281),
		StringTable.Get(1869671273),
		StringTable.Get(1869671265),
		StringTable.Get(1869671257),
		StringTable.Get(1869671249),
		StringTable.Get(1869671241),
		StringTable.Get(1869671233),
		StringTable.Get(1869671225),
		StringTable.Get(1869671217),
		StringTable.Get(1869671209),
		StringTable.Get(1869671201),
		StringTable.Get(1869671193),
		StringTable.Get(1869671185),
		StringTable.Get(1869671177),
		StringTable.Get(1869671169),
		StringTable.Get(1869671161),
		StringTable.Get(1869671153),
		StringTable.Get(1869671145),
		StringTable.Get(1869671137),
		StringTable.Get(1869671129),
		StringTable.Get(1869671121),
		StringTable.Get(1869671113),
		StringTable.Get(1869671105),
		StringTable.Get(1869671097),
		StringTable.Get(1869675759),
		StringTable.Get(1869675745),
		StringTable.Get(1869675739),
		StringTable.Get(1869675725),
		StringTable.Get(1869675719),
		StringTable.Get(1869675705),
		StringTable.Get(1869675699),
		StringTable.Get(1869675685),
		StringTable.Get(1869675679),
		StringTable.Get(1869675665),
		StringTable.Get(1869675659),
		StringTable.Get(1869675645),
		StringTable.Get(1869675639),
		StringTable.Get(1869675625),
		StringTable.Get(1869675619),
		StringTable.Get(1869675605),
		StringTable.Get(1869675599),
		StringTable.Get(1869675585),
		StringTable.Get(1869675579),
		StringTable.Get(1869675565),
		StringTable.Get(1869675559),
		StringTable.Get(1869675545),
		StringTable.Get(1869675539),
		StringTable.Get(1869675525),
		StringTable.Get(1869676543),
		StringTable.Get(1869676529),
		StringTable.Get(1869676523),
		StringTable.Get(1869676509),
		StringTable.Get(1869676503),
		StringTable.Get(1869676489),
		StringTable.Get(1869676483),
		StringTable.Get(1869676469),
		StringTable.Get(1869676463),
		StringTable.Get(1869676449),
		StringTable.Get(1869676443),
		StringTable.Get(1869676429),
		StringTable.Get(1869676423)
		};
	}
}
