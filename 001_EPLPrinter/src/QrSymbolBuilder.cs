/*
 * Builds a rectangular QR-style module grid from the content. The content is tokenized and split
 * into numeric, alphanumeric, byte and kanji segments, plus ECI and -1001 headers. The resulting
 * bit stream is padded to the data capacity of a version, split into Reed-Solomon blocks,
 * interleaved, and placed with fixed patterns, a mask and format bits. Encode runs the base
 * encoder, then EncodeSymbol, then DrawMatrix. The bit stream comes either from
 * BuildBitStreamAuto, which uses segments from the cost search in FindBestSegments, ComputeModes
 * and SplitSegments, or from BuildBitStreamForMode, which walks tokens greedily with SelectMode.
 * Both leave each character-count field as a negative mode code until the version is known.
 */
using System;
using System.Collections.Generic;
using System.Text;

internal sealed class QrSymbolBuilder : QrEncoderBase
{
	/// <summary>
	/// Total codewords (data plus ECC) per version, indexed by version minus one. For version 1 the
	/// 13 equals rawModuleCounts[0] / 8 and the 6 + 7 of blockLayout's first row; it sizes
	/// FormatBits and the number of bits placed in the grid.
	/// </summary>
	private static readonly int[] totalCodewordCounts = new int[]
	{
		13,
		21,
		32,
		44,
		68,
		21,
		33,
		49,
		66,
		99,
		15,
		31,
		47,
		67,
		89,
		132,
		21,
		41,
		60,
		85,
		113,
		166,
		51,
		74,
		103,
		136,
		199,
		61,
		88,
		122,
		160,
		232
	};

	/// <summary>
	/// Data bit capacity indexed [level, version]. Column 0 is 0 so a version number indexes it
	/// directly; row 0 is used unless the level is High. Version 1 gives 48 bits in row 0 and 24 in
	/// row 1.
	/// </summary>
	private static readonly int[,] dataBitCapacity = new int[,]
	{
		{
			0,
			48,
			96,
			160,
			224,
			352,
			96,
			168,
			248,
			336,
			504,
			56,
			152,
			248,
			344,
			456,
			672,
			96,
			216,
			304,
			424,
			584,
			848,
			264,
			384,
			536,
			704,
			1016,
			312,
			448,
			624,
			800,
			1216
		},
		{
			0,
			24,
			56,
			80,
			112,
			192,
			56,
			88,
			136,
			176,
			264,
			40,
			88,
			120,
			184,
			232,
			336,
			56,
			104,
			160,
			232,
			280,
			432,
			120,
			208,
			248,
			384,
			552,
			168,
			224,
			304,
			448,
			608
		}
	};

	/// <summary>
	/// Reed-Solomon block layout, one row per version and level at index (version - 1) * 2 + level.
	/// Each triple is (block count, data codewords per block, ECC codewords per block); six entries
	/// mean two groups. For example {1, 8, 16, 1, 9, 16} is one 8-codeword block plus one
	/// 9-codeword block, each with 16 ECC codewords.
	/// </summary>
	private static readonly int[][] blockLayout = new int[][]
	{
		new int[]
		{
			1,
			6,
			7
		},
		new int[]
		{
			1,
			3,
			10
		},
		new int[]
		{
			1,
			12,
			9
		},
		new int[]
		{
			1,
			7,
			14
		},
		new int[]
		{
			1,
			20,
			12
		},
		new int[]
		{
			1,
			10,
			22
		},
		new int[]
		{
			1,
			28,
			16
		},
		new int[]
		{
			1,
			14,
			30
		},
		new int[]
		{
			1,
			44,
			24
		},
		new int[]
		{
			2,
			12,
			22
		},
		new int[]
		{
			1,
			12,
			9
		},
		new int[]
		{
			1,
			7,
			14
		},
		new int[]
		{
			1,
			21,
			12
		},
		new int[]
		{
			1,
			11,
			22
		},
		new int[]
		{
			1,
			31,
			18
		},
		new int[]
		{
			1,
			8,
			16,
			1,
			9,
			16
		},
		new int[]
		{
			1,
			42,
			24
		},
		new int[]
		{
			2,
			11,
			22
		},
		new int[]
		{
			1,
			31,
			18,
			1,
			32,
			18
		},
		new int[]
		{
			3,
			11,
			22
		},
		new int[]
		{
			1,
			7,
			8
		},
		new int[]
		{
			1,
			5,
			10
		},
		new int[]
		{
			1,
			19,
			12
		},
		new int[]
		{
			1,
			11,
			20
		},
		new int[]
		{
			1,
			31,
			16
		},
		new int[]
		{
			1,
			7,
			16,
			1,
			8,
			16
		},
		new int[]
		{
			1,
			43,
			24
		},
		new int[]
		{
			1,
			11,
			22,
			1,
			12,
			22
		},
		new int[]
		{
			1,
			28,
			16,
			1,
			29,
			16
		},
		new int[]
		{
			1,
			14,
			30,
			1,
			15,
			30
		},
		new int[]
		{
			2,
			42,
			24
		},
		new int[]
		{
			3,
			14,
			30
		},
		new int[]
		{
			1,
			12,
			9
		},
		new int[]
		{
			1,
			7,
			14
		},
		new int[]
		{
			1,
			27,
			14
		},
		new int[]
		{
			1,
			13,
			28
		},
		new int[]
		{
			1,
			38,
			22
		},
		new int[]
		{
			2,
			10,
			20
		},
		new int[]
		{
			1,
			26,
			16,
			1,
			27,
			16
		},
		new int[]
		{
			1,
			14,
			28,
			1,
			15,
			28
		},
		new int[]
		{
			1,
			36,
			20,
			1,
			37,
			20
		},
		new int[]
		{
			1,
			11,
			26,
			2,
			12,
			26
		},
		new int[]
		{
			2,
			35,
			20,
			1,
			36,
			20
		},
		new int[]
		{
			2,
			13,
			28,
			2,
			14,
			28
		},
		new int[]
		{
			1,
			33,
			18
		},
		new int[]
		{
			1,
			7,
			18,
			1,
			8,
			18
		},
		new int[]
		{
			1,
			48,
			26
		},
		new int[]
		{
			2,
			13,
			24
		},
		new int[]
		{
			1,
			33,
			18,
			1,
			34,
			18
		},
		new int[]
		{
			2,
			10,
			24,
			1,
			11,
			24
		},
		new int[]
		{
			2,
			44,
			24
		},
		new int[]
		{
			4,
			12,
			22
		},
		new int[]
		{
			2,
			42,
			24,
			1,
			43,
			24
		},
		new int[]
		{
			1,
			13,
			26,
			4,
			14,
			26
		},
		new int[]
		{
			1,
			39,
			22
		},
		new int[]
		{
			1,
			10,
			20,
			1,
			11,
			20
		},
		new int[]
		{
			2,
			28,
			16
		},
		new int[]
		{
			2,
			14,
			30
		},
		new int[]
		{
			2,
			39,
			22
		},
		new int[]
		{
			1,
			12,
			28,
			2,
			13,
			28
		},
		new int[]
		{
			2,
			33,
			20,
			1,
			34,
			20
		},
		new int[]
		{
			4,
			14,
			26
		},
		new int[]
		{
			4,
			38,
			20
		},
		new int[]
		{
			2,
			12,
			26,
			4,
			13,
			26
		}
	};

	/// <summary>
	/// The version used by the last encode; on entry EncodeSymbol also reads it as the requested
	/// version.
	/// </summary>
	private QrVersion selectedVersion;

	/// <summary>
	/// Module rows per version, indexed by version minus one; EncodeSymbol stores the chosen value
	/// in ModuleCount.
	/// </summary>
	private int[] symbolHeights = new int[]
	{
		7,
		7,
		7,
		7,
		7,
		9,
		9,
		9,
		9,
		9,
		11,
		11,
		11,
		11,
		11,
		11,
		13,
		13,
		13,
		13,
		13,
		13,
		15,
		15,
		15,
		15,
		15,
		17,
		17,
		17,
		17,
		17
	};

	/// <summary>
	/// Module columns per version, indexed by version minus one; EncodeSymbol stores the chosen
	/// value in Version and also looks the width up here to find alignment columns.
	/// </summary>
	private int[] symbolWidths = new int[]
	{
		43,
		59,
		77,
		99,
		139,
		43,
		59,
		77,
		99,
		139,
		27,
		43,
		59,
		77,
		99,
		139,
		27,
		43,
		59,
		77,
		99,
		139,
		43,
		59,
		77,
		99,
		139,
		43,
		59,
		77,
		99,
		139
	};

