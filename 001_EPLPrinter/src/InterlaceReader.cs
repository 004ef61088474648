/*
 * Places the rows of a PNG image decoded in Adam7 interlace order into full-width row buffers.
 * SetPass picks a pass's row and column step and offset, and counts its rows and columns. SeekLine
 * then maps a line within that pass to an image row. WritePassInts or WritePassBytes copy one
 * decoded pass line into the image row, bit by bit when data is packed. SetPass must come before
 * SeekLine for a new pass, because SeekLine uses the current steps.
 */
#nullable disable
internal sealed class InterlaceReader
{
  private readonly PngImageInfo options;
  private int pass;
  private int passRows;
  private int passColumns;
  private int rowStep;
  private int columnStep;
  private int rowOffset;
  private int columnOffset;
  /// <summary>
  /// The pass's column offset and column step, scaled by ahg so they count array elements rather
  /// than pixels.
  /// </summary>
  private int firstSampleOffset;
  private int sampleStep;
  private int lineInPass = -1;
  private int imageRow = -1;
  /// <summary>
  /// Used for packed data: pixels per element, bits per pixel, and the mask for the leftmost pixel.
  /// All three are 1 when ahp is false.
  /// </summary>
  private readonly int pixelsPerByte;
  private readonly int firstMask;
  private readonly int bitsPerPixel;
  /// <summary>
  /// Kept only for callers through the getters and setters below; nothing in this class reads them.
  /// </summary>
  private int[][] intRows;
  private byte[][] byteRows;

  internal InterlaceReader(PngImageInfo options)
  {
    this.options = options;
    this.pass = 0;
    // With ahp set, each pixel uses ahf bits. For example, ahf 2 gives pixelsPerByte 4 and
    // firstMask 0xC0, the top two bits. Any ahf other than 1 or 2 gets the top four bits.
    if (this.options.ahp)
    {
      this.pixelsPerByte = 8 / this.options.ahf;
      this.bitsPerPixel = this.options.ahf;
      if (this.options.ahf == 1)
      {
        this.firstMask = 128 /*0x80*/;
      }
      else
      {
        switch (this.options.ahf)
        {
          case 2:
            this.firstMask = 192 /*0xC0*/;
            break;
          default:
            this.firstMask = 240;
            break;
        }
      }
    }
    else
      this.firstMask = this.bitsPerPixel = this.pixelsPerByte = 1;
    // pass starts at 0 so this SetPass(1) is not skipped by the same-pass early return.
    // SeekLine(0) then puts the reader on image row 0.
    this.SetPass(1);
    this.SeekLine(0);
  }

  internal void SeekLine(int line)
  {
    this.lineInPass = line;
    this.imageRow = line * this.rowStep + this.rowOffset;
    if (this.imageRow < 0 || this.imageRow >= this.options.ahe)
      throw new ChannelException(StringTable.bad(1869637409) /*0x6F47BAA1*/);
  }

  internal void SetPass(int newPass)
  {
    if (this.pass == newPass)
      return;
    this.pass = newPass;
    switch (this.pass)
    {
      case 1:
        this.columnStep = 8;
        this.rowStep = 8;
        this.columnOffset = 0;
        this.rowOffset = 0;
        break;
      case 2:
        this.columnStep = 8;
        this.rowStep = 8;
        this.columnOffset = 4;
        this.rowOffset = 0;
        break;
      case 3:
        this.columnStep = 4;
        this.rowStep = 8;
        this.columnOffset = 0;
        this.rowOffset = 4;
        break;
      case 4:
        this.columnStep = 4;
        this.rowStep = 4;
        this.columnOffset = 2;
        this.rowOffset = 0;
        break;
      case 5:
        this.columnStep = 2;
        this.rowStep = 4;
        this.columnOffset = 0;
        this.rowOffset = 2;
        break;
      case 6:
        this.columnStep = 2;
        this.rowStep = 2;
        this.columnOffset = 1;
        this.rowOffset = 0;
        break;
      case 7:
        this.columnStep = 1;
        this.rowStep = 2;
        this.columnOffset = 0;
        this.rowOffset = 1;
        break;
      default:
        throw new ChannelException(StringTable.bad(1869637368) /*0x6F47BAD8*/ + this.pass.ToString());
    }
    // Counts the rows rowOffset, rowOffset+rowStep and so on that lie below ahe, dropping one when
    // the first estimate overshoots. Example: ahe 4 in pass 3 gives (4-4)/8+1 = 1, but row 4 is
    // not below 4, so passRows becomes 0.
    this.passRows = (this.options.ahe - this.rowOffset) / this.rowStep + 1;
    if ((this.passRows - 1) * this.rowStep + this.rowOffset >= this.options.ahe)
      --this.passRows;
    this.passColumns = (this.options.ahd - this.columnOffset) / this.columnStep + 1;
    if ((this.passColumns - 1) * this.columnStep + this.columnOffset >= this.options.ahd)
      --this.passColumns;
    // A pass with no columns holds no pixels, so it also gets no rows.
    if (this.passColumns == 0)
      this.passRows = 0;
    // Example: ahg 3 in pass 2 gives sampleStep 24 and firstSampleOffset 12.
    this.sampleStep = this.columnStep * this.options.ahg;
    this.firstSampleOffset = this.columnOffset * this.options.ahg;
  }

