/*
 * Turns the content string into a Data Matrix ECC 200 symbol and adds drawing items for its dark
 * modules to the render context. Encode checks the content, runs the base encoder, then calls
 * DrawModules, which starts with BuildMatrix. BuildMatrix uses ParseInput to turn the text and '~'
 * escapes into values, writes any structured append or leading header code words itself, and lets
 * EncodeData compact the rest in ASCII, C40, Text, X12, EDIFACT or Base 256. It then picks a
 * SymbolSizes row, pads the data and appends interleaved Reed-Solomon code words. Next,
 * BuildPlacement gives every data-area cell a code word and bit number, BuildBitMap gives each
 * number its bit, and the result is copied into matrix between the finder and alignment lines. The
 * fields codewordList, bitMap, data, dataStart, eciValues and symbolIndex carry state from one
 * step to the next, so the steps run in that order within one call.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SkiaSharp;

internal class DataMatrixEncoder : EncoderBase
{
    /// <summary>
    /// Compaction requested by the caller; EncodeData reads it to choose the starting latch and
    /// overwrites it with Ascii whenever ParseInput recorded an ECI value.
    /// </summary>
    private CompactionMode compaction;
    /// <summary>
    /// When true, ParseInput treats '~' as the start of an escape sequence; when false every
    /// character, '~' included, goes through the current text encoding.
    /// </summary>
    private bool escapeEnabled;
    /// <summary>
    /// Pattern handed to EncoderBase.MatchesPattern in Encode; content that fails it raises error
    /// 11000 before any encoding work starts.
    /// </summary>
    private static string validCharacters = StringTable.bad(1869668980);
    /// <summary>
    /// Final code word stream: the padded data code words followed by the interleaved error
    /// correction code words. BuildBitMap splits each entry into eight bits and numbers entry i as
    /// code word i + 1.
    /// </summary>
    internal int[] Codewords;
    /// <summary>
    /// Size of the data area without finder and alignment lines, taken from SymbolSizes columns 5
    /// and 6; placement is a row-major array of exactly this many cells.
    /// </summary>
    private int mappingColumns, mappingRows;
    /// <summary>
    /// Full symbol size in modules, finder and alignment lines included; set from SymbolSizes
    /// columns 0 and 1 and used by DrawModules to walk matrix.
    /// </summary>
    protected int Columns = 0, Rows = 0;
    /// <summary>
    /// Cell value 0 means no bit was placed there and 1 a fixed dark cell; any value from 11 up is
    /// 10 times a 1-based code word number plus a bit number 1 to 8, the same key format bitMap
    /// uses.
    /// </summary>
    private int[] placement; //Holds all modules (cells)  
    /// <summary>
    /// Finished module grid indexed [row, column], 1 dark and 0 light; DrawModules reads only this
    /// array.
    /// </summary>
    private int[,] matrix;
    /// <summary>
    /// Values from ParseInput: 0 to 255 are bytes, 1001 marks FNC1 and 1002 marks an ECI number
    /// kept in eciValues; 234, 236 or 237 may sit at index 0 from the ~3, ~5 and ~6 escapes.
    /// </summary>
    private int[] data;
    /// <summary>
    /// Index in data where EncodeData starts; BuildMatrix advances it past a leading header value
    /// and a following FNC1 after writing their code words itself.
    /// </summary>
    private int dataStart;
    /// <summary>
    /// Encoding mode shared by EncodeData and LookAheadMode: 1 ASCII, 2 C40, 3 Text, 4 Base 256, 5
    /// X12, 6 EDIFACT. It starts as ASCII, which needs no latch code word.
    /// </summary>
    private int currentMode = 1;
    /// <summary>
    /// currentY is the vertical drawing cursor: DrawModules starts at it and adds one moduleSize
    /// per matrix row. lastX holds the x position of the last dark module drawn.
    /// </summary>
    private double currentY, lastX;
    /// <summary>
    /// Side length of one square module in the render context's units; the constructor sets it to
    /// 1/48.
    /// </summary>
    private double moduleSize;
    /// <summary>
    /// Lets FindSymbolIndex accept SymbolSizes rows whose row and column counts differ; BuildMatrix
    /// sets it for AutoDMRE.
    /// </summary>
    public bool AllowRectangular;
    /// <summary>
    /// Maps the index of each 1002 marker in data to the six-digit ECI number ParseInput read;
    /// EncodeData looks it up by the same index when it reaches the marker.
    /// </summary>
    Dictionary<int, long> eciValues = new Dictionary<int, long>();


    #region Fields
    //Holds all symbol sizes, used to pick the smallest one that stores the barcode value
    private static readonly short[,] SymbolSizes = {
                                        {10, 10, 8, 8, 1, 8, 8, 3, 5, 3, 5, 1, 0},
                                        {12, 12, 10, 10, 1, 10, 10, 5, 7, 5, 7, 1, 0},
                                        {8, 18, 6, 16, 1, 6, 16, 5, 7, 5, 7, 1, 0},
                                        {14, 14, 12, 12, 1, 12, 12, 8, 10, 8, 10, 1, 0},
                                        {8, 32, 6, 14, 2, 6, 28, 10, 11, 10, 11, 1, 0},
                                        {16, 16, 14, 14, 1, 14, 14, 12, 12, 12, 12, 1, 0},
                                        {12, 26, 10, 24, 1, 10, 24, 16, 14, 16, 14, 1, 0},
                                        {18, 18, 16, 16, 1, 16, 16, 18, 14, 18, 14, 1, 0},
                                        {20, 20, 18, 18, 1, 18, 18, 22, 18, 22, 18, 1, 0},
                                        {12, 36, 10, 16, 2, 10, 32, 22, 18, 22, 18, 1, 0},
                                        {22, 22, 20, 20, 1, 20, 20, 30, 20, 30, 20, 1, 0},
                                        {16, 36, 14, 16, 2, 14, 32, 32, 24, 32, 24, 1, 0},
                                        {24, 24, 22, 22, 1, 22, 22, 36, 24, 36, 24, 1, 0},
                                        {26, 26, 24, 24, 1, 24, 24, 44, 28, 44, 28, 1, 0},
                                        {16, 48, 14, 22, 2, 14, 44, 49, 28, 49, 28, 1, 0},
                                        {32, 32, 14, 14, 4, 28, 28, 62, 36, 62, 36, 1, 0},
                                        {36, 36, 16, 16, 4, 32, 32, 86, 42, 86, 42, 1, 0},
                                        {40, 40, 18, 18, 4, 36, 36, 114, 48, 114, 48, 1, 0},
                                        {44, 44, 20, 20, 4, 40, 40, 144, 56, 144, 56, 1, 0},
                                        {48, 48, 22, 22, 4, 44, 44, 174, 68, 174, 68, 1, 0},
                                        {52, 52, 24, 24, 4, 48, 48, 204, 84, 102, 42, 2, 0},
                                        {64, 64, 14, 14, 16, 56, 56, 280, 112, 140, 56, 2, 0},
                                        {72, 72, 16, 16, 16, 64, 64, 368, 144, 92, 36, 4, 0},
                                        {80, 80, 18, 18, 16, 72, 72, 456, 192, 114, 48, 4, 0},
                                        {88, 88, 20, 20, 16, 80, 80, 576, 224, 144, 56, 4, 0},
                                        {96, 96, 22, 22, 16, 88, 88, 696, 272, 174, 68, 4, 0},
                                        {104, 104, 24, 24, 16, 96, 96, 816, 336, 136, 56, 6, 0},
                                        {120, 120, 18, 18, 36, 108, 108, 1050, 408, 175, 68, 6, 0},
                                        {132, 132, 20, 20, 36, 120, 120, 1304, 496, 163, 62, 8, 0},
                                        {144, 144, 22, 22, 36, 132, 132, 1558, 620, 156, 62, 10, 0},
                                        {8, 48, 6, 22, 2, 6, 44, 18, 15, 18, 15, 1, 1},
                                        {8, 64, 6, 14, 4, 6, 56, 24, 18, 24, 18, 1, 1},
                                        {12, 64, 10, 14, 4, 10, 56, 43, 27, 43, 27, 1, 1},
                                        {24, 32, 22, 14, 2, 22, 28, 49, 28, 49, 28, 1, 1},
                                        {26, 32, 24, 14, 2, 24, 28, 52, 32, 52, 32, 1, 1},
                                        {24, 36, 22, 16, 2, 22, 32, 55, 33, 55, 33, 1, 1},
                                        {16, 64, 14, 14, 4, 14, 56, 62, 36, 62, 36, 1, 1},
                                        {26, 40, 24, 18, 2, 24, 36, 70, 38, 70, 38, 1, 1},
                                        {24, 48, 22, 22, 2, 22, 44, 80, 41, 80, 41, 1, 1},
                                        {26, 48, 24, 22, 2, 24, 44, 90, 42, 90, 42, 1, 1},
                                        {24, 64, 22, 14, 4, 22, 56, 108, 46, 108, 46, 1, 1},
                                        {26, 64, 24, 14, 4, 24, 56, 118, 50, 118, 50, 1, 1}
    };
    #endregion


    /// <summary>
    /// Modules default to 1/48 unit and the x cursor to 0; shape and structured append settings
    /// come from the field initializers at the end of the class, so symbolIndex starts at -1
    /// (Auto).
    /// </summary>
    public DataMatrixEncoder()
    {
        this.moduleSize = 0.020833333333333332;
        this.lastX = 0.0;
    }
    public double GetModuleSize()
    {
        return this.moduleSize;
    }
    public void SetModuleSize(double value)
    {
        this.moduleSize = value;
    }
    /// <summary>
    /// symbolIndex -1 and -2 stand for the two automatic shapes; any other value is a SymbolSizes
    /// row and maps to the enum value two higher. After BuildMatrix has run, this reports the size
    /// it picked.
    /// </summary>
    public DataMatrixSize GetShape()
    {
        if (this.symbolIndex == -1)
        {
            return DataMatrixSize.Auto;
        }
        if (this.symbolIndex == -2)
        {
            return DataMatrixSize.AutoDMRE;
        }
        return (DataMatrixSize)(this.symbolIndex + 2);
    }
    /// <summary>
    /// Inverse of GetShape: a fixed size is stored as its enum value minus 2 so it indexes
    /// SymbolSizes directly; the caller must pass a size whose value minus 2 is a row of that
    /// table.
    /// </summary>
    public void SetShape(DataMatrixSize value)
    {
        if (value == DataMatrixSize.Auto)
        {
            this.symbolIndex = -1;
            return;
        }
        if (value == DataMatrixSize.AutoDMRE)
        {
            this.symbolIndex = -2;
            return;
        }
        this.symbolIndex = (int)(value - 2);
    }
    public CompactionMode GetCompaction()
    {
        return this.compaction;
    }
    public void SetCompaction(CompactionMode value)
    {
        this.compaction = value;
    }
    public bool GetEscapeEnabled()
    {
        return this.escapeEnabled;
    }
    public void SetEscapeEnabled(bool value)
    {
        this.escapeEnabled = value;
    }
    public int GetPrimaryIndex()
    {
        return this.primaryIndex;
    }
    public void SetPrimaryIndex(int value)
    {
        this.primaryIndex = value;
    }
    public int GetSecondaryIndex()
    {
        return this.secondaryIndex;
    }
    public void SetSecondaryIndex(int value)
    {
        this.secondaryIndex = value;
    }
    public string GetStructuredAppendInfo()
    {
        return this.structuredAppendInfo;
    }
    public void SetStructuredAppendInfo(string value)
    {
        this.structuredAppendInfo = value;
    }
    public string GetEncodingName()
    {
        return this.encodingName;
    }
    /// <summary>
    /// Looks the text up as an encoding name first, then as a numeric code page; if both throw, it
    /// falls back to the default encoding named in StringTable, the one the field starts with.
    /// encodingName keeps the text as given even when the fallback is used.
    /// </summary>
    public void SetEncodingName(string value)
    {
        this.encodingName = value;
        try
        {
            this.encoding = Encoding.GetEncoding(value);
        }
        catch
        {
            try
            {
                this.encoding = Encoding.GetEncoding(int.Parse(value));
            }
            catch
            {
                this.encoding = Encoding.GetEncoding(StringTable.bad(1869669880));
            }
        }
    }

    /// <summary>
    /// Draws the modules of the barcode.
    /// </summary>
    protected virtual void DrawModules()
    {
        // BuildMatrix does all the encoding, so matrix, Rows and Columns are only valid after this
        // call.
        BuildMatrix();
        double x = 0.0;
        // Module positions use y as fixed here, while currentY is advanced separately so the
        // cursor ends Rows * moduleSize further down.
        double y = this.currentY;
        // When GetQuietZone() is zero, every dark module is drawn as its own square through brv.
        if (this.GetQuietZone() == 0f)
        {
            for (int i = 0; i < this.Rows; i++)
            {
                for (int j = 0; j < this.Columns; j++)
                {
                    if (this.matrix[i, j] != 0)
                    {
                        this.AddBar(x + (double)this.moduleSize * j, y + (double)this.moduleSize * i, (double)this.moduleSize);
                        // BuildMatrix makes the whole bottom row dark, so in both branches lastX
                        // ends at x + moduleSize * (Columns - 1).
                        this.lastX = x + (double)this.moduleSize * j;
                    }
                }
                this.currentY += (double)this.moduleSize;
            }
            return;
        }
        // From here on, dark modules are widened by GetQuietZone() toward their dark neighbours above and
        // to the right, so adjacent rectangles overlap. This is why the neighbour values are read
        // before each rectangle is added.
        y += (double)this.GetQuietZone();
        // The three neighbour values are recomputed for each dark module; positions outside the
        // grid count as light.
        int above = 0;
        int right = 0;
        int aboveRight = 0;
        for (int k = 0; k < this.Rows; k++)
        {
            for (int l = 0; l < this.Columns; l++)
            {
                if (this.matrix[k, l] != 0)
                {
                    if (k > 0)
                    {
                        above = this.matrix[k - 1, l];
                    }
                    else
                    {
                        above = 0;
                    }
                    if (l < this.Columns - 1)
                    {
                        right = this.matrix[k, l + 1];
                    }
                    else
                    {
                        right = 0;
                    }
                    if (k > 0 && l < this.Columns - 1)
                    {
                        aboveRight = this.matrix[k - 1, l + 1];
                    }
                    else
                    {
                        aboveRight = 0;
                    }
                    // A module with no dark neighbour above or to its right grows by GetQuietZone() in both
                    // directions.
                    if (above == 0 && right == 0)
                    {
                        GetRenderContext().GetItems().Add(new ModuleRect(x + (double)this.moduleSize * l, y + (double)this.moduleSize * k - (double)this.GetQuietZone(), (double)this.moduleSize + (double)this.GetQuietZone(), (double)this.moduleSize + (double)this.GetQuietZone()));
                    }
                    else if (above == 0 && right != 0)
                    {
                        // Dark right neighbour, light above: the rectangle still grows upward by
                        // GetQuietZone() but keeps a width of one module, next to the neighbour's
                        // own rectangle.
                        GetRenderContext().GetItems().Add(new ModuleRect(x + (double)this.moduleSize * l, y + (double)this.moduleSize * k - (double)this.GetQuietZone(), (double)this.moduleSize, (double)this.moduleSize + (double)this.GetQuietZone()));
                    }
                    else if (above != 0 && right == 0)
                    {
                        // Dark above, light to the right: the rectangle grows only to the right
                        // and starts at the module's own top.
                        GetRenderContext().GetItems().Add(new ModuleRect(x + (double)this.moduleSize * l, y + (double)this.moduleSize * k, (double)this.moduleSize + (double)this.GetQuietZone(), (double)this.moduleSize));
                    }
                    else if (aboveRight == 0)
                    {
                        // Above and right dark but the diagonal light: the module grows to the
                        // right as in the previous case, and a second rectangle of width
                        // |GetQuietZone()| and height moduleSize + GetQuietZone() is added past
                        // it, starting GetQuietZone() above the row.
                        GetRenderContext().GetItems().Add(new ModuleRect(x + (double)this.moduleSize * l, y + (double)this.moduleSize * k, (double)this.moduleSize + (double)this.GetQuietZone(), (double)this.moduleSize));
                        GetRenderContext().GetItems().Add(new ModuleRect(x + (double)this.moduleSize * l + (double)this.moduleSize + (double)this.GetQuietZone(), y + (double)this.moduleSize * k - (double)this.GetQuietZone(), (double)Math.Abs((double)this.GetQuietZone()), (double)this.moduleSize + (double)this.GetQuietZone()));
                    }
                    else
                    {
                        // All three neighbours dark: the module keeps its plain square size.
                        GetRenderContext().GetItems().Add(new ModuleRect(x + (double)this.moduleSize * l, y + (double)this.moduleSize * k, (double)this.moduleSize, (double)this.moduleSize));
                    }
                    this.lastX = x + (double)this.moduleSize * l;
                }
            }
            this.currentY += (double)this.moduleSize;
        }
    }
    /// <summary>
    /// Converts the text into data values, resolving escape sequences.
    /// </summary>
    private void ParseInput(string value)
    {
        // Null or empty content raises error 10000 before any values are produced.
        if (string.IsNullOrEmpty(value))
        {
            throw new PrinterException(10000);
        }
        List<int> list = new List<int>();
        int length = value.Length;
        for (int i = 0; i < length; i++)
        {
            // With escapes on, '~' starts a sequence whose next letter decides how many more
            // characters are consumed; a letter not listed falls through to the encoding lookup
            // further down.
            if (this.escapeEnabled && value[i] == '~')
            {
                if (i + 1 < length)
                {
                    if (value[i + 1] == '1')
                    {
                        // ~1 becomes 1001, a marker above the byte range that EncodeData turns
                        // into the FNC1 code word 232, or into the shift pair for FNC1 in C40 and
                        // Text.
                        list.Add(1001);
                        i++;
                    }
                    else if (value[i + 1] == 'd')
                    {
                        // ~d must be followed by three digits; byte.Parse rejects values above
                        // 255, which becomes error 14002. Example: "~d065" adds 65, and i += 4
                        // plus the loop's own i++ skip all five characters.
                        if (i + 4 < length && this.IsDigit(value[i + 2]) && this.IsDigit(value[i + 3]) && this.IsDigit(value[i + 4]))
                        {
                            try
                            {
                                list.Add((int)byte.Parse(value.Substring(i + 2, 3)));
                                i += 4;
                                continue;
                            }
                            catch
                            {
                                throw new PrinterException(14002, PrinterException.GetErrorMessages()[14000] + StringTable.bad(1869669865) + PrinterException.GetErrorMessages()[14002]);
                            }
                        }
                        throw new PrinterException(14002, PrinterException.GetErrorMessages()[14000] + StringTable.bad(1869669865) + PrinterException.GetErrorMessages()[14002]);
                    }
                    else if (value[i + 1] == 'h')
                    {
                        // ~h takes the next two characters as hexadecimal; Convert.ToInt32 throws
                        // for non-hex text, which becomes error 14003. Example: "~h41" adds 65 and
                        // consumes four characters.
                        if (i + 3 < length)
                        {
                            try
                            {
                                int hexValue = Convert.ToInt32(value.Substring(i + 2, 2), 16);
                                if (hexValue > 255)
                                {
                                    throw new PrinterException(14003, PrinterException.GetErrorMessages()[14000] + StringTable.bad(1869669865) + PrinterException.GetErrorMessages()[14003]);
                                }
                                list.Add(hexValue);
                                i += 3;
                                continue;
                            }
                            catch
                            {
                                throw new PrinterException(14003, PrinterException.GetErrorMessages()[14000] + StringTable.bad(1869669865) + PrinterException.GetErrorMessages()[14003]);
                            }
                        }
                        throw new PrinterException(14003, PrinterException.GetErrorMessages()[14000] + StringTable.bad(1869669865) + PrinterException.GetErrorMessages()[14003]);
                    }
                    else if (value[i + 1] == '3')
                    {
                        // ~3 is accepted only as the very first value and only when no structured
                        // append header will be written (secondaryIndex 1 or less); it stores 234
                        // for BuildMatrix to copy as the first data code word.
                        if (list.Count == 0 && this.secondaryIndex <= 1)
                        {
                            list.Add(234);
                            i++;
                        }
                        else
                        {
                            throw new PrinterException(14004, PrinterException.GetErrorMessages()[14000] + StringTable.bad(1869669865) + PrinterException.GetErrorMessages()[14004]);
                        }
                    }
                    else if (value[i + 1] == '5' || value[i + 1] == '6')
                    {
                        // ~5 and ~6 follow the same first-position rule and store 236 or 237.
                        if (list.Count == 0 && this.secondaryIndex <= 1)
                        {
                            list.Add((value[i + 1] == '5') ? 236 : 237);
                            i++;
                        }
                        else
                        {
                            throw new PrinterException(14005, PrinterException.GetErrorMessages()[14000] + StringTable.bad(1869669865) + PrinterException.GetErrorMessages()[14005]);
                        }
                    }
                    else if (value[i + 1] == '~')
                    {
                        // "~~" yields one literal '~', taken from the char cast to byte.
                        list.Add((int)((byte)value[i + 1]));
                        i++;
                    }
                    else if (value[i + 1] == '7')
                    {
                        // ~7 needs six digits; the 1002 marker goes into the list and the number
                        // into eciValues under the marker's index, which is list.Count - 1 right
                        // after the Add. Example: "~7000003" records 3.
                        if (i + 7 < length && this.IsDigit(value[i + 2]) && this.IsDigit(value[i + 3]) && this.IsDigit(value[i + 4]) && this.IsDigit(value[i + 5]) && this.IsDigit(value[i + 6]) && this.IsDigit(value[i + 7]))
                        {
                            try
                            {
                                long val = long.Parse(value.Substring(i + 2, 6));
                                list.Add(1002);
                                this.eciValues.Add(list.Count - 1, val);
                                i += 7;
                                continue;
                            }
                            catch
                            {
                                throw new PrinterException(14001, PrinterException.GetErrorMessages()[14000] + StringTable.bad(1869669865) + PrinterException.GetErrorMessages()[14001]);
                            }
                        }
                        throw new PrinterException(14001, PrinterException.GetErrorMessages()[14000] + StringTable.bad(1869669865) + PrinterException.GetErrorMessages()[14001]);
                    }
                    else
                    {
                        // For any other letter after '~', only the '~' is encoded here; the
                        // following character is handled normally on the next pass.
                        list.AddRange(LengthConverter.ToIntArray(this.encoding.GetBytes(value.Substring(i, 1))));
                    }
                }
                else
                {
                    // A '~' in the last position is encoded as itself.
                    list.AddRange(LengthConverter.ToIntArray(this.encoding.GetBytes(value.Substring(i, 1))));
                }
            }
            else
            {
                // Characters are encoded one at a time, so a character that the encoding turns
                // into several bytes adds several values.
                list.AddRange(LengthConverter.ToIntArray(this.encoding.GetBytes(value.Substring(i, 1))));
            }
        }
        this.data = list.ToArray();
    }
    /// <summary>
    /// Builds the modules for the barcode.
    /// </summary>
    private void BuildMatrix()
    {
        if (this.GetShape() == DataMatrixSize.AutoDMRE)
        {
            this.AllowRectangular = true;
        }
        // ParseInput either replaces data with the parsed values or throws, so data is set before
        // the header checks below read data[0].
        this.ParseInput(this.GetContent());
        if (this.data == null)
        {
            throw new PrinterException(10000);
        }
        // A structured append header comes first: 233, then the symbol position in the high four
        // bits and 17 minus the total count in the low four. For example, position 2 of 5 gives
        // 0001 and 1100, which is 28. The two file ID bytes follow.
        if (this.secondaryIndex > 1)
        {
            this.codewordList.Add(233);
            string positionBits = this.ToBinary(this.primaryIndex - 1, 4, true);
            string totalBits = this.ToBinary(17 - this.secondaryIndex, 4, true);
            this.codewordList.Add(Convert.ToInt32(positionBits + totalBits, 2));
            // The info string is left-padded with zeros to six digits and split into two
            // three-digit file IDs, each of which must be 1 to 254 or error 20000 follows.
            // Example: "12034" becomes "012034", giving 12 and 34. Non-digit text makes int.Parse
            // throw.
            string info = this.structuredAppendInfo.PadLeft(6, '0');
            int fileId1 = int.Parse(info.Substring(0, 3));
            int fileId2 = int.Parse(info.Substring(3, 3));
            if (fileId1 < 1 || fileId1 > 254 || fileId2 < 1 || fileId2 > 254)
            {
                throw new PrinterException(20000);
            }
            this.codewordList.Add(fileId1);
            this.codewordList.Add(fileId2);
        }
        // A header value from ~5, ~6 or ~3 is copied as a code word only when data[0] holds it and
        // the raw content also begins with the matching prefix from StringTable; dataStart is then
        // advanced so EncodeData skips it.
        if ((this.data[0] == 236 && this.GetContent().StartsWith(StringTable.bad(1869676344))) || (this.data[0] == 237 && this.GetContent().StartsWith(StringTable.bad(1869676337))) || (this.data[0] == 234 && this.GetContent().StartsWith(StringTable.bad(1869676330))))
        {
            if (this.data[0] == 236)
            {
                this.codewordList.Add(236);
            }
            else if (this.data[0] == 237)
            {
                this.codewordList.Add(237);
            }
            else
            {
                this.codewordList.Add(234);
            }
            this.dataStart++;
        }
        //if FNC1 then add 232 
        if (this.dataStart < this.data.Length && this.data[this.dataStart] == 1001)
        {
            this.codewordList.Add(232);
            this.dataStart++;
        }
        // EncodeData appends the compacted data to codewordList after any header code words
        // written above.
        this.EncodeData();
        if (this.codewordList.Count == 0)
        {
            throw new PrinterException(15000);
        }
        // For the automatic shapes the smallest fitting row is chosen; a fixed shape whose data
        // capacity (column 7) is too small is not enlarged but set to -1, which raises error 15000
        // below.
        if (this.symbolIndex == -1 || this.symbolIndex == -2)
        {
            this.symbolIndex = this.FindSymbolIndex(this.codewordList.Count);
        }
        else if (this.codewordList.Count > DataMatrixEncoder.SymbolSizes[this.symbolIndex, 7])
        {
            this.symbolIndex = -1;
        }
        if (this.symbolIndex == -1)
        {
            throw new PrinterException(15000);
        }
        // The chosen size is published as a property under a StringTable key, as the enum value
        // two above the row index.
        this.GetProperties().Add(StringTable.bad(1869676323), (DataMatrixSize)(this.symbolIndex + 2));
        // SymbolSizes columns: 0 and 1 symbol rows and columns, 2 and 3 data rows and columns per
        // region, 4 region count, 5 and 6 mapping rows and columns, 7 data code words, 8 error
        // code words, 9 and 10 data and error code words per block, 11 block count, 12 a flag set
        // on the rows from index 30 on. Example: row 0 is 10x10 with one 8x8 region, 3 data and 5
        // error code words in one block.
        int dataCapacity = DataMatrixEncoder.SymbolSizes[this.symbolIndex, 7];
        // Unused capacity is padded: the first pad is 129 as is, every later one goes through
        // Randomize253 with its 1-based position. Example: capacity 3 and one data code word give
        // 129, then Randomize253(129, 3) = 70.
        if (dataCapacity > this.codewordList.Count)
        {
            this.codewordList.Add(129);
            if (dataCapacity > this.codewordList.Count)
            {
                for (int i = this.codewordList.Count + 1; i <= dataCapacity; i++)
                {
                    this.codewordList.Add(this.Randomize253(129, i));
                }
            }
        }
        int errorCount = DataMatrixEncoder.SymbolSizes[this.symbolIndex, 8];
        this.Codewords = new int[dataCapacity + errorCount];
        // Field polynomial for the Reed-Solomon tables, binary 100101101, that is x^8 + x^5 + x^3
        // + x^2 + 1.
        int primitivePolynomial = 301;
        int key;
        if (errorCount > 0)
        {
            ReedSolomonEncoder encoder = new ReedSolomonEncoder();
            encoder.InitTables(primitivePolynomial);
            // Data code words are dealt round-robin to blocks: block j gets positions j, j +
            // blockCount, j + 2 * blockCount and so on, as GetBlockData collects them.
            int blockCount = DataMatrixEncoder.SymbolSizes[this.symbolIndex, 11];
            int blockDataSize = DataMatrixEncoder.SymbolSizes[this.symbolIndex, 9];
            int blockErrorSize = DataMatrixEncoder.SymbolSizes[this.symbolIndex, 10];
            int[] errorCodewords = new int[errorCount];
            for (int j = 0; j < blockCount; j++)
            {
                // Only the 144x144 row has ten blocks; its 1558 data code words split into eight
                // blocks of 156 and two of 155, so blocks 8 and 9 use 155.
                if (blockCount == 10 && j >= 8)
                {
                    blockDataSize = 155;
                }
                // The block array holds the data, the error code words and one spare cell; Encode
                // works in place, and the error code words are read from index blockData.Length
                // on.
                int[] block = new int[blockDataSize + blockErrorSize + 1];
                int[] blockData = this.GetBlockData(j, blockCount);
                Array.Copy(blockData, block, (int)blockDataSize);
                encoder.BuildGenerator(blockErrorSize, 1);
                encoder.Encode(ref block, (int)blockDataSize);
                int source = blockData.Length;
                // Error code words are interleaved the same round-robin way: error k of block j
                // lands at start + k * blockCount. With ten blocks the start offsets are rotated,
                // blocks 0 to 7 starting at 2 to 9 and blocks 8 and 9 at 0 and 1.
                int start = j;
                if (blockCount == 10)
                {
                    if (j <= 7)
                    {
                        start = j + 2;
                    }
                    else
                    {
                        start = j - 8;
                    }
                }
                for (int k = start; k < errorCount; k += blockCount)
                {
                    errorCodewords[k] = block[source];
                    source++;
                }
            }
            // Codewords holds the padded data first and the interleaved error code words after it,
            // the order in which BuildPlacement numbers them.
            Array.Copy(this.codewordList.ToArray(), this.Codewords, (int)this.codewordList.Count);
            Array.Copy(errorCodewords, 0, this.Codewords, this.codewordList.Count, errorCodewords.Length);
        }
        this.mappingRows = DataMatrixEncoder.SymbolSizes[this.symbolIndex, 5];
        this.mappingColumns = DataMatrixEncoder.SymbolSizes[this.symbolIndex, 6];
        this.placement = new int[this.mappingRows * this.mappingColumns];
        // BuildPlacement must run first: it gives each mapping cell its code word and bit key,
        // BuildBitMap then supplies the bit value for every key, and the loop further down
        // combines the two.
        this.BuildPlacement();
        this.BuildBitMap();
        this.Rows = DataMatrixEncoder.SymbolSizes[this.symbolIndex, 0];
        this.Columns = DataMatrixEncoder.SymbolSizes[this.symbolIndex, 1];
        this.matrix = new int[this.Rows, this.Columns];
        // These region sizes include the two border modules around each region's data area; they
        // are reduced back further down.
        int regionRows = DataMatrixEncoder.SymbolSizes[this.symbolIndex, 2] + 2;
        int regionColumns = DataMatrixEncoder.SymbolSizes[this.symbolIndex, 3] + 2;
        int regionCount = DataMatrixEncoder.SymbolSizes[this.symbolIndex, 4];
        // Draws the fixed patterns: column 0 and the last row fully dark, even columns dark on
        // rows whose index is a multiple of regionColumns, and odd rows dark in the last column;
        // with several regions, extra lines go at each region boundary. Example 10x10: row 0 dark
        // at columns 0, 2, 4, 6, 8, column 9 dark at rows 1, 3, 5, 7, and row 9 fully dark.
        for (int i = 0; i < this.Rows; i++)
        {
            for (int j = 0; j < this.Columns; j++)
            {
                if (((j % 2 == 0 && i % regionColumns == 0) || (j == this.Columns - 1 && i % 2 != 0)) || j == 0)
                {
                    this.matrix[i, j] = 1;
                }
                if (regionCount > 1)
                {
                    if ((j % 2 == 0 && j % regionColumns == 0))
                    {
                        this.matrix[i, j] = 1;
                    }
                    if ((i > 0 && i < this.Rows - 2) && i % regionRows == 0)
                    {
                        this.matrix[i - 1, j] = 1;
                    }
                    if (j > 0 && j % regionColumns == 0 && i % 2 != 0)
                    {
                        this.matrix[i, j - 1] = 1;
                    }
                }
                if (i == this.Rows - 1)
                {
                    this.matrix[i, j] = 1;
                }
            }
        }
        // Back to data sizes: after every regionColumns mapping columns the target column skips
        // the two border columns, and rows do the same. Example 32x32 with 14x14 regions: mapping
        // column 13 lands at matrix column 14 and mapping column 14 at 17.
        regionRows -= 2;
        regionColumns -= 2;
        int row = 1;
        int col = 1;
        int l = 0;
        while (l < this.mappingRows)
        {
            for (int m = 0; m < (int)this.mappingColumns; m++)
            {
                // Key 0 (no bit placed) is light and 1 is a fixed dark cell; any other key takes
                // its bit from bitMap, and a key missing there leaves the cell as the pattern loop
                // set it.
                key = this.placement[l * this.mappingColumns + m];
                if (key == 0)
                {
                    this.matrix[row, col] = 0;
                }
                else if (key == 1)
                {
                    this.matrix[row, col] = 1;
                }
                else if (this.bitMap.ContainsKey(key))
                {
                    if (this.bitMap[key])
                    {
                        this.matrix[row, col] = 1;
                    }
                    else
                    {
                        this.matrix[row, col] = 0;
                    }
                }
                if (m > 0 && (m + 1) % regionColumns == 0)
                {
                    col += 3;
                }
                else
                {
                    col++;
                }
            }
            col = 1;
            if (l > 0 && (l + 1) % regionRows == 0)
            {
                row += 3;
            }
            else
            {
                row++;
            }
            l++;
        }
    }
    /// <summary>
    /// Finds the smallest symbol size that holds the given count of code words.
    /// </summary>
    /// <param name="codewordCount">Count of data code words.</param>
    /// <returns>Index of the matching symbol size, or -1 if none fits.</returns>
    private int FindSymbolIndex(int codewordCount)
    {
        //search optimal version
        int result = -1;
        // Auto searches rows 0 to 29, AutoDMRE rows 30 to the end, any other value the whole
        // table. Each range is ordered by rising capacity, so the first fitting row is the
        // smallest. Example: 10 code words under Auto with AllowRectangular false skip rows 0 to 3
        // as too small and the rectangular row 4, returning row 5, 16x16 with 12.
        int end = DataMatrixEncoder.SymbolSizes.GetLength(0);
        int start = 0;
        if (this.symbolIndex == -1)
        {
            end = 30;
        }
        else if (this.symbolIndex == -2)
        {
            start = 30;
        }
        for (int i = start; i < end; i++)
        {
            if ((int)DataMatrixEncoder.SymbolSizes[i, 7] >= codewordCount)
            {
                if (this.AllowRectangular || DataMatrixEncoder.SymbolSizes[i, 0] == DataMatrixEncoder.SymbolSizes[i, 1])
                {
                    result = i;
                    break;
                }
            }
        }
        return result;
    }
    /// <summary>
    /// Determines the compaction modes and encodes the data into code words.
    /// </summary>
    private void EncodeData()
    {
        // Pending values per mode; eight slots suffice because one input value adds at most four
        // C40 or Text values and a frame goes out as soon as three are pending.
        int[] c40Buffer = new int[8];
        int[] textBuffer = new int[8];
        int[] x12Buffer = new int[8];
        int[] edifactBuffer = new int[8];
        int length = this.data.Length;

        // One flag per code word written in this method, true for Base 256 data; it locates the
        // Base 256 runs and counts the output against the 1558 limit.
        List<bool> base256Flags = new List<bool>();
        int position = this.dataStart;
        int c40Count = 0;
        int textCount = 0;
        int x12Count = 0;
        int edifactCount = 0;
        // ECI needs ASCII mode here, so any requested compaction is replaced, and the field keeps
        // that change.
        if (this.eciValues.Count > 0)
        {
            this.compaction = CompactionMode.Ascii;
        }
        //whats compaction variant to use?
        if (this.compaction == CompactionMode.C40)
        {
            // A fixed non-ASCII compaction begins with its latch code word: 230 C40, 239 Text, 231
            // Base 256, 238 X12, 240 EDIFACT.
            this.currentMode = 2;
            //add compaction letter
            this.codewordList.Add(230);
            base256Flags.Add(false);
        }
        else if (this.compaction == CompactionMode.Text)
        {
            this.currentMode = 3;
            //add compaction letter
            this.codewordList.Add(239);
            base256Flags.Add(false);
        }
        else if (this.compaction == CompactionMode.Base256)
        {
            this.currentMode = 4;
            //add compaction letter
            this.codewordList.Add(231);
            base256Flags.Add(false);
        }
        else if (this.compaction == CompactionMode.X12)
        {
            this.currentMode = 5;
            //add compaction letter
            this.codewordList.Add(238);
            base256Flags.Add(false);
        }
        else if (this.compaction == CompactionMode.Edifact)
        {
            this.currentMode = 6;
            //add compaction letter
            this.codewordList.Add(240);
            base256Flags.Add(false);
        }
        else
        {
            this.currentMode = 1;
        }
        // nextMode -1 means no switching, so a fixed compaction stays in its mode; Optimal starts
        // at 1 and each mode block asks LookAheadMode when to change.
        int nextMode;
        //optimal variant
        if (this.compaction == CompactionMode.Optimal)
        {
            nextMode = 1;
        }
        else
        {
            nextMode = -1;
        }
        //encode text
        bool latched = false;
        bool hasBase256 = false;
        // The mode blocks below are separate ifs checked in the order 1, 2, 3, 5, 6, 4, so after
        // ASCII writes a latch, the new mode's block handles the same value in the same pass.
        while (position < length)
        {
            if (this.currentMode == 1)
            {
                //ASCII mode
                if (this.data[position] == 1002) //ECI value
                {
                    // An ECI marker becomes 241 plus one to three code words from EncodeEci, each
                    // with a false flag.
                    int[] eciCodewords = this.EncodeEci(this.eciValues[position]);
                    this.codewordList.AddRange(eciCodewords);
                    position++;
                    for (int i = 0; i < eciCodewords.Length; i++)
                    {
                        base256Flags.Add(false);
                    }
                }
                else if (this.IsDigit((byte)this.data[position]) && position + 1 < length && this.IsDigit((byte)this.data[position + 1]))
                {
                    this.codewordList.Add(130 + ((this.data[position] - 48) * 10 + (this.data[position + 1] - 48)));
                    position += 2;
                    base256Flags.Add(false);
                }
                else
                {
                    // Only Optimal consults the look-ahead; for fixed modes nextMode stays -1 and
                    // ASCII keeps encoding.
                    if (this.compaction == CompactionMode.Optimal)
                    {
                        nextMode = this.LookAheadMode(position);
                    }
                    //change variant?
                    if (nextMode > -1 && nextMode != 1)
                    {
                        switch (nextMode)
                        {
                            case 2:
                                this.codewordList.Add(230);
                                base256Flags.Add(false);
                                break;
                            case 3:
                                this.codewordList.Add(239);
                                base256Flags.Add(false);
                                break;
                            case 4:
                                this.codewordList.Add(231);
                                base256Flags.Add(false);
                                break;
                            case 5:
                                this.codewordList.Add(238);
                                base256Flags.Add(false);
                                break;
                            case 6:
                                this.codewordList.Add(240);
                                base256Flags.Add(false);
                                break;
                        }
                        this.currentMode = nextMode;
                    }
                    else
                    {
                        if (this.data[position] == 1001) //this is the FNC1 field
                        {
                            this.codewordList.Add(232);
                            base256Flags.Add(false);
                        }
                        else if (this.data[position] > 127) //byte 128-255 encoded with two code words
                        {
                            this.codewordList.Add(235);
                            this.codewordList.Add((int)(this.data[position] - 128 + 1));
                            base256Flags.Add(false);
                            base256Flags.Add(false);
                        } 
                        else
                        {
                            // Plain ASCII code words are the value plus one. Example: 'A' (65)
                            // gives 66.
                            this.codewordList.Add((int)(this.data[position] + 1));
                            base256Flags.Add(false);
                        }
                        position++;
                    }
                }
            }
            if (this.currentMode == 2)
            {
                // In Optimal mode the look-ahead is consulted only at a frame boundary, when no
                // C40 values are pending.
                if (c40Count == 0 && this.compaction == CompactionMode.Optimal && !latched)
                {
                    nextMode = this.LookAheadMode(position);
                }
                //change variant?
                if (nextMode > -1 && nextMode != 2)
                {
                    this.codewordList.Add(254);
                    nextMode = 1;
                    this.currentMode = nextMode;
                    base256Flags.Add(false);
                }
                else
                {
                    // null comes back for values outside 0 to 127 other than 1001; such a value is
                    // sent as Shift 2 (1), Upper Shift (30) and then the C40 values of value -
                    // 128. Example: 193 gives 1, 30, 14.
                    int[] c40Values = this.GetC40Values(this.data[position]);
                    if (c40Values == null)
                    {
                        c40Buffer[c40Count] = 1;
                        c40Count++;
                        c40Buffer[c40Count] = 30;
                        c40Count++;
                        c40Values = this.GetC40Values(this.data[position] - 128);
                        c40Buffer[c40Count] = c40Values[0];
                        c40Count++;
                    }
                    else
                    {
                        c40Buffer[c40Count] = c40Values[0];
                        c40Count++;
                    }
                    if (c40Values.Length > 1)
                    {
                        c40Buffer[c40Count] = c40Values[1];
                        c40Count++;
                    }
                    // Three pending values form one frame, 1600 * v1 + 40 * v2 + v3 + 1, written
                    // as two bytes, and the rest shift to the front. Example: "ABC" is 14, 15, 16,
                    // giving 23017, written as 89 and 233.
                    if (c40Count >= 3)
                    {
                        int frame = 1600 * c40Buffer[0] + 40 * c40Buffer[1] + c40Buffer[2] + 1;
                        this.codewordList.Add(frame / 256);
                        this.codewordList.Add(frame % 256);
                        base256Flags.Add(false);
                        base256Flags.Add(false);
                        c40Buffer[0] = c40Buffer[3];
                        c40Buffer[1] = c40Buffer[4];
                        c40Buffer[2] = c40Buffer[5];
                        c40Buffer[3] = c40Buffer[6];
                        c40Buffer[4] = c40Buffer[7];
                        c40Buffer[5] = 0;
                        c40Buffer[6] = 0;
                        c40Buffer[7] = 0;
                        c40Count -= 3;
                        latched = false;
                    }
                    //end of content -> flush all frames in buffer
                    if (position + 1 == length && c40Count >= 3)
                    {
                        int frame = 1600 * c40Buffer[0] + 40 * c40Buffer[1] + c40Buffer[2] + 1;
                        this.codewordList.Add(frame / 256);
                        this.codewordList.Add(frame % 256);
                        base256Flags.Add(false);
                        base256Flags.Add(false);
                        c40Buffer[0] = c40Buffer[3];
                        c40Buffer[1] = c40Buffer[4];
                        c40Buffer[2] = c40Buffer[5];
                        c40Buffer[3] = c40Buffer[6];
                        c40Buffer[4] = c40Buffer[7];
                        c40Buffer[5] = 0;
                        c40Buffer[6] = 0;
                        c40Buffer[7] = 0;
                        c40Count -= 3;
                        latched = false;
                    }
                    position++;
                }
            }
            // Text works like C40 with the cases swapped: lowercase letters are basic values and
            // uppercase letters need Shift 3.
            if (this.currentMode == 3)
            {
                if (textCount == 0 && this.compaction == CompactionMode.Optimal && !latched)
                {
                    nextMode = this.LookAheadMode(position);
                }
                // An ECI marker has no Text value, so it forces an unlatch to ASCII, where
                // EncodeEci handles it.
                if (this.data[position] == 1002) //ECI value
                {
                    nextMode = 1;
                }

                //change variant?
                if (nextMode > -1 && nextMode != 3)
                {
                    this.codewordList.Add(254);
                    nextMode = 1;
                    this.currentMode = nextMode;
                    base256Flags.Add(false);
                }
                else
                {
                    int[] textValues = this.GetTextValues(this.data[position]);
                    if (textValues == null)
                    {
                        textBuffer[textCount] = 1;
                        textCount++;
                        textBuffer[textCount] = 30;
                        textCount++;
                        textValues = this.GetTextValues(this.data[position] - 128);
                        textBuffer[textCount] = textValues[0];
                        textCount++;
                    }
                    else
                    {
                        textBuffer[textCount] = textValues[0];
                        textCount++;
                    }
                    if (textValues.Length > 1)
                    {
                        textBuffer[textCount] = textValues[1];
                        textCount++;
                    }
                    if (textCount >= 3)
                    {
                        int frame = 1600 * textBuffer[0] + 40 * textBuffer[1] + textBuffer[2] + 1;
                        this.codewordList.Add(frame / 256);
                        this.codewordList.Add(frame % 256);
                        base256Flags.Add(false);
                        base256Flags.Add(false);
                        textBuffer[0] = textBuffer[3];
                        textBuffer[1] = textBuffer[4];
                        textBuffer[2] = textBuffer[5];
                        textBuffer[3] = textBuffer[6];
                        textBuffer[4] = textBuffer[7];
                        textBuffer[5] = 0;
                        textBuffer[6] = 0;
                        textBuffer[7] = 0;
                        textCount -= 3;
                        latched = false;
                    }
                    //end of content -> flush all frames in buffer
                    if (position + 1 == length && textCount >= 3)
                    {
                        int frame = 1600 * textBuffer[0] + 40 * textBuffer[1] + textBuffer[2] + 1;
                        this.codewordList.Add(frame / 256);
                        this.codewordList.Add(frame % 256);
                        base256Flags.Add(false);
                        base256Flags.Add(false);
                        textBuffer[0] = textBuffer[3];
                        textBuffer[1] = textBuffer[4];
                        textBuffer[2] = textBuffer[5];
                        textBuffer[3] = textBuffer[6];
                        textBuffer[4] = textBuffer[7];
                        textBuffer[5] = 0;
                        textBuffer[6] = 0;
                        textBuffer[7] = 0;
                        textCount -= 3;
                        latched = false;
                    }
                    position++;
                }
            }
            // X12 has no shifts: each value adds exactly one pending value, and a value outside
            // the set raises error 11000.
            if (this.currentMode == 5)
            {
                int x12Value = 0;
                if (x12Count == 0 && this.compaction == CompactionMode.Optimal && !latched)
                {
                    nextMode = this.LookAheadMode(position);
                }
                //change variant?
                if (nextMode > -1 && nextMode != 5)
                {
                    this.codewordList.Add(254);
                    nextMode = 1;
                    this.currentMode = nextMode;
                    base256Flags.Add(false);
                }
                else
                {
                    // X12 values are: CR is 0, '*' is 1, '>' is 2, space is 3, digits are 4 to 13,
                    // and A to Z are 14 to 39. Any other byte cannot be encoded.
                    if (this.data[position] == 13)
                    {
                        x12Value = 0;
                    }
                    else if (this.data[position] == 42)
                    {
                        x12Value = 1;
                    }
                    else if (this.data[position] == 62)
                    {
                        x12Value = 2;
                    }
                    else if (this.data[position] == 32)
                    {
                        x12Value = 3;
                    }
                    else if (this.data[position] >= 48 && this.data[position] <= 57)
                    {
                        x12Value = this.data[position] - 48 + 4;
                    }
                    else if (this.data[position] >= 65 && this.data[position] <= 90)
                    {
                        x12Value = this.data[position] - 65 + 14;
                    }
                    else
                    {
                        throw new PrinterException(11000);
                    }
                    x12Buffer[x12Count] = x12Value;
                    x12Count++;
                    // Frames use the same formula as C40. Example: "123" is 5, 6, 7, giving 8248,
                    // written as 32 and 56.
                    if (x12Count >= 3)
                    {
                        int frame = 1600 * x12Buffer[0] + 40 * x12Buffer[1] + x12Buffer[2] + 1;
                        this.codewordList.Add(frame / 256);
                        this.codewordList.Add(frame % 256);
                        base256Flags.Add(false);
                        base256Flags.Add(false);
                        x12Buffer[0] = x12Buffer[3];
                        x12Buffer[1] = x12Buffer[4];
                        x12Buffer[2] = x12Buffer[5];
                        x12Buffer[3] = x12Buffer[6];
                        x12Buffer[4] = x12Buffer[7];
                        x12Buffer[5] = 0;
                        x12Buffer[6] = 0;
                        x12Buffer[7] = 0;
                        x12Count -= 3;
                        latched = false;
                    }
                    //end of content -> flush all frames in buffer
                    if (position + 1 == length && x12Count >= 3)
                    {
                        int frame = 1600 * x12Buffer[0] + 40 * x12Buffer[1] + x12Buffer[2] + 1;
                        this.codewordList.Add(frame / 256);
                        this.codewordList.Add(frame % 256);
                        base256Flags.Add(false);
                        base256Flags.Add(false);
                        x12Buffer[0] = x12Buffer[3];
                        x12Buffer[1] = x12Buffer[4];
                        x12Buffer[2] = x12Buffer[5];
                        x12Buffer[3] = x12Buffer[6];
                        x12Buffer[4] = x12Buffer[7];
                        x12Buffer[5] = 0;
                        x12Buffer[6] = 0;
                        x12Buffer[7] = 0;
                        x12Count -= 3;
                        latched = false;
                    }
                    position++;
                }
            }
            if (this.currentMode == 6)
            {
                int edifactValue = 0;
                // EDIFACT asks the look-ahead only with three values pending, so that the unlatch
                // value 31 becomes the fourth value and completes a group.
                if (edifactCount == 3 && this.compaction == CompactionMode.Optimal && !latched)
                {
                    nextMode = this.LookAheadMode(position);
                }

                //change variant?
                if (nextMode > -1 && nextMode != 6)
                {
                    edifactBuffer[edifactCount] = 31;
                    edifactCount++;
                    nextMode = 1;
                    this.currentMode = nextMode;
                }
                else
                {
                    // 64 to 94 map to value - 64 and 32 to 63 stay as they are, both fitting six
                    // bits; any other value is stored as 0.
                    if (this.data[position] >= 64 && this.data[position] <= 94)
                    {
                        edifactValue = this.data[position] - 64;
                    } 
                    else if (this.data[position] >= 32 && this.data[position] <= 63)
                    {
                        edifactValue = this.data[position];
                    } 
                    
                    edifactBuffer[edifactCount] = edifactValue;
                    edifactCount++;
                    position++;
                }
                // Four six-bit values make 24 bits, packed into three code words. Example: "ABCD"
                // is 1, 2, 3, 4, giving 4, 32, 196.
                if (edifactCount >= 4)
                {
                    //pack four 6-bit values into three code words
                    this.codewordList.Add((int)((byte)((edifactBuffer[0] << 2) + ((edifactBuffer[1] & 48) >> 4))));
                    this.codewordList.Add((int)((byte)(((edifactBuffer[1] & 15) << 4) + ((edifactBuffer[2] & 60) >> 2))));
                    this.codewordList.Add((int)((byte)(((edifactBuffer[2] & 3) << 6) + edifactBuffer[3])));
                    base256Flags.Add(false);
                    base256Flags.Add(false);
                    base256Flags.Add(false);
                    edifactBuffer[0] = edifactBuffer[4];
                    edifactBuffer[1] = edifactBuffer[5];
                    edifactBuffer[2] = edifactBuffer[6];
                    edifactBuffer[3] = edifactBuffer[7];
                    edifactBuffer[4] = 0;
                    edifactBuffer[5] = 0;
                    edifactBuffer[6] = 0;
                    edifactBuffer[7] = 0;
                    edifactCount -= 4;
                    latched = false;
                }
                //end of content -> flush all frames in buffer
                if (position + 1 == length && edifactCount >= 4)
                {
                    //pack four 6-bit values into three code words
                    this.codewordList.Add((int)((byte)((edifactBuffer[0] << 2) + ((edifactBuffer[1] & 48) >> 4))));
                    this.codewordList.Add((int)((byte)(((edifactBuffer[1] & 15) << 4) + ((edifactBuffer[2] & 60) >> 2))));
                    this.codewordList.Add((int)((byte)(((edifactBuffer[2] & 3) << 6) + edifactBuffer[3])));
                    base256Flags.Add(false);
                    base256Flags.Add(false);
                    base256Flags.Add(false);
                    edifactBuffer[0] = edifactBuffer[4];
                    edifactBuffer[1] = edifactBuffer[5];
                    edifactBuffer[2] = edifactBuffer[6];
                    edifactBuffer[3] = edifactBuffer[7];
                    edifactBuffer[4] = 0;
                    edifactBuffer[5] = 0;
                    edifactBuffer[6] = 0;
                    edifactBuffer[7] = 0;
                    edifactCount -= 4;
                    latched = false;
                }
            }
            if (this.currentMode == 4)
            {
                if (this.compaction == CompactionMode.Optimal && !latched)
                {
                    nextMode = this.LookAheadMode(position);
                }
                // Base 256 copies each value unchanged and flags it; in Optimal mode it goes on
                // while the look-ahead still answers 4.
                if ((nextMode > -1 && nextMode == 4) || this.compaction == CompactionMode.Base256)
                {
                    hasBase256 = true;
                    this.codewordList.Add(this.data[position]);
                    position++;
                    base256Flags.Add(true);
                }
                else
                {
                    // Leaving Base 256 writes no unlatch code word, because the length field added
                    // after the loop marks where the run ends.
                    nextMode = 1;
                    this.currentMode = nextMode;
                    latched = false;
                }
            }
            // 1558 is the largest data capacity in SymbolSizes, the 144x144 row, so more code
            // words cannot fit any size.
            if (base256Flags.Count > 1558)
            {
                throw new PrinterException(15000);
            }
        }
        //insert Base 256 length fields and randomize the Base 256 code words
        if (hasBase256)
        {
            // Each run of flagged code words gets a length field in front: one code word up to
            // 249, otherwise (runLength / 250) + 249 followed by runLength % 250. Example: 300
            // gives 250, 50. The inserted flags are true, so the next index is not taken as a new
            // run start and the length is randomized with the data.
            int count = base256Flags.Count;
            for (int i = 0; i < count; i++)
            {
                if (base256Flags[i])
                {
                    if (i == 0 || ((i != 0) && !base256Flags[i - 1]))
                    {
                        int runLength;
                        for (runLength = 0; (runLength + i < count) && base256Flags[runLength + i]; runLength++)
                        {
                        }
                        if (runLength <= 249)
                        {
                            this.codewordList.Insert(i, runLength);
                            base256Flags.Insert(i, true);
                            count++;
                        }
                        else
                        {
                            this.codewordList.Insert(i, (runLength / 250) + 249);
                            this.codewordList.Insert(i + 1, (runLength % 250));
                            base256Flags.Insert(i, true);
                            base256Flags.Insert(i + 1, true);
                            count += 2;
                        }
                    }
                }
            }
            // Every flagged code word, length fields included, goes through Randomize255 with its
            // 1-based position in codewordList.
            for (int i = 0; i < count; i++)
            {
                if (base256Flags[i])
                {
                    this.codewordList[i] = this.Randomize255(this.codewordList[i], i + 1);
                }
            }
        }
        // Values still pending in the final mode's buffer; stays -1 for ASCII and Base 256, which
        // buffer nothing.
        int remaining = -1;
        if (this.currentMode == 2)
        {
            //values left in the buffer of the current mode
            remaining = c40Count;
        }
        else if (this.currentMode == 3)
        {
            remaining = textCount;
        }
        else if (this.currentMode == 5)
        {
            remaining = x12Count;
        }
        else if (this.currentMode == 6)
        {
            remaining = edifactCount;
        }
        // The ending depends on how many code words are still free, so a size is estimated: the
        // first fit for the current count, then, if values are pending, the first fit with room
        // for them. A fixed size that is already large enough is kept.
        if (this.currentMode == 2 || this.currentMode == 3 || this.currentMode == 5 || this.currentMode == 6)
        {
            int capacity = 0;
            //find matching symbol size
            int fitIndex = this.symbolIndex;
            if (fitIndex == -1 || fitIndex == -2)
            {
                fitIndex = this.FindSymbolIndex(this.codewordList.Count);
                if (fitIndex > -1 && remaining >= 1)
                {
                    fitIndex = this.FindSymbolIndex(this.codewordList.Count + remaining);
                }
            }
            else if (this.codewordList.Count > DataMatrixEncoder.SymbolSizes[fitIndex, 7])
            {
                fitIndex = this.FindSymbolIndex(this.codewordList.Count);
                if (fitIndex > -1 && remaining >= 1)
                {
                    fitIndex = this.FindSymbolIndex(this.codewordList.Count + remaining);
                }
            }
            if (fitIndex == -1)
            {
                throw new PrinterException(15000);
            }
            capacity = DataMatrixEncoder.SymbolSizes[fitIndex, 7];
            int freeCount = capacity - this.codewordList.Count;
            if (this.currentMode == 2 || this.currentMode == 3)
            {
                //terminate the last frame
                if (capacity - this.codewordList.Count != 0 || (int)remaining != 0)
                {
                    // Two pending values with room for two: they go out as a frame whose third
                    // value is 0, followed by 254 if any space is left.
                    if (capacity - this.codewordList.Count >= 2 && remaining == 2)
                    {
                        int frame = 1600 * c40Buffer[0] + 40 * c40Buffer[1] + 1;
                        if (this.currentMode == 3)
                        {
                            frame = 1600 * textBuffer[0] + 40 * textBuffer[1] + 1;
                        }
                        this.codewordList.Add(frame / 256);
                        this.codewordList.Add(frame % 256);
                        if (capacity - this.codewordList.Count > 0)
                        {
                            this.codewordList.Add(254);
                        }
                    }
                    else if (capacity - this.codewordList.Count >= 2 && remaining == 1)
                    {
                        //terminating frame starts with the unlatch code word (254) and one ASCII char.
                        this.codewordList.Add(254);
                        // The ASCII code word is the last input value plus one, so the single
                        // pending value is taken to be the final input value.
                        this.codewordList.Add(this.data[length - 1] + 1);
                    }
                    else if (capacity - this.codewordList.Count == 1 && remaining == 1)
                    {
                        //terminating frame with one text code
                        this.codewordList.Add(this.data[length - 1] + 1);
                    }
                    else
                    {
                        //terminating frame with the unlatch code word (254).
                        this.codewordList.Add(254);
                    }
                }
            }
            else if (this.currentMode == 5)
            {
                // When the free space equals the pending count, the last one or two input values
                // are written as ASCII (value + 1) without unlatching; with more space, 254 comes
                // first. Example: "ABCDE" with D and E pending and two free code words gives 69,
                // 70.
                if (freeCount == remaining)
                {
                    if (remaining == 1)
                    {
                        this.codewordList.Add((int)((byte)(this.data[length - 1] + 1)));
                    }
                    if (remaining == 2)
                    {
                        this.codewordList.Add((int)((byte)(this.data[length - 2] + 1)));
                        this.codewordList.Add((int)((byte)(this.data[length - 1] + 1)));
                    }
                }
                if (freeCount > remaining)
                {
                    this.codewordList.Add(254);
                    if (remaining == 1)
                    {
                        this.codewordList.Add((int)((byte)(this.data[length - 1] + 1)));
                    }
                    if (remaining == 2)
                    {
                        this.codewordList.Add((int)((byte)(this.data[length - 2] + 1)));
                        this.codewordList.Add((int)((byte)(this.data[length - 1] + 1)));
                    }
                }
            }
            else if (this.currentMode == 6)
            {
                // With two or fewer free code words the pending values go out as ASCII without an
                // unlatch. Otherwise the unlatch value 31 is packed as the next six-bit value;
                // 124, the +1 with 240, 7 with 192, and 31 in the branches below are its bits.
                if (freeCount <= 2)
                {
                    if (remaining == 1)
                    {
                        this.codewordList.Add((int)((byte)(this.data[length - 1] + 1)));
                    }
                    if (remaining == 2)
                    {
                        this.codewordList.Add((int)((byte)(this.data[length - 2] + 1)));
                        this.codewordList.Add((int)((byte)(this.data[length - 1] + 1)));
                    }
                }
                else
                {
                    //terminate the last frame
                    if (remaining == 0)
                    {
                        // Nothing pending: 31 shifted left by two, 124, is the only code word.
                        this.codewordList.Add(124);
                    }
                    if (remaining == 1)
                    {
                        // One pending value: 31's top two bits supply the +1 in the first code
                        // word and its low four bits the 240 of the second.
                        this.codewordList.Add((int)((byte)((edifactBuffer[0] << 2) + 1)));
                        this.codewordList.Add(240);
                    }
                    if (remaining == 2)
                    {
                        // Two pending values: 31 supplies the 7 in the second code word and the
                        // 192 of the third.
                        this.codewordList.Add((int)((byte)((edifactBuffer[0] << 2) + ((edifactBuffer[1] & 48) >> 4))));
                        this.codewordList.Add((int)((byte)(((edifactBuffer[1] & 15) << 4) + 7)));
                        this.codewordList.Add(192);
                    }
                    if (remaining == 3)
                    {
                        // Three pending values: 31 fills the low six bits of the third code word.
                        this.codewordList.Add((int)((byte)((edifactBuffer[0] << 2) + ((edifactBuffer[1] & 48) >> 4))));
                        this.codewordList.Add((int)((byte)(((edifactBuffer[1] & 15) << 4) + ((edifactBuffer[2] & 60) >> 2))));
                        this.codewordList.Add((int)((byte)(((edifactBuffer[2] & 3) << 6) + 31)));
                    }
                }
            }
        }
    }
    /// <summary>
    /// Randomizes a pad code word (253-state algorithm).
    /// </summary>
    /// <param name="value">Value to randomize.</param>
    /// <param name="position">Position of the code word.</param>
    /// <returns>Randomized code word.</returns>
    private int Randomize253(int value, int position)
    {
        // Offset 149 * position mod 253 + 1, with sums wrapped into 1 to 254. Example:
        // Randomize253(129, 3): 447 mod 253 = 194, plus 1 is 195, and 129 + 195 = 324 > 254 gives
        // 70.
        int pseudoRandom = 149 * position % 253 + 1;
        int result = value + pseudoRandom;
        if (result <= 254)
        {
            return result;
        }
        return result - 254;
    }

    /// <summary>
    /// Randomizes a Base 256 code word (255-state algorithm).
    /// </summary>
    /// <param name="value">Value to randomize.</param>
    /// <param name="position">Position of the code word.</param>
    /// <returns>Randomized code word.</returns>
    private int Randomize255(int value, int position)
    {
        // Offset 149 * position mod 255 + 1; sums above 255 wrap by 256. Example:
        // Randomize255(250, 2): 298 mod 255 = 43, plus 1 is 44, and 294 - 256 = 38.
        int pseudoRandom = 149 * position % 255 + 1;
        int result = value + pseudoRandom;
        if (result <= 255)
        {
            return result;
        }
        return result - 256;
    }

    /// <summary>
    /// Determines if a parameter represents a decimal number
    /// </summary>
    /// <param name="value">String to test.</param>
    /// <returns>True if the parameter represents a decimal number, otherwise false.</returns>
    private bool IsDigit(string value)
    {
        // Null or empty strings are not digits; otherwise only the first character is checked.
        if (value == null || value.Length == 0)
        {
            return false;
        }
        return this.IsDigit(value[0]);
    }

    /// <summary>
    /// Determines if a Char can be represented as a decimal number
    /// </summary>
    /// <param name="value">Character to test.</param>
    /// <returns>True if the parameter represents a decimal number, otherwise false.</returns>
    private bool IsDigit(char value)
    {
        // The char is cast to byte before the '0' to '9' range test.
        return this.IsDigit((byte)value);
    }

    /// <summary>
    /// Determines if a Byte can be represented as a decimal number
    /// </summary>
    /// <param name="value">Byte to test.</param>
    /// <returns>True if the parameter represents a decimal number, otherwise false.</returns>
    private bool IsDigit(byte value)
    {
        if (value >= 48 && value <= 57)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Determines if a value belongs to the X12 character set.
    /// </summary>
    /// <param name="value">Character value</param>
    /// <returns>True if the value is an X12 character, otherwise false.</returns>
    private bool IsX12Character(int value)
    {
        // The X12 set: CR (13), space, '*', '>', digits and uppercase A to Z, the same set
        // EncodeData maps in X12 mode.
        if (value == 13 || value == 32 || value == 42 || value == 62)
        {
            return true;
        }
        if ((value >= 48 && value <= 57) || (value >= 65 && value <= 90))
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Returns a binary representation of the specified <paramref name="value"/>, optionally padded to the length
    /// specified by <paramref name="length"/>
    /// </summary>
    /// <param name="value">Value to convert</param>
    /// <param name="length">Bit length alignment</param>
    /// <param name="pad">True to pad the result with leading zeros.</param>
    /// <returns>Binary string of the specified <paramref name="value"/></returns>
    private string ToBinary(int value, int length, bool pad)
    {
        // Padding only lengthens; a longer binary string is returned in full. Example: ToBinary(5,
        // 8, true) is "00000101".
        if (pad)
        {
            return Convert.ToString(value, 2).PadLeft(length, '0');
        }
        return Convert.ToString(value, 2);
    }
    /// <summary>
    /// Encodes an ECI value as code words.
    /// </summary>
    /// <param name="value">ECI value to encode</param>
    /// <returns>Code words holding the ECI value</returns>
    private int[] EncodeEci(long value)
    {
        // ECI numbers use 241 and then one, two or three code words by range. Example: 3 gives
        // 241, 4; 1000 gives 241, 131, 112; 20000 gives 241, 192, 15, 62.
        if (value >= 0 && value <= 126)
        {
            return new int[]
			{
				241,
				(int)(value + 1L)
			};
        }
        if (value >= 127L && value <= 16382L)
        {
            return new int[]
			{
				241,
				(int)(value - 127L) / 254 + 128,
				(int)(value - 127L) % 254 + 1
			};
        }
        return new int[]
		{
			241,
			(int)(value - 16383L) / 64516 + 192,
			(int)(value - 16383L) / 254 % 254 + 1,
			(int)(value - 16383L) % 254 + 1
		};
    }

    /// <summary>
    /// Places one bit of a code word in the mapping matrix, wrapping around its edges.
    /// </summary>
    /// <param name="row">Row</param>
    /// <param name="col">Column</param>
    /// <param name="codeword">Code word number</param>
    /// <param name="bit">Bit number within the code word</param>
    private void PlaceModule(int row, int col, int codeword, int bit)
    {
        // Positions above the top or left of the edge wrap to the opposite side with a row or
        // column correction that depends on the mapping size; rows past the bottom wrap back by
        // the mapping height.
        if (row < 0)
        {
            row += this.mappingRows;
            col += 4 - (this.mappingRows + 4) % 8;
        }
        if (col < 0)
        {
            col += this.mappingColumns;
            row += 4 - (this.mappingColumns + 4) % 8;
        }
        if (row >= this.mappingRows)
        {
            row -= this.mappingRows;
        }
        // The key 10 * codeword + bit matches the keys BuildBitMap creates; code word numbers
        // start at 1, so keys start at 11 and stay apart from the fixed values 0 and 1.
        this.placement[row * this.mappingColumns + col] = 10 * codeword + bit;
    }

    /// <summary>
    /// Places the eight bits of a code word in the standard shape.
    /// </summary>
    /// <param name="row">Row</param>
    /// <param name="col">Column</param>
    /// <param name="codeword">Code word number</param>
    private void PlaceCodeword(int row, int col, int codeword)
    {
        // Bit 1, the most significant, sits two rows up and two columns left of (row, col); bit 8
        // sits at (row, col) itself.
        this.PlaceModule(row - 2, col - 2, codeword, 1);
        this.PlaceModule(row - 2, col - 1, codeword, 2);
        this.PlaceModule(row - 1, col - 2, codeword, 3);
        this.PlaceModule(row - 1, col - 1, codeword, 4);
        this.PlaceModule(row - 1, col, codeword, 5);
        this.PlaceModule(row, col - 2, codeword, 6);
        this.PlaceModule(row, col - 1, codeword, 7);
        this.PlaceModule(row, col, codeword, 8);
    }

    /// <summary>
    /// Places a code word in the first corner shape.
    /// </summary>
    /// <param name="codeword">Code word number.</param>
    private void PlaceCorner1(int codeword)
    {
        // Corner shapes split one code word between the bottom-left and top-right edges;
        // BuildPlacement picks each by mapping size when the sweep reaches the matching position.
        this.PlaceModule(this.mappingRows - 1, 0, codeword, 1);
        this.PlaceModule(this.mappingRows - 1, 1, codeword, 2);
        this.PlaceModule(this.mappingRows - 1, 2, codeword, 3);
        this.PlaceModule(0, this.mappingColumns - 2, codeword, 4);
        this.PlaceModule(0, this.mappingColumns - 1, codeword, 5);
        this.PlaceModule(1, this.mappingColumns - 1, codeword, 6);
        this.PlaceModule(2, this.mappingColumns - 1, codeword, 7);
        this.PlaceModule(3, this.mappingColumns - 1, codeword, 8);
    }

    /// <summary>
    /// Places a code word in the second corner shape.
    /// </summary>
    /// <param name="codeword">Code word number.</param>
    private void PlaceCorner2(int codeword)
    {
        this.PlaceModule(this.mappingRows - 3, 0, codeword, 1);
        this.PlaceModule(this.mappingRows - 2, 0, codeword, 2);
        this.PlaceModule(this.mappingRows - 1, 0, codeword, 3);
        this.PlaceModule(0, this.mappingColumns - 4, codeword, 4);
        this.PlaceModule(0, this.mappingColumns - 3, codeword, 5);
        this.PlaceModule(0, this.mappingColumns - 2, codeword, 6);
        this.PlaceModule(0, this.mappingColumns - 1, codeword, 7);
        this.PlaceModule(1, this.mappingColumns - 1, codeword, 8);
    }

    /// <summary>
    /// Places a code word in the third corner shape.
    /// </summary>
    /// <param name="codeword">Code word number.</param>
    private void PlaceCorner3(int codeword)
    {
        this.PlaceModule(this.mappingRows - 3, 0, codeword, 1);
        this.PlaceModule(this.mappingRows - 2, 0, codeword, 2);
        this.PlaceModule(this.mappingRows - 1, 0, codeword, 3);
        this.PlaceModule(0, this.mappingColumns - 2, codeword, 4);
        this.PlaceModule(0, this.mappingColumns - 1, codeword, 5);
        this.PlaceModule(1, this.mappingColumns - 1, codeword, 6);
        this.PlaceModule(2, this.mappingColumns - 1, codeword, 7);
        this.PlaceModule(3, this.mappingColumns - 1, codeword, 8);
    }

    /// <summary>
    /// Places a code word in the fourth corner shape.
    /// </summary>
    /// <param name="codeword">Code word number.</param>
    private void PlaceCorner4(int codeword)
    {
        this.PlaceModule(this.mappingRows - 1, 0, codeword, 1);
        this.PlaceModule(this.mappingRows - 1, this.mappingColumns - 1, codeword, 2);
        this.PlaceModule(0, this.mappingColumns - 3, codeword, 3);
        this.PlaceModule(0, this.mappingColumns - 2, codeword, 4);
        this.PlaceModule(0, this.mappingColumns - 1, codeword, 5);
        this.PlaceModule(1, this.mappingColumns - 3, codeword, 6);
        this.PlaceModule(1, this.mappingColumns - 2, codeword, 7);
        this.PlaceModule(1, this.mappingColumns - 1, codeword, 8);
    }
    /// <summary>
    /// Fills the mapping matrix with the positions of all code word bits.
    /// </summary>
    private void BuildPlacement()
    {
        // Numbering starts at row 4, column 0, with code word 1.
        int row = 4;
        int col = 0;
        int codeword = 1;
        do
        {
            // The four corner cases depend on the mapping size and the sweep position; each takes
            // the next code word number before the diagonal sweeps continue.
            if (row == this.mappingRows && col == 0)
            {
                this.PlaceCorner1(codeword++);
            }
            if (row == this.mappingRows - 2 && col == 0 && this.mappingColumns % 4 != 0)
            {
                this.PlaceCorner2(codeword++);
            }
            if (row == this.mappingRows - 2 && col == 0 && this.mappingColumns % 8 == 4)
            {
                this.PlaceCorner3(codeword++);
            }
            if (row == this.mappingRows + 4 && col == 2 && this.mappingColumns % 8 == 0)
            {
                this.PlaceCorner4(codeword++);
            }
            // Up-right sweep: two rows up and two columns right per step, placing a code word
            // wherever its anchor cell is inside and still empty, so cells filled by corner shapes
            // are kept.
            do
            {
                if ((row < this.mappingRows && col >= 0) && this.placement[row * this.mappingColumns + col] == 0)
                {
                    this.PlaceCodeword(row, col, codeword++);
                }
                row -= 2;
                col += 2;
            }
            while (row >= 0 && col < this.mappingColumns);
            // One row down and three columns right start the down-left sweep.
            row++;
            col += 3;
            do
            {
                if (row >= 0 && col < this.mappingColumns && this.placement[row * this.mappingColumns + col] == 0)
                {
                    this.PlaceCodeword(row, col, codeword++);
                }
                row += 2;
                col -= 2;
            }
            while (row < this.mappingRows && col >= 0);
            // Three rows down and one column right start the next up-right sweep; the loop ends
            // once both row and column lie past the mapping area.
            row += 3;
            col++;
        }
        while (row < this.mappingRows || col < this.mappingColumns);
        // If the bottom-right cell got no bit, it and the cell one row up and one column left
        // become the fixed dark value 1, leaving the other two cells of that 2x2 corner light.
        if (this.placement[this.mappingRows * this.mappingColumns - 1] == 0)
        {
            this.placement[this.mappingRows * this.mappingColumns - 1] = (this.placement[this.mappingRows * this.mappingColumns - this.mappingColumns - 2] = 1);
        }
    }
    /// <summary>
    ///  Maps every code word bit to its value.
    /// </summary>
    private void BuildBitMap()
    {
        int count = this.Codewords.Length;
        for (int i = 0; i < count; i++)
        {
            // Bit j counts from the most significant (j = 0) and becomes key (i + 1) * 10 + (j +
            // 1). Example: Codewords[0] = 66, "01000010", sets keys 12 and 17 to true and 11, 13
            // to 16 and 18 to false.
            string text = this.ToBinary(this.Codewords[i], 8, true);
            int key;
            for (int j = 0; j < 8; j++)
            {
                key = (i + 1) * 10 + (j + 1);
                this.bitMap.Add(key, text[j] == '1');
            }
        }
    }
    /// <summary>
    /// Gets the code words beginning at <paramref name="start"/> in steps
    /// of <paramref name="step"/>.
    /// </summary>
    /// <param name="start">Initial position.</param>
    /// <param name="step">Count of interleaved blocks.</param>
    /// <returns>Code words of the block.</returns>
    private int[] GetBlockData(int start, int step)
    {
        // Collects every step-th code word from start on. Example: start 1, step 2 takes positions
        // 1, 3, 5 and so on.
        List<int> list = new List<int>();
        for (int i = start; i < this.codewordList.Count; i += step)
        {
            list.Add(this.codewordList[i]);
        }
        return list.ToArray();
    }

    /// <summary>
    /// Translates the specified <paramref name="value"/> to its C40 values.
    /// </summary>
    /// <param name="value">Character to encode</param>
    /// <returns>Encoded character, or null if it has no C40 value.</returns>
    private int[] GetC40Values(int value)
    {
        // C40 values: 0, 1 and 2 select shift sets, 3 is space, 4 to 13 digits and 14 to 39
        // uppercase letters; other values from 0 to 127 become a shift value plus a value, and
        // FNC1 is Shift 2 with 27. Example: 'a' (97) gives 2, 1. Anything else returns null.
        int[] values = new int[1];
        if (value == 1001)
        {
            values = new int[2];
            values[0] = 1;
            values[1] = 27;
        }
        else if (value >= 48 && value <= 57)
        {
            values[0] = 4 + (value - 48);
        }
        else if (value >= 0 && value <= 31)
        {
            values = new int[2];
            values[0] = 0;
            values[1] = value;
        }
        else if (value >= 33 && value <= 47)
        {
            values = new int[2];
            values[0] = 1;
            values[1] = value - 33;
        }
        else if (value >= 58 && value <= 64)
        {
            values = new int[2];
            values[0] = 1;
            values[1] = 15 + (value - 58);
        }
        else if (value >= 91 && value <= 95)
        {
            values = new int[2];
            values[0] = 1;
            values[1] = 22 + (value - 91);
        }
        else if (value == 96)
        {
            values = new int[2];
            values[0] = 2;
            values[1] = 0;
        }
        else if (value == 32)
        {
            values[0] = 3;
        }
        else if (value >= 65 && value <= 90)
        {
            values[0] = 14 + (value - 65);
        }
        else if (value >= 97 && value <= 122)
        {
            values = new int[2];
            values[0] = 2;
            values[1] = 1 + (value - 97);
        }
        else if (value >= 123 && value <= 127)
        {
            values = new int[2];
            values[0] = 2;
            values[1] = 27 + (value - 123);
        }
        else
        {
            values = null;
        }
        return values;
    }
    /// <summary>
    /// Translates the specified <paramref name="value"/> to its Text values.
    /// </summary>
    /// <param name="value">Character to encode</param>
    /// <returns>Encoded character, or null if it has no Text value.</returns>
    private int[] GetTextValues(int value)
    {
        // Same table as GetC40Values with the cases swapped: lowercase letters are single values
        // 14 to 39 and uppercase letters take Shift 3. Example: 'A' (65) gives 2, 1.
        int[] values = new int[1];
        if (value == 1001)
        {
            values = new int[2];
            values[0] = 1;
            values[1] = 27;
        }
        else if (value >= 48 && value <= 57)
        {
            values[0] = 4 + (value - 48);
        }
        else if (value >= 0 && value <= 31)
        {
            values = new int[2];
            values[0] = 0;
            values[1] = value;
        }
        else if (value >= 33 && value <= 47)
        {
            values = new int[2];
            values[0] = 1;
            values[1] = value - 33;
        }
        else if (value >= 58 && value <= 64)
        {
            values = new int[2];
            values[0] = 1;
            values[1] = 15 + (value - 58);
        }
        else if (value >= 91 && value <= 95)
        {
            values = new int[2];
            values[0] = 1;
            values[1] = 22 + (value - 91);
        }
        else if (value == 96)
        {
            values = new int[2];
            values[0] = 2;
            values[1] = 0;
        }
        else if (value == 32)
        {
            values[0] = 3;
        }
        else if (value >= 97 && value <= 122)
        {
            values[0] = 14 + (value - 97);
        }
        else if (value >= 65 && value <= 90)
        {
            values = new int[2];
            values[0] = 2;
            values[1] = 1 + (value - 65);
        }
        else if (value >= 123 && value <= 127)
        {
            values = new int[2];
            values[0] = 2;
            values[1] = 27 + (value - 123);
        }
        else
        {
            values = null;
        }
        return values;
    }
    /// <summary>
    /// Rates every compaction mode from the given position on and returns
    /// the one that needs the fewest code words.
    /// </summary>
    /// <param name="start">Start position in current sequence</param>
    /// <returns>Code of the 'best' compaction variant.</returns>
    private int LookAheadMode(int start)
    {
        // Estimates, per mode, the code words needed from start on, counting the latch as starting
        // cost: from ASCII every other mode starts at 1 (Base 256 at 1.25); from another mode
        // ASCII costs 1, the others 2 and the current mode 0. result 0 means undecided and keeps
        // the loop going.
        int result = 0;
        // Tolerance of 1/24 so that costs differing by float rounding count as equal.
        float tolerance = 0.041666668f;
        float asciiCost, c40Cost, textCost, x12Cost, edifactCost, base256Cost;
        if (this.currentMode == 1)
        {
            asciiCost = 0f;
            c40Cost = 1f;
            textCost = 1f;
            x12Cost = 1f;
            edifactCost = 1f;
            base256Cost = 1.25f;
        }
        else
        {
            asciiCost = 1f;
            c40Cost = 2f;
            textCost = 2f;
            x12Cost = 2f;
            edifactCost = 2f;
            base256Cost = 2.25f;
        }
        switch (this.currentMode)
        {
            case 2:
                c40Cost = 0f;
                break;
            case 3:
                textCost = 0f;
                break;
            case 5:
                x12Cost = 0f;
                break;
            case 6:
                edifactCost = 0f;
                break;
            case 4:
                base256Cost = 0f;
                break;
        }
        int index = start;
        int length = this.data.Length;
        do
        {
            // At the end of the data the costs are rounded up to whole code words; C40 is the
            // starting pick and another mode replaces it only when clearly lower, while ASCII wins
            // any tie within the tolerance.
            if (index == length)
            {
                asciiCost = (float)Math.Ceiling((double)asciiCost);
                base256Cost = (float)Math.Ceiling((double)base256Cost);
                edifactCost = (float)Math.Ceiling((double)edifactCost);
                textCost = (float)Math.Ceiling((double)textCost);
                x12Cost = (float)Math.Ceiling((double)x12Cost);
                c40Cost = (float)Math.Ceiling((double)c40Cost);
                float best = c40Cost;
                result = 2;
                if (x12Cost < best - tolerance)
                {
                    best = x12Cost;
                    result = 5;
                }
                if (textCost < best - tolerance)
                {
                    best = textCost;
                    result = 3;
                }
                if (edifactCost < best - tolerance)
                {
                    best = edifactCost;
                    result = 6;
                }
                if (base256Cost < best - tolerance)
                {
                    best = base256Cost;
                    result = 4;
                }
                if (asciiCost <= best + tolerance)
                {
                    result = 1;
                }
            }
            else
            {
                // Per value: ASCII 0.5 for a digit and a whole code word otherwise (2 above 127);
                // C40 and Text 2/3 for a basic value, 4/3 shifted, 8/3 above 127; X12 2/3 in its
                // set and 10/3 or 13/3 outside; EDIFACT 3/4 for 32 to 94, 13 or 17 otherwise, more
                // for FNC1; Base 256 one per value, 4 for markers. Example: from ASCII, five
                // uppercase letters bring ASCII to 5 and C40 to about 4.33.
                int value = this.data[index];
                if (this.IsDigit((byte)value))
                {
                    asciiCost += 0.5f;
                }
                else if (value > 127)
                {
                    asciiCost = (float)Math.Ceiling((double)asciiCost) + 2f;
                }
                else
                {
                    asciiCost = (float)Math.Ceiling((double)asciiCost) + 1f;
                }
                if (value == 32 || this.IsDigit((byte)value) || (value >= 65 && value <= 90))
                {
                    c40Cost += 0.6666667f;
                }
                else if (value > 127)
                {
                    c40Cost += 2.6666667f;
                }
                else
                {
                    c40Cost += 1.3333334f;
                }
                if (value == 32 || this.IsDigit((byte)value) || (value >= 97 && value <= 122))
                {
                    textCost += 0.6666667f;
                }
                else if (value > 127)
                {
                    textCost += 2.6666667f;
                }
                else
                {
                    textCost += 1.3333334f;
                }
                if (this.IsX12Character(value))
                {
                    x12Cost += 0.6666667f;
                }
                else if (value > 127)
                {
                    x12Cost += 4.3333335f;
                }
                else
                {
                    x12Cost += 3.3333333f;
                }
                if (value >= 32 && value <= 94)
                {
                    edifactCost += 0.75f;
                }
                else if (value > 127)
                {
                    edifactCost += 17f;
                }
                else
                {
                    edifactCost += 13f;
                }
                if (value == 1001)
                {
                    edifactCost += 13f;
                }
                if (value == 1001 || value == 1002)
                {
                    base256Cost += 4f;
                }
                else
                {
                    base256Cost += 1f;
                }
            }
            // Once at least five values are counted, a mode wins early when its cost plus one is
            // below all others; later checks override earlier ones, so ASCII, checked last, takes
            // priority. On a C40 and X12 tie, IsX12Preferable decides.
            if (index > start + 3)
            {
                if (c40Cost + 1f < asciiCost - tolerance && c40Cost + 1f < base256Cost - tolerance && c40Cost + 1f < edifactCost - tolerance && c40Cost + 1f < textCost - tolerance)
                {
                    if (c40Cost < x12Cost - tolerance)
                    {
                        result = 2;
                    }
                    if (c40Cost >= x12Cost - tolerance && c40Cost <= x12Cost + tolerance)
                    {
                        if (this.IsX12Preferable(index))
                        {
                            result = 5;
                        }
                        else
                        {
                            result = 2;
                        }
                    }
                }
                if (x12Cost + 1f < asciiCost - tolerance && x12Cost + 1f < base256Cost - tolerance && x12Cost + 1f < edifactCost - tolerance && x12Cost + 1f < textCost - tolerance && x12Cost + 1f < c40Cost - tolerance)
                {
                    result = 5;
                }
                if (textCost + 1f < asciiCost - tolerance && textCost + 1f < base256Cost - tolerance && textCost + 1f < edifactCost - tolerance && textCost + 1f < x12Cost - tolerance && textCost + 1f < c40Cost - tolerance)
                {
                    result = 3;
                }
                if (edifactCost + 1f < asciiCost - tolerance && edifactCost + 1f < base256Cost - tolerance && edifactCost + 1f < textCost - tolerance && edifactCost + 1f < x12Cost - tolerance && edifactCost + 1f < c40Cost - tolerance)
                {
                    result = 6;
                }
                if (base256Cost + 1f <= asciiCost + tolerance || (base256Cost + 1f < edifactCost - tolerance && base256Cost + 1f < textCost - tolerance && base256Cost + 1f < x12Cost - tolerance && base256Cost + 1f < c40Cost - tolerance))
                {
                    result = 4;
                }
                if (asciiCost + 1f <= base256Cost + tolerance && asciiCost + 1f <= edifactCost + tolerance && asciiCost + 1f <= textCost + tolerance && asciiCost + 1f <= x12Cost + tolerance && asciiCost + 1f <= c40Cost + tolerance)
                {
                    result = 1;
                }
            }
            index++;
        }
        while (result == 0);
        return result;
    }
    /// <summary>
    /// Determines if an X12 terminator follows before the first character that X12 cannot encode.
    /// </summary>
    /// <returns>True if a terminator (CR, '*' or '>') comes before the first non-X12 character, otherwise false.
    /// </returns>
    private bool IsX12Preferable(int start)
    {
        // Finds the first value outside the X12 set and the first CR, '*' or '>' from start on;
        // the result is true only when both exist and the terminator comes first. 0 serves as "not
        // found".
        int firstNonX12 = 0;
        int firstTerminator = 0;
        bool result = false;
        int i = start;
        int length = this.data.Length;
        while (i < length)
        {
            if (firstNonX12 == 0 && !this.IsX12Character(this.data[i]))
            {
                firstNonX12 = i;
            }
            if (firstTerminator == 0 && (this.data[i] == 13 || this.data[i] == 42 || this.data[i] == 62))
            {
                firstTerminator = i;
            }
            i++;
        }
        if (firstNonX12 != 0 && firstTerminator != 0 && firstTerminator < firstNonX12)
        {
            result = true;
        }
        return result;
    }
    
    private int CeilingToInt(double value)
    {
        return (int)Math.Ceiling(value);
    }
    /// <summary>
    /// Reads two three-digit numbers from the first six characters and accepts them only if both
    /// are 1 to 254; a short or null string or non-digit text makes the parse throw, which returns
    /// false. Example: "012034" passes, "000034" does not.
    /// </summary>
    internal static bool IsStructuredAppendValid(string value)
    {
        int first;
        int second;
        try
        {
            first = int.Parse(value.Substring(0, 3));
            second = int.Parse(value.Substring(3, 3));
            return first >= 1 && first <= 254 && second >= 1 && second <= 254;
        }
        catch
        {
            return false;
        }
    }
    #region Abstract members from EncoderBase class

    #region Properties

    /// <summary>
    /// Every module is positioned as a multiple of moduleSize in DrawModules, so the drawn width
    /// scales with it.
    /// </summary>
    public override bool IsWidthProportionalToModuleWidth => true;

    #endregion

    #region Methods
    /// <summary>
    /// Content and pattern checks come first, then base.Encode, then DrawModules, which performs
    /// the symbol encoding and the drawing.
    /// </summary>
    internal override void Encode()
    {
        //validate minimum Barcode requirements...
        if (this.GetContent() == null || this.GetContent().Length == 0)
            throw new PrinterException(10000);

        if (!EncoderBase.MatchesPattern(this.GetContent(), validCharacters))
            throw new PrinterException(11000);

        base.Encode();

        this.DrawModules();
    }

    #endregion

    #endregion
    #region State
    /// <summary>
    /// -1 is Auto, -2 AutoDMRE, and 0 up a SymbolSizes row; BuildMatrix replaces an automatic value
    /// with the row it picks.
    /// </summary>
    private int symbolIndex = -1;

    /// <summary>
    /// 1-based position of this symbol in a structured append series; BuildMatrix stores position -
    /// 1 in four bits, giving 1 to 16.
    /// </summary>
    private int primaryIndex = -1;

    /// <summary>
    /// Count of symbols in a structured append series; above 1 it enables the header and rejects
    /// the ~3, ~5 and ~6 escapes, and BuildMatrix stores 17 minus it in four bits.
    /// </summary>
    private int secondaryIndex = -1;

    private string structuredAppendInfo = StringTable.bad(1869676363);

    /// <summary>
    /// Data code words built by BuildMatrix and EncodeData, then padded to the chosen capacity;
    /// GetBlockData reads the Reed-Solomon blocks from it.
    /// </summary>
    private List<int> codewordList = new List<int>();

    /// <summary>
    /// Bit value per key 10 * codeword + bit, filled by BuildBitMap and read when matrix is filled.
    /// </summary>
    private Dictionary<int, bool> bitMap = new Dictionary<int, bool>();

    /// <summary>
    /// Default text encoding named in StringTable; ParseInput uses it for every character outside
    /// an escape.
    /// </summary>
    private Encoding encoding = Encoding.GetEncoding(StringTable.bad(1869669880));
    private string encodingName = StringTable.bad(1869669880);

    #endregion
}