	/// <summary>
	/// 64 entries read as 18-bit words for the format area near the top-left corner. Index is
	/// version minus one, plus 32 when the level is High.
	/// </summary>
	private int[] leftFormatInfo = new int[]
	{
		129714,
		124311,
		121821,
		115960,
		112748,
		108361,
		104707,
		99878,
		98062,
		90155,
		89697,
		82244,
		81360,
		74485,
		72895,
		66458,
		61898,
		61167,
		53413,
		53120,
		45844,
		44081,
		37499,
		36190,
		29814,
		27475,
		21785,
		19004,
		13992,
		10637,
		6087,
		2274,
		258919,
		257090,
		250376,
		249133,
		242105,
		241308,
		233686,
		233459,
		227035,
		223742,
		219060,
		215185,
		209925,
		207648,
		202090,
		199247,
		194591,
		190266,
		186736,
		181845,
		178881,
		173540,
		170926,
		165003,
		163235,
		156294,
		154828,
		148457,
		147325,
		139352,
		138770,
		131383
	};

	/// <summary>
	/// The matching 18-bit words for the format area near the bottom-right corner, indexed like
	/// leftFormatInfo.
	/// </summary>
	private int[] rightFormatInfo = new int[]
	{
		133755,
		136542,
		142100,
		144433,
		149669,
		153472,
		158154,
		161519,
		167879,
		168162,
		175784,
		176525,
		183577,
		184892,
		191606,
		193363,
		196867,
		204326,
		204908,
		212809,
		213981,
		220408,
		221874,
		228759,
		230591,
		236442,
		239056,
		244469,
		247393,
		252228,
		255758,
		260139,
		942,
		7307,
		8897,
		15844,
		16752,
		24149,
		24607,
		32570,
		34322,
		39223,
		42877,
		47192,
		50380,
		56297,
		58787,
		64134,
		67798,
		71667,
		76217,
		79516,
		84488,
		87341,
		93031,
		95298,
		101738,
		102991,
		109573,
		111392,
		118708,
		118929,
		126683,
		127486
	};

	/// <summary>
	/// Width of the numeric character-count field per version minus one. Its minimum, 4, is the
	/// baseline BuildBitStreamForMode counts before adding the per-version difference.
	/// </summary>
	private int[] numericCountBits = new int[]
	{
		4,
		5,
		6,
		7,
		7,
		5,
		6,
		7,
		7,
		8,
		5,
		6,
		7,
		7,
		8,
		8,
		5,
		7,
		7,
		8,
		8,
		8,
		7,
		7,
		8,
		8,
		9,
		7,
		8,
		8,
		8,
		9
	};

	/// <summary>
	/// Alphanumeric count-field widths per version minus one; the baseline used in size estimates
	/// is 3.
	/// </summary>
	private int[] alphanumericCountBits = new int[]
	{
		3,
		5,
		5,
		6,
		6,
		5,
		5,
		6,
		6,
		7,
		4,
		5,
		6,
		6,
		7,
		7,
		5,
		6,
		6,
		7,
		7,
		8,
		6,
		7,
		7,
		7,
		8,
		6,
		7,
		7,
		8,
		8
	};

	/// <summary>
	/// Byte count-field widths per version minus one; the baseline used in size estimates is 3.
	/// </summary>
	private int[] byteCountBits = new int[]
	{
		3,
		4,
		5,
		5,
		6,
		4,
		5,
		5,
		6,
		6,
		3,
		5,
		5,
		6,
		6,
		7,
		4,
		5,
		6,
		6,
		7,
		7,
		6,
		6,
		7,
		7,
		7,
		6,
		6,
		7,
		7,
		8
	};

	/// <summary>
	/// Kanji count-field widths per version minus one; the baseline used in size estimates is 2.
	/// </summary>
	private int[] kanjiCountBits = new int[]
	{
		2,
		3,
		4,
		5,
		5,
		3,
		4,
		5,
		5,
		6,
		2,
		4,
		5,
		5,
		6,
		6,
		3,
		5,
		5,
		6,
		6,
		7,
		5,
		5,
		6,
		6,
		7,
		5,
		6,
		6,
		6,
		7
	};

	/// <summary>
	/// Four slots for each of the first five symbolWidths (43, 59, 77, 99, 139), holding the
	/// columns that get alignment patterns; 0 marks an empty slot. Width 59 gives columns 19 and
	/// 39.
	/// </summary>
	private int[] alignmentColumns = new int[]
	{
		21,
		0,
		0,
		0,
		19,
		39,
		0,
		0,
		25,
		51,
		0,
		0,
		23,
		49,
		75,
		0,
		27,
		55,
		83,
		111
	};

	/// <summary>
	/// ECC codewords per block indexed [row, version]. Column 0 is never read, because
	/// GetRawModuleCount throws for version 0 before GetDataCodewordCount indexes this table.
	/// </summary>
	private readonly byte[,] eccCodewordsPerBlock = new byte[,]
	{
		{
			255,
			7,
			9,
			12,
			16,
			24,
			9,
			12,
			18,
			24,
			18,
			8,
			12,
			16,
			24,
			16,
			24,
			9,
			14,
			22,
			16,
			20,
			20,
			18,
			26,
			18,
			24,
			24,
			22,
			16,
			22,
			20,
			20
		},
		{
			255,
			10,
			14,
			22,
			30,
			22,
			14,
			22,
			16,
			22,
			22,
			10,
			20,
			16,
			22,
			30,
			30,
			14,
			28,
			20,
			28,
			26,
			28,
			18,
			24,
			24,
			22,
			26,
			20,
			30,
			28,
			26,
			26
		}
	};

	/// <summary>
	/// Number of blocks indexed [row, version]; GetDataCodewordCount multiplies it by
	/// eccCodewordsPerBlock. Column 0 is never read, for the same reason.
	/// </summary>
	private readonly byte[,] blockCounts = new byte[,]
	{
		{
			255,
			1,
			1,
			1,
			1,
			1,
			1,
			1,
			1,
			1,
			1,
			1,
			1,
			1,
			1,
			1,
			2,
			1,
			1,
			1,
			1,
			1,
			2,
			1,
			1,
			1,
			2,
			2,
			1,
			2,
			2,
			2,
			4
		},
		{
			255,
			1,
			1,
			1,
			1,
			2,
			1,
			1,
			1,
			2,
			3,
			1,
			1,
			1,
			1,
			1,
			3,
			1,
			1,
			2,
			1,
			1,
			2,
			1,
			2,
			2,
			4,
			1,
			1,
			2,
			1,
			4,
			2
		}
	};

	/// <summary>
	/// Raw module counts per version minus one; dividing by 8 gives the total codewords.
	/// FindBestSegments tries versions in ascending order of these values, which are all distinct.
	/// </summary>
	private int[] rawModuleCounts = new int[]
	{
		104,
		171,
		261,
		358,
		545,
		170,
		267,
		393,
		532,
		797,
		122,
		249,
		376,
		538,
		719,
		1062,
		172,
		329,
		486,
		684,
		907,
		1328,
		409,
		596,
		830,
		1095,
		1594,
		489,
		706,
		976,
		1283,
		1860
	};

	public QrVersion GetSelectedVersion()
	{
		return this.selectedVersion;
	}

	/// <summary>
	/// EncodeSymbol copies this into PendingEci. A nonzero value makes that version the one used,
	/// provided its capacity is not below the computed version's capacity; otherwise encoding
	/// throws.
	/// </summary>
	public void SetSelectedVersion(QrVersion version)
	{
		this.selectedVersion = version;
	}

	/// <summary>
	/// Null or empty content is rejected with code 10000 before the base encoder runs.
	/// </summary>
	internal override void Encode()
	{
		if (this.GetContent() == null || this.GetContent().Length == 0)
		{
			throw new PrinterException(10000);
		}
		base.Encode();
		this.DrawModules();
	}

	/// <summary>
	/// EncodeSymbol fills EncodedBits, Version and ModuleCount, so it has to run before DrawMatrix.
	/// </summary>
	protected void DrawModules()
	{
		this.EncodeSymbol();
		this.DrawMatrix();
	}

