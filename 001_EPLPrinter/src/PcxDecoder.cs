	/// <summary>
	///  Decodes PCX images
	/// </summary>
	internal sealed class PcxDecoder {
		#region variables

		/// <summary>
		/// One color per pixel in row-major order, sized width times height in DecodeRle and filled
		/// by FillPixels; it is dropped again by ReleaseBuffers, so only the bitmap keeps the
		/// result.
		/// </summary>
		private SkiaSharp.SKColor[] pixelColors;

        /// <summary>
        /// Sixteen colors, taken either from header bytes 16 to 63 or from a fixed set for versions
        /// 3 and 4.
        /// </summary>
        private System.Collections.Generic.List<SkiaSharp.SKColor> headerPalette;

        /// <summary>
        /// The 256-entry palette from the last 768 bytes of the file, filled only when the marker
        /// byte 12 sits just before them.
        /// </summary>
        private System.Collections.Generic.List<SkiaSharp.SKColor> extendedPalette;

        /// <summary>
        /// Holds the RLE-decoded bytes first; SplitPlanes then rewrites it into one palette index
        /// or gray value per pixel.
        /// </summary>
        private System.Collections.Generic.List<byte> pixelData;

        /// <summary>
        /// For three-plane images, each color list starts as a full copy of the decoded stream and
        /// is trimmed until entry n belongs to pixel n.
        /// </summary>
        private System.Collections.Generic.List<byte> redData;

        private System.Collections.Generic.List<byte> greenData;

        private System.Collections.Generic.List<byte> blueData;

        // #00h: PCX = 10
        private int manufacturer;

        // 01h: version;
        private int version;

        // 02h: encoding;
        private int encoding;

        // 03h: bits per pixel per plane;
        private int bitsPerPixel;

        // 04h-05h: min x;
        private int minX;

        // 06h-07h: min y;
        private int minY;

        // 08h-09h: max x;
        private int maxX;

        // 0ah-0bh: max y;
        private int maxY;

        // 0ch-0dh: hdpi;
        private int horizontalDpi;

        // 0eh-0fh: vdpi;
        private int verticalDpi;

        // 41h: number of planes (3=24 bits pcx);
        private int planes;

        // 42h-43h: bytes per scanline;
        private int bytesPerLine;

        // 44h-45h: palette information;
        private int paletteInfo;

        // 46h-47h: horizontal screen size;
        private int horizontalScreenSize;

        // 48h-49h: vertical screen size;
        private int verticalScreenSize;

        // max width - min width + 1 (image width);
        private int imageWidth;

        // max height - min height + 1 (image height);
        private int imageHeight;

        // bytes of a full line (all planes);
        private int totalLineBytes;

        // padding bytes = totalLineBytes * (8 / bitsPerPixel) - imageWidth;
        private int paddingBytes;

        // number of decoded bytes
        private int decodedCount;

        // 128: Image data
        private byte[] fileData;

        /// <summary>
        /// Stays true unless some header triple has all three components nonzero.
        /// </summary>
        private bool headerPaletteEmpty;

        private bool noExtendedPalette;

        // final image result
        private SkiaSharp.SKBitmap bitmap;

        /// <summary>
        /// Color of set bits in monochrome images, and the fill color when ConvertMonochrome crops.
        /// </summary>
        private SkiaSharp.SKColor foreground = SkiaSharp.SKColors.White;

        /// <summary>
        /// Color of clear bits in monochrome images.
        /// </summary>
        private SkiaSharp.SKColor background = SkiaSharp.SKColors.Black;
        #endregion

        #region constructors and destructors

        /// <summary>
        /// Leaves bitmap null, so GetBitmap returns null for an instance built this way.
        /// </summary>
        public PcxDecoder() {
			bitmap = null;
			ReleaseBuffers();
		}

		/// <summary>
		/// Runs the whole pipeline in a fixed order: the header supplies the sizes every later step
		/// uses, DecodeRle allocates the bitmap, SplitPlanes reshapes the bytes that FillPixels
		/// colors, and ReleaseBuffers keeps only the bitmap and the header fields; a null array
		/// throws NullReferenceException and an empty one throws IndexOutOfRangeException at the
		/// first byte.
		/// </summary>
		public PcxDecoder(byte[] data, SkiaSharp.SKColor backColor, SkiaSharp.SKColor foreColor)
		: this() {
			// Set before decoding because ConvertMonochrome reads both colors while it builds the
			// bitmap.
			SetBackground(backColor);
			SetForeground(foreColor);
			bitmap = null;
			ReleaseBuffers();
			fileData = data;
			manufacturer = fileData[0];
			if (manufacturer == 10) {
				InitializeLists();
				ReadHeader();
				ReadPalettes();
				DecodeRle();
				SplitPlanes();
				FillPixels();
				ReleaseBuffers();
			} else
				throw new System.Exception("Image Is Not Supported !!!");
		}
		#endregion

		#region methods

		/// <summary>
		/// Returns the bit's weight when the bit is set, so callers add weights to build a pixel
		/// value.
		/// </summary>
		private byte BitValue(bool isSet, byte value) {
			if (isSet)
				return value;
			return 0;
		}
		/// <summary>
		/// Returns the absolute value
		/// </summary>
		private int Abs(int value) {
			if (value < 0)
				return -value;
			return value;
		}

		/// <summary>
		/// Maps a 1-based pixel bit position to an index in a BitArray, which stores bit 0 of each
		/// byte first, so that position 1 lands on the byte's top bit. Example: position 1 leaves
		/// rest 1 and gives row*rowLength + 0 + 7; position 9 reduces to rest 1 and gives 8 + 7 =
		/// 15; position 8 gives offset 0.
		/// </summary>
		private int BitIndex(int position, int row, int rowLength) {
			var rest = position;
			for ( ; rest > 8; rest -= 8) { }
			return (row * rowLength) + (position - rest) + Abs(rest - 8);
		}
		/// <summary>
		/// Dispose unused objects
		/// </summary>
		private void ReleaseBuffers() {
			pixelColors = null;
			headerPalette = null;
			extendedPalette = null;
			pixelData = null;
			redData = null;
			greenData = null;
			blueData = null;
			fileData = null;
			// The bitmap is not cleared here, so it outlives the buffers.
			System.GC.Collect();
		}
		/// <summary>
		/// Initialize colors and pixels data
		/// </summary>
		private void InitializeLists() {
			headerPalette = new System.Collections.Generic.List<SkiaSharp.SKColor>();
			extendedPalette = new System.Collections.Generic.List<SkiaSharp.SKColor>();
			pixelData = new System.Collections.Generic.List<byte>();
			redData = new System.Collections.Generic.List<byte>();
			greenData = new System.Collections.Generic.List<byte>();
			blueData = new System.Collections.Generic.List<byte>();
		}
		/// <summary>
		/// Read file header information
		/// </summary>
		private void ReadHeader() {
			// Two-byte fields are little-endian: bytes 4 = 0x3F and 5 = 0x01 give minX 0x013F =
			// 319; arrays shorter than 74 bytes throw IndexOutOfRangeException here.
			version = fileData[1];
			encoding = fileData[2];
			bitsPerPixel = fileData[3];
			minX = (fileData[5] << 8) | fileData[4];
			minY = (fileData[7] << 8) | fileData[6];
			maxX = (fileData[9] << 8) | fileData[8];
			maxY = (fileData[11] << 8) | fileData[10];
			horizontalDpi = (fileData[13] << 8) | fileData[12];
			verticalDpi = (fileData[15] << 8) | fileData[14];
			planes = fileData[65];
			bytesPerLine = (fileData[67] << 8) | fileData[66];
			paletteInfo = (fileData[69] << 8) | fileData[68];
			horizontalScreenSize = (fileData[71] << 8) | fileData[70];
			verticalScreenSize = (fileData[73] << 8) | fileData[72];
			// A zero bitsPerPixel would divide by zero in the padding formula, and inverted bounds
			// would give non-positive sizes.
			if (bitsPerPixel == 0 || planes == 0 || bytesPerLine == 0 || maxX < minX || maxY < minY)
				throw new System.Exception("Image Is Not Supported !!!");
			// The bounds are inclusive: minX 0 and maxX 319 give a width of 320.
			imageWidth = (maxX - minX) + 1;
			imageHeight = (maxY - minY) + 1;
			totalLineBytes = planes * bytesPerLine;
			// a scanline has to hold the whole width, and RLE expands two bytes to at most 63
			if ((long) imageWidth * bitsPerPixel > (long) bytesPerLine * 8
				|| (long) imageHeight * totalLineBytes > (long) (fileData.Length - 128) * 63)
				throw new System.Exception("Image Is Not Supported !!!");
			// Counts the bytes after the visible pixels in one full line. Example: one plane at 8
			// bpp, bytesPerLine 320, width 319 gives 320*1 - 319 = 1; three planes give 960 - 319
			// = 641, which is the green and blue lines plus padding.
			paddingBytes = totalLineBytes * (8 / bitsPerPixel) - imageWidth;
		}
		/// <summary>
		/// Read colors and palette data
		/// </summary>
		private void ReadPalettes() {
			headerPaletteEmpty = true;
			noExtendedPalette = true;
			// The loop reads sixteen RGB triples starting at bytes 16, 19, ..., 61.
			if (version != 3 && version != 4) {
				for (int i = 16; i < 64; i += 3) {
					if (fileData[i] != 0 && fileData[i + 1] != 0 && fileData[i + 2] != 0)
						headerPaletteEmpty = false;
					headerPalette.Add(new SkiaSharp.SKColor(fileData[i], fileData[i + 1], fileData[i + 2]));
				}
			} else {
				// Versions 3 and 4 get eight fixed colors padded with eight black entries, so
				// indices 0 to 15 stay valid.
				headerPalette.Add(new SkiaSharp.SKColor(0, 0, 0));
				headerPalette.Add(new SkiaSharp.SKColor(0, 0, 255));
				headerPalette.Add(new SkiaSharp.SKColor(0, 255, 0));
				headerPalette.Add(new SkiaSharp.SKColor(0, 255, 255));
				headerPalette.Add(new SkiaSharp.SKColor(255, 0, 0));
				headerPalette.Add(new SkiaSharp.SKColor(255, 0, 255));
				headerPalette.Add(new SkiaSharp.SKColor(255, 255, 0));
				headerPalette.Add(new SkiaSharp.SKColor(255, 255, 255));
				for (int i = 0; i < 8; i++)
					headerPalette.Add(new SkiaSharp.SKColor(0, 0, 0));
			}
			// 256 colors palette at the end of the file
			if (fileData.Length > 768 && fileData[fileData.Length - 768 - 1] == 12) {
				noExtendedPalette = false;
				for (int i = fileData.Length - 768; i < fileData.Length; i += 3)
					extendedPalette.Add(new SkiaSharp.SKColor(fileData[i], fileData[i + 1], fileData[i + 2]));
			}
		}
		/// <summary>
		/// Read pixel data for all image planes
		/// </summary>
		private void DecodeRle() {
			pixelColors = new SkiaSharp.SKColor[imageWidth * imageHeight];
			bitmap = new SkiaSharp.SKBitmap(imageWidth, imageHeight);
			// Pixel data starts right after the 128-byte header.
			int position = 128;
			byte count = 0;
			byte value = 0;
			// RLE encoding interpretation
			try {
				do {
					byte current = fileData[position++];
					// A byte with both top bits set (192 or more) starts a run: the low six bits
					// give the count (0 to 63) and the next byte the value, so 0xC5 0x7A gives
					// five 0x7A bytes. A run byte in the last position is taken as a literal.
					if ((current & 192) == 192 && position < fileData.Length) {
						count = (byte) (current & 63);
						value = fileData[position++];
					} else {
						count = 1;
						value = current;
					}
					for (int i = 0; i < count; i++)
						pixelData.Add(value);
				} while (position < fileData.Length);
				// If exactly one line more than the header height was decoded, the height grows by
				// one. Example: height 10 and bytesPerLine 40 with 440 decoded bytes gives height
				// 11.
				decodedCount = pixelData.Count;
				// there should be an extra row ?!!
				if (decodedCount == (imageHeight * bytesPerLine) + bytesPerLine)
					imageHeight++;
			} catch {
				// Every failure, including reads past the array, surfaces as this one message.
				throw new System.Exception("Error at reading pixel data !");
			}
		}
		/// <summary>
		/// Converts the 1-bpp data to a bitmap
		/// </summary>
		private SkiaSharp.SKBitmap ConvertMonochrome() {
			// Width and height come from the decoded data rather than the header. Example:
			// bytesPerLine 10 and 2000 bytes give width 80 and height 200.
			var width = bytesPerLine << 3;
			int height = (pixelData.Count << 3) / width;
			// DIB is 1-bit
			var pixels = new SkiaSharp.SKColor[width * height];
			byte value = 0;
			int index = 0;
			foreach (byte item in pixelData) {
				value = item;
				// Each byte yields eight pixels from its top bit down; a set bit gets the
				// foreground color.
				pixels[index] = ((value & 128) == 128) ? GetForeground() : GetBackground();
				index++;
				pixels[index] = ((value & 64) == 64) ? GetForeground() : GetBackground();
				index++;
				pixels[index] = ((value & 32) == 32) ? GetForeground() : GetBackground();
				index++;
				pixels[index] = ((value & 16) == 16) ? GetForeground() : GetBackground();
				index++;
				pixels[index] = ((value & 8) == 8) ? GetForeground() : GetBackground();
				index++;
				pixels[index] = ((value & 4) == 4) ? GetForeground() : GetBackground();
				index++;
				pixels[index] = ((value & 2) == 2) ? GetForeground() : GetBackground();
				index++;
				pixels[index] = ((value & 1) == 1) ? GetForeground() : GetBackground();
				index++;
			}
			var result = new SkiaSharp.SKBitmap(width, height);
			result.Pixels = pixels;
			// Padding columns are cut off by drawing the full-width image onto an imageWidth-wide
			// canvas that was first filled with the foreground color.
			if (width > imageWidth) {
				var cropped = new SkiaSharp.SKBitmap(imageWidth, height);
				cropped.Erase(GetForeground());
				using (var canvas = new SkiaSharp.SKCanvas(cropped)) {
					canvas.DrawBitmap(result, new SkiaSharp.SKRect(0, 0, width, height));
				}
				result.Dispose();
				return cropped;
			} else {
				return result;
			}
		}
		/// <summary>
		/// Converts planes to bits
		/// </summary>
		private void SplitPlanes() {
			// Any exception in here is discarded, and FillPixels then works on whatever pixelData
			// holds.
			try {
				// Two bits per pixel give an index from 0 to 3: BitIndex points at the pair's
				// upper bit (weight 2), and the bit before it adds 1. Column 1 reads bits 7 and 6;
				// column 3 reads bits 5 and 4.
				if (planes == 1 && bitsPerPixel == 2) {
					// Every pixel uses 2 bits
					System.Collections.BitArray bits = new System.Collections.BitArray(pixelData.ToArray());
					pixelData.Clear();
					int lineLength = (bits.Count / imageHeight) / planes;
					int rowLength = lineLength;
					for (int row = 0; row < imageHeight; row++) {
						for (int column = 1; column < (imageWidth * bitsPerPixel) + 1; column += bitsPerPixel) {
							int index = BitIndex(column, row, rowLength);
							pixelData.Add((byte) (BitValue(bits[index], 2) + BitValue(bits[index - 1], 1)));
						}
					}
				} else if (planes > 1 && planes < 5 && bitsPerPixel == 1) {
					System.Collections.BitArray[] planeBits;
					System.Collections.BitArray bits = new System.Collections.BitArray(pixelData.ToArray());
					pixelData.Clear();
					int planeLength = bits.Count / planes;
					int planeLineLength = (bits.Count / imageHeight) / planes;
					int lineLength = bits.Count / imageHeight;
					planeBits = new System.Collections.BitArray[planes];
					int plane = 0;
					for (; plane < planes; plane++) {
						planeBits[plane] = new System.Collections.BitArray(planeLength);
						int target = 0;
						for (int row = 0; row < imageHeight; row++) {
							for (int column = 0; column < planeLineLength; column++)
								planeBits[plane][target++] = bits[planeLineLength * plane + row * lineLength + column];
						}
					}
					for (int row = 0; row < imageHeight; row++) {
						for (int column = 1; column < imageWidth + 1; column++) {
							// Combines the bits at the same position across planes, with plane 0
							// worth 1 and plane 3 worth 8; bits in planes 0 and 2 give 5.
							int index = BitIndex(column, row, planeLineLength);
							if (planes == 4)
								pixelData.Add((byte) (BitValue(planeBits[3][index], 8) + BitValue(planeBits[2][index], 4) + BitValue(planeBits[1][index], 2) + BitValue(planeBits[0][index], 1)));
							else if (planes == 3)
								pixelData.Add((byte) (BitValue(planeBits[2][index], 4) + BitValue(planeBits[1][index], 2) + BitValue(planeBits[0][index], 1)));
							else if (planes == 2)
								pixelData.Add((byte) (BitValue(planeBits[1][index], 2) + BitValue(planeBits[0][index], 1)));
						}
					}
				} else if (planes == 3) {
					// refers to 24-bit data format
					redData.AddRange(pixelData);
					greenData.AddRange(pixelData);
					blueData.AddRange (pixelData);
					pixelData.Clear();
					// Red keeps the first imageWidth bytes of each line and removes the following
					// paddingBytes (the green and blue lines plus padding). i steps by imageWidth
					// because each removal pulls the next line up.
					for (int i = imageWidth; i < imageWidth * imageHeight; i += imageWidth)
						redData.RemoveRange(i, paddingBytes);
					// Dropping one line-length first makes green start at row 0's green segment.
					greenData.RemoveRange(0, bytesPerLine);
					for (int i = imageWidth; i < ((imageWidth * imageHeight) - paddingBytes); i += imageWidth)
						greenData.RemoveRange(i, paddingBytes);
					// Blue drops two line-lengths, so it starts at row 0's blue segment.
					blueData.RemoveRange(0, 2 * bytesPerLine);
					for (int i = imageWidth; i < imageWidth * imageHeight; i += imageWidth)
						blueData.RemoveRange(i, paddingBytes);
				} else if (planes == 1 && bitsPerPixel != 1) {
					// For single-plane 8 bpp data, this drops the padding after each row; width
					// 319 with bytesPerLine 320 removes one byte per row.
					for (int i = imageWidth; i < imageWidth * imageHeight; i += imageWidth)
						pixelData.RemoveRange(i, paddingBytes);
				}
			} catch {
			}
		}
		/// <summary>
		/// Converts each pixel to color
		/// </summary>
		private void FillPixels() {
			int index, y, x;
			// Single-plane 1 bpp images go to ConvertMonochrome instead, which replaces the bitmap
			// made in DecodeRle.
			if (bitsPerPixel != 1 || planes != 1) {
				// The first failure stops the loop, and pixels already written stay in the bitmap.
				try {
					for (index = 0; index < imageWidth * imageHeight; index++) {
						// The branch order matters: paletteInfo 2 makes single-plane images gray
						// before any palette is considered.
						if (planes == 1 && paletteInfo == 2)
							pixelColors[index] = new SkiaSharp.SKColor(pixelData[index], pixelData[index], pixelData[index]);
						else if (planes == 1 && bitsPerPixel == 2)
							pixelColors[index] = headerPalette[pixelData[index]];
						else if (planes == 1) {
							if (!noExtendedPalette)
								pixelColors[index] = extendedPalette[pixelData[index]];
							else {
								// Dividing by 16 maps 0 to 255 onto the sixteen header entries;
								// 200 picks entry 12.
								if (!headerPaletteEmpty)
									pixelColors[index] = headerPalette[pixelData[index] / 16];
								else
									pixelColors[index] = new SkiaSharp.SKColor(pixelData[index], pixelData[index], pixelData[index]);
							}
						} else if ((planes == 4 || planes == 3) && bitsPerPixel == 1)
							pixelColors[index] = headerPalette[pixelData[index]];
						else if (planes == 3 && paletteInfo == 1)
							pixelColors[index] = new SkiaSharp.SKColor(redData[index], greenData[index], blueData[index]);
						// Splits the linear index: with width 320, index 650 gives y 2 and x 10.
						y = index / imageWidth;
						x = index - (imageWidth * y);
						bitmap.SetPixel(x, y, pixelColors[index]);
					}
				} catch {
				}
			} else {
				bitmap = ConvertMonochrome();
			}
		}
		#endregion

		#region properties

		public SkiaSharp.SKColor GetForeground()
		{ return foreground; }

		public void SetForeground(SkiaSharp.SKColor value)
		{ foreground = value; }

		public SkiaSharp.SKColor GetBackground()
		{ return background; }

		public void SetBackground(SkiaSharp.SKColor value)
		{ background = value; }

		/// <summary>
		/// Casts the raw header value; values outside the enum remain as plain numbers.
		/// </summary>
		public PaletteInfo GetPaletteInfo()
		{ return (PaletteInfo) paletteInfo; }

		public PcxVersion GetVersion()
		{ return (PcxVersion) version; }

		/// <summary>
		/// Null when the parameterless constructor was used.
		/// </summary>
		public SkiaSharp.SKBitmap GetBitmap()
		{ return bitmap; }
		#endregion
	}
	/// <summary>
	/// Render filter that passes only records whose Name equals the given name.
	/// </summary>
	internal sealed class NameMatcher : IRenderFilter {
		#region variables

		private readonly string name;
		#endregion

		#region constructors and destructors

		public NameMatcher(string name)
		{ this.name = name; }
		#endregion

		#region methods

		/// <summary>
		/// string.Equals is ordinal and case-sensitive; a record with a null Name throws
		/// NullReferenceException, while a null name simply never matches.
		/// </summary>
		public bool Accepts(Record record)
		{
			var current = record;
			return current.Name.Equals(name);
		}
		#endregion
	}