  internal void WritePassInts(int[] source, int[] target, bool packed)
  {
    // Packed copying needs both ahp and the caller's flag; otherwise each pixel's ahg samples are
    // copied whole.
    if (this.options.ahp & packed)
    {
      this.WritePackedInts(source, target);
    }
    else
    {
      int sourceIndex = 0;
      int targetIndex = this.firstSampleOffset;
      // Reads passColumns pixels back to back from source and writes each one sampleStep elements
      // apart in target, starting at firstSampleOffset.
      while (sourceIndex < this.passColumns * this.options.ahg)
      {
        for (int sample = 0; sample < this.options.ahg; ++sample)
          target[targetIndex + sample] = source[sourceIndex + sample];
        sourceIndex += this.options.ahg;
        targetIndex += this.sampleStep;
      }
    }
  }

  private void WritePackedInts(int[] source, int[] target)
  {
    // Bits are ORed into target and never cleared, so target must start at zero or hold only other
    // passes' pixels.
    int mask = this.firstMask;
    int sourcePosition = -1;
    for (int column = 0; column < this.passColumns; ++column)
    {
      int sourceIndex = column / this.pixelsPerByte;
      ++sourcePosition;
      if (sourcePosition >= this.pixelsPerByte)
        sourcePosition = 0;
      // The mask moves one pixel to the right per column and resets to firstMask when a new source
      // element begins. Because sourcePosition starts at -1, column 0 lands on position 0 and the
      // shifted initial mask is replaced.
      mask >>= this.bitsPerPixel;
      if (sourcePosition == 0)
        mask = this.firstMask;
      int targetColumn = this.columnOffset + column * this.columnStep;
      int targetIndex = targetColumn / this.pixelsPerByte;
      int targetPosition = targetColumn % this.pixelsPerByte;
      int value = source[sourceIndex] & mask;
      // Example at 1 bit per pixel in pass 2: column 0 takes bit 0x80 of source[0] for target
      // column 4, and a shift of 4 puts it at 0x08 of target[0]. Column 1 takes 0x40 for column
      // 12, and a shift of 3 puts it at 0x08 of target[1].
      int shift = targetPosition - sourcePosition;
      if (shift > 0)
        value >>= shift * this.bitsPerPixel;
      else if (shift < 0)
        value <<= -shift * this.bitsPerPixel;
      target[targetIndex] |= value;
    }
  }

  internal void WritePassBytes(byte[] source, byte[] target, bool packed)
  {
    // Same placement as WritePassInts, on byte arrays.
    if (this.options.ahp & packed)
    {
      this.WritePackedBytes(source, target);
    }
    else
    {
      int sourceIndex = 0;
      int targetIndex = this.firstSampleOffset;
      while (sourceIndex < this.passColumns * this.options.ahg)
      {
        for (int sample = 0; sample < this.options.ahg; ++sample)
          target[targetIndex + sample] = source[sourceIndex + sample];
        sourceIndex += this.options.ahg;
        targetIndex += this.sampleStep;
      }
    }
  }

  private void WritePackedBytes(byte[] source, byte[] target)
  {
    int mask = this.firstMask;
    int sourcePosition = -1;
    for (int column = 0; column < this.passColumns; ++column)
    {
      int sourceIndex = column / this.pixelsPerByte;
      ++sourcePosition;
      if (sourcePosition >= this.pixelsPerByte)
        sourcePosition = 0;
      mask >>= this.bitsPerPixel;
      if (sourcePosition == 0)
        mask = this.firstMask;
      int targetColumn = this.columnOffset + column * this.columnStep;
      int targetIndex = targetColumn / this.pixelsPerByte;
      int targetPosition = targetColumn % this.pixelsPerByte;
      int value = source[sourceIndex] & mask;
      int shift = targetPosition - sourcePosition;
      if (shift > 0)
        value >>= shift * this.bitsPerPixel;
      else if (shift < 0)
        value <<= -shift * this.bitsPerPixel;
      target[targetIndex] |= (byte) value;
    }
  }

  /// <summary>
  /// True only on the last row of pass 7, which is the final line of the whole interlaced image.
  /// </summary>
  internal bool IsLastLineInPass() => this.pass == 7 && this.lineInPass == this.passRows - 1;

  internal int GetLine() => this.lineInPass;

  /// <summary>
  /// Returns the image row for the current line, not a pixel count.
  /// </summary>
  internal int GetPixelIndex() => this.imageRow;

  internal int GetPass() => this.pass;

  internal int GetPassWidth() => this.passColumns;

  internal int GetPassRows() => this.passRows;

  /// <summary>
  /// The row count of the current pass, not of the whole image.
  /// </summary>
  internal int GetRowCount() => this.GetPassRows();

  internal int[][] GetIntRows() => this.intRows;

  internal void SetIntRows(int[][] rows) => this.intRows = rows;

  internal byte[][] GetByteRows() => this.byteRows;

  internal void SetByteRows(byte[][] rows) => this.byteRows = rows;
}