	/// <summary>
	/// Greedy encoder for a fixed or requested mode. It writes parallel lists of bit widths and
	/// values, where each count field is a slot with width -code and value -1. The slot receives
	/// the character count when its segment closes. It returns the version whose capacity is the
	/// smallest that fits, or Auto with capacity 0 if none fits.
	/// </summary>
	private QrVersion BuildBitStreamForMode(out List<int> lengths, out List<int> values, out int capacity)
	{
		List<int> bitLengths = new List<int>();
		List<int> bitValues = new List<int>();
		int charCount = 0;
		int countIndex = 0;
		int position = 0;
		int tokenCount = this.DataTokens.Length;
		int kanjiCode = 0;
		int lowByte = 0;
		int highByte = 0;
		bool modeChanged;
		// A leading ECI token writes the 3-bit value 7, then a designator whose prefix depends on
		// size. For example, 26 gives a 0 bit and 7 bits, 900 gives 2 in 2 bits and 14 bits, and
		// 20000 gives 6 in 3 bits and 21 bits.
		if (this.DataTokens[position] == -1002)
		{
			bitLengths.Add(3);
			bitValues.Add(7);
			if (this.EciAssignments[position] <= 127)
			{
				bitLengths.Add(1);
				bitValues.Add(0);
				bitLengths.Add(7);
				bitValues.Add(this.EciAssignments[position]);
			}
			else if (this.EciAssignments[position] > 127 && this.EciAssignments[position] <= 16383)
			{
				bitLengths.Add(2);
				bitValues.Add(2);
				bitLengths.Add(14);
				bitValues.Add(this.EciAssignments[position]);
			}
			else
			{
				bitLengths.Add(3);
				bitValues.Add(6);
				bitLengths.Add(21);
				bitValues.Add(this.EciAssignments[position]);
			}
			position++;
		}
		// A -1001 token, checked after the optional ECI, writes the 3-bit value 5 and is consumed
		// without starting a data segment.
		if (this.DataTokens[position] == -1001)
		{
			bitLengths.Add(3);
			bitValues.Add(5);
			position++;
		}
		// In Auto mode the first segment's mode comes from SelectMode, whose choice depends on the
		// LastSegmentIndex state already set.
		if (this.ErrorLog == EncodingMode.Auto)
		{
			this.LastSegmentIndex = this.SelectMode(position);
		}
		else
		{
			// A requested mode is kept only if the first token fits it. Otherwise SelectMode
			// chooses, and ErrorLog is rewritten to the chosen mode, so later checks treat that
			// mode as the requested one.
			modeChanged = false;
			if (this.ErrorLog == EncodingMode.Numeric)
			{
				if (!this.IsDigit(this.DataTokens[position]))
				{
					this.LastSegmentIndex = this.SelectMode(position);
					modeChanged = true;
				}
			}
			else if (this.ErrorLog == EncodingMode.AlphaNumeric)
			{
				if (!this.IsAlphanumericMode(this.DataTokens[position]))
				{
					this.LastSegmentIndex = this.SelectMode(position);
					modeChanged = true;
				}
			}
			else if (this.ErrorLog == EncodingMode.Byte)
			{
				if (this.IsDoubleByte(this.DataTokens[position]))
				{
					this.LastSegmentIndex = this.SelectMode(position);
					modeChanged = true;
				}
			}
			else if (this.ErrorLog == EncodingMode.Kanji && !this.IsDoubleByte(this.DataTokens[position]))
			{
				this.LastSegmentIndex = this.SelectMode(position);
				modeChanged = true;
			}
			if (modeChanged)
			{
				if (this.LastSegmentIndex == 1)
				{
					this.ErrorLog = EncodingMode.AlphaNumeric;
				}
				else if (this.LastSegmentIndex == 3)
				{
					this.ErrorLog = EncodingMode.Byte;
				}
				else if (this.LastSegmentIndex == 4)
				{
					this.ErrorLog = EncodingMode.Kanji;
				}
				else if (this.LastSegmentIndex == 2)
				{
					this.ErrorLog = EncodingMode.Numeric;
				}
			}
		}
		// ErrorLog is tested before LastSegmentIndex, so a requested mode wins. The codes map to
		// 3-bit indicators as follows: alphanumeric 1 to 2, byte 3 to 3, kanji 4 to 4, numeric 2
		// to 1.
		if (this.ErrorLog == EncodingMode.AlphaNumeric || this.LastSegmentIndex == 1)
		{
			this.LastSegmentIndex = 1;
			bitLengths.Add(3);
			bitValues.Add(2);
		}
		else if (this.ErrorLog == EncodingMode.Byte || this.LastSegmentIndex == 3)
		{
			this.LastSegmentIndex = 3;
			bitLengths.Add(3);
			bitValues.Add(3);
		}
		else if (this.ErrorLog == EncodingMode.Kanji || this.LastSegmentIndex == 4)
		{
			this.LastSegmentIndex = 4;
			bitLengths.Add(3);
			bitValues.Add(4);
		}
		else if (this.ErrorLog == EncodingMode.Numeric || this.LastSegmentIndex == 2)
		{
			this.LastSegmentIndex = 2;
			bitLengths.Add(3);
			bitValues.Add(1);
		}
		// Opens the count slot with width -code and value -1; countIndex remembers it so it can be
		// filled when the segment closes.
		bitLengths.Add(-this.LastSegmentIndex);
		bitValues.Add(-1);
		countIndex = bitValues.Count - 1;
		// The mode blocks below are tested in the order 2, 1, 3, 4 within one pass. A switch into
		// a later-tested mode is handled in the same pass; a switch into an earlier one waits for
		// the next pass.
		while (position < tokenCount)
		{
			// An ECI token mid-stream closes the open segment with its count, writes the ECI
			// header, then picks a mode for the following token and opens a new count slot.
			if (this.DataTokens[position] == -1002)
			{
				bitLengths[countIndex] = -this.LastSegmentIndex;
				bitValues[countIndex] = charCount;
				charCount = 0;
				bitLengths.Add(3);
				bitValues.Add(7);
				if (this.EciAssignments[position] <= 127)
				{
					bitLengths.Add(1);
					bitValues.Add(0);
					bitLengths.Add(7);
					bitValues.Add(this.EciAssignments[position]);
				}
				else if (this.EciAssignments[position] > 127 && this.EciAssignments[position] <= 16383)
				{
					bitLengths.Add(2);
					bitValues.Add(2);
					bitLengths.Add(14);
					bitValues.Add(this.EciAssignments[position]);
				}
				else
				{
					bitLengths.Add(3);
					bitValues.Add(6);
					bitLengths.Add(21);
					bitValues.Add(this.EciAssignments[position]);
				}
				position++;
				this.LastSegmentIndex = this.SelectMode(position);
				if (this.LastSegmentIndex == 1)
				{
					bitLengths.Add(3);
					bitValues.Add(2);
				}
				else if (this.LastSegmentIndex == 3)
				{
					bitLengths.Add(3);
					bitValues.Add(3);
				}
				else if (this.LastSegmentIndex == 4)
				{
					bitLengths.Add(3);
					bitValues.Add(4);
				}
				else if (this.LastSegmentIndex == 2)
				{
					bitLengths.Add(3);
					bitValues.Add(1);
				}
				bitLengths.Add(-this.LastSegmentIndex);
				bitValues.Add(-1);
				countIndex = bitValues.Count - 1;
			}
			if (this.LastSegmentIndex == 2)
			{
				if (this.IsDigit(this.DataTokens[position]))
				{
					// Digits are packed three to 10 bits, two to 7 bits and one to 4 bits. The
					// tokens are character codes, so "407" becomes 4*100 + 0*10 + 7 = 407 in 10
					// bits.
					if (position + 1 < tokenCount && this.IsDigit(this.DataTokens[position + 1]))
					{
						if (position + 2 < tokenCount && this.IsDigit(this.DataTokens[position + 2]))
						{
							bitLengths.Add(10);
							bitValues.Add((this.DataTokens[position] - 48) * 100 + (this.DataTokens[position + 1] - 48) * 10 + (this.DataTokens[position + 2] - 48));
							charCount += 3;
							position += 3;
						}
						else
						{
							bitLengths.Add(7);
							bitValues.Add((this.DataTokens[position] - 48) * 10 + (this.DataTokens[position + 1] - 48));
							charCount += 2;
							position += 2;
						}
					}
					else
					{
						bitLengths.Add(4);
						bitValues.Add(this.DataTokens[position] - 48);
						charCount++;
						position++;
					}
				}
				else
				{
					// A non-digit closes the numeric segment, writes -2 with its count into the
					// slot, and opens the segment SelectMode chooses at the same position.
					bitLengths[countIndex] = -2;
					bitValues[countIndex] = charCount;
					charCount = 0;
					this.LastSegmentIndex = this.SelectMode(position);
					if (this.LastSegmentIndex == 1)
					{
						bitLengths.Add(3);
						bitValues.Add(2);
					}
					else if (this.LastSegmentIndex == 3)
					{
						bitLengths.Add(3);
						bitValues.Add(3);
					}
					else if (this.LastSegmentIndex == 4)
					{
						bitLengths.Add(3);
						bitValues.Add(4);
					}
					else if (this.LastSegmentIndex == 2)
					{
						bitLengths.Add(3);
						bitValues.Add(1);
					}
					bitLengths.Add(-this.LastSegmentIndex);
					bitValues.Add(-1);
					countIndex = bitValues.Count - 1;
				}
			}
			// When alphanumeric was requested, the segment continues while tokens stay
			// alphanumeric. Otherwise every character is re-evaluated by SelectMode, which can
			// move to numeric on a long digit run.
			if (this.LastSegmentIndex == 1)
			{
				if (this.ErrorLog == EncodingMode.AlphaNumeric)
				{
					if (!this.IsAlphanumericMode(this.DataTokens[position]))
					{
						this.LastSegmentIndex = this.SelectMode(position);
					}
				}
				else
				{
					this.LastSegmentIndex = this.SelectMode(position);
				}
				if (this.LastSegmentIndex == 1)
				{
					// Two alphanumeric values a and b are packed as a*45 + b in 11 bits, for
					// example 3 and 7 give 142. A lone last character takes 6 bits.
					if (position + 1 < tokenCount && this.IsAlphanumericMode(this.DataTokens[position + 1]))
					{
						bitLengths.Add(11);
						bitValues.Add(this.GetAlphanumericValue(this.DataTokens[position]) * 45 + this.GetAlphanumericValue(this.DataTokens[position + 1]));
						charCount += 2;
						position += 2;
					}
					else
					{
						bitLengths.Add(6);
						bitValues.Add(this.GetAlphanumericValue(this.DataTokens[position]));
						charCount++;
						position++;
					}
				}
				else
				{
					bitLengths[countIndex] = -1;
					bitValues[countIndex] = charCount;
					charCount = 0;
					this.LastSegmentIndex = this.SelectMode(position);
					if (this.LastSegmentIndex == 1)
					{
						bitLengths.Add(3);
						bitValues.Add(2);
					}
					else if (this.LastSegmentIndex == 3)
					{
						bitLengths.Add(3);
						bitValues.Add(3);
					}
					else if (this.LastSegmentIndex == 4)
					{
						bitLengths.Add(3);
						bitValues.Add(4);
					}
					else if (this.LastSegmentIndex == 2)
					{
						bitLengths.Add(3);
						bitValues.Add(1);
					}
					bitLengths.Add(-this.LastSegmentIndex);
					bitValues.Add(-1);
					countIndex = bitValues.Count - 1;
				}
			}
			// Byte mode continues for a requested Byte mode until a double-byte token appears.
			// Otherwise each token is re-evaluated with SelectMode.
			if (this.LastSegmentIndex == 3)
			{
				if (this.ErrorLog == EncodingMode.Byte)
				{
					if (this.IsDoubleByte(this.DataTokens[position]))
					{
						this.LastSegmentIndex = this.SelectMode(position);
					}
				}
				else
				{
					this.LastSegmentIndex = this.SelectMode(position);
				}
				if (this.LastSegmentIndex == 3)
				{
					bitLengths.Add(8);
					// Each byte token is one 8-bit value, and a -1001 token inside a byte segment
					// is written as 29.
					bitValues.Add((this.DataTokens[position] == -1001) ? 29 : this.DataTokens[position]);
					charCount++;
					position++;
				}
				else
				{
					bitLengths[countIndex] = -3;
					bitValues[countIndex] = charCount;
					charCount = 0;
					this.LastSegmentIndex = this.SelectMode(position);
					if (this.LastSegmentIndex == 1)
					{
						bitLengths.Add(3);
						bitValues.Add(2);
					}
					else if (this.LastSegmentIndex == 3)
					{
						bitLengths.Add(3);
						bitValues.Add(3);
					}
					else if (this.LastSegmentIndex == 4)
					{
						bitLengths.Add(3);
						bitValues.Add(4);
					}
					else if (this.LastSegmentIndex == 2)
					{
						bitLengths.Add(3);
						bitValues.Add(1);
					}
					bitLengths.Add(-this.LastSegmentIndex);
					bitValues.Add(-1);
					countIndex = bitValues.Count - 1;
				}
			}
			// Kanji continues for a requested Kanji mode while tokens are double-byte. Otherwise
			// SelectMode decides for each token.
			if (this.LastSegmentIndex == 4)
			{
				if (this.ErrorLog == EncodingMode.Kanji)
				{
					if (!this.IsDoubleByte(this.DataTokens[position]))
					{
						this.LastSegmentIndex = this.SelectMode(position);
					}
				}
				else
				{
					this.LastSegmentIndex = this.SelectMode(position);
				}
				if (this.LastSegmentIndex == 4)
				{
					// Codes from 33088 to 40956 are offset by 33088, others by 49472; the result
					// becomes high byte * 192 + low byte in 13 bits. For example, 40956 gives
					// 7868, high byte 30 and low byte 188, so 30*192 + 188 = 5948.
					kanjiCode = this.DataTokens[position];
					if (kanjiCode >= 33088 && kanjiCode <= 40956)
					{
						kanjiCode -= 33088;
					}
					else
					{
						kanjiCode -= 49472;
					}
					lowByte = kanjiCode & 255;
					highByte = kanjiCode >> 8;
					bitLengths.Add(13);
					bitValues.Add(highByte * 192 + lowByte);
					charCount++;
					position++;
				}
				else
				{
					bitLengths[countIndex] = -4;
					bitValues[countIndex] = charCount;
					charCount = 0;
					this.LastSegmentIndex = this.SelectMode(position);
					if (this.LastSegmentIndex == 1)
					{
						bitLengths.Add(3);
						bitValues.Add(2);
					}
					else if (this.LastSegmentIndex == 3)
					{
						bitLengths.Add(3);
						bitValues.Add(3);
					}
					else if (this.LastSegmentIndex == 4)
					{
						bitLengths.Add(3);
						bitValues.Add(4);
					}
					else if (this.LastSegmentIndex == 2)
					{
						bitLengths.Add(3);
						bitValues.Add(1);
					}
					bitLengths.Add(-this.LastSegmentIndex);
					bitValues.Add(-1);
					countIndex = bitValues.Count - 1;
				}
			}
		}
		// The last open segment is never closed inside the loop, so its count is stored here; its
		// width slot still holds -code.
		bitValues[countIndex] = charCount;
		// Estimates the stream size using the smallest count widths: 4 for numeric, 3 for
		// alphanumeric and byte, and 2 for kanji. Each version then adds its own difference per
		// segment.
		int totalBits = 0;
		int numericSegments = 0;
		int alphanumericSegments = 0;
		int byteSegments = 0;
		int kanjiSegments = 0;
		for (int i = 0; i < bitLengths.Count; i++)
		{
			if (bitLengths[i] < 0)
			{
				if (bitLengths[i] == -2)
				{
					totalBits += 4;
					numericSegments++;
				}
				else if (bitLengths[i] == -1)
				{
					totalBits += 3;
					alphanumericSegments++;
				}
				else if (bitLengths[i] == -3)
				{
					totalBits += 3;
					byteSegments++;
				}
				else if (bitLengths[i] == -4)
				{
					totalBits += 2;
					kanjiSegments++;
				}
			}
			else
			{
				totalBits += bitLengths[i];
			}
		}
		QrVersion result = QrVersion.Auto;
		// High selects row 1 of dataBitCapacity; every other level selects row 0.
		int level = (this.ErrorCorrection == QrErrorCorrectionLevel.High) ? 1 : 0;
		int extraBits = 0;
		int bestCapacity = 0;
		for (int version = 32; version >= 1; version--)
		{
			// extraBits is the count-width growth over the baseline for this version. One numeric
			// segment at version 6 adds numericCountBits[5] - 4 = 1 bit.
			extraBits = numericSegments * (this.numericCountBits[version - 1] - 4) + alphanumericSegments * (this.alphanumericCountBits[version - 1] - 3) + byteSegments * (this.byteCountBits[version - 1] - 3) + kanjiSegments * (this.kanjiCountBits[version - 1] - 2);
			// The search keeps the smallest capacity that fits, not the lowest version number. It
			// scans from 32 down and uses a strict comparison, so equal capacities keep the higher
			// version. For 90 bits in row 0, versions 17, 6 and 2 all hold 96, and 17 is kept.
			if (dataBitCapacity[level, version] >= totalBits + extraBits)
			{
				if (bestCapacity == 0)
				{
					bestCapacity = dataBitCapacity[level, version];
					result = (QrVersion)version;
				}
				else if (dataBitCapacity[level, version] < bestCapacity)
				{
					bestCapacity = dataBitCapacity[level, version];
					result = (QrVersion)version;
				}
			}
		}
		lengths = bitLengths;
		values = bitValues;
		capacity = bestCapacity;
		return result;
	}

