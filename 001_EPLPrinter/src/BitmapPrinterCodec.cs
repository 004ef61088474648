/*
 * Converts SkiaSharp bitmaps into black-and-white printer data, and loads bitmaps from files,
 * URLs, streams or base64 text. A typical path first reduces an image to pure black and white with
 * DitherBitmap. ToPixelMatrix then turns it into an [x, y] grid padded to a multiple of eight
 * columns, and one of the encoders writes that grid out: packed bits, hex-digit rows, grouped run
 * lengths, a PCX image or a binary graphics command. ToPixelMatrix counts a pixel as black only
 * when it is non-transparent with blue exactly 0, so the encoders expect input that has already
 * been thresholded. All members are static, and several rewrite the bitmap or buffer passed by
 * ref.
 */
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

internal sealed class BitmapPrinterCodec
{
	/// <summary>
	/// Inverts red, green and blue of each pixel whose alpha is above zero and keeps its alpha;
	/// fully transparent pixels keep whatever colour they stored.
	/// </summary>
	internal static void InvertColors(ref SKBitmap bitmap, SKColor color)
	{
		SKColor[] pixels = bitmap.Pixels;
		SKColor pixel = SKColor.Empty;
		for (int y = 0; y < bitmap.Height; y++)
		{
			for (int x = 0; x < bitmap.Width; x++)
			{
				pixel = pixels[y * bitmap.Width + x];
				if (pixel.Alpha > 0)
				{
					pixels[y * bitmap.Width + x] = new SKColor((byte)(255 - pixel.Red), (byte)(255 - pixel.Green), (byte)(255 - pixel.Blue), pixel.Alpha);
				}
			}
		}
		bitmap.Pixels = pixels;
	}

	/// <summary>
	/// When rotate180 is false the result has swapped width and height, and the source is turned
	/// a quarter-turn clockwise to fit it. With rotate180 true, the
	/// translate-then-rotate keeps the image inside the same-size canvas.
	/// </summary>
	internal static SKBitmap TransformBitmap(ref SKBitmap bitmap, bool rotate180, bool flipHorizontal)
	{
		int width;
		int height;
		// A quarter turn needs the canvas dimensions swapped; for example, a 100x50 source gives a
		// 50x100 result.
		if (!rotate180)
		{
			width = bitmap.Height;
			height = bitmap.Width;
		}
		else
		{
			width = bitmap.Width;
			height = bitmap.Height;
		}
		SKBitmap result = new SKBitmap(width, height);
		SKCanvas canvas = new SKCanvas(result);
		try
		{
			canvas.Clear(SKColors.Transparent);
			if (rotate180)
			{
				canvas.Translate(result.Width, result.Height);
				canvas.RotateDegrees(180f);
			}
			else
			{
				// Translating by the result width and then rotating 90° maps source (x, y) to (W −
				// y, x), where W is the result width; in the 50x100 example the source origin
				// lands at (50, 0).
				canvas.Translate(result.Width, 0f);
				canvas.RotateDegrees(90f);
			}
			// The mirror is concatenated after the rotation, so it acts on source coordinates
			// first: x becomes result.Width − x before the rotation applies.
			if (flipHorizontal)
			{
				canvas.Translate(result.Width, 0f);
				canvas.Scale(-1f, 1f);
			}
			canvas.DrawBitmap(bitmap, 0f, 0f);
		}
		finally
		{
			canvas.Dispose();
		}
		return result;
	}

	/// <summary>
	/// Only 90, 180 and 270 are tested exactly; any other angle, including 0 or 45, is drawn
	/// unrotated. Width and height are swapped only for exactly 90 and 270.
	/// </summary>
	internal static SKBitmap RotateBitmap(ref SKBitmap bitmap, double angle)
	{
		int width;
		int height;
		// Angles are compared as exact doubles, so -90 or 90.0001 takes the unrotated branch.
		if (angle == 90.0 || angle == 270.0)
		{
			width = bitmap.Height;
			height = bitmap.Width;
		}
		else
		{
			width = bitmap.Width;
			height = bitmap.Height;
		}
		SKBitmap result = new SKBitmap(width, height);
		SKCanvas canvas = new SKCanvas(result);
		try
		{
			canvas.Clear(SKColors.Transparent);
			if (angle == 90.0)
			{
				canvas.Translate(result.Width, 0f);
				canvas.RotateDegrees(90f);
			}
			else if (angle == 180.0)
			{
				canvas.Translate(result.Width, result.Height);
				canvas.RotateDegrees(180f);
			}
			else if (angle == 270.0)
			{
				// Translating then rotating 270° maps source (x, y) to (y, H − x), where H is the
				// result height, so the source origin lands at the bottom-left corner.
				canvas.Translate(0f, result.Height);
				canvas.RotateDegrees(270f);
			}
			canvas.DrawBitmap(bitmap, 0f, 0f);
		}
		finally
		{
			canvas.Dispose();
		}
		return result;
	}

	/// <summary>
	/// Replaces each pixel with a weighted gray of its channels and keeps its alpha; the weights
	/// sum to 1, so white stays 255. For example, pure red (255, 0, 0) gives 78.9, which truncates
	/// to 78, or 177 when inverted.
	/// </summary>
	internal static void ToGrayscale(ref SKBitmap bitmap, bool invert)
	{
		SKColor[] pixels = bitmap.Pixels;
		SKColor pixel = SKColor.Empty;
		for (int y = 0; y < bitmap.Height; y++)
		{
			for (int x = 0; x < bitmap.Width; x++)
			{
				pixel = pixels[y * bitmap.Width + x];
				byte gray = (byte)((double)(int)pixel.Red * 0.3086 + (double)(int)pixel.Green * 0.6094 + (double)(int)pixel.Blue * 0.082);
				if (invert)
				{
					gray = (byte)(255 - (int)gray);
				}
				pixels[y * bitmap.Width + x] = new SKColor(gray, gray, gray, pixel.Alpha);
			}
		}
		bitmap.Pixels = pixels;
	}

