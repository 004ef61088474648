/*
 * Turns text content into a small stacked barcode. The content is expanded and encoded into a bit
 * string, packed into base-928 codewords and fitted to the smallest table size for the configured
 * column count. Error-correction codewords are then appended and the symbol is drawn row by row.
 * RenderSequence calls BuildSegments itself and relies on the codewords, columnCount, rowCount and
 * selectedSize that it leaves behind.
 */
using System;
using System.Collections;

internal sealed class PatternGenerator : Barcode
{
	/// <summary>
	/// Row j holds 2^j as seven base-928 digits, most significant first, for j from 0 to 68.
	/// </summary>
	private static int[][] base928Powers;

	/// <summary>
	/// Row k holds k+4 coefficients, and BuildSegments picks a row through symbolSizes column 5, so
	/// the row length equals that size's error-correction count.
	/// </summary>
	private int[][] eccCoefficients = new int[][]
	{
		new int[]
		{
			522,
			568,
			723,
			809
		},
		new int[]
		{
			427,
			919,
			460,
			155,
			566
		},
		new int[]
		{
			861,
			285,
			19,
			803,
			17,
			766
		},
		new int[]
		{
			76,
			925,
			537,
			597,
			784,
			691,
			437
		},
		new int[]
		{
			237,
			308,
			436,
			284,
			646,
			653,
			428,
			379
		}
	};

	/// <summary>
	/// Each row gives columns, rows, total cells, error-correction count, data capacity and
	/// eccCoefficients row, and total cells equals the last three but one summed. Rows are grouped
	/// by column count with rising capacity, so the first fit is the smallest.
	/// </summary>
	private int[][] symbolSizes = new int[][]
	{
		new int[]
		{
			2,
			5,
			10,
			4,
			6,
			0
		},
		new int[]
		{
			2,
			6,
			12,
			4,
			8,
			0
		},
		new int[]
		{
			2,
			7,
			14,
			5,
			9,
			1
		},
		new int[]
		{
			2,
			8,
			16,
			5,
			11,
			1
		},
		new int[]
		{
			2,
			9,
			18,
			6,
			12,
			2
		},
		new int[]
		{
			2,
			10,
			20,
			6,
			14,
			2
		},
		new int[]
		{
			2,
			12,
			24,
			7,
			17,
			3
		},
		new int[]
		{
			3,
			4,
			12,
			4,
			8,
			0
		},
		new int[]
		{
			3,
			5,
			15,
			5,
			10,
			1
		},
		new int[]
		{
			3,
			6,
			18,
			6,
			12,
			2
		},
		new int[]
		{
			3,
			7,
			21,
			7,
			14,
			3
		},
		new int[]
		{
			3,
			8,
			24,
			7,
			17,
			3
		},
		new int[]
		{
			4,
			3,
			12,
			4,
			8,
			0
		},
		new int[]
		{
			4,
			4,
			16,
			5,
			11,
			1
		},
		new int[]
		{
			4,
			5,
			20,
			6,
			14,
			2
		},
		new int[]
		{
			4,
			6,
			24,
			7,
			17,
			3
		},
		new int[]
		{
			4,
			7,
			28,
			8,
			20,
			4
		}
	};

	/// <summary>
	/// Each of the 17 columns matches a symbolSizes row and gives the starting left, centre and
	/// right row-address indexes and three times the starting cluster.
	/// </summary>
	private int[][] rowAddressPatterns = new int[][]
	{
		new int[]
		{
			39,
			1,
			32,
			8,
			14,
			43,
			20,
			11,
			1,
			5,
			15,
			21,
			40,
			43,
			46,
			34,
			29
		},
		new int[]
		{
			0,
			0,
			0,
			0,
			0,
			0,
			0,
			43,
			33,
			37,
			47,
			1,
			20,
			23,
			2,
			14,
			9
		},
		new int[]
		{
			19,
			33,
			12,
			40,
			4,
			23,
			52,
			23,
			13,
			17,
			27,
			33,
			52,
			3,
			6,
			46,
			41
		},
		new int[]
		{
			6,
			0,
			3,
			3,
			3,
			0,
			3,
			3,
			0,
			3,
			6,
			6,
			0,
			0,
			0,
			0,
			3
		}
	};