	/// <summary>
	/// Builds the lists from the segments of FindBestSegments, which also fixes the version. If
	/// that search reports -1, empty lists and Auto are returned; the search's own exceptions
	/// propagate to EncodeSymbol.
	/// </summary>
	private QrVersion BuildBitStreamAuto(out List<int> lengths, out List<int> values, out int capacity)
	{
		int bestVersion = -1;
		List<EncodingSegment> segments = this.FindBestSegments(this.DataTokens, (int)this.ErrorCorrection, out bestVersion);
		if (bestVersion == -1)
		{
			lengths = new List<int>();
			values = new List<int>();
			capacity = 0;
			return QrVersion.Auto;
		}
		QrVersion result = (QrVersion)bestVersion;
		List<int> bitLengths = new List<int>();
		List<int> bitValues = new List<int>();
		int charCount = 0;
		int countIndex = 0;
		int position = 0;
		int kanjiCode = 0;
		int lowByte = 0;
		int highByte = 0;
		// Cleared so an ECI before any data segment does not try to close a count slot that does
		// not exist.
		this.LastSegmentIndex = 0;
		foreach (EncodingSegment segment in segments)
		{
			// An ECI segment closes any open count, then writes the same 3-bit 7 header and
			// size-dependent designator as the greedy path. position advances past the ECI token.
			if (segment.GetMode() == CharacterMode.EciVersioned)
			{
				if (this.LastSegmentIndex > 0)
				{
					bitLengths[countIndex] = -this.LastSegmentIndex;
					bitValues[countIndex] = charCount;
					charCount = 0;
				}
				bitLengths.Add(3);
				bitValues.Add(7);
				if (this.EciAssignments[position] <= 127)
				{
					bitLengths.Add(1);
					bitValues.Add(0);
					bitLengths.Add(7);
					bitValues.Add(this.EciAssignments[position]);
				}
				else if (this.EciAssignments[position] > 127 && this.EciAssignments[position] <= 16383)
				{
					bitLengths.Add(2);
					bitValues.Add(2);
					bitLengths.Add(14);
					bitValues.Add(this.EciAssignments[position]);
				}
				else
				{
					bitLengths.Add(3);
					bitValues.Add(6);
					bitLengths.Add(21);
					bitValues.Add(this.EciAssignments[position]);
				}
				position++;
			}
			else if (segment.GetMode() == CharacterMode.StructuredAppendVersioned)
			{
				bitLengths.Add(3);
				bitValues.Add(5);
				position++;
			}
			else
			{
				// Writes the 3-bit indicator for the segment's mode, then opens its count slot.
				// Tokens are consumed by segment length, with no per-token class checks.
				if (segment.GetMode() == CharacterMode.AlphanumericVersioned)
				{
					this.LastSegmentIndex = 1;
					bitLengths.Add(3);
					bitValues.Add(2);
				}
				else if (segment.GetMode() == CharacterMode.NumericVersioned)
				{
					this.LastSegmentIndex = 2;
					bitLengths.Add(3);
					bitValues.Add(1);
				}
				else if (segment.GetMode() == CharacterMode.ByteVersioned)
				{
					this.LastSegmentIndex = 3;
					bitLengths.Add(3);
					bitValues.Add(3);
				}
				else if (segment.GetMode() == CharacterMode.KanjiVersioned)
				{
					this.LastSegmentIndex = 4;
					bitLengths.Add(3);
					bitValues.Add(4);
				}
				bitLengths.Add(-this.LastSegmentIndex);
				bitValues.Add(-1);
				countIndex = bitValues.Count - 1;
				int segmentLength = segment.GetLength();
				for (int i = 0; i < segmentLength; i++)
				{
					// Digits are grouped by the remaining segment length. A 5-digit segment gives
					// one 10-bit group and one 7-bit group.
					if (this.LastSegmentIndex == 2)
					{
						if (i + 1 < segmentLength)
						{
							if (i + 2 < segmentLength)
							{
								bitLengths.Add(10);
								bitValues.Add((this.DataTokens[position] - 48) * 100 + (this.DataTokens[position + 1] - 48) * 10 + (this.DataTokens[position + 2] - 48));
								charCount += 3;
								position += 3;
								i += 2;
							}
							else
							{
								bitLengths.Add(7);
								bitValues.Add((this.DataTokens[position] - 48) * 10 + (this.DataTokens[position + 1] - 48));
								charCount += 2;
								position += 2;
								i++;
							}
						}
						else
						{
							bitLengths.Add(4);
							bitValues.Add(this.DataTokens[position] - 48);
							charCount++;
							position++;
						}
					}
					else if (this.LastSegmentIndex == 1)
					{
						if (i + 1 < segmentLength)
						{
							bitLengths.Add(11);
							bitValues.Add(this.GetAlphanumericValue(this.DataTokens[position]) * 45 + this.GetAlphanumericValue(this.DataTokens[position + 1]));
							charCount += 2;
							position += 2;
							i++;
						}
						else
						{
							bitLengths.Add(6);
							bitValues.Add(this.GetAlphanumericValue(this.DataTokens[position]));
							charCount++;
							position++;
						}
					}
					else if (this.LastSegmentIndex == 3)
					{
						bitLengths.Add(8);
						bitValues.Add((this.DataTokens[position] == -1001) ? 29 : this.DataTokens[position]);
						charCount++;
						position++;
					}
					else if (this.LastSegmentIndex == 4)
					{
						kanjiCode = this.DataTokens[position];
						if (kanjiCode >= 33088 && kanjiCode <= 40956)
						{
							kanjiCode -= 33088;
						}
						else
						{
							kanjiCode -= 49472;
						}
						lowByte = kanjiCode & 255;
						highByte = kanjiCode >> 8;
						bitLengths.Add(13);
						bitValues.Add(highByte * 192 + lowByte);
						charCount++;
						position++;
					}
				}
				// Each data segment is closed as it ends, so the slot holds -code and the real
				// character count.
				bitLengths[countIndex] = -this.LastSegmentIndex;
				bitValues[countIndex] = charCount;
				charCount = 0;
			}
		}
		lengths = bitLengths;
		values = bitValues;
		// The capacity returned here is recomputed by EncodeSymbol from the final version and
		// level.
		capacity = dataBitCapacity[(int)this.ErrorCorrection, (int)result];
		return result;
	}

