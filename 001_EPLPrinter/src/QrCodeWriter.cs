/*
 * Turns text into a square matrix of dark and light modules and draws it. Encode checks the
 * content and calls RenderModules, which runs Pdf417_Generate and then turns _moduleMatrix into
 * bars or rectangles. Generation runs in this order: ParseInput turns text and ~ escapes into
 * values. PdfTGetCodewords turns those values into a bit string, using five character modes and
 * byte runs. StringTo_CCW stuffs the bits into fixed-width words, check words are added through
 * ReedSolomonEncoder, and a size is chosen from PDF_ECC_SCALE. PdfPlace then lays down the centre
 * finder, corner marks, grid, mode message and data layers. The steps pass their results through
 * instance fields (_values, escapeValues, _indexCodeWordArea, _linkA/_linkB, _moduleMatrix), so
 * they must run in this order on one instance. With empty content and a pattern value in 0–255, an
 * 11×11 symbol carrying only that value is built instead.
 */
using System;
using System.Text;
using System.Collections.Generic;

/// <summary>
/// Encodes a text (including escaped control values) into a square 2D matrix symbol
/// with a central finder pattern, orientation marks and Reed-Solomon error correction.
/// </summary>
internal class QrCodeWriter : EncoderBase
{
    //Private constants
    private double _moduleWidth;
    /// <summary>
    /// Added to by RenderModules, one module width for each matrix row it draws.
    /// </summary>
    private double _drawnHeight;
    /// <summary>
    /// After rendering holds the x origin of the last column's module, e.g. (n − 1) × _moduleWidth
    /// for an n-wide matrix.
    /// </summary>
    private double _drawnWidth = 0;

    #region PDF_LOOKUP TABLES
    /// <summary>
    /// One row per selectable size; SetVersion value n selects row n − 1. As the code reads them,
    /// column 0 is the layer count for the mode message and column 1 is the matrix side. Column 2
    /// is the total codeword count, column 3 the bits per codeword (6, 8, 10 or 12), and column 4
    /// the bit capacity, which equals column 2 times column 3 in every row. Rows 0, 2, 4 and 6 are
    /// the compact layouts. Columns 5 to 7 are not read here.
    /// </summary>
    private static readonly int[,] PDF_ECC_SCALE = {{1, 15, 17, 6, 102, 13, 12, 6}, {1, 19, 21, 6, 126, 18, 15, 8}, {2, 19, 40, 6, 240, 40, 33, 19}, {2, 23, 48, 6, 288, 49, 40, 24},
        {3, 23, 51, 8, 408, 70, 57, 33}, {3, 27, 60, 8, 480, 84, 68, 40}, {4, 27, 76, 8, 608, 110, 89, 53}, {4, 31, 88, 8, 704, 128, 104, 62}, {5, 37, 120, 8, 960, 178, 144, 87},
        {6, 41, 156, 8, 1248, 232, 187, 114}, {7, 45, 196, 8, 1568, 294, 236, 145}, {8, 49, 240, 8, 1920, 362, 291, 179}, {9, 53, 230, 10, 2300, 433, 348, 214},
        {10, 57, 272, 10, 2720, 516, 414, 256}, {11, 61, 316, 10, 3160, 601, 482, 298}, {12, 67, 364, 10, 3640, 691, 554, 343}, {13, 71, 416, 10, 4160, 793, 636, 394},
        {14, 75, 470, 10, 4700, 896, 718, 446}, {15, 79, 528, 10, 5280, 1008, 808, 502}, {16, 83, 588, 10, 5880, 1123, 900, 559}, {17, 87, 652, 10, 6520, 1246, 998, 621},
        {18, 91, 720, 10, 7200, 1378, 1104, 687}, {19, 95, 790, 10, 7900, 1511, 1210, 753}, {20, 101, 864, 10, 8640, 1653, 1324, 824}, {21, 105, 940, 10, 9400, 1801, 1442, 898},
        {22, 109, 1020, 10, 10200, 1956, 1566, 976}, {23, 113, 920, 12, 11040, 2116, 1694, 1056}, {24, 117, 992, 12, 11904, 2281, 1826, 1138}, {25, 121, 1066, 12, 12792, 2452, 1963, 1224},
        {26, 125, 1144, 12, 13728, 2632, 2107, 1314}, {27, 131, 1224, 12, 14688, 2818, 2256, 1407}, {28, 135, 1306, 12, 15672, 3007, 2407, 1501}, {29, 139, 1392, 12, 16704, 3205, 2565, 1600},
        {30, 143, 1480, 12, 17760, 3409, 2728, 1702}, {31, 147, 1570, 12, 18840, 3616, 2894, 1806}, {32, 151, 1664, 12, 19968, 3832, 3067, 1914}};
    /// <summary>
    /// Row r holds r in column 0, the value that gets written out. Columns 1 to 5 hold the input
    /// value that r stands for in modes 1 to 5, or -1 where that mode has no entry.
    /// PdfModeConvertTable looks up the row for a value in one mode; PdfConvert finds the first
    /// mode that holds a value.
    /// </summary>
    private static readonly int[,] PDF_VALUES = {{0, -1, -1, -1, -1, -1}, {1, 32, 32, 32, 13, 32}, {2, 65, 97, 1, 3338, 48}, {3, 66, 98, 2, 11808, 49}, {4, 67, 99,
        3, 11296, 50}, {5, 68, 100, 4, 14880, 51}, {6, 69, 101, 5, 33, 52}, {7, 70, 102, 6, 34, 53}, {8, 71, 103, 7, 35, 54}, {9, 72, 104, 8, 36, 55}, {10, 73, 105,
        9, 37, 56}, {11, 74, 106, 10, 38, 57}, {12, 75, 107, 11, 39, 44}, {13, 76, 108, 12, 40, 46}, {14, 77, 109, 13, 41, -1}, {15, 78, 110, 27, 42, -1}, {16, 79,
        111, 28, 43, -1}, {17, 80, 112, 29, 44, -1}, {18, 81, 113, 30, 45, -1}, {19, 82, 114, 31, 46, -1}, {20, 83, 115, 64, 47, -1}, {21, 84, 116, 92, 58, -1}, {22,
        85, 117, 94, 59, -1}, {23, 86, 118, 95, 60, -1}, {24, 87, 119, 96, 61, -1}, {25, 88, 120, 124, 62, -1}, {26, 89, 121, 126, 63, -1}, {27, 90, 122, 127, 91,
        -1}, {28, -1, -1, -1, 93, -1}, {29, -1, -1, -1, 123, -1}, {30, -1, -1, -1, 125, -1}, {31, -1, -1, -1, -1, -1}};
    #endregion

    /// <summary>
    /// Defaults: module size 0.02 and ISO-8859-1 text encoding, the same name _encodingName is
    /// initialised to.
    /// </summary>
    public QrCodeWriter()
    {
        _moduleWidth = 0.02;
        _drawnWidth = 0;
        _textEncoding = Encoding.GetEncoding("ISO-8859-1");
    }

    public override bool IsWidthProportionalToModuleWidth => true;

    /// <summary>
    /// Gets the size of a single module.
    /// </summary>
    public double GetModuleSize()
    {
        return _moduleWidth;
    }

    /// <summary>
    /// Sets the size of a single module.
    /// </summary>
    public void SetModuleSize(double value)
    {
        // Not range-checked; the value is used as each module's side and offset multiplier in
        // RenderModules.
        _moduleWidth = value;
    }

    /// <summary>
    /// Gets the error correction percentage.
    /// </summary>
    public int GetEccPercent()
    {
        return _eccPercent;
    }