	/// <summary>
	/// BuildSegments only accepts sizes whose first column equals this value.
	/// </summary>
	internal short channels = 2;

	private int selectedSize = -1;

	static PatternGenerator()
	{
		PatternGenerator.base928Powers = new int[69][];
		for (int i = 0; i < PatternGenerator.base928Powers.Length; i++)
		{
			PatternGenerator.base928Powers[i] = new int[7];
		}
		// Starts from 1 in the last digit and doubles it once per row, carrying quotients by 928
		// toward index 0, which is never reduced.
		int[] array = new int[7];
		array[6] = 1;
		for (int i = 0; i < 7; i++)
		{
			PatternGenerator.base928Powers[0][i] = array[i];
		}
		for (int j = 1; j < 69; j++)
		{
			int num = 0;
			for (int i = 6; i >= 1; i--)
			{
				num = 2 * array[i] + num / 928;
				PatternGenerator.base928Powers[j][i] = (array[i] = num % 928);
			}
			PatternGenerator.base928Powers[j][0] = (array[0] = 2 * array[0] + num / 928);
		}
	}

	private static int[] ConvertToBase928(int[] bits, int bitCount)
	{
		int num5;
		int[] array = new int[20];
		int num3 = 0;
		// Bits go in chunks of up to 69, a chunk of n bits gets n/10+1 digits, and each chunk
		// starts 7 slots after the last. For example, 78 bits fill slots 0-6 from a 69-bit chunk
		// and slot 7 from a 9-bit chunk.
		for (int num4 = 0; num4 < bitCount; num4 += 69)
		{
			int num6 = bitCount - num4 < 69 ? (bitCount - num4) : 69;
			num5 = num6 / 10 + 1;
			for (int i = 0; i < num6; i++)
			{
				// Bits are read from the chunk's end, so i is the bit's power of two, and its
				// lowest num5 digits are added without carrying.
				if (PatternGenerator.GetBit(bits, num4 + num6 - i - 1) == 1)
				{
					for (int j = 0; j < num5; j++)
					{
						array[num3 + j] += PatternGenerator.base928Powers[i][j + 7 - num5];
					}
				}
			}
			// Carries from the least significant digit leftward, leaving each digit below 928
			// except the chunk's first.
			for (int i = num5 - 1; i > 0; i--)
			{
				array[num3 + i - 1] += array[num3 + i] / 928;
				array[num3 + i] %= 928;
			}
			num3 += 7;
		}
		return array;
	}

	private static int GetBit(int[] bits, int index)
	{
		// Bits are packed sixteen per int with the most significant bit first, so index 0 is bit
		// 15 of bits[0].
		return ((bits[index / 16] & 32768 >> index % 16) != 0) ? 1 : 0;
	}

	private static int[] EncodeBinaryString(string bitString)
	{
		int num2;
		int num = bitString.Length;
		// Padding to 208 characters lets the 13 sixteen-character groups parse as base-2 numbers.
		string text = bitString.PadRight(208, '0');
		int[] array = new int[13];
		for (num2 = 0; num2 < 13; num2++)
		{
			array[num2] = Convert.ToInt32(text.Substring(num2 * 16, 16), 2);
		}
		int[] array2 = PatternGenerator.ConvertToBase928(array, num);
		// Counts follow ConvertToBase928's layout, so 197 bits split as 69+69+59 give 7+7+6 = 20
		// codewords. Any other length leaves num2 at 0 and returns an empty array.
		num2 = 0;
		if (num == 59)
		{
			num2 = 6;
		}
		else if (num == 78)
		{
			num2 = 8;
		}
		else if (num == 88)
		{
			num2 = 9;
		}
		else if (num == 98)
		{
			num2 = 10;
		}
		else if (num == 108)
		{
			num2 = 11;
		}
		else if (num == 118)
		{
			num2 = 12;
		}
		else if (num == 138)
		{
			num2 = 14;
		}
		else if (num == 167)
		{
			num2 = 17;
		}
		else if (num == 197)
		{
			num2 = 20;
		}
		int[] array3 = new int[num2];
		Array.Copy(array2, array3, num2);
		return array3;
	}