	/// <summary>
	/// Runs the whole pipeline: tokenize, build the bit stream, settle the version, resolve count
	/// widths, pad to capacity, add Reed-Solomon ECC per block, interleave, and lay out the grid.
	/// Placing data before masking, and masking before writing format bits, keeps the mask off the
	/// format cells.
	/// </summary>
	private void EncodeSymbol()
	{
		// PendingEci keeps the requested version as an int; 0 lets the computed version stand.
		this.PendingEci = (int)this.selectedVersion;
		this.ParseTokens(this.GetContent());
		if (this.DataTokens == null)
		{
			throw new PrinterException(10000);
		}
		List<int> lengths = new List<int>();
		List<int> values = new List<int>();
		int capacity = 0;
		// Level index for every table below: 1 for High, 0 otherwise.
		int level = (this.ErrorCorrection == QrErrorCorrectionLevel.High) ? 1 : 0;
		// Any exception from the automatic search, and an Auto result, both surface as
		// PrinterException 15000.
		if (this.ErrorLog == EncodingMode.Auto)
		{
			QrVersion autoVersion = QrVersion.Auto;
			try
			{
				autoVersion = this.BuildBitStreamAuto(out lengths, out values, out capacity);
			}
			catch (Exception)
			{
				throw new PrinterException(15000);
			}
			if (autoVersion == QrVersion.Auto)
			{
				throw new PrinterException(15000);
			}
			if (this.PendingEci == 0)
			{
				this.selectedVersion = autoVersion;
			}
			else
			{
				// A requested version is used only if its capacity is at least that of the
				// computed version.
				if (dataBitCapacity[level, (int)autoVersion] > dataBitCapacity[level, this.PendingEci])
				{
					throw new PrinterException(15000);
				}
				this.selectedVersion = (QrVersion)this.PendingEci;
			}
		}
		else
		{
			this.selectedVersion = this.BuildBitStreamForMode(out lengths, out values, out capacity);
			if (this.PendingEci > 0)
			{
				if (dataBitCapacity[level, this.PendingEci] >= dataBitCapacity[level, (int)this.selectedVersion])
				{
					this.selectedVersion = (QrVersion)this.PendingEci;
				}
				else
				{
					throw new PrinterException(15000);
				}
			}
		}
		// Capacity comes from the final version, since the requested version can be larger than
		// the computed one.
		capacity = dataBitCapacity[level, (int)this.selectedVersion];
		this.GetProperties().Add(StringTable.bad(1869653753), this.selectedVersion);
		int version = (int)this.selectedVersion;
		// Replaces each negative count slot with the count width for the final version, via
		// GetCountBits with the same mode code.
		for (int i = 0; i < lengths.Count; i++)
		{
			if (lengths[i] < 0)
			{
				if (lengths[i] == -2)
				{
					lengths[i] = this.GetCountBits(version, 2);
				}
				else if (lengths[i] == -1)
				{
					lengths[i] = this.GetCountBits(version, 1);
				}
				else if (lengths[i] == -3)
				{
					lengths[i] = this.GetCountBits(version, 3);
				}
				else if (lengths[i] == -4)
				{
					lengths[i] = this.GetCountBits(version, 4);
				}
			}
		}
		// Each value is written in binary at its width; the concatenation is the unpadded data
		// stream.
		StringBuilder bits = new StringBuilder();
		for (int i = 0; i < lengths.Count; i++)
		{
			bits.Append(this.ToPaddedBinary(values[i], lengths[i]));
		}
		// If there is room, a fixed string is appended: directly when at least 3 bits remain,
		// otherwise left-padded with '0' to the remaining width.
		if (capacity > bits.Length)
		{
			if (capacity - bits.Length >= 3)
			{
				bits.Append(StringTable.bad(1869674642));
			}
			else if (capacity - bits.Length < 3)
			{
				bits.Append(StringTable.bad(1869670410).PadLeft(capacity - bits.Length, '0'));
			}
		}
		// Zero bits bring the stream to a whole number of bytes, e.g. 43 bits get 5 more to make
		// 48.
		int remainder = bits.Length % 8;
		if (remainder > 0)
		{
			bits.Append(StringTable.bad(1869670410).PadLeft(8 - remainder, '0'));
		}
		string bitString = bits.ToString();
		// Each 8-bit chunk becomes one data codeword in TokenBuffer.
		for (int i = 0; i < bitString.Length; i += 8)
		{
			this.TokenBuffer.Add(Convert.ToInt32(bitString.Substring(i, 8), 2));
		}
		// Missing data codewords are filled with 236 and 17 alternately, starting with 236; three
		// missing give 236, 17, 236.
		int dataCodewords = capacity / 8;
		if (this.TokenBuffer.Count < dataCodewords)
		{
			byte firstPad = 236;
			byte secondPad = 17;
			int padCount = dataCodewords - this.TokenBuffer.Count;
			bool useFirstPad = true;
			for (int i = 0; i < padCount; i++)
			{
				if (useFirstPad)
				{
					this.TokenBuffer.Add((int)firstPad);
				}
				else
				{
					this.TokenBuffer.Add((int)secondPad);
				}
				useFirstPad = !useFirstPad;
			}
		}
		int totalCodewords = totalCodewordCounts[version - 1];
		ReedSolomonEncoder encoder = new ReedSolomonEncoder();
		encoder.InitTables(285);
		// A row with one triple is a single group; a row with two triples gives a second group.
		int[] layout = blockLayout[(version - 1) * 2 + level];
		int groupCount = layout.Length / 3;
		int dataLength = 0;
		int eccLength = 0;
		int[] block = null;
		int blocksInGroup = 0;
		int offset = 0;
		int[] codewords = this.TokenBuffer.ToArray();
		// Rows hold every block; the data width uses the second group's per-block size when there
		// are two groups. Cells start at -1 so shorter blocks leave marked gaps that interleaving
		// skips.
		int blockCount = (groupCount > 1) ? (layout[0] + layout[3]) : layout[0];
		int[,] dataBlocks = new int[blockCount, (groupCount > 1) ? layout[4] : layout[1]];
		int[,] eccBlocks = new int[blockCount, layout[2]];
		for (int i = 0; i < blockCount; i++)
		{
			for (int j = 0; j < dataBlocks.GetLength(1); j++)
			{
				dataBlocks[i, j] = -1;
			}
			for (int j = 0; j < eccBlocks.GetLength(1); j++)
			{
				eccBlocks[i, j] = -1;
			}
		}
		int blockIndex = 0;
		// Each block takes the next dataLength codewords in order. The generator is rebuilt for
		// its ECC length, and Encode writes the ECC after the data inside the same array.
		for (int group = 0; group < groupCount; group++)
		{
			blocksInGroup = layout[group * 3];
			for (int n = 0; n < blocksInGroup; n++)
			{
				dataLength = layout[group * 3 + 1];
				eccLength = layout[group * 3 + 2];
				block = new int[dataLength + eccLength];
				Array.Copy(codewords, offset, block, 0, dataLength);
				offset += dataLength;
				encoder.BuildGenerator(eccLength, 0);
				encoder.Encode(ref block, dataLength);
				for (int k = 0; k < dataLength; k++)
				{
					dataBlocks[blockIndex, k] = block[k];
				}
				for (int k = 0; k < eccLength; k++)
				{
					eccBlocks[blockIndex, k] = block[dataLength + k];
				}
				blockIndex++;
			}
		}
		// Data codewords are read column by column across blocks, then ECC codewords the same way,
		// skipping -1 cells. For blocks of 8 and 9 data codewords the order is d0[0], d1[0], ...,
		// d0[7], d1[7], d1[8].
		this.FormatBits = new int[totalCodewords];
		int index = 0;
		for (int col = 0; col < dataBlocks.GetLength(1); col++)
		{
			for (int row = 0; row < blockCount; row++)
			{
				if (dataBlocks[row, col] > -1)
				{
					this.FormatBits[index] = dataBlocks[row, col];
					index++;
				}
			}
		}
		for (int col = 0; col < eccBlocks.GetLength(1); col++)
		{
			for (int row = 0; row < blockCount; row++)
			{
				if (eccBlocks[row, col] > -1)
				{
					this.FormatBits[index] = eccBlocks[row, col];
					index++;
				}
			}
		}
		// Version holds the width and ModuleCount the height. The grid is row-major, so cell (row,
		// col) is at row * width + col.
		this.Version = this.symbolWidths[version - 1];
		this.ModuleCount = this.symbolHeights[version - 1];
		int width = this.Version;
		int height = this.ModuleCount;
		this.EncodedBits = new int[this.Version * this.ModuleCount];
		// The top and bottom rows alternate 17 and 16 by column parity, and the left and right
		// columns do the same by row parity; corner cells end up with the column values' parity.
		for (int col = 0; col < width; col++)
		{
			if (col % 2 != 0)
			{
				this.EncodedBits[col] = 16;
				this.EncodedBits[(height - 1) * width + col] = 16;
			}
			else
			{
				this.EncodedBits[col] = 17;
				this.EncodedBits[(height - 1) * width + col] = 17;
			}
		}
		for (int row = 0; row < height; row++)
		{
			if (row % 2 != 0)
			{
				this.EncodedBits[row * width] = 16;
				this.EncodedBits[row * width + (width - 1)] = 16;
			}
			else
			{
				this.EncodedBits[row * width] = 17;
				this.EncodedBits[row * width + (width - 1)] = 17;
			}
		}
		// A 5x5 block in the bottom-right corner is set from subFinder: bit (16 >> i) of entry j
		// gives 3 when set and 2 otherwise, at row height-5+i and column width-5+j.
		this.DrawFinderPattern(ref this.EncodedBits, width, 0, 0);
		byte[] subFinder = new byte[] { 31, 17, 21, 17, 31 };
		for (int i = 0; i < 5; i++)
		{
			for (int j = 0; j < 5; j++)
			{
				if ((subFinder[j] & (16 >> i)) != 0)
				{
					this.EncodedBits[(height - 5) * width + width * i + (width - 5) + j] = 3;
				}
				else
				{
					this.EncodedBits[(height - 5) * width + width * i + (width - 5) + j] = 2;
				}
			}
		}
		// Fixed cells beside the bottom-left and top-right corners are set after the edge
		// patterns, overwriting their timing values.
		this.EncodedBits[(height - 2) * width] = 3;
		this.EncodedBits[(height - 2) * width + 1] = 2;
		this.EncodedBits[(height - 1) * width + 1] = 3;
		this.EncodedBits[width - 2] = 3;
		this.EncodedBits[width * 2 - 2] = 2;
		this.EncodedBits[width * 2 - 1] = 3;
		int widthIndex = 0;
		int column = 0;
		// Widths over 27 look up their index among the first five widths and draw each nonzero
		// alignment column. The column alternates 4 and 5 by row, and the cells either side in
		// rows 1, 2, height-3 and height-2 are set to 5.
		if (width > 27)
		{
			for (int i = 0; i < 5; i++)
			{
				if (width == this.symbolWidths[i])
				{
					widthIndex = i;
				}
			}
			for (int i = 0; i < 4; i++)
			{
				column = this.alignmentColumns[widthIndex * 4 + i];
				if (column != 0)
				{
					for (int row = 0; row < height; row++)
					{
						if (row % 2 != 0)
						{
							this.EncodedBits[row * width + column] = 4;
						}
						else
						{
							this.EncodedBits[row * width + column] = 5;
						}
					}
					this.EncodedBits[width + column - 1] = 5;
					this.EncodedBits[width * 2 + column - 1] = 5;
					this.EncodedBits[width + column + 1] = 5;
					this.EncodedBits[width * 2 + column + 1] = 5;
					this.EncodedBits[width * (height - 3) + column - 1] = 5;
					this.EncodedBits[width * (height - 2) + column - 1] = 5;
					this.EncodedBits[width * (height - 3) + column + 1] = 5;
					this.EncodedBits[width * (height - 2) + column + 1] = 5;
				}
			}
		}
		// Column 7 of the top seven rows is set to 8, and row 7 of the first eight columns too
		// when there are more than seven rows.
		for (int i = 0; i < 7; i++)
		{
			this.EncodedBits[i * width + 7] = 8;
		}
		if (height > 7)
		{
			for (int i = 0; i < 8; i++)
			{
				this.EncodedBits[7 * width + i] = 8;
			}
		}
		// Reserves the two format areas with 64 so that data placement, which fills only cells
		// still 0, and masking, which touches only 0 and 1, both skip them: a 5x3 block at rows
		// 1-5, columns 8-10, the mirror block at the bottom right, and three extra cells each.
		for (int i = 0; i < 5; i++)
		{
			for (int j = 0; j < 3; j++)
			{
				this.EncodedBits[width * (i + 1) + j + 8] = 64;
				this.EncodedBits[width * (height - 6) + width * i + j + (width - 8)] = 64;
			}
		}
		this.EncodedBits[width + 11] = 64;
		this.EncodedBits[width * 2 + 11] = 64;
		this.EncodedBits[width * 3 + 11] = 64;
		this.EncodedBits[width * (height - 6) + (width - 5)] = 64;
		this.EncodedBits[width * (height - 6) + (width - 4)] = 64;
		this.EncodedBits[width * (height - 6) + (width - 3)] = 64;
		// Places codeword bits in two-column strips from the right edge, starting at the bottom
		// row and going up. The right cell of each pair is filled before the left, and only cells
		// still 0 are filled.
		string codewordBits = this.GetCodewordBits();
		int bitIndex = 0;
		int upward = 1;
		int columnPair = 0;
		int bitCount = totalCodewordCounts[version - 1] * 8;
		int currentRow = height - 1;
		while (bitIndex < bitCount)
		{
			int currentCol = width - 2 - columnPair * 2;
			if (currentCol < 6 && height == width)
			{
				currentCol--;
			}
			if (this.EncodedBits[currentRow * width + (currentCol + 1)] == 0)
			{
				this.EncodedBits[currentRow * width + (currentCol + 1)] = this.ParseBit(codewordBits[bitIndex]);
				bitIndex++;
			}
			if (bitIndex < bitCount && this.EncodedBits[currentRow * width + currentCol] == 0)
			{
				this.EncodedBits[currentRow * width + currentCol] = this.ParseBit(codewordBits[bitIndex]);
				bitIndex++;
			}
			if (upward != 0)
			{
				currentRow--;
			}
			else
			{
				currentRow++;
			}
			// Leaving the top or bottom moves to the next strip to the left and reverses
			// direction, so the path snakes across the grid.
			if (currentRow == -1)
			{
				columnPair++;
				currentRow = 0;
				upward = 0;
			}
			if (currentRow == height)
			{
				columnPair++;
				currentRow = height - 1;
				upward = 1;
			}
		}
		// Flips data cells where (row / 2 + col / 3) is even, e.g. row 0 col 0 flips and row 0 col
		// 3 does not. Pattern cells carry values of 2 or more and are untouched.
		for (int row = 0; row < height; row++)
		{
			for (int col = 0; col < width; col++)
			{
				if (this.EncodedBits[row * width + col] == 1 || this.EncodedBits[row * width + col] == 0)
				{
					if ((row / 2 + col / 3) % 2 == 0)
					{
						if (this.EncodedBits[row * width + col] == 1)
						{
							this.EncodedBits[row * width + col] = 0;
						}
						else
						{
							this.EncodedBits[row * width + col] = 1;
						}
					}
				}
			}
		}
		// High level moves the format lookup into the second half of each 64-entry table.
		if (level == 1)
		{
			version += 32;
		}
		int leftFormat = this.leftFormatInfo[version - 1];
		int rightFormat = this.rightFormatInfo[version - 1];
		// Bit j*5 + i of each word goes to row i+1, column 8+j of its area, so bit 7 lands at row
		// 3, column 9. This overwrites the 64 markers after masking.
		for (int i = 0; i < 5; i++)
		{
			for (int j = 0; j < 3; j++)
			{
				this.EncodedBits[width * (i + 1) + j + 8] = (leftFormat >> (j * 5 + i)) & 1;
				this.EncodedBits[width * (height - 6) + width * i + j + (width - 8)] = (rightFormat >> (j * 5 + i)) & 1;
			}
		}
		// Bits 15 to 17 go to the three extra reserved cells, one per row for the left word and
		// one per column for the right word.
		this.EncodedBits[width + 11] = (leftFormat >> 15) & 1;
		this.EncodedBits[width * 2 + 11] = (leftFormat >> 16) & 1;
		this.EncodedBits[width * 3 + 11] = (leftFormat >> 17) & 1;
		this.EncodedBits[width * (height - 6) + (width - 5)] = (rightFormat >> 15) & 1;
		this.EncodedBits[width * (height - 6) + (width - 4)] = (rightFormat >> 16) & 1;
		this.EncodedBits[width * (height - 6) + (width - 3)] = (rightFormat >> 17) & 1;
	}