    /// <summary>
    /// Sets the error correction percentage. Allowed values: 1-99; any other value resets it to 23.
    /// </summary>
    public void SetEccPercent(int value)
    {
        // Examples: 0 and 100 both give 23. The range also keeps 100 − _eccPercent, a divisor in
        // Pdf417_Generate, from being zero or negative.
        if (value < 1 || value > 99)
        {
            _eccPercent = 23;
            return;
        }
        _eccPercent = value;
    }

    /// <summary>
    /// Gets the symbol size to use. The first value lets the size be chosen automatically.
    /// </summary>
    public SquareSymbolSize GetVersion()
    {
        return _version;
    }

    /// <summary>
    /// Sets the symbol size to use.
    /// </summary>
    public void SetVersion(SquareSymbolSize value)
    {
        // 0 means automatic sizing in Pdf417_Generate. Any other value n fixes row n − 1 of
        // PDF_ECC_SCALE, and content that doesn't fit that row raises error 15000.
        _version = value;
    }

    /// <summary>
    /// Gets the pattern value, or -1 when it is not set.
    /// </summary>
    public int GetMaskPattern()
    {
        return _maskPattern;
    }

    /// <summary>
    /// Sets the pattern value. Allowed values: 0-255; any other value resets it to -1.
    /// </summary>
    public void SetMaskPattern(int value)
    {
        // -1 is the "unset" marker. Pdf417_Generate, PdfGetModeMessage, ParseInput and Encode each
        // test the value against the 0–255 range, not against -1 alone.
        if (value < 0 || value > 255)
        {
            _maskPattern = -1;
            return;
        }
        _maskPattern = value;
    }

    /// <summary>
    /// Gets the encoding's name.
    /// </summary>
    public string GetEncodingName()
    {
        return _encodingName;
    }

    /// <summary>
    /// Sets the encoding's name or code page. If it can't be resolved, ISO-8859-1 is used.
    /// </summary>
    public void SetEncodingName(string value)
    {
        // The raw text is kept even when resolution falls back, so GetEncodingName returns what
        // was passed in, not the name of the encoding actually used.
        _encodingName = value;
        try
        {
            // First tried as an encoding name, then as a numeric code page. If parsing or lookup
            // fails there too, ISO-8859-1 is used.
            Encoding temp = Encoding.GetEncoding(value);
            _textEncoding = temp;
        }
        catch
        {
            try
            {
                Encoding te = Encoding.GetEncoding(int.Parse(value));
                _textEncoding = te;
            }
            catch
            {
                _textEncoding = Encoding.GetEncoding("ISO-8859-1");
            }
        }
    }

    /// <summary>
    /// Gets a value indicating whether ~ escape sequences in the text are processed.
    /// </summary>
    public bool IsEscapeEnabled()
    {
        return escapesEnabled;
    }

    /// <summary>
    /// Sets a value indicating whether ~ escape sequences in the text are processed.
    /// </summary>
    public void SetEscapeEnabled(bool value)
    {
        // When on, ParseInput turns ~1, ~7 plus six digits, ~d plus three digits, ~h plus two hex
        // digits and ~~ into values. When off, every ~ is encoded as an ordinary character.
        escapesEnabled = value;
    }

    //Holds the extended channel numbers by the index of their value
    protected Dictionary<int, int> escapeValues = new Dictionary<int, int>();

    private SquareSymbolSize _version;
    private int _eccPercent = 23;
    private int _maskPattern = -1;
    /// <summary>
    /// Output of ParseInput and input of PdfTGetCodewords: byte values plus the markers 1001 (from
    /// ~1) and 1002 (from ~7).
    /// </summary>
    private int[] _values;
    /// <summary>
    /// Row of PDF_ECC_SCALE chosen by Pdf417_Generate. PdfIsLongSequenceRequired reads it, so it
    /// must be set before the mode message is built and the symbol placed.
    /// </summary>
    private int _indexCodeWordArea;
    /// <summary>
    /// Cell values are 0 light, 1 dark, 2 light grid and 3 dark grid. Renderers draw 1 and 3 as
    /// dark, and full-size placement skips 2 and 3. The first index is drawn as x and the second as
    /// y.
    /// </summary>
    private int[,] _moduleMatrix;
    private string _encodingName = "ISO-8859-1";

    /// <summary>
    /// _linkA and _linkB hold the data bits split into pairs by PdfPlaceDatawordsInBotharrays.
    /// Entry n of each is placed side by side in one step of a layer.
    /// </summary>
    private char[] _linkA;
    private char[] _linkB;
    /// <summary>
    /// Used by ParseInput to turn each unescaped character into bytes; a multi-byte encoding yields
    /// several values for one character.
    /// </summary>
    private Encoding _textEncoding;

    protected bool escapesEnabled;

    /// <summary>
    /// Converts the text into values, resolving the ~ escape sequences when enabled.
    /// </summary>
    protected void ParseInput(string data)
    {
        // Empty text is allowed only when a pattern value in 0–255 is set; otherwise error 10000.
        // Within this file, ParseInput is only called with non-empty content.
        if (string.IsNullOrEmpty(data))
        {
            if (_maskPattern <= -1 || _maskPattern >= 256)
            {
                throw new PrinterException(10000);
            }
        }

        // escapeValues is keyed by position in _values, so it is cleared to keep positions from an
        // earlier call from matching the new list.
        escapeValues.Clear();
        List<int> values = new List<int>();
        int length = data.Length;
        for (int i = 0; i < length; i++)
        {
            // A ~ is only special when escapes are on and a character follows it. A trailing ~ is
            // encoded as itself.
            if (escapesEnabled && data[i] == '~')
            {
                if (i + 1 < length)
                {
                    // ~1 becomes marker 1001, which no table column holds, so PdfTGetCodewords
                    // always routes it to mode 4.
                    if (data[i + 1] == '1')
                    {
                        values.Add(1001);
                        i++;
                    }
                    else if (data[i + 1] == '7')
                    {
                        // ~7 needs six digits at i+2 to i+7. Example: ~7000123 adds 1002, records
                        // 123 under that position in escapeValues, and skips all eight characters.
                        // Fewer or non-digit characters raise error 14001.
                        if (i + 7 < length && IsDigit(data[i + 2]) && IsDigit(data[i + 3]) && IsDigit(data[i + 4]) &&
                            IsDigit(data[i + 5]) && IsDigit(data[i + 6]) && IsDigit(data[i + 7]))
                        {
                            try
                            {
                                int channel = int.Parse(data.Substring(i + 2, 6));
                                values.Add(1002);
                                escapeValues.Add(values.Count - 1, channel);
                                i += 7;
                                continue;
                            }
                            catch
                            {
                                throw new PrinterException(14001, PrinterException.GetErrorMessages()[14000] + StringTable.Get(1869669865) + PrinterException.GetErrorMessages()[14001]);
                            }
                        }
                        throw new PrinterException(14001, PrinterException.GetErrorMessages()[14000] + StringTable.Get(1869669865) + PrinterException.GetErrorMessages()[14001]);
                    }
                    else if (data[i + 1] == 'd')
                    {
                        // ~d reads three decimal digits as one byte. Example: ~d065 adds 65. ~d300
                        // fails byte.Parse and, like missing digits, gives error 14002.
                        if (i + 4 < length && IsDigit(data[i + 2]) && IsDigit(data[i + 3]) && IsDigit(data[i + 4]))
                        {
                            try
                            {
                                values.Add(byte.Parse(data.Substring(i + 2, 3)));
                                i += 4;
                                continue;
                            }
                            catch
                            {
                                throw new PrinterException(14002, PrinterException.GetErrorMessages()[14000] + StringTable.Get(1869669865) + PrinterException.GetErrorMessages()[14002]);
                            }
                        }
                        throw new PrinterException(14002, PrinterException.GetErrorMessages()[14000] + StringTable.Get(1869669865) + PrinterException.GetErrorMessages()[14002]);
                    }
                    else if (data[i + 1] == 'h')
                    {
                        // ~h reads the next two characters in base 16, e.g. ~h4A adds 74. Too few
                        // characters, or characters Convert.ToInt32 rejects, give error 14003; a
                        // 14003 thrown inside the try is caught and replaced by the same error.
                        if (i + 3 < length)
                        {
                            try
                            {
                                int hexValue = Convert.ToInt32(data.Substring(i + 2, 2), 16);
                                if (hexValue > 255)
                                {
                                    throw new PrinterException(14003, PrinterException.GetErrorMessages()[14000] + StringTable.Get(1869669865) + PrinterException.GetErrorMessages()[14003]);
                                }
                                values.Add(hexValue);
                                i += 3;
                                continue;
                            }
                            catch
                            {
                                throw new PrinterException(14003, PrinterException.GetErrorMessages()[14000] + StringTable.Get(1869669865) + PrinterException.GetErrorMessages()[14003]);
                            }
                        }
                        throw new PrinterException(14003, PrinterException.GetErrorMessages()[14000] + StringTable.Get(1869669865) + PrinterException.GetErrorMessages()[14003]);
                    }
                    else if (data[i + 1] == '~')
                    {
                        // ~~ adds the ~ character's own code as one value, without going through
                        // _textEncoding.
                        values.Add((byte)data[i + 1]);
                        i++;
                    }
                    else
                    {
                        // Unknown escape: only the ~ is encoded here, and the following character
                        // is handled on the next pass.
                        values.AddRange(LengthConverter.ToIntArray(_textEncoding.GetBytes(data.Substring(i, 1))));
                    }
                }
                else
                {
                    values.AddRange(LengthConverter.ToIntArray(_textEncoding.GetBytes(data.Substring(i, 1))));
                }
            }
            else
            {
                // Characters are encoded one at a time, so a multi-byte encoding adds several
                // values per character.
                values.AddRange(LengthConverter.ToIntArray(_textEncoding.GetBytes(data.Substring(i, 1))));
            }
        }
        _values = values.ToArray();
    }