	/// <summary>
	/// Reduces the bitmap to black and white in place. Method 0 uses a fixed threshold, 1 a 4x4
	/// ordered matrix, 2 error diffusion and 3 a threshold taken from the histogram; any other
	/// value only applies the optional gray pass. The tests read the red channel, so colour input
	/// needs grayscaleFirst. Transparent pixels are skipped, or made white when whitenTransparent
	/// is set. whiteAsTransparent gives alpha 0 to each output pixel of value 255, checked after
	/// inversion.
	/// </summary>
	internal static void DitherBitmap(ref SKBitmap bitmap, int method, int threshold, bool invert, bool whitenTransparent, bool grayscaleFirst, bool whiteAsTransparent)
	{
		SKColor[] pixels = bitmap.Pixels;
		if (grayscaleFirst)
		{
			for (int y = 0; y < bitmap.Height; y++)
			{
				for (int x = 0; x < bitmap.Width; x++)
				{
					SKColor pixel = pixels[y * bitmap.Width + x];
					byte gray = (byte)((double)(int)pixel.Red * 0.3086 + (double)(int)pixel.Green * 0.6094 + (double)(int)pixel.Blue * 0.082);
					pixels[y * bitmap.Width + x] = new SKColor(gray, gray, gray, pixel.Alpha);
				}
			}
		}
		int width = bitmap.Width;
		int height = bitmap.Height;
		// threshold is a percentage: 50 gives 127.5, which Math.Round's default to-even rounding
		// turns into 128.
		byte level = (byte)Math.Round((double)threshold * 2.55, 0);
		if (method == 2)
		{
			int error = 0;
			int right = 0;
			int belowLeft = 0;
			int below = 0;
			int belowRight = 0;
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					SKColor pixel = pixels[y * width + x];
					int value = pixel.Red;
					if (pixel.Alpha == 0)
					{
						if (whitenTransparent)
						{
							pixels[y * width + x] = new SKColor(byte.MaxValue, byte.MaxValue, byte.MaxValue, (byte)((!whiteAsTransparent) ? 255 : 0));
						}
						continue;
					}
					// The error is what the chosen output dropped: red 200 against level 128
					// becomes 255 and carries −55, while red 60 becomes 0 and carries +60.
					if (value < level)
					{
						error = value;
						value = 0;
					}
					else
					{
						error = value - 255;
						value = 255;
					}
					if (invert)
					{
						value = 255 - value;
					}
					pixels[y * width + x] = new SKColor((byte)value, (byte)value, (byte)value, (byte)((value != 255 || !whiteAsTransparent) ? 255 : 0));
					// Neighbour values are read before the error is added, so diffusion
					// accumulates on what earlier pixels already pushed there; each access is
					// guarded against the right and bottom edges.
					if (x + 1 < width)
					{
						right = pixels[y * width + x + 1].Red;
					}
					if (x - 1 > 0 && y + 1 < height)
					{
						belowLeft = pixels[(y + 1) * width + x - 1].Red;
					}
					if (y + 1 < height)
					{
						below = pixels[(y + 1) * width + x].Red;
					}
					if (x + 1 < width && y + 1 < height)
					{
						belowRight = pixels[(y + 1) * width + x + 1].Red;
					}
					// The weights are 7, 3, 5 and 1 sixteenths, truncated toward zero: an error of
					// −55 adds −24, −10, −17 and −3.
					right += (int)(7.0 * (double)error / 16.0);
					belowLeft += (int)(3.0 * (double)error / 16.0);
					below += (int)(5.0 * (double)error / 16.0);
					belowRight += (int)((double)error / 16.0);
					// Clamping keeps each neighbour within 0–255 before the byte cast, since
					// accumulated error can push it outside that range.
					right = ((right < 0) ? 0 : ((right <= 255) ? right : 255));
					belowLeft = ((belowLeft < 0) ? 0 : ((belowLeft <= 255) ? belowLeft : 255));
					below = ((below < 0) ? 0 : ((below <= 255) ? below : 255));
					belowRight = ((belowRight < 0) ? 0 : ((belowRight <= 255) ? belowRight : 255));
					// Only the neighbours' red channel is rewritten, which is enough because later
					// iterations read red alone.
					SKColor neighbor;
					if (x + 1 < width)
					{
						neighbor = pixels[y * width + x + 1];
						pixels[y * width + x + 1] = neighbor.WithRed((byte)right);
					}
					if (x - 1 > 0 && y + 1 < height)
					{
						neighbor = pixels[(y + 1) * width + x - 1];
						pixels[(y + 1) * width + x - 1] = neighbor.WithRed((byte)belowLeft);
					}
					if (y + 1 < height)
					{
						neighbor = pixels[(y + 1) * width + x];
						pixels[(y + 1) * width + x] = neighbor.WithRed((byte)below);
					}
					if (x + 1 < width && y + 1 < height)
					{
						neighbor = pixels[(y + 1) * width + x + 1];
						pixels[(y + 1) * width + x + 1] = neighbor.WithRed((byte)belowRight);
					}
				}
			}
		}
		else if (method == 0 || method == 3)
		{
			if (method == 3)
			{
				// Builds a histogram of the blue channel, transparent pixels included, and picks
				// the split level with the largest between-class variance ω(1−ω)(μ0−μ1)². If every
				// variance is zero, as in a one-colour image, the level from threshold is kept
				// (128 for 50). Blue matches red here only when the pixels are gray.
				double[] histogram = new double[256];
				for (int y = 0; y < height; y++)
				{
					for (int x = 0; x < width; x++)
					{
						byte blue = pixels[y * width + x].Blue;
						histogram[blue]++;
					}
				}
				double totalPixels = width * height;
				double globalMean = 0.0;
				double[] probability = new double[256];
				for (int i = 0; i < 256; i++)
				{
					probability[i] = histogram[i] / totalPixels;
					globalMean += (double)i * probability[i];
				}
				double[] cumulative = new double[256];
				Buffer.BlockCopy(probability, 0, cumulative, 0, probability.Length);
				double[] meanBelow = new double[256];
				double[] meanAbove = new double[256];
				double[] variance = new double[256];
				double maxVariance = 0.0;
				for (int i = 0; i < 255; i++)
				{
					// cumulative is the share of pixels at or below i+1, and meanBelow and
					// meanAbove are the mean levels on each side; a zero denominator yields 0
					// instead of a division.
					cumulative[i + 1] = cumulative[i] + probability[i + 1];
					meanBelow[i + 1] = ((cumulative[i + 1] != 0.0) ? ((cumulative[i] * meanBelow[i] + (double)(i + 1) * probability[i + 1]) / cumulative[i + 1]) : 0.0);
					meanAbove[i + 1] = ((1.0 - cumulative[i + 1] != 0.0) ? ((globalMean - cumulative[i + 1] * meanBelow[i + 1]) / (1.0 - cumulative[i + 1])) : 0.0);
					variance[i + 1] = cumulative[i + 1] * (1.0 - cumulative[i + 1]) * Math.Pow(meanBelow[i + 1] - meanAbove[i + 1], 2.0);
					if (maxVariance < variance[i + 1])
					{
						level = (byte)(i + 1);
						maxVariance = variance[i + 1];
					}
				}
			}
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					SKColor pixel = pixels[y * width + x];
					if (pixel.Alpha == 0)
					{
						if (whitenTransparent)
						{
							pixels[y * width + x] = new SKColor(byte.MaxValue, byte.MaxValue, byte.MaxValue, (byte)((!whiteAsTransparent) ? 255 : 0));
						}
						continue;
					}
					int value = pixel.Red;
					// Red at or above the level becomes white; anything below becomes black.
					value = ((value >= level) ? 255 : 0);
					if (invert)
					{
						value = (byte)(255 - value);
					}
					pixels[y * width + x] = new SKColor((byte)value, (byte)value, (byte)value, (byte)((value != 255 || !whiteAsTransparent) ? 255 : 0));
				}
			}
		}
		else if (method == 1)
		{
			// The entry at (x mod 4, y mod 4) acts as a per-pixel threshold, and a value at or
			// below it becomes black. For example, red 100 at x=1, y=0 meets 128 and becomes
			// black; at x=0 it meets 0 and becomes white.
			int[] bayerMatrix = new int[16]
			{
				0, 128, 32, 160, 192, 64, 224, 96, 48, 176,
				16, 144, 240, 112, 208, 80
			};
			for (int y = 0; y < height; y++)
			{
				for (int x = 0; x < width; x++)
				{
					SKColor pixel = pixels[y * width + x];
					if (pixel.Alpha == 0)
					{
						if (whitenTransparent)
						{
							pixels[y * width + x] = new SKColor(byte.MaxValue, byte.MaxValue, byte.MaxValue, (byte)((!whiteAsTransparent) ? 255 : 0));
						}
						continue;
					}
					int value = pixel.Red;
					value = ((value <= bayerMatrix[y % 4 * 4 + x % 4]) ? 0 : 255);
					if (invert)
					{
						value = (byte)(255 - value);
					}
					pixels[y * width + x] = new SKColor((byte)value, (byte)value, (byte)value, (byte)((value != 255 || !whiteAsTransparent) ? 255 : 0));
				}
			}
		}
		bitmap.Pixels = pixels;
	}

	/// <summary>
	/// Packs the matrix one bit per pixel, most significant bit first. With setBlack true, bits
	/// mark black pixels and size is the byte count; with it false, bits mark white pixels and size
	/// is the row count. Because the padded width is a multiple of eight, the bytes fill exactly: a
	/// 13x2 image gives 16 columns, bytesPerRow 2 and 4 bytes.
	/// </summary>
	internal static byte[] ToPackedBits(ref SKBitmap bitmap, out int size, out int bytesPerRow, bool setBlack)
	{
		bool[,] matrix = ToPixelMatrix(ref bitmap);
		int width = matrix.GetLength(0);
		int height = matrix.GetLength(1);
		byte[] result = new byte[width * height / 8];
		bytesPerRow = width / 8;
		size = ((!setBlack) ? height : (bytesPerRow * height));
		int index = 0;
		int[] bitValues = new int[8]
		{
			1,
			2,
			4,
			8,
			16,
			32,
			64,
			128
		};
		int bit = 7;
		int current = 0;
		for (int y = 0; y < height; y++)
		{
			for (int x = 0; x < width; x++)
			{
				if ((matrix[x, y] && setBlack) || (!matrix[x, y] && !setBlack))
				{
					current += bitValues[bit];
				}
				if (bit == 0)
				{
					result[index++] = (byte)current;
					current = 0;
					bit = 7;
				}
				else
				{
					bit--;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Width is rounded up to a multiple of eight (13 becomes 16); the extra columns stay false,
	/// meaning white, so each row packs into whole bytes. Source pixels are still indexed with the
	/// unpadded width.
	/// </summary>
	internal static bool[,] ToPixelMatrix(ref SKBitmap bitmap)
	{
		int width = bitmap.Width;
		int height = bitmap.Height;
		bool[,] matrix = null;
		SKColor[] pixels = bitmap.Pixels;
		SKColor pixel = SKColors.Black;
		int paddedWidth = width;
		if (paddedWidth % 8 != 0)
		{
			paddedWidth += 8 - paddedWidth % 8;
		}
		matrix = new bool[paddedWidth, height];
		for (int x = 0; x < width; x++)
		{
			for (int y = 0; y < height; y++)
			{
				pixel = pixels[y * width + x];
				if (pixel.Alpha != 0 && pixel.Blue == 0)
				{
					matrix[x, y] = true;
				}
			}
		}
		return matrix;
	}

	/// <summary>
	/// Writes each row as hex digits, one digit per four columns with the leftmost column as the
	/// high bit, then compresses the rows. totalBytes and bytesPerRow describe the unpacked data.
	/// With useBase64, the compressed bytes are wrapped as a looked-up prefix, the base64 text, ':'
	/// and a CRC-16 in hex.
	/// </summary>
	internal static byte[] ToZplHexData(ref SKBitmap bitmap, out int totalBytes, out int bytesPerRow, bool useBase64)
	{
		bool[,] matrix = ToPixelMatrix(ref bitmap);
		int width = matrix.GetLength(0);
		int height = matrix.GetLength(1);
		List<byte> output = new List<byte>();
		totalBytes = width * height / 8;
		bytesPerRow = width / 8;
		int position = 0;
		byte[] previousRow = new byte[width / 4];
		byte[] currentRow = new byte[width / 4];
		int[] bitValues = new int[4]
		{
			1,
			2,
			4,
			8
		};
		int bit = 3;
		int nibble = 0;
		for (int y = 0; y < height; y++)
		{
			for (int x = 0; x < width; x++)
			{
				if (matrix[x, y])
				{
					nibble += bitValues[bit];
				}
				if (bit != 0)
				{
					bit--;
					continue;
				}
				// Values 0–9 map to ASCII 48–57 and 10–15 to 65–70; for example, columns black,
				// white, black, black give 8+2+1 = 11, stored as 'B'.
				currentRow[position] = (byte)((nibble >= 10) ? (55 + nibble) : (48 + nibble));
				position++;
				nibble = 0;
				bit = 3;
			}
			// A row equal to the previous one is written as a single ':'; row 0 has no
			// predecessor. previousRow is updated only when a row is written out, which is enough
			// because a matching row already equals it.
			if (y > 0 && BytesEqual(currentRow, previousRow))
			{
				output.Add(58);
			}
			else
			{
				for (int i = 0; i < currentRow.Length; i++)
				{
					byte current = currentRow[i];
					int count;
					// The scan stops at 401 equal digits, which keeps counts within the 419 that
					// EncodeRepeatCount accepts.
					for (count = 0; count <= 400; count++)
					{
						int index = count + i;
						if (index >= currentRow.Length || current != currentRow[index])
						{
							break;
						}
					}
					// Runs of one or two digits are written plainly; longer runs get a count code
					// before the digit.
					if (count > 2)
					{
						// A run of '0' or 'F' that reaches the row end becomes ',' or '!'; when
						// the run starts at an odd index, one copy of the digit is written first.
						if (count == currentRow.Length - i && (current == 48 || current == 70))
						{
							if (current == 48)
							{
								if (i % 2 == 1)
								{
									output.Add(48);
								}
								output.Add(44);
							}
							else if (current == 70)
							{
								if (i % 2 == 1)
								{
									output.Add(70);
								}
								output.Add(33);
							}
						}
						else
						{
							output.AddRange(EncodeRepeatCount(count));
							output.Add(current);
						}
						// Skips the digits the run consumed; the loop's own increment then moves
						// past the last of them.
						i += count - 1;
					}
					else
					{
						output.Add(current);
					}
				}
				Buffer.BlockCopy(currentRow, 0, previousRow, 0, currentRow.Length);
			}
			position = 0;
		}
		if (useBase64)
		{
			string encoded = Convert.ToBase64String(output.ToArray());
			StringBuilder stringBuilder = new StringBuilder(StringTable.bad(1869650424));
			stringBuilder.Append(encoded);
			stringBuilder.Append(':');
			stringBuilder.Append(NumberParser.Crc16Hex(encoded));
			return Encoding.ASCII.GetBytes(stringBuilder.ToString());
		}
		return output.ToArray();
	}

	/// <summary>
	/// Encodes a count as up to two characters: one indexed by count/20 in one looked-up string and
	/// one by count%20 in another, each left out when zero. For example, 47 uses index 2 and then
	/// index 7, while 40 gives a single character. Counts above 419 throw.
	/// </summary>
	private static byte[] EncodeRepeatCount(int count)
	{
		if (count > 419)
		{
			throw new ArgumentOutOfRangeException();
		}
		int twenties = count / 20;
		int remainder = count % 20;
		string text = string.Empty;
		if (twenties > 0)
		{
			text += StringTable.bad(1869650412)[twenties];
		}
		if (remainder > 0)
		{
			text += StringTable.bad(1869650384)[remainder];
		}
		return Encoding.ASCII.GetBytes(text);
	}

	/// <summary>
	/// Compares the lengths first, then the bytes in order, returning false at the first
	/// difference.
	/// </summary>
	internal static bool BytesEqual(byte[] first, byte[] second)
	{
		if (first.Length != second.Length)
		{
			return false;
		}
		for (int i = 0; i < first.Length; i++)
		{
			if (first[i] != second[i])
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Writes a header of bytes 64 and 2 plus 16-bit big-endian width and height, then one entry
	/// per group of identical consecutive rows. Each row becomes alternating white and black run
	/// lengths starting with white. A row that starts black gets a leading 0 and one that ends
	/// black gets a trailing 0.
	/// </summary>
	internal static byte[] ToRunLengthBytes(ref SKBitmap bitmap)
	{
		List<byte> output = new List<byte>();
		bool[,] matrix = ToPixelMatrix(ref bitmap);
		int width = matrix.GetLength(0);
		int height = matrix.GetLength(1);
		List<byte> rowBytes;
		List<int> rowRepeats = new List<int>();
		int row = 0;
		int count = 1;
		bool sameAsNext = false;
		int i;
		// Counts how many following rows equal the current one, appending each group's size once a
		// row differs from the next or is the last; for example, rows A, A, A, B give [3, 1].
		for (row = 0; row < height; row++)
		{
			for (i = 0; i < width; i++)
			{
				if (row == height - 1)
				{
					sameAsNext = false;
					continue;
				}
				if (matrix[i, row] == matrix[i, row + 1])
				{
					sameAsNext = true;
					continue;
				}
				sameAsNext = false;
				break;
			}
			if (sameAsNext)
			{
				count++;
				continue;
			}
			rowRepeats.Add(count);
			if (count > 1)
			{
				count = 1;
			}
		}
		output.Add(64);
		output.Add(2);
		byte[] widthBytes = ToBigEndianBytes(width);
		byte[] heightBytes = ToBigEndianBytes(height);
		// Only the low two bytes of each value are kept, so dimensions above 65535 lose their high
		// bits.
		output.Add(widthBytes[2]);
		output.Add(widthBytes[3]);
		output.Add(heightBytes[2]);
		output.Add(heightBytes[3]);
		int groupCount = rowRepeats.Count;
		row = 0;
		bool color = false;
		// The increment advances row by the group size, so only the first row of each group is
		// encoded.
		for (int group = 0; group < groupCount; row += rowRepeats[group], group++)
		{
			List<int> runs = new List<int>();
			count = 0;
			// For example, a padded row BBWWWWWW gives runs [0, 2, 6].
			for (int x = 0; x < width; x++)
			{
				if (x == 0)
				{
					color = matrix[x, row];
					if (color)
					{
						runs.Add(0);
					}
					if (width == 1)
					{
						runs.Add(1);
						if (color)
						{
							runs.Add(0);
						}
					}
					count = 1;
				}
				else if (color == matrix[x, row])
				{
					count++;
					if (x == width - 1)
					{
						runs.Add(count);
						if (matrix[x, row])
						{
							runs.Add(0);
						}
					}
				}
				else
				{
					runs.Add(count);
					count = 1;
					if (x == width - 1)
					{
						runs.Add(1);
						if (matrix[x, row])
						{
							runs.Add(0);
						}
					}
				}
				color = matrix[x, row];
			}
			rowBytes = new List<byte>();
			// The first run fits one byte up to 127; longer first runs, and later runs of 255 or
			// more, are split with 0 bytes between the chunks. For example, a first run of 300
			// gives 127, 0, 173, and a later run of 600 gives 255, 0, 255, 0, 90.
			for (i = 0; i < runs.Count; i++)
			{
				count = runs[i];
				if (i == 0)
				{
					if (count <= 127)
					{
						rowBytes.Add((byte)count);
						continue;
					}
					rowBytes.Add(127);
					rowBytes.Add(0);
					count -= 127;
					while (count > 0)
					{
						if (count > 255)
						{
							rowBytes.Add(byte.MaxValue);
							rowBytes.Add(0);
							count -= 255;
						}
						else
						{
							rowBytes.Add((byte)count);
							count = 0;
						}
					}
				}
				else if (count < 255)
				{
					rowBytes.Add((byte)count);
				}
				else
				{
					while (count > 0)
					{
						if (count > 255)
						{
							rowBytes.Add(byte.MaxValue);
							rowBytes.Add(0);
							count -= 255;
						}
						else
						{
							rowBytes.Add((byte)count);
							count = 0;
						}
					}
				}
			}
			if (rowRepeats[group] == 1)
			{
				output.AddRange(rowBytes);
				continue;
			}
			// A repeated row is framed by 256 − repeats before and after its bytes, so 3 repeats
			// gives 253. More than 128 repeats are split into frames of 128: 300 gives two frames
			// of 128 and one of 212.
			int repeats = rowRepeats[group];
			if (repeats <= 128)
			{
				output.Add((byte)(256 - repeats));
				output.AddRange(rowBytes);
				output.Add((byte)(256 - repeats));
			}
			else
			{
				while (repeats > 0)
				{
					if (repeats > 128)
					{
						output.Add(128);
						output.AddRange(rowBytes);
						output.Add(128);
						repeats -= 128;
						continue;
					}
					output.Add((byte)(256 - repeats));
					output.AddRange(rowBytes);
					output.Add((byte)(256 - repeats));
					repeats = 0;
				}
			}
		}
		return output.ToArray();
	}

	/// <summary>
	/// Returns the four bytes most significant first on any machine byte order; for example, 600
	/// gives 0, 0, 2, 88.
	/// </summary>
	internal static byte[] ToBigEndianBytes(int value)
	{
		byte[] bytes = BitConverter.GetBytes(value);
		if (BitConverter.IsLittleEndian)
		{
			Array.Reverse(bytes);
		}
		return bytes;
	}

	/// <summary>
	/// Sets bits for black pixels, most significant bit first, as ToPackedBits does with setBlack
	/// true; the width returned is the padded one.
	/// </summary>
	internal static byte[] ToBitBytes(ref SKBitmap bitmap, out int width, out int height)
	{
		bool[,] matrix = ToPixelMatrix(ref bitmap);
		width = matrix.GetLength(0);
		height = matrix.GetLength(1);
		byte[] result = new byte[width * height / 8];
		int index = 0;
		int[] bitValues = new int[8]
		{
			1,
			2,
			4,
			8,
			16,
			32,
			64,
			128
		};
		int bit = 7;
		int current = 0;
		for (int y = 0; y < height; y++)
		{
			for (int x = 0; x < width; x++)
			{
				if (matrix[x, y])
				{
					current += bitValues[bit];
				}
				if (bit == 0)
				{
					result[index] = (byte)current;
					index++;
					current = 0;
					bit = 7;
				}
				else
				{
					bit--;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Wraps the packed bits in a binary command made of a fixed prefix, a length, fixed function
	/// bytes, the first two characters of key cast to bytes, little-endian 16-bit width and height,
	/// and then the data.
	/// </summary>
	internal static byte[] BuildGraphicsCommand(ref SKBitmap bitmap, string key)
	{
		byte[] data = ToBitBytes(ref bitmap, out var width, out var height);
		List<byte> list = new List<byte>();
		list.AddRange(new byte[3]
		{
			29,
			40,
			76
		});
		// The length counts every byte after itself: 3 function bytes, 2 key bytes, 1, 4 size
		// bytes and 1 make 11, plus the data. It is stored low byte first, and values above 65535
		// lose their high bits.
		int value = data.Length + 11;
		list.Add((byte)value);
		list.Add((byte)(value >> 8));
		list.AddRange(new byte[3]
		{
			48,
			67,
			48
		});
		list.Add((byte)key[0]);
		list.Add((byte)key[1]);
		list.Add(1);
		list.Add((byte)width);
		list.Add((byte)(width >> 8));
		list.Add((byte)height);
		list.Add((byte)(height >> 8));
		list.Add(49);
		list.AddRange(data);
		return list.ToArray();
	}

	/// <summary>
	/// Writes a 128-byte header and then run-length encoded rows of a one-bit image. The header
	/// holds the last x and y index, the dpi twice, a 48-byte palette whose second entry is white,
	/// and the bytes per line. A null bitmap returns null.
	/// </summary>
	internal static byte[] EncodePcx(ref SKBitmap bitmap, double dpi)
	{
		if (bitmap == null)
		{
			return null;
		}
		List<byte> list = new List<byte>();
		bool[,] matrix = ToPixelMatrix(ref bitmap);
		int xLimit = matrix.GetLength(0) - 1;
		int yLimit = matrix.GetLength(1) - 1;
		int horizontalDpi = (int)dpi;
		int verticalDpi = (int)dpi;
		list.Add(10);
		list.Add(0);
		list.Add(1);
		list.Add(1);
		list.Add(0);
		list.Add(0);
		list.Add(0);
		list.Add(0);
		list.Add((byte)xLimit);
		list.Add((byte)(xLimit >> 8));
		list.Add((byte)yLimit);
		list.Add((byte)(yLimit >> 8));
		// Incrementing the limits turns them back into the padded width and height: a 13x10 image
		// stores 15 and 9, then encodes 10 rows of 2 bytes.
		xLimit++;
		yLimit++;
		list.Add((byte)horizontalDpi);
		list.Add((byte)(horizontalDpi >> 8));
		list.Add((byte)verticalDpi);
		list.Add((byte)(verticalDpi >> 8));
		byte[] palette = new byte[48];
		palette[3] = byte.MaxValue;
		palette[4] = byte.MaxValue;
		palette[5] = byte.MaxValue;
		list.AddRange(palette);
		list.Add(0);
		list.Add(1);
		int bytesPerLine = xLimit / 8;
		list.Add((byte)bytesPerLine);
		list.Add((byte)(bytesPerLine >> 8));
		list.Add(1);
		list.Add(0);
		list.Add(0);
		list.Add(0);
		list.Add(0);
		list.Add(0);
		// The filler brings the header to 128 bytes: 74 bytes are written before it, plus 54.
		byte[] filler = new byte[54];
		list.AddRange(filler);
		for (int y = 0; y < yLimit; y++)
		{
			int x = 0;
			// Runs are capped at 63 so the count fits under the two high marker bits. A single
			// byte above 63 is still written as a run of one, which keeps literals from reading as
			// markers. For example, three 0xFF bytes give 0xC3, 0xFF, while a lone 0x20 is written
			// as it is.
			while (x < bytesPerLine)
			{
				int value = GetPcxByte(x, y, ref matrix);
				int runLength = 1;
				x++;
				while (x < bytesPerLine)
				{
					int next = GetPcxByte(x, y, ref matrix);
					if (value != next)
					{
						break;
					}
					runLength++;
					x++;
					if (runLength == 63)
					{
						break;
					}
				}
				if (runLength > 1 || value > 63)
				{
					int marker = runLength | 0xC0;
					list.Add((byte)marker);
					list.Add((byte)value);
				}
				else
				{
					list.Add((byte)value);
				}
			}
		}
		return list.ToArray();
	}

	/// <summary>
	/// Each bit is 1 for white and 0 for black, with the leftmost column as the most significant
	/// bit, and columns past the grid count as white; for example, black followed by seven white
	/// gives 0x7F.
	/// </summary>
	private static int GetPcxByte(int byteIndex, int row, ref bool[,] matrix)
	{
		int lastColumn = matrix.GetLength(0) - 1;
		int result = 0;
		int bit = 0;
		int start = byteIndex * 8;
		for (int i = 0; i < 8; i++)
		{
			bit = ((start + i <= lastColumn) ? ((!matrix[start + i, row]) ? 1 : 0) : 1);
			result |= bit << 7 - i;
		}
		return result;
	}

	/// <summary>
	/// Sets byte 13 to 1 and writes the rounded dpi as a big-endian 16-bit value into bytes 14–15
	/// and again into 16–17; for example, 300 is hex 012C, giving 0x01, 0x2C. Null input or input
	/// of 20 bytes or fewer is left as it is.
	/// </summary>
	internal static void SetResolution(ref byte[] data, float dpi)
	{
		if (data != null && data.Length > 20)
		{
			data[13] = 1;
			string text = Convert.ToString((int)Math.Round(dpi, 0, MidpointRounding.AwayFromZero), 16).PadLeft(4, '0');
			byte high = Convert.ToByte(text.Substring(0, 2), 16);
			data[16] = high;
			data[14] = high;
			byte low = Convert.ToByte(text.Substring(2, 2), 16);
			data[17] = low;
			data[15] = low;
		}
	}

	/// <summary>
	/// Inserts a 21-byte chunk before the first match of a four-byte marker, once bytes 1–3 match a
	/// fixed signature. The chunk holds a length of 9, four type bytes, the dpi per metre twice as
	/// big-endian 32-bit values, a unit byte of 1 and a CRC-32. If the marker is missing or sits at
	/// offset 4 or less, data is returned unchanged.
	/// </summary>
	internal static byte[] InsertPhysChunk(ref byte[] data, float dpi)
	{
		if (data != null)
		{
			int length = data.Length;
			if (length > 20 && data[1] == 80 && data[2] == 78 && data[3] == 71)
			{
				byte[] marker = new byte[4]
				{
					73,
					68,
					65,
					84
				};
				int position = 0;
				for (int i = 0; i < length; i++)
				{
					if (data[i] == marker[0] && i + 1 < length && data[i + 1] == marker[1] && i + 2 < length && data[i + 2] == marker[2] && i + 3 < length && data[i + 3] == marker[3])
					{
						position = i;
						break;
					}
				}
				if (position > 4)
				{
					// Stepping back four bytes places the insertion before the length field that
					// precedes the marker.
					position -= 4;
					// For example, 300 dpi / 0.0254 is 11811.02, which truncates to 11811, hex
					// 00002E23.
					string text = Convert.ToString((int)(dpi / 0.0254f), 16).PadLeft(8, '0');
					byte[] chunk = new byte[21];
					chunk[0] = 0;
					chunk[1] = 0;
					chunk[2] = 0;
					chunk[3] = 9;
					chunk[4] = 112;
					chunk[5] = 72;
					chunk[6] = 89;
					chunk[7] = 115;
					chunk[8] = chunk[12] = Convert.ToByte(text.Substring(0, 2), 16);
					chunk[9] = chunk[13] = Convert.ToByte(text.Substring(2, 2), 16);
					chunk[10] = chunk[14] = Convert.ToByte(text.Substring(4, 2), 16);
					chunk[11] = chunk[15] = Convert.ToByte(text.Substring(6, 2), 16);
					chunk[16] = 1;
					using (Crc32 crc = new Crc32())
					{
						// The checksum covers bytes 4–16, the type and data without the length,
						// and its four bytes are stored in the order ComputeHash returns them.
						byte[] checksum = crc.ComputeHash(chunk, 4, 13);
						chunk[17] = checksum[0];
						chunk[18] = checksum[1];
						chunk[19] = checksum[2];
						chunk[20] = checksum[3];
					}
					byte[] result = new byte[length + chunk.Length];
					int j;
					for (j = 0; j < position; j++)
					{
						result[j] = data[j];
					}
					for (int k = 0; k < chunk.Length; k++)
					{
						result[j] = chunk[k];
						j++;
					}
					for (; position < length; position++)
					{
						result[j] = data[position];
						j++;
					}
					// The caller passes its buffer by ref and keeps it, so the longer array replaces it there.
					data = result;
					return result;
				}
			}
		}
		return data;
	}

	/// <summary>
	/// Scales the bitmap so its longer side equals size, keeps the aspect ratio and centres it on a
	/// square filled with background. For example, 400x200 into 100 gives scale 4 and a 100x50
	/// image placed at top 25. A null bitmap or a size of zero or less returns null.
	/// </summary>
	internal static SKBitmap ResizeToSquare(ref SKBitmap bitmap, int size, SKColor background)
	{
		if (bitmap == null || size <= 0)
		{
			return null;
		}
		double height = bitmap.Height;
		double width = bitmap.Width;
		double scale = Math.Max(height, width) / (double)size;
		int scaledWidth = (int)(width / scale);
		int scaledHeight = (int)(height / scale);
		SKBitmap result = new SKBitmap(size, size);
		result.Erase(background);
		SKPaint paint = new SKPaint();
		try
		{
			paint.FilterQuality = SKFilterQuality.High;
			SKCanvas canvas = new SKCanvas(result);
			try
			{
				SKRect dest = SKRect.Empty;
				dest.Left = (size - scaledWidth) / 2;
				dest.Top = (size - scaledHeight) / 2;
				dest.Size = new SKSize(scaledWidth, scaledHeight);
				canvas.DrawBitmap(bitmap, dest, paint);
			}
			finally
			{
				canvas.Dispose();
			}
		}
		finally
		{
			paint.Dispose();
		}
		return result;
	}

	/// <summary>
	/// Reads a local file when the path exists and downloads otherwise. When source starts with a
	/// looked-up prefix, eight characters are cut off before the file check. Null or empty input
	/// returns null; read, download and decode errors reach the caller.
	/// </summary>
	internal static SKBitmap LoadFromPathOrUrl(string source)
	{
		SKBitmap result = null;
		if (source != null && source.Length > 0)
		{
			string path = source;
			if (path.StartsWith(StringTable.bad(1869650363)))
			{
				path = path.Substring(8);
			}
			if (File.Exists(path))
			{
				try
				{
					using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read))
					{
						result = DecodeBitmap(GraphicLoader.ReadStream(stream, 0));
					}
					return result;
				}
				catch (Exception ex)
				{
					throw ex;
				}
			}
			try
			{
				result = LoadFromUrl(path);
				return result;
			}
			catch (Exception ex2)
			{
				throw ex2;
			}
		}
		return result;
	}

	internal static SKBitmap LoadFromUrl(string url)
	{
		byte[] data = DownloadBytes(url);
		if (data != null)
		{
			return DecodeBitmap(data);
		}
		return null;
	}

	/// <summary>
	/// Reads the whole response body; the finally block disposes the response whether reading
	/// succeeds or throws.
	/// </summary>
	internal static byte[] DownloadBytes(string url)
	{
		HttpWebResponse httpWebResponse = null;
		byte[] result = null;
		try
		{
			httpWebResponse = (HttpWebResponse)((HttpWebRequest)WebRequest.Create(url)).GetResponse();
			result = GraphicLoader.ReadStream(httpWebResponse.GetResponseStream(), 0);
			return result;
		}
		catch (Exception ex)
		{
			throw ex;
		}
		finally
		{
			httpWebResponse?.Dispose();
		}
	}

	/// <summary>
	/// Decodes the bytes through a Skia managed stream over a memory stream; both streams are
	/// disposed before the result is returned.
	/// </summary>
	internal static SKBitmap DecodeBitmap(byte[] data)
	{
		SKBitmap result = null;
		try
		{
			using (MemoryStream stream = new MemoryStream(data))
			{
				using (SKManagedStream managedStream = new SKManagedStream(stream))
				{
					result = SKBitmap.Decode(managedStream);
				}
			}
			return result;
		}
		catch (Exception ex)
		{
			throw ex;
		}
	}

	internal static SKBitmap DecodeBase64Bitmap(string base64)
	{
		SKBitmap result = null;
		try
		{
			result = DecodeBitmap(Convert.FromBase64String(base64));
			return result;
		}
		catch (Exception ex)
		{
			throw ex;
		}
	}

	internal static SKBitmap DecodeBitmapFromStream(Stream stream)
	{
		SKBitmap result = null;
		try
		{
			result = DecodeBitmap(GraphicLoader.ReadStream(stream, 0));
			return result;
		}
		catch (Exception ex)
		{
			throw ex;
		}
	}

	/// <summary>
	/// Dithers in place with the histogram threshold after a gray pass, turning transparent pixels
	/// opaque white. It then writes hex rows without base64 and formats them with the unpacked byte
	/// count and the bytes per row.
	/// </summary>
	internal static string ToPrinterImageText(ref SKBitmap bitmap)
	{
		DitherBitmap(ref bitmap, 3, 50, false, true, true, false);
		int totalBytes;
		int bytesPerRow;
		byte[] data = ToZplHexData(ref bitmap, out totalBytes, out bytesPerRow, false);
		return string.Format(StringTable.bad(1869650346), totalBytes, bytesPerRow, Encoding.ASCII.GetString(data));
	}

	/// <summary>
	/// Emits text commands around raw colour rows: an origin when x and y are both non-negative,
	/// the dpi (203 is written as 200), height, width and fixed setup lines. Each row follows as a
	/// header with its byte count and then red, green and blue per pixel, so a 100-pixel row is
	/// announced as 300 bytes; a closing line ends the job.
	/// </summary>
	internal static byte[] BuildPrintJob(ref SKBitmap bitmap, int dpi, int x, int y)
	{
		int width = bitmap.Width;
		int height = bitmap.Height;
		List<byte> list = new List<byte>();
		// Registering the code-pages provider makes code page 850 available to
		// Encoding.GetEncoding on runtimes that include only the core encodings.
		System.Text.Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
		Encoding encoding = Encoding.GetEncoding(850);
		if (x >= 0 && y >= 0)
		{
			list.AddRange(encoding.GetBytes(string.Format(StringTable.bad(1869650317), x, y)));
		}
		list.AddRange(encoding.GetBytes(string.Format(StringTable.bad(1869650299), (dpi == 203) ? 200 : dpi)));
		list.AddRange(encoding.GetBytes(string.Format(StringTable.bad(1869650283), height)));
		list.AddRange(encoding.GetBytes(string.Format(StringTable.bad(1869650267), width)));
		list.AddRange(encoding.GetBytes(StringTable.bad(1869650251)));
		list.AddRange(encoding.GetBytes(StringTable.bad(1869650239)));
		list.AddRange(encoding.GetBytes(StringTable.bad(1869650227)));
		list.AddRange(encoding.GetBytes(StringTable.bad(1869650205)));
		list.AddRange(encoding.GetBytes(StringTable.bad(1869650193)));
		SKColor[] pixels = bitmap.Pixels;
		SKColor pixel = SKColors.Black;
		List<byte> rowBytes = new List<byte>();
		for (int row = 0; row < height; row++)
		{
			rowBytes.Clear();
			for (int column = 0; column < width; column++)
			{
				pixel = pixels[row * width + column];
				rowBytes.AddRange(new byte[3]
				{
					pixel.Red,
					pixel.Green,
					pixel.Blue
				});
			}
			list.AddRange(encoding.GetBytes(string.Format(StringTable.bad(1869650181), rowBytes.Count)));
			list.AddRange(rowBytes.ToArray());
		}
		list.AddRange(encoding.GetBytes(StringTable.bad(1869650171)));
		return list.ToArray();
	}
}