	/// <summary>
	/// Turns FormatBits, the interleaved codewords, into one bit string with 8 characters per
	/// codeword for placement.
	/// </summary>
	private string GetCodewordBits()
	{
		StringBuilder stringBuilder = new StringBuilder();
		int count = this.FormatBits.Length;
		for (int i = 0; i < count; i++)
		{
			stringBuilder.Append(this.ToPaddedBinary(this.FormatBits[i], 8));
		}
		return stringBuilder.ToString();
	}

	/// <summary>
	/// Returns -1 for a version below 1. Otherwise mode 2 selects numeric, 1 alphanumeric, 3 byte,
	/// and any other code kanji.
	/// </summary>
	private int GetCountBits(int version, int mode)
	{
		if (version < 1)
		{
			return -1;
		}
		if (mode != 2)
		{
			if (mode == 1)
			{
				return this.alphanumericCountBits[version - 1];
			}
			if (mode == 3)
			{
				return this.byteCountBits[version - 1];
			}
			return this.kanjiCountBits[version - 1];
		}
		return this.numericCountBits[version - 1];
	}

	/// <summary>
	/// Chooses the segment mode code for the token at index, based on the mode in LastSegmentIndex.
	/// Codes are 1 alphanumeric, 2 numeric, 3 byte, 4 kanji.
	/// </summary>
	private int SelectMode(int index)
	{
		int token = this.DataTokens[index];
		// With no current mode, token classes are tested in order: special byte, then double-byte,
		// then alphanumeric symbol. Anything else falls to numeric.
		if (this.LastSegmentIndex == -1)
		{
			if (this.IsSpecialByte(token))
			{
				return 3;
			}
			if (this.IsDoubleByte(token))
			{
				return 4;
			}
			if (this.IsAlphanumericSymbol(token))
			{
				return 1;
			}
			return 2;
		}
		else
		{
			// From byte, the mode switches to kanji on a double-byte token, to alphanumeric for a
			// run of 11 alphanumeric symbols, or to numeric for 6 digits; otherwise it stays byte.
			if (this.LastSegmentIndex == 3)
			{
				if (this.IsDoubleByte(token))
				{
					return 4;
				}
				if (this.HasAlphanumericRun(index))
				{
					return 1;
				}
				if (this.HasNumericRunAfterByte(index))
				{
					return 2;
				}
				return 3;
			}
			else
			{
				// From alphanumeric, only a run of 13 digits switches to numeric, so shorter digit
				// runs stay in the alphanumeric segment.
				if (this.LastSegmentIndex == 1)
				{
					if (this.IsDoubleByte(token))
					{
						return 4;
					}
					if (this.IsSpecialByte(token))
					{
						return 3;
					}
					if (this.HasNumericRunAfterAlphanumeric(index))
					{
						return 2;
					}
					return 1;
				}
				else
				{
					// From kanji, any token that is not special, alphanumeric, -1001 or a digit
					// falls back to byte.
					if (this.LastSegmentIndex == 4)
					{
						if (this.IsSpecialByte(token))
						{
							return 3;
						}
						if (this.IsAlphanumericSymbol(token) || token == -1001)
						{
							return 1;
						}
						if (this.IsDigit(token))
						{
							return 2;
						}
						return 3;
					}
					else
					{
						// From numeric or any other state, the classes are tested in the order
						// double-byte, special byte, then alphanumeric or -1001. Anything left
						// stays numeric.
						if (this.IsDoubleByte(token))
						{
							return 4;
						}
						if (this.IsSpecialByte(token))
						{
							return 3;
						}
						if (this.IsAlphanumericSymbol(token) || token == -1001)
						{
							return 1;
						}
						return 2;
					}
				}
			}
		}
	}