	protected override bool BuildSegments()
	{
		if (this.GetContent() != null && this.GetContent().Length > 0)
		{
			this.codewords = new ArrayList();
			// EncodeBinaryString reads this Text as a string of binary digits.
			string b = QrTables.Encode(Gs1Encoder.ExpandAiSyntax(this.GetContent()), 1, this.channels).Text;
			this.codewords.AddRange(PatternGenerator.EncodeBinaryString(b));
			int a = this.codewords.Count;
			int num = -1;
			// For example, 8 data codewords with channels 2 first fit the row for 2 columns by 6
			// rows, which has 4 error-correction codewords.
			for (int i = 0; i < 17; i++)
			{
				if (this.symbolSizes[i][0] == this.channels && this.symbolSizes[i][4] >= a)
				{
					num = i;
					break;
				}
			}
			if (num == -1)
			{
				// This is reached when the data exceeds every capacity for the column count, such
				// as more than 17 codewords with 2 columns.
				throw new Exception();
			}
			this.columnCount = this.symbolSizes[num][0];
			this.rowCount = this.symbolSizes[num][1];
			this.GetProperties().Add(StringTable.bad(1869669793), this.columnCount);
			this.GetProperties().Add(StringTable.bad(1869669773), this.rowCount);
			int a2 = this.symbolSizes[num][3];
			int[] array = (int[])this.codewords.ToArray(typeof(int));
			// The error-correction codewords go after the data, so the total equals the size's
			// cell count.
			this.codewords.AddRange(this.ComputeErrorCorrection(array, this.eccCoefficients, a2, this.symbolSizes[num][5]));
			this.selectedSize = num;
			return true;
		}
		return false;
	}

	protected override void RenderSequence()
	{
		this.rowTop = 0.0;
		this.SetBarHeight(this.GetUnitWidth() * this.GetWideRatio());
		if (!this.BuildSegments())
		{
			return;
		}
		int num = this.selectedSize;
		int i = this.rowAddressPatterns[0][num];
		int j = this.rowAddressPatterns[1][num];
		int k = this.rowAddressPatterns[2][num];
		// The stored multiples of three become cluster 0, 1 or 2, which then cycles once per row.
		int num2 = this.rowAddressPatterns[3][num] / 3;
		int num3 = 0;
		int num11 = 0;
		int i2;
		for (int i1 = 1; i1 <= this.rowCount; i1++)
		{
			this.SetCursorX(0.0);
			num11 = Barcode.SideRowAddressPatterns[i];
			// Three-column symbols get no left row-address pattern.
			if (this.columnCount != 3)
			{
				this.AddPattern(num11.ToString(), StringTable.bad(1869669758), this.GetBarHeight(), this.rowTop);
			}
			for (i2 = 0; i2 < this.columnCount; i2++)
			{
				// Codewords are consumed in row-major order through num3, and the cluster table is
				// chosen by the row's cluster.
				this.AddPattern(LookupTables.ClusterPatterns[num2][(int)this.codewords[num3]].ToString(), StringTable.bad(1869669747), this.GetBarHeight(), this.rowTop);
				num3++;
				// A centre pattern follows the first column of three-column symbols and the second
				// column of four-column ones.
				if ((this.columnCount == 3 && i2 == 0) || (this.columnCount == 4 && i2 == 1))
				{
					this.AddPattern(Barcode.CentreRowAddressPatterns[j].ToString(), StringTable.bad(1869669758), this.GetBarHeight(), this.rowTop);
				}
			}
			num11 = Barcode.SideRowAddressPatterns[k];
			this.AddPattern(num11.ToString(), StringTable.bad(1869669758), this.GetBarHeight(), this.rowTop);
			// Every row closes with a fixed pattern after the right row-address pattern.
			this.AddPattern(StringTable.bad(1869669730), StringTable.bad(1869669722), this.GetBarHeight(), this.rowTop);
			this.rowTop += this.GetBarHeight();
			i++;
			j++;
			k++;
			num2++;
			// Row-address indexes run from 1 to 52 and then wrap back to 1.
			if (i == 53)
			{
				i = 1;
			}
			if (j == 53)
			{
				j = 1;
			}
			if (k == 53)
			{
				k = 1;
			}
			if (num2 == 3)
			{
				num2 = 0;
			}
		}
	}
}