    /// <summary>
    /// Looks only at the first character; null or empty is not a digit.
    /// </summary>
    protected bool IsDigit(string value)
    {
        if (value == null || value.Length == 0)
        {
            return false;
        }
        return IsDigit(value[0]);
    }

    /// <summary>
    /// The cast to byte keeps only the low 8 bits of the char before the range test.
    /// </summary>
    protected bool IsDigit(char value)
    {
        return IsDigit((byte)value);
    }

    /// <summary>
    /// True for 48 to 57, the codes of '0' to '9', which ParseInput requires after ~7 and ~d.
    /// </summary>
    protected bool IsDigit(byte value)
    {
        if (value < 48)
        {
            return false;
        }
        return value <= 57;
    }

    /// <summary>
    /// This routine generates the codewords and places them in a 2D array
    /// </summary>
    private void Pdf417_Generate()
    {
        if (GetContent() != null && GetContent().Length > 0)
        {
            ParseInput(GetContent()); //preprocess data

            string bits = PdfTGetCodewords(_values);
            // Example with 100 bits and _eccPercent 23: nCCW_needed = ceil(10000 / 77) = 130 and
            // nECCmodulesUsed = ceil(300 / 77) = 4. A row fits when its column 4 is at least 130 +
            // 4 × its column 3.
            int nCCW_needed = (int)Math.Ceiling(bits.Length*100/((double)(100 - _eccPercent)));
            int nECCmodulesUsed = (int)Math.Ceiling(300d/(100 - _eccPercent));

            //If user doesn't specify a predefined size use auto adjust
            if ((int)_version == 0)
            {
                // Automatic sizing starts from the smallest row and searches upward only if that
                // row is too small.
                _indexCodeWordArea = 0;
            }
            else
            {
                _indexCodeWordArea = (int)_version - 1;
            }

            // Continuing the example: row 0 has 102 < 130 + 24 and row 1 has 126 < 154, so
            // PdfFindCorrectionLevel returns row 2 (240 ≥ 154). A fixed size that fails the test
            // is not enlarged; it becomes -1 and raises error 15000 below.
            if (PDF_ECC_SCALE[_indexCodeWordArea, 4] < (nCCW_needed + nECCmodulesUsed*PDF_ECC_SCALE[_indexCodeWordArea, 3]))
            {
                if ((int)_version == 0)
                {
                    _indexCodeWordArea = PdfFindCorrectionLevel(_indexCodeWordArea, nCCW_needed, nECCmodulesUsed);
                }
                else
                {
                    _indexCodeWordArea = -1;
                }
            }

            if (_indexCodeWordArea == -1)
            {
                throw new PrinterException(15000);
            }

            // Codeword width in bits for the chosen row. It drives bit stuffing, the value given
            // to InitTables, and the split into bit pairs.
            int nCCW_used = PDF_ECC_SCALE[_indexCodeWordArea, 3];
            int[] dcw = StringTo_CCW(nCCW_used, bits); //Convert string to codeword

            int nDcw = dcw.Length;
            // nLoop is the number of check words: total codewords of the row minus the data words,
            // floored at zero.
            int nLoop = PDF_ECC_SCALE[_indexCodeWordArea, 2] - nDcw;
            if (nLoop < 0)
            {
                nLoop = 0;
            }
            // One slot more than data plus check words. After PdfPlaceDatawordsInBotharrays
            // reverses the array, this last slot sits at index 0, which that method skips.
            int[] ccw = new int[nDcw + nLoop + 1];
            Array.Copy(dcw, ccw, nDcw);

            // The encoder gets a table value chosen by codeword width and a generator for nLoop
            // check words. The array is passed by ref together with the data word count.
            int macroSizes = PdfGetMacroEncodingSize(nCCW_used);

            if (nLoop > 0)
            {
                ReedSolomonEncoder bm = new ReedSolomonEncoder();
                bm.InitTables(macroSizes);
                bm.BuildGenerator(nLoop, 1);
                bm.Encode(ref ccw, nDcw);
            }

            // k is the matrix side and c the layer count, both from the chosen row.
            int k = PDF_ECC_SCALE[_indexCodeWordArea, 1];
            int c = PDF_ECC_SCALE[_indexCodeWordArea, 0];

            // PdfIsLongSequenceRequired is true for the compact rows. It selects the 28-bit mode
            // message and the radius-4 finder, and it disables grid skipping.
            string code = PdfGetModeMessage(c, nDcw, PdfIsLongSequenceRequired());
            PdfPlace(k, nCCW_used, PdfIsLongSequenceRequired(), code, ccw);

            // Reports the size actually used as index + 1, the same numbering SetVersion takes.
            GetProperties().Add("codewordArea", (SquareSymbolSize)(_indexCodeWordArea + 1));
            return;
        }

        // Reached only with empty content; the symbol then carries just the 8-bit pattern value.
        if (_maskPattern > -1 && _maskPattern < 256)
        {
            ReedSolomonEncoder bm = new ReedSolomonEncoder();

            bm.InitTables(19);
            // Example: 165 gives 10100101, so the input nibbles are 10 and 5. Five check nibbles
            // follow, and each of the seven nibbles is XORed with 10 before placement.
            string option = PdfByteToBin(_maskPattern, 8, true);

            int[] values = new int[8];
            values[0] = Convert.ToInt32(option.Substring(0, 4), 2);
            values[1] = Convert.ToInt32(option.Substring(4, 4), 2);

            bm.BuildGenerator(5, 1);
            bm.Encode(ref values, 2);

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < 7; i++)
            {
                sb.Append(PdfByteToBin(values[i] ^ 10, 4, true));
            }
            // An 11×11 matrix has centre offset 5: the compact finder reaches offset 4, and the 28
            // bits fill the ring at offset 5. There is no grid and no data layer.
            int nRows = 11;
            _moduleMatrix = new int[nRows, nRows];

            Pdf_Finder(nRows, true);
            Pdf_Separator(nRows, true);

            PlaceFormatBits(sb.ToString(), nRows, true);
        }
    }

    /// <summary>
    /// Order matters. The grid is written after the finder, and its centre lines overwrite finder
    /// cells with 2 or 3 of the same shade. It is written before the mode message and data, which
    /// both skip 2 and 3 cells in full-size symbols.
    /// </summary>
    private void PdfPlace(int nRow, int nCCW_used, bool isMicro, string code, int[] ccw)
    {
        _moduleMatrix = new int[nRow, nRow];
        Pdf_Finder(nRow, isMicro);
        Pdf_Separator(nRow, isMicro);
        Pdf_Data_MODULE(nRow, isMicro);
        PlaceFormatBits(code, nRow, isMicro);
        PdfModulePlacement(ccw, nCCW_used, nRow, isMicro);
    }

    /// <summary>
    /// Every row and column whose offset from the centre is a multiple of 16 becomes a grid line,
    /// shaded by the parity of x + y. Example: (0,0) gives (1)%2 = 1, so 3 (dark); offset −1 on the
    /// centre line gives 0, so 2 (light). This matches the finder's centre and first ring.
    /// </summary>
    private void Pdf_Data_MODULE(int nRow, bool isMicro)
    {
        if (!isMicro)
        {
            int nDiv2 = (nRow - 1)/2;

            for (int y = -nDiv2; y <= nDiv2; y++)
            {
                for (int x = -nDiv2; x <= nDiv2; x++)
                {
                    if (y%16 == 0 || x%16 == 0)
                    {
                        if ((y + x + 1)%2 == 0)
                        {
                            _moduleMatrix[y + nDiv2, x + nDiv2] = 2;
                        }
                        else
                        {
                            _moduleMatrix[y + nDiv2, x + nDiv2] = 3;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Fills a square of radius 6 (full) or 4 (compact) with concentric rings of value
    /// (max(|i|,|j|) + 1) % 2. The centre and even rings are dark and odd rings light, so the
    /// outermost ring of the 13×13 or 9×9 square is dark.
    /// </summary>
    private void Pdf_Finder(int nRow, bool isMicro)
    {
        int i, j;
        int nDiv2 = (nRow - 1)/2;

        int size = 6;
        if (isMicro)
        {
            size = 4;
        }

        for (i = -size; i <= size; i++)
        {
            int accessI = i + nDiv2;
            for (j = -size; j <= size; j++)
            {
                int accessJ = j + nDiv2;
                int f = (Math.Max(Math.Abs(i), Math.Abs(j)) + 1)%2;
                _moduleMatrix[accessI, accessJ] = f;
            }
        }
    }

    /// <summary>
    /// Sets six dark cells at offset ±(nFlag + 1), on the corners of the ring PlaceFormatBits fills
    /// and outside the stretches it writes. Three go around the corner where both offsets are
    /// negative, two at the corner with positive first and negative second offset, one beside the
    /// corner where both are positive, and none at the fourth.
    /// </summary>
    private void Pdf_Separator(int nRow, bool isMicro)
    {
        int nFlag = 6;
        if (isMicro)
        {
            nFlag = 4;
        }

        int nDiv2 = (nRow - 1)/2;
        _moduleMatrix[-nFlag - 1 + nDiv2, -nFlag + nDiv2] = 1;
        _moduleMatrix[-nFlag - 1 + nDiv2, -nFlag - 1 + nDiv2] = 1;
        _moduleMatrix[-nFlag + nDiv2, -nFlag - 1 + nDiv2] = 1;

        _moduleMatrix[nFlag + 1 + nDiv2, -nFlag - 1 + nDiv2] = 1;
        _moduleMatrix[nFlag + 1 + nDiv2, nFlag + nDiv2] = 1;
        _moduleMatrix[nFlag + 1 + nDiv2, -nFlag + nDiv2] = 1;
    }

    /// <summary>
    /// Writes the mode message around the ring at offset nFlag + 1, a quarter of the bits per side.
    /// The sides are walked in turn: first index rising at second offset −(nFlag + 1); second index
    /// rising at first offset +(nFlag + 1); first index falling at +(nFlag + 1); second index
    /// falling at −(nFlag + 1).
    /// </summary>
    public void PlaceFormatBits(string code, int nRow, bool isMicro)
    {
        // The code must split evenly into four: 40 bits give 10 per side and 28 give 7. Each side
        // starts nFlag − 1 from the centre, so compact sides use offsets −3 to 3. Full sides span
        // 11 cells, one of them the skipped grid cell.
        int nStrLength = code.Length/4;

        int x, y;
        int nFlag = 6;

        if (isMicro)
        {
            nFlag = 4;
        }

        int nDiv2 = (nRow - 1)/2;
        y = nDiv2 - (nFlag - 1);
        x = nDiv2 - (nFlag + 1);


        for (int i = 0; i < nStrLength; i++)
        {
            if (!isMicro)
            {
                // The skip is cumulative: once y passes a grid cell, every later bit on this side
                // lands one cell further along.
                if (_moduleMatrix[y + i, x] == 2 || _moduleMatrix[y + i, x] == 3)
                {
                    y++;
                }
            }
            _moduleMatrix[y + i, x] = PdfGetBitValue(code[i]);
        }

        y = nDiv2 + nFlag + 1;
        x = nDiv2 - (nFlag - 1);

        for (int i = 0; i < nStrLength; i++)
        {
            if (!isMicro)
            {
                if (_moduleMatrix[y, x + i] == 2 || _moduleMatrix[y, x + i] == 3)
                {
                    x = x + 1;
                }
            }
            _moduleMatrix[y, x + i] = PdfGetBitValue(code[nStrLength + i]);
        }

        x = nDiv2 + nFlag + 1;
        y = nDiv2 + (nFlag - 1);
        for (int i = 0; i < nStrLength; i++)
        {
            if (!isMicro)
            {
                if ((_moduleMatrix[y - i, x] == 2) || (_moduleMatrix[y - i, x] == 3))
                {
                    y = y - 1;
                }
            }
            _moduleMatrix[y - i, x] = PdfGetBitValue(code[nStrLength*2 + i]);
        }

        x = nDiv2 + (nFlag - 1);
        y = nDiv2 - (nFlag + 1);

        for (int i = 0; i < nStrLength; i++)
        {
            if (!isMicro)
            {
                if ((_moduleMatrix[y, x - i] == 2) || (_moduleMatrix[y, x - i] == 3))
                {
                    x = x - 1;
                }
            }
            _moduleMatrix[y, x - i] = PdfGetBitValue(code[nStrLength*3 + i]);
        }
    }

    /// <summary>
    /// Fills data layers from the inside out, two bits per step, each layer a ring two modules
    /// thick walked around four sides. Example, full layer 1: top −7, left −9, bottom +9, which
    /// fills the ring between offsets ±8 and ±9 of the 19-module symbol.
    /// </summary>
    private void PdfModulePlacement(int[] ccw, int nCCW_used, int nRow, bool isMicro)
    {
        int nDiv2 = (nRow - 1)/2;
        int nFlag = 6;
        if (isMicro)
        {
            nFlag = 4;
        }

        // Also reverses ccw in place, so the innermost layer receives the last words of the array.
        PdfPlaceDatawordsInBotharrays(nCCW_used, ccw);

        if (_linkA != null)
        {
            if (_linkB != null)
            {
                int nIndex = 0;
                int nLayer = 1;
                int top = nDiv2 - (nFlag + 1);
                int nGrid = 0;

                while (nIndex < _linkA.Length)
                {
                    // From layer 5 onward a full symbol crosses grid lines, and nGrid counts them
                    // from the side of row nLayer + 3. Layer 5 uses row 8 (side 37), giving 36 /
                    // 32 = 1; layer 12 uses row 15 (side 67), giving 2.
                    if (!isMicro && nLayer > 4)
                    {
                        nGrid = (PDF_ECC_SCALE[nLayer + 3, 1] - 1)/32;
                    }

                    // Example, full layer 5: nDiv2 is 18, so left = 18 − 9 − 8 − 1 = 0 and bottom
                    // = 18 + 7 + 10 + 1 = 36. These are the two edges of the 37-wide matrix.
                    int left = nDiv2 - (nFlag + 3) - (nLayer - 1)*2 - nGrid;
                    int shift = 0;
                    // When this layer's inner bit line falls on a grid line, the paired bit moves
                    // one further inward (shift = 1) on all four sides of the layer.
                    if (!isMicro)
                    {
                        if (_moduleMatrix[top, left + 1] == 2 || _moduleMatrix[top, left + 1] == 3)
                        {
                            shift = 1;
                        }
                    }

                    // Ends placement once a layer would start outside the matrix.
                    if (top < 0 || left < 0)
                    {
                        break;
                    }

                    int bottom = nDiv2 + nFlag + 1 + nLayer*2 + nGrid;

                    // Side one: pairs at second indices left and left + 1 + shift, stepping along
                    // the first index. A grid cell uses no bit.
                    for (int y = top; y <= bottom; y++)
                    {
                        if (isMicro || (_moduleMatrix[y, left] != 2 && _moduleMatrix[y, left] != 3))
                        {
                            _moduleMatrix[y, left] = PdfGetBitValue(_linkA[nIndex]);
                            _moduleMatrix[y, left + 1 + shift] = PdfGetBitValue(_linkB[nIndex]);
                            nIndex++;
                        }
                    }

                    // Side two writes at first indices bottom and bottom − 1 − shift. From here on
                    // the nIndex check stops writing once the bits run out.
                    for (int x = left + 2 + shift; x <= bottom; x++)
                    {
                        if (isMicro || (_moduleMatrix[bottom, x] != 2 && _moduleMatrix[bottom, x] != 3))
                        {
                            if (nIndex >= _linkA.Length)
                            {
                                break;
                            }
                            _moduleMatrix[bottom - 1 - shift, x] = PdfGetBitValue(_linkB[nIndex]);
                            _moduleMatrix[bottom, x] = PdfGetBitValue(_linkA[nIndex]);
                            nIndex++;
                        }
                    }

                    // Sides three and four walk back toward left. Each side starts two cells past
                    // where the previous one ended, so the ring closes without writing any cell
                    // twice.
                    for (int y = bottom - 2 - shift; y >= left; y--)
                    {
                        if (isMicro || (_moduleMatrix[y, bottom] != 2 && _moduleMatrix[y, bottom] != 3))
                        {
                            if (nIndex >= _linkA.Length)
                            {
                                break;
                            }
                            _moduleMatrix[y, bottom] = PdfGetBitValue(_linkA[nIndex]);
                            _moduleMatrix[y, bottom - 1 - shift] = PdfGetBitValue(_linkB[nIndex]);
                            nIndex++;
                        }
                    }

                    for (int x = bottom - 2 - shift; x >= left; x--)
                    {
                        if (isMicro || (_moduleMatrix[left, x] != 2 && _moduleMatrix[left, x] != 3))
                        {
                            if (nIndex >= _linkA.Length)
                            {
                                break;
                            }
                            _moduleMatrix[left, x] = PdfGetBitValue(_linkA[nIndex]);
                            _moduleMatrix[left + 1 + shift, x] = PdfGetBitValue(_linkB[nIndex]);
                            nIndex++;
                        }
                    }

                    // The next layer starts two further out. Column 0 crosses every grid row, so
                    // testing it at top and top + 1 shows whether either row is a grid line; if
                    // so, top moves out one more.
                    nLayer++;
                    top -= 2;
                    if (_moduleMatrix[top, 0] == 2 || _moduleMatrix[top, 0] == 3 ||
                        _moduleMatrix[top + 1, 0] == 2 || _moduleMatrix[top + 1, 0] == 3)
                    {
                        top--;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Maps codeword width to the value given to InitTables: 8 gives 301, 10 gives 1033, 12 gives
    /// 4201, and anything else, including 6, gives 67. The 4-bit mode-message paths pass 19
    /// directly.
    /// </summary>
    private int PdfGetMacroEncodingSize(int k_index)
    {
        int b = 67;
        switch (k_index)
        {
            case 8:
                b = 301;
                break;
            case 10:
                b = 1033;
                break;
            case 12:
                b = 4201;
                break;
        }
        return b;
    }

    /// <summary>
    /// True for rows 0, 2, 4 and 6, the compact layouts with sides 15, 19, 23 and 27. Callers pass
    /// the result on as isMicro.
    /// </summary>
    private bool PdfIsLongSequenceRequired()
    {
        return _indexCodeWordArea == 0 || _indexCodeWordArea == 2 || _indexCodeWordArea == 4 ||
               _indexCodeWordArea == 6;
    }

    private int PdfFindCorrectionLevel(int index, int e, int @as)
    {
        for (int q = index; q < PDF_ECC_SCALE.GetLength(0); q++)
        {
            if (PDF_ECC_SCALE[q, 4] >= (e + @as*PDF_ECC_SCALE[q, 3]))
            {
                return q;
            }
        }

        throw new PrinterException(15000);
    }

    /// <summary>
    /// Only '1' maps to 1; every other character maps to 0.
    /// </summary>
    private int PdfGetBitValue(char a)
    {
        switch (a)
        {
            case '1':
                return 1;
        }
        return 0;
    }

    /// <summary>
    /// Cuts the bits into nCCW_used-bit words with stuffing. Each word takes nCCW_used − 1 input
    /// bits. If those are all 0s a 1 is added, if all 1s a 0, and only nCCW_used − 1 bits are
    /// consumed; otherwise the next real bit completes the word. No word is all zeros or all ones,
    /// and an empty string gives an empty array.
    /// </summary>
    private int[] StringTo_CCW(int nCCW_used, string code)
    {
        int nLen;
        string sBstr;
        string tempCcw;

        int i;
        int n;
        int max = nCCW_used - 1;
        string half_full = new string('0', max);
        string full_full = new string('1', max);
        StringBuilder sb = new StringBuilder();
        sBstr = null;
        i = 0;
        while (i < code.Length)
        {
            if ((i + max < code.Length))
            {
                sBstr = code.Substring(i, max);
            }
            else
            {
                sBstr = code.Substring(i);
                bool ignoreZero = true;

                for (n = 0; n < sBstr.Length; n++)
                {
                    if (sBstr[n] == '0')
                    {
                        ignoreZero = false;
                        break;
                    }
                }

                // Final word: the leftover of at most nCCW_used − 1 bits is padded with 1s, ending
                // in 0 if it held no 0. With 6-bit words, 101 gives 101111 and 11 gives 111110.
                if (ignoreZero)
                {
                    sb.Append(sBstr.PadRight(nCCW_used - 1, '1'));
                    sb.Append('0');
                    break;
                }
                sb.Append(sBstr.PadRight(nCCW_used, '1'));
                break;
            }
            sb.Append(sBstr);
            // Example, 6-bit words, input 000001110: 00000 is all zero, so 000001 is emitted and i
            // moves only 5. The leftover 1110 becomes 111011, giving words 1 and 59.
            if (sBstr == half_full)
            {
                sb.Append('1');
                i = i + max;
            }
            else if (sBstr == full_full)
            {
                sb.Append('0');
                i = i + max;
            }
            else
            {
                sb.Append(code[i + max]);
                i = i + nCCW_used;
            }
        }

        tempCcw = sb.ToString();



        // Every branch appends exactly nCCW_used characters, so the division is exact.
        nLen = tempCcw.Length/nCCW_used;

        int[] dataWords = new int[nLen];

        nLen = 0;
        for (i = 0; i < tempCcw.Length; i = i + nCCW_used)
        {
            dataWords[nLen] = Convert.ToInt32(tempCcw.Substring(i, nCCW_used), 2);
            nLen++;
        }
        return dataWords;
    }

    /// <summary>
    /// Reverses the codewords and splits the bits of each one, skipping the first,
    /// into the two bit rows placed side by side in the layers.
    /// </summary>
    /// <param name="L3">The codeword size in bits.</param>
    /// <param name="as">The codewords.</param>
    private void PdfPlaceDatawordsInBotharrays(int L3, int[] @as)
    {
        // Reverses the caller's ccw in place. Index 0 now holds the spare slot, which the loop
        // starts after.
        Array.Reverse(@as);

        int nPos;
        int i; //iterations
        // Each word gives L3 / 2 pairs; e.g. 20 words of 6 bits after the skip give 60 entries in
        // each array.
        int nLen = ((@as.Length - 1)*(L3/2));
        _linkA = new char[nLen];
        _linkB = new char[nLen];

        char[] array1 = null;
        char[] array2 = null;

        i = 0;
        for (nPos = 1; nPos < @as.Length; nPos++)
        {
            string val = PdfByteToBin(@as[nPos], L3, true);

            PdfSplitCodeWord(val, out array1, out array2);

            if (array1 != null && array2 != null)
            {
                for (int n = 0; n < L3/2; n++)
                {
                    _linkA[i] = array1[n];
                    _linkB[i] = array2[n];
                    i = i + 1;
                }
            }
        }
    }


    /// <summary>
    /// Characters at even positions go to odd and those at odd positions to even, each filled from
    /// its end backward, so pair order is reversed. Example: 101100 gives odd 011 and even 010.
    /// Null or empty input leaves both null, which the caller checks.
    /// </summary>
    private void PdfSplitCodeWord(string code, out char[] odd, out char[] even)
    {
        odd = null;
        even = null;

        if (code != null && code.Length > 0)
        {
            int nDiv2 = code.Length/2;
            odd = new char[nDiv2];
            even = new char[nDiv2];

            int e = nDiv2 - 1;
            for (int i = 0; i < code.Length; i = i + 2)
            {
                odd[e] = code[i];
                even[e] = code[i + 1];
                e--;
            }
        }
    }

    /// <summary>
    /// Builds one bit string starting in mode 1. A value in the current mode's column is written
    /// directly. Otherwise the code either switches for good (nModeNow changes) or for one value
    /// (fInsertFNC1withShift), writing switch codes first. Values no mode holds go out as byte runs
    /// through Pdfte_mix.
    /// </summary>
    private string PdfTGetCodewords(int[] ccw)
    {
        StringBuilder output = new StringBuilder();

        int nModeNow = 1;
        int nNextMode = -1;
        int nPreviousValue = 0;
        int nCValue = 0;
        List<int> data = null;

        bool fInsertFNC1withShift = false;

        for (int i = 0; i < ccw.Length; i++)
        {
            nPreviousValue = ccw[i];
            // Direct case: in mode 1 the value 65 is row 2, written as 00010.
            nCValue = PdfModeConvertTable(nPreviousValue, nModeNow);

            if (nCValue >= 0)
            {
                output.Append(PdfByteToBin(nCValue, GetBinMask(nModeNow), true));
                continue;
            }

            // 1001 and 1002 are in no column, so they are sent to mode 4 and finished in the
            // one-value branch below.
            if (nPreviousValue == 1001 || nPreviousValue == 1002)
            {
                nNextMode = 4;
            }
            else
            {
                // The first mode holding the value, or -1 to start a byte run.
                nNextMode = PdfConvert(nPreviousValue);
            }

            if (nNextMode == -1)
            {
                // Leaving mode 4 or 5 before a byte run writes 31 in 5 bits or 14 in 4 bits. These
                // are the same codes the table below uses for 4→1 and 5→1, which is why nModeNow
                // becomes 1 after the run.
                if (nModeNow == 4)
                {
                    output.Append(PdfByteToBin(31, 5, true));
                }
                else if (nModeNow == 5)
                {
                    output.Append(PdfByteToBin(14, 4, true));
                }

                data = new List<int>();
                data.Add(ccw[i]);

                if ((i + 1 < ccw.Length))
                {
                    // Extends the run over following values that also have no mode. It stops at a
                    // marker or at a value some mode holds. i advances with it so those values
                    // aren't processed twice.
                    for (int z = i + 1; z < ccw.Length; z++)
                    {
                        nPreviousValue = ccw[z];

                        if (nPreviousValue == 1001 || nPreviousValue == 1002)
                        {
                            break;
                        }

                        nNextMode = PdfConvert(nPreviousValue);

                        if (nNextMode != -1)
                        {
                            break;
                        }

                        data.Add(ccw[z]);
                        i++;
                    }
                }

                output.Append(Pdfte_mix(data.ToArray()));

                if (nModeNow == 4 || nModeNow == 5)
                {
                    nModeNow = 1;
                }
            }
            else
            {
                nCValue = PdfModeConvertTable(nPreviousValue, nNextMode);

                // Outer switch is the current mode, inner the target. Cases setting nModeNow
                // switch for good. Cases setting only fInsertFNC1withShift write one value in the
                // target's width and stay; 3→4 does both. Example: mode 1 meeting a mode-2 value
                // writes 28 in 5 bits and then continues in mode 2.
                switch (nModeNow)
                {
                    case 1:
                        switch (nNextMode)
                        {
                            case 2:
                                output.Append(PdfByteToBin(28, 5, true));
                                nModeNow = nNextMode;
                                break;
                            case 3:
                                output.Append(PdfByteToBin(29, 5, true));
                                nModeNow = nNextMode;
                                break;
                            case 4:
                                output.Append(PdfByteToBin(0, 5, true));
                                fInsertFNC1withShift = true;
                                break;
                            case 5:
                                output.Append(PdfByteToBin(30, 5, true));
                                nModeNow = nNextMode;
                                break;
                        }
                        break;
                    case 2:
                        switch (nNextMode)
                        {
                            case 1:
                                output.Append(PdfByteToBin(28, 5, true));
                                fInsertFNC1withShift = true;
                                break;
                            case 3:
                                output.Append(PdfByteToBin(29, 5, true));
                                nModeNow = nNextMode;
                                break;
                            case 4:
                                output.Append(PdfByteToBin(0, 5, true));
                                fInsertFNC1withShift = true;
                                break;
                            case 5:
                                output.Append(PdfByteToBin(30, 5, true));
                                nModeNow = nNextMode;
                                break;
                        }
                        break;
                    case 3:
                        switch (nNextMode)
                        {
                            case 1:
                                output.Append(PdfByteToBin(29, 5, true));
                                nModeNow = nNextMode;
                                break;
                            case 2:
                                output.Append(PdfByteToBin(28, 5, true));
                                nModeNow = nNextMode;
                                break;
                            case 4:
                                output.Append(PdfByteToBin(30, 5, true));
                                nModeNow = nNextMode;
                                fInsertFNC1withShift = true;
                                break;
                            case 5:
                                output.Append(PdfByteToBin(29, 5, true));
                                output.Append(PdfByteToBin(30, 5, true));
                                nModeNow = nNextMode;
                                break;
                        }
                        break;
                    case 4:
                        switch (nNextMode)
                        {
                            case 1:
                                output.Append(PdfByteToBin(31, 5, true));
                                nModeNow = nNextMode;
                                break;
                            case 2:
                                output.Append(PdfByteToBin(31, 5, true));
                                output.Append(PdfByteToBin(28, 5, true));
                                nModeNow = nNextMode;
                                break;
                            case 3:
                                output.Append(PdfByteToBin(31, 5, true));
                                output.Append(PdfByteToBin(29, 5, true));
                                nModeNow = nNextMode;
                                break;
                            case 5:
                                output.Append(PdfByteToBin(31, 5, true));
                                output.Append(PdfByteToBin(30, 5, true));
                                nModeNow = nNextMode;
                                break;
                        }
                        break;
                    case 5:
                        // Codes written from mode 5 are 4 bits wide, matching GetBinMask.
                        switch (nNextMode)
                        {
                            case 1:
                                output.Append(PdfByteToBin(14, 4, true));
                                nModeNow = nNextMode;
                                break;
                            case 2:
                                output.Append(PdfByteToBin(14, 4, true));
                                output.Append(PdfByteToBin(28, 5, true));
                                nModeNow = nNextMode;
                                break;
                            case 3:
                                output.Append(PdfByteToBin(14, 4, true));
                                output.Append(PdfByteToBin(29, 5, true));
                                nModeNow = nNextMode;
                                break;
                            case 4:
                                output.Append(PdfByteToBin(0, 4, true));
                                fInsertFNC1withShift = true;
                                break;
                        }
                        break;
                }

                if (fInsertFNC1withShift)
                {
                    // After the switch code, 1001 adds a fixed bit string from StringTable.
                    if ((nPreviousValue == 1001) && (nNextMode == 4))
                    {
                        output.Append(StringTable.Get(1869669839));
                    }
                    else if ((nPreviousValue == 1002) && (nNextMode == 4))
                    {
                        // 1002 adds another fixed StringTable string. Then comes the recorded
                        // number's digit count in 3 bits, then each decimal digit as 4 bits
                        // holding digit + 2. Example: 123 gives 011, then 0011 0100 0101.
                        output.Append(StringTable.Get(1869669822));
                        output.Append(PdfByteToBin(pad_count(escapeValues[i]), 3, true));

                        string bins = escapeValues[i].ToString();

                        for (int z = 0; z < bins.Length; z++)
                        {
                            output.Append(PdfByteToBin(bins[z] - 48 + 2, 4, true));
                        }
                    }
                    else
                    {
                        // The one-off value is written in the target mode's width, e.g. 5 bits for
                        // a mode-4 value even when coming from mode 5.
                        output.Append(PdfByteToBin(nCValue, GetBinMask(nNextMode), true));
                    }
                    fInsertFNC1withShift = false;
                }
                else
                {
                    // After a switch nModeNow equals nNextMode, so the value uses the new mode's
                    // width.
                    output.Append(PdfByteToBin(nCValue, GetBinMask(nModeNow), true));
                }
            }
        }
        return output.ToString();
    }

    /// <summary>
    /// Bits per value in a mode: 4 for mode 5 and 5 for all others.
    /// </summary>
    private int GetBinMask(int current)
    {
        switch (current)
        {
            case 5:
                return 4;
            default:
                return 5;
        }
    }

    /// <summary>
    /// Scans row by row and, within a row, modes 1 to 5, so a value in several modes gets the one
    /// found in its lowest row first. For example, 32 is in row 1 of modes 1, 2 and 5 and yields
    /// mode 1.
    /// </summary>
    private int PdfConvert(int a)
    {
        int i;

        for (i = 0; i <= 31; i++)
        {
            if (PDF_VALUES[i, 1] == a)
            {
                return 1;
            }
            if (PDF_VALUES[i, 2] == a)
            {
                return 2;
            }
            if (PDF_VALUES[i, 3] == a)
            {
                return 3;
            }
            if (PDF_VALUES[i, 4] == a)
            {
                return 4;
            }
            if (PDF_VALUES[i, 5] == a)
            {
                return 5;
            }
        }
        return -1;
    }

    /// <summary>
    /// Returns the row at which column b holds a, which is the value to write, or -1. Callers pass
    /// modes 1 to 5 as b.
    /// </summary>
    private int PdfModeConvertTable(int a, int b)
    {
        for (int i = 0; i <= 31; i++)
        {
            if (PDF_VALUES[i, b] == a)
            {
                return PDF_VALUES[i, 0];
            }
        }
        return -1;
    }

    /// <summary>
    /// Byte run: 31 in 5 bits, then the length, then each value in 8 bits. A length up to 31 takes
    /// 5 bits; a longer run writes 00000 and then length − 31 in 11 bits. Examples: 3 values give
    /// 11111 00011 and 24 data bits; 40 values give 11111 00000 00000001001.
    /// </summary>
    private string Pdfte_mix(int[] data)
    {
        StringBuilder output = new StringBuilder();
        output.Append(PdfByteToBin(31, 5, true));

        int nCount = data.Length;
        if (nCount <= 31)
        {
            output.Append(PdfByteToBin(nCount, 5, true));
        }
        else
        {
            output.Append(PdfByteToBin(0, 5, true));
            output.Append(PdfByteToBin(nCount - 31, 11, true));
        }

        for (int i = 0; i < nCount; i++)
        {
            output.Append(PdfByteToBin(data[i], 8, true));
        }
        return output.ToString();
    }

    /// <summary>
    /// PadLeft only widens, so a value needing more than length bits comes back longer, and a
    /// negative value comes back as 32 binary digits.
    /// </summary>
    private string PdfByteToBin(int value, int length, bool pad)
    {
        if (pad)
        {
            return Convert.ToString(value, 2).PadLeft(length, '0');
        }
        return Convert.ToString(value, 2);
    }

    /// <summary>
    /// Builds the mode message from 4-bit words, with check words from an encoder set up with 19.
    /// Compact has 2 bits of layers − 1 and 6 of dataWords − 1: two words plus five checks, 28
    /// bits. Full has 5 and 11 bits: four words plus six checks, 40 bits.
    /// </summary>
    private string PdfGetModeMessage(int layers, int dataWords, bool isMicro)
    {
        StringBuilder sb = new StringBuilder();
        int[] values = null;
        ReedSolomonEncoder bm = new ReedSolomonEncoder();
        bm.InitTables(19);

        if (isMicro)
        {
            // With a pattern value in 0–255, a compact message is built from that value instead,
            // nibbles XORed with 10, as in the empty-content symbol.
            if (_maskPattern > -1 && _maskPattern < 256)
            {
                string option = PdfByteToBin(_maskPattern, 8, true);
                // The array has one spare slot beyond the seven words read back (eleven slots for
                // ten in the full form).
                values = new int[8];
                values[0] = Convert.ToInt32(option.Substring(0, 4), 2);
                values[1] = Convert.ToInt32(option.Substring(4, 4), 2);
                bm.BuildGenerator(5, 1);
                bm.Encode(ref values, 2);
                for (int i = 0; i < 7; i++)
                {
                    sb.Append(PdfByteToBin(values[i] ^ 10, 4, true));
                }
            }
            else
            {
                // Example, 2 layers and 10 data words: 01 + 001001 = 01001001, so the input words
                // are 4 and 9.
                string option = PdfByteToBin(layers - 1, 2, true) + PdfByteToBin(dataWords - 1, 6, true);
                values = new int[8];
                values[0] = Convert.ToInt32(option.Substring(0, 4), 2);
                values[1] = Convert.ToInt32(option.Substring(4, 4), 2);
                bm.BuildGenerator(5, 1);
                bm.Encode(ref values, 2);
                for (int i = 0; i < 7; i++)
                {
                    sb.Append(PdfByteToBin(values[i], 4, true));
                }
            }
        }
        else
        {
            // Example, 5 layers and 100 data words: 00100 + 00001100011, so the input words are 2,
            // 0, 6 and 3.
            string option = PdfByteToBin(layers - 1, 5, true) + PdfByteToBin(dataWords - 1, 11, true);
            values = new int[11];
            values[0] = Convert.ToInt32(option.Substring(0, 4), 2);
            values[1] = Convert.ToInt32(option.Substring(4, 4), 2);
            values[2] = Convert.ToInt32(option.Substring(8, 4), 2);
            values[3] = Convert.ToInt32(option.Substring(12, 4), 2);
            bm.BuildGenerator(6, 1);
            bm.Encode(ref values, 4);
            for (int i = 0; i < 10; i++)
            {
                sb.Append(PdfByteToBin(values[i], 4, true));
            }
        }
        return sb.ToString();
    }

    /// <summary>
    /// Decimal digit count for 0 to 99999, else 6. ParseInput limits the number to six digits, so
    /// the count fits the 3-bit field its caller writes.
    /// </summary>
    private int pad_count(int value)
    {
        if (value <= 9)
        {
            return 1;
        }
        if (value <= 99)
        {
            return 2;
        }
        if (value <= 999)
        {
            return 3;
        }
        if (value <= 9999)
        {
            return 4;
        }
        if (value <= 99999)
        {
            return 5;
        }
        return 6;
    }

    /// <summary>
    /// Null content, or empty content without a pattern value in 0–255, raises error 10000 before
    /// the base class runs.
    /// </summary>
    internal override void Encode()
    {
        if (GetContent() == null || (GetContent().Length == 0 && (_maskPattern <= -1 || _maskPattern >= 256)))
            throw new PrinterException(10000);

        base.Encode();
        RenderModules();
    }

    /// <summary>
    /// Generates the matrix and converts it to drawing items. If generation produced no matrix,
    /// nothing is drawn.
    /// </summary>
    protected virtual void RenderModules()
    {
        int nr, nc;
        double pos_x = 0;
        double pos_y = 0;

        Pdf417_Generate();



        if (_moduleMatrix != null)
        {

            int sizeX = 0;
            int mm, nRow, nCol;
            int rowAccess = _moduleMatrix.GetLength(0);
            nCol = _moduleMatrix.GetLength(1);

            // Without a quiet-zone amount, each dark cell (1 or 3) becomes one square bar of side
            // _moduleWidth at (first index, second index) × _moduleWidth. The outer loop runs over
            // the second index, so output goes row by row.
            if (GetQuietZone() == 0)
            {
                for (mm = 0; mm < rowAccess; mm++)
                {
                    for (nRow = 0; nRow < nCol; nRow++)
                    {
                        sizeX = _moduleMatrix[nRow, mm];

                        if (sizeX == 1 || sizeX == 3)
                        {
                            AddBar(pos_x + _moduleWidth*nRow, pos_y + _moduleWidth*mm, _moduleWidth);
                        }

                        _drawnWidth = pos_x + _moduleWidth*nRow;
                    }

                    _drawnHeight += _moduleWidth;
                }
            }
            else
            {
                // With a non-zero GetQuietZone(), each dark module becomes a rectangle grown by that
                // amount. The growth depends on whether the modules above and to the right are
                // empty.
                pos_y += GetQuietZone();

                for (nr = 0; nr < rowAccess; nr++)
                {
                    for (nc = 0; nc < nCol; nc++)
                    {
                        // s1_p is one step back in the second index (above when drawn), s2_p one
                        // step on in the first index (to the right), and s3_p the diagonal of
                        // both. Cells beyond the edge read as 0.
                        sizeX = _moduleMatrix[nc, nr];
                        if (sizeX == 1 || sizeX == 3)
                        {
                            int s1_p = nr > 0 ? _moduleMatrix[nc, nr - 1] : 0;
                            int s2_p = nc < nCol - 1 ? _moduleMatrix[nc + 1, nr] : 0;
                            int s3_p = nr > 0 && nc < nCol - 1 ? _moduleMatrix[nc + 1, nr - 1] : 0;

                            if (s1_p == 0 && s2_p == 0)
                            {
                                // Example with width 10 and quiet zone 2: cell (3,4) with both
                                // neighbours 0 becomes a 12×12 rectangle. Its x is 30, and its y
                                // is 2 + 40 − 2 = 40.
                                GetRenderContext().GetItems().Add(new ModuleRect(pos_x + _moduleWidth*nc, pos_y + _moduleWidth*nr - GetQuietZone(),
                                                                                  _moduleWidth + GetQuietZone(), _moduleWidth + GetQuietZone()));
                            }
                            else if (s1_p == 0 && s2_p != 0)
                            {
                                // Only the upper neighbour is empty, so the rectangle grows upward
                                // only.
                                GetRenderContext().GetItems().Add(new ModuleRect(pos_x + _moduleWidth*nc, pos_y + _moduleWidth*nr - GetQuietZone(),
                                                                                  _moduleWidth, _moduleWidth + GetQuietZone()));
                            }
                            else if (s1_p != 0 && s2_p == 0)
                            {
                                // Only the right neighbour is empty, so the rectangle widens only.
                                GetRenderContext().GetItems().Add(new ModuleRect(pos_x + _moduleWidth*nc, pos_y + _moduleWidth*nr,
                                                                                  _moduleWidth + GetQuietZone(), _moduleWidth));
                            }
                            else if (s3_p == 0)
                            {
                                // Both neighbours are set but the diagonal is empty. The rectangle
                                // widens, and a second one of width |quiet zone| starts at x +
                                // width + quiet zone and reaches up by the quiet zone.
                                GetRenderContext().GetItems().Add(new ModuleRect(pos_x + _moduleWidth*nc, pos_y + _moduleWidth*nr,
                                                                                  _moduleWidth + GetQuietZone(), _moduleWidth));

                                GetRenderContext().GetItems().Add(new ModuleRect(pos_x + _moduleWidth*nc + _moduleWidth + GetQuietZone(),
                                                                                  pos_y + _moduleWidth*nr - GetQuietZone(), Math.Abs(GetQuietZone()),
                                                                                  _moduleWidth + GetQuietZone()));
                            }
                            else
                            {
                                // Upper, right and diagonal neighbours are all non-zero, so a
                                // plain module is drawn.
                                GetRenderContext().GetItems().Add(new ModuleRect(pos_x + _moduleWidth*nc, pos_y + _moduleWidth*nr,
                                                                                  _moduleWidth, _moduleWidth));
                            }
                        }
                        // Like the zero-quiet-zone branch, ends at the x origin of the last
                        // column.
                        _drawnWidth = pos_x + _moduleWidth*nc;
                    }

                    _drawnHeight += _moduleWidth;
                }
            }
        }
    }
}