	/// <summary>
	/// Counts alphanumeric symbols from start, stopping at 11, so the result is true only for a run
	/// of at least 11.
	/// </summary>
	private bool HasAlphanumericRun(int start)
	{
		int count = 0;
		int length = this.DataTokens.Length;
		int i = start;
		while (i < length && count < 11 && this.IsAlphanumericSymbol(this.DataTokens[i]))
		{
			count++;
			i++;
		}
		return count >= 11;
	}

	private bool HasNumericRunAfterByte(int start)
	{
		return this.HasNumericRun(start, 6);
	}

	private bool HasNumericRunAfterAlphanumeric(int start)
	{
		return this.HasNumericRun(start, 13);
	}

	/// <summary>
	/// Counts digits from start until minimum is reached or a non-digit appears. With minimum 6,
	/// "12345A" counts 5 and returns false.
	/// </summary>
	private bool HasNumericRun(int start, int minimum)
	{
		int count = 0;
		int length = this.DataTokens.Length;
		int i = start;
		while (i < length)
		{
			if (count >= minimum || !this.IsDigit(this.DataTokens[i]))
			{
				break;
			}
			count++;
			i++;
		}
		return count >= minimum;
	}

	/// <summary>
	/// Versions outside 1 to 32 throw ArgumentOutOfRangeException.
	/// </summary>
	private int GetRawModuleCount(int version)
	{
		if (version < 1 || version > 32)
		{
			throw new ArgumentOutOfRangeException(StringTable.bad(1869653934));
		}
		return this.rawModuleCounts[version - 1];
	}

	/// <summary>
	/// errorCorrection 1 selects row 0 and any other value row 1. Version 1 in row 0 gives 104 / 8
	/// - 7 * 1 = 6 codewords, the 48 bits in dataBitCapacity.
	/// </summary>
	private int GetDataCodewordCount(int version, int errorCorrection)
	{
		int level = (errorCorrection != 1) ? 1 : 0;
		return this.GetRawModuleCount(version) / 8 - (int)(this.eccCodewordsPerBlock[level, version] * this.blockCounts[level, version]);
	}

	/// <summary>
	/// Bits for an ECI designator: 8 up to 127, 16 up to 16383, 24 above.
	/// </summary>
	private int GetEciBits(int value)
	{
		if (value <= 127)
		{
			return 8;
		}
		if (value > 16383)
		{
			return 24;
		}
		return 16;
	}

	/// <summary>
	/// Tries versions from fewest raw modules upward and returns the first whose best segmentation
	/// fits its data codewords. The version found is reported through version.
	/// </summary>
	internal List<EncodingSegment> FindBestSegments(int[] tokens, int errorCorrection, out int version)
	{
		version = -1;
		// Sorts a copy of the module counts ascending with pairwise swaps.
		int[] order = (int[])this.rawModuleCounts.Clone();
		for (int i = 0; i < order.Length - 1; i++)
		{
			for (int j = i + 1; j < order.Length; j++)
			{
				if (order[i] > order[j])
				{
					int swap = order[i];
					order[i] = order[j];
					order[j] = swap;
				}
			}
		}
		// Maps each sorted count back to its version number, so the order starts 1, 11, 6, 2, 17.
		for (int i = 0; i < order.Length; i++)
		{
			for (int j = 0; j < this.rawModuleCounts.Length; j++)
			{
				if (order[i] == this.rawModuleCounts[j])
				{
					order[i] = j + 1;
					break;
				}
			}
		}
		List<EncodingSegment> result = null;
		// Segments are recomputed for each candidate because count-field widths, and so the best
		// mode split, depend on the version.
		for (int i = 0; i < order.Length; i++)
		{
			int candidate = order[i];
			CharacterMode[] modes = this.ComputeModes(tokens, candidate);
			result = this.SplitSegments(tokens, modes);
			int availableBits = this.GetDataCodewordCount(candidate, errorCorrection) * 8;
			int usedBits = EncodingSegment.GetTotalBits(result, candidate);
			// A value of -1 from GetTotalBits means the segments cannot be encoded at this version,
			// and the search moves on to the next size up.
			if (usedBits != -1 && usedBits <= availableBits)
			{
				version = candidate;
				return result;
			}
			// Once the version reaches 32 the search stops and throws. The message includes the
			// bit counts only when GetTotalBits could size the segments.
			if (candidate >= 32)
			{
				// The message is built from string-table fragments around the used and available
				// bit counts.
				string text = StringTable.bad(1869653896);
				if (usedBits != -1)
				{
					text = StringTable.bad(1869653879) + usedBits.ToString() + StringTable.bad(1869653726) + availableBits.ToString() + StringTable.bad(1869653824);
				}
				throw new Exception(text);
			}
		}
		throw new Exception();
	}

	/// <summary>
	/// Finds the cheapest mode for each token by dynamic programming over six modes. Costs are kept
	/// in sixths of a bit, so fractional per-character costs add exactly. The mode sequence is then
	/// recovered by walking back from the cheapest final state.
	/// </summary>
	private CharacterMode[] ComputeModes(int[] tokens, int version)
	{
		CharacterMode[] modes = new CharacterMode[]
		{
			CharacterMode.ByteVersioned,
			CharacterMode.AlphanumericVersioned,
			CharacterMode.NumericVersioned,
			CharacterMode.KanjiVersioned,
			CharacterMode.EciVersioned,
			CharacterMode.StructuredAppendVersioned
		};
		int modeCount = modes.Length;
		int[] headerCosts = new int[modeCount];
		for (int i = 0; i < modeCount; i++)
		{
			// A mode switch costs its 3-bit indicator plus the count width for this version, times
			// 6.
			headerCosts[i] = (3 + modes[i].GetCharCountBits(version)) * 6;
		}
		CharacterMode[,] previousModes = new CharacterMode[tokens.Length, modeCount];
		int[] costs = (int[])headerCosts.Clone();
		for (int j = 0; j < tokens.Length; j++)
		{
			int token = tokens[j];
			int[] nextCosts = new int[modeCount];
			// Per-token costs in sixths are 48 for byte (8 bits), 33 for alphanumeric (5.5), 20
			// for numeric (about 3.33) and 78 for kanji (13). A mode that cannot take the token
			// keeps a null predecessor.
			if (token != -1001 && token != -1002)
			{
				nextCosts[0] = costs[0] + 48;
				previousModes[j, 0] = modes[0];
			}
			// A -1001 token can sit in an alphanumeric segment only when it is not the first
			// token.
			if (this.IsAlphanumericMode(token) || (token == -1001 && j > 0))
			{
				nextCosts[1] = costs[1] + 33;
				previousModes[j, 1] = modes[1];
			}
			if (this.IsDigit(token))
			{
				nextCosts[2] = costs[2] + 20;
				previousModes[j, 2] = modes[2];
			}
			if (this.IsDoubleByte(token))
			{
				nextCosts[3] = costs[3] + 78;
				previousModes[j, 3] = modes[3];
			}
			// An ECI token costs its designator width times 6; at the start, -1001 costs nothing
			// in its own mode.
			if (token == -1002)
			{
				nextCosts[4] = costs[4] + this.GetEciBits(this.EciAssignments[j]) * 6;
				previousModes[j, 4] = modes[4];
			}
			if (token == -1001 && j == 0)
			{
				nextCosts[5] = costs[5];
				previousModes[j, 5] = modes[5];
			}
			// Tries ending each mode's run after this token and switching to mode k. That cost is
			// rounded up to a whole bit, then k's header is added, and it replaces state k when
			// cheaper or unset.
			for (int k = 0; k < modeCount; k++)
			{
				for (int i = 0; i < modeCount; i++)
				{
					// The +5 then /6*6 rounds up to a multiple of 6: two digits cost 40 and round
					// to 42, the 7 bits of a digit pair.
					int cost = (nextCosts[i] + 5) / 6 * 6 + headerCosts[k];
					if (previousModes[j, i] != null && (previousModes[j, k] == null || cost < nextCosts[k]))
					{
						nextCosts[k] = cost;
						previousModes[j, k] = modes[i];
					}
				}
			}
			costs = nextCosts;
		}
		// Picks the cheapest final mode; ties keep the earlier entry in modes, so byte wins a tie.
		CharacterMode current = null;
		int bestCost = 0;
		for (int l = 0; l < modeCount; l++)
		{
			if (current == null || costs[l] < bestCost)
			{
				bestCost = costs[l];
				current = modes[l];
			}
		}
		// Walks back from the last token. At each position the stored predecessor for the current
		// mode becomes that token's mode and the state to follow.
		CharacterMode[] result = new CharacterMode[tokens.Length];
		for (int m = result.Length - 1; m >= 0; m--)
		{
			for (int n = 0; n < modeCount; n++)
			{
				if (modes[n] == current)
				{
					current = previousModes[m, n];
					result[m] = current;
					break;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Groups runs of equal modes into segments with their lengths. An ECI run becomes an Eci
	/// segment and a -1001 run a StructuredAppend segment. Empty input throws
	/// ArgumentOutOfRangeException.
	/// </summary>
	private List<EncodingSegment> SplitSegments(int[] tokens, CharacterMode[] modes)
	{
		if (tokens.Length == 0)
		{
			throw new ArgumentOutOfRangeException(StringTable.bad(1869653807));
		}
		List<EncodingSegment> list = new List<EncodingSegment>();
		CharacterMode current = modes[0];
		int start = 0;
		int i = 1;
		while (true)
		{
			// A run ends at the array end or at a mode change; its segment is added before the
			// next run starts at i.
			if (i >= tokens.Length || modes[i] != current)
			{
				if (current == CharacterMode.ByteVersioned)
				{
					list.Add(EncodingSegment.Byte(i - start));
				}
				else if (current == CharacterMode.NumericVersioned)
				{
					list.Add(EncodingSegment.Numeric(i - start));
				}
				else if (current == CharacterMode.AlphanumericVersioned)
				{
					list.Add(EncodingSegment.Alphanumeric(i - start));
				}
				else if (current == CharacterMode.KanjiVersioned)
				{
					list.Add(EncodingSegment.Kanji(i - start));
				}
				else if (current == CharacterMode.EciVersioned)
				{
					list.Add(EncodingSegment.Eci(this.EciAssignments[i]));
				}
				else if (current == CharacterMode.StructuredAppendVersioned)
				{
					list.Add(EncodingSegment.StructuredAppend());
				}
				if (i >= tokens.Length)
				{
					return list;
				}
				current = modes[i];
				start = i;
			}
			i++;
		}
	}
}
