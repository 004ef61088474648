using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Micro QR Code (ISO/IEC 18004, symbols M1 to M4, 11 to 17 modules square): one finder pattern
/// in the top left corner, timing patterns along the top row and the left column, 15 format bits,
/// one Reed-Solomon block over GF(256) and the best of four data masks. The data is one segment in
/// a single mode (numeric, alphanumeric, byte or Kanji). Dark modules are emitted as squares of the
/// module size, row by row from the top left corner.
/// </summary>
internal sealed class MicroQrCodeEncoder : EncoderBase
{
    // Indexed by symbol number, the value the format information carries: M1, M2-L, M2-M, M3-L,
    // M3-M, M4-L, M4-M, M4-Q.
    private static readonly int[] symbolVersions = { 1, 2, 2, 3, 3, 4, 4, 4 };
    private static readonly int[] dataBitCounts = { 20, 40, 32, 84, 68, 128, 112, 80 };
    private static readonly int[] eccCodewordCounts = { 2, 5, 6, 6, 8, 8, 10, 14 };

    private EncodingMode encodingMode;
    private MicroQRVersion microVersion;
    private QrErrorCorrectionLevel errorCorrection = QrErrorCorrectionLevel.Medium;
    private double moduleSize = 0.02;
    private bool escapeEnabled;
    // Micro QR has no ECI, so byte data is read as ISO 8859-1, the default interpretation of the
    // standard; a name that no encoding answers to leaves this default.
    private Encoding textEncoding = Encoding.GetEncoding(28591);

    public void SetEncodingMode(EncodingMode value)
    {
        encodingMode = value;
    }

    public void SetMicroVersion(MicroQRVersion value)
    {
        microVersion = value;
    }

    public void SetErrorCorrectionLevel(QrErrorCorrectionLevel value)
    {
        errorCorrection = value;
    }

    public void SetModuleSize(double value)
    {
        moduleSize = value;
    }

    public void SetEscapeEnabled(bool value)
    {
        escapeEnabled = value;
    }

    /// <summary>
    /// The name is tried as an encoding name, then as a code page number.
    /// </summary>
    public void SetEncodingName(string value)
    {
        try
        {
            textEncoding = Encoding.GetEncoding(value);
        }
        catch
        {
            try
            {
                textEncoding = Encoding.GetEncoding(int.Parse(value));
            }
            catch
            {
                textEncoding = Encoding.GetEncoding(28591);
            }
        }
    }

    public override bool IsWidthProportionalToModuleWidth => true;

    internal override void Encode()
    {
        if (string.IsNullOrEmpty(GetContent()))
        {
            throw new PrinterException(10000);
        }
        base.Encode();

        int symbol;
        bool[,] matrix = BuildMatrix(ParseTokens(GetContent()), out symbol);
        int size = matrix.GetLength(0);
        for (int row = 0; row < size; row++)
        {
            for (int col = 0; col < size; col++)
            {
                if (matrix[row, col])
                {
                    AddBar(moduleSize * col, moduleSize * row, moduleSize);
                }
            }
        }
    }

    /// <summary>
    /// Text to byte values. With escapes on, "~dNNN" is the byte NNN and "~~" a single '~'.
    /// </summary>
    private List<int> ParseTokens(string text)
    {
        List<int> tokens = new List<int>();
        for (int i = 0; i < text.Length; i++)
        {
            if (escapeEnabled && text[i] == '~' && i + 1 < text.Length)
            {
                if (text[i + 1] == '~')
                {
                    tokens.Add('~');
                    i++;
                    continue;
                }
                if (text[i + 1] == 'd')
                {
                    int value;
                    if (i + 4 >= text.Length || !int.TryParse(text.Substring(i + 2, 3), out value) || value > 255)
                    {
                        throw new PrinterException(14002, PrinterException.GetErrorMessages()[14000] + StringTable.bad(1869669865) + PrinterException.GetErrorMessages()[14002]);
                    }
                    tokens.Add(value);
                    i += 4;
                    continue;
                }
            }
            foreach (byte b in textEncoding.GetBytes(text.Substring(i, 1)))
            {
                tokens.Add(b);
            }
        }
        return tokens;
    }

    private static bool IsAlphanumeric(int value)
    {
        return AlphanumericValue(value) >= 0;
    }

    /// <summary>
    /// 0-9, A-Z, then space $ % * + - . / : as 36 to 44; -1 for any other value.
    /// </summary>
    private static int AlphanumericValue(int value)
    {
        if (value >= '0' && value <= '9') return value - '0';
        if (value >= 'A' && value <= 'Z') return value - 'A' + 10;
        return " $%*+-./:".IndexOf((char)value) < 0 ? -1 : 36 + " $%*+-./:".IndexOf((char)value);
    }

    /// <summary>
    /// Shift JIS byte pairs as 13-bit Kanji values, or null when the bytes are not all such pairs.
    /// </summary>
    private static List<int> ToKanji(List<int> tokens)
    {
        if (tokens.Count % 2 != 0) return null;
        List<int> values = new List<int>();
        for (int i = 0; i < tokens.Count; i += 2)
        {
            int code = (tokens[i] << 8) | tokens[i + 1];
            if (code >= 0x8140 && code <= 0x9FFC) code -= 0x8140;
            else if (code >= 0xE040 && code <= 0xEBBF) code -= 0xC140;
            else return null;
            values.Add((code >> 8) * 0xC0 + (code & 0xFF));
        }
        return values;
    }

    /// <summary>
    /// Mode number as the mode indicator gives it: 0 numeric, 1 alphanumeric, 2 byte, 3 Kanji.
    /// Auto takes the most compact mode that holds every value.
    /// </summary>
    private int SelectMode(List<int> tokens)
    {
        bool numeric = tokens.TrueForAll(t => t >= '0' && t <= '9');
        bool alphanumeric = tokens.TrueForAll(IsAlphanumeric);
        bool kanji = ToKanji(tokens) != null;
        switch (encodingMode)
        {
            case EncodingMode.Numeric:
                if (numeric) return 0;
                break;
            case EncodingMode.AlphaNumeric:
                if (alphanumeric) return 1;
                break;
            case EncodingMode.Byte:
                return 2;
            case EncodingMode.Kanji:
                if (kanji) return 3;
                break;
            default:
                return numeric ? 0 : alphanumeric ? 1 : 2;
        }
        throw new PrinterException(15000);
    }

    /// <summary>
    /// The segment's data bits without mode indicator and count.
    /// </summary>
    private static string EncodeSegment(List<int> tokens, int mode)
    {
        StringBuilder bits = new StringBuilder();
        if (mode == 0)
        {
            for (int i = 0; i < tokens.Count; i += 3)
            {
                int length = Math.Min(3, tokens.Count - i);
                int value = 0;
                for (int k = 0; k < length; k++) value = value * 10 + (tokens[i + k] - '0');
                bits.Append(ToBits(value, length * 3 + 1));
            }
        }
        else if (mode == 1)
        {
            for (int i = 0; i < tokens.Count; i += 2)
            {
                if (i + 1 < tokens.Count)
                    bits.Append(ToBits(AlphanumericValue(tokens[i]) * 45 + AlphanumericValue(tokens[i + 1]), 11));
                else
                    bits.Append(ToBits(AlphanumericValue(tokens[i]), 6));
            }
        }
        else if (mode == 2)
        {
            foreach (int token in tokens) bits.Append(ToBits(token, 8));
        }
        else
        {
            foreach (int value in ToKanji(tokens)) bits.Append(ToBits(value, 13));
        }
        return bits.ToString();
    }

    private static string ToBits(int value, int length)
    {
        return Convert.ToString(value, 2).PadLeft(length, '0');
    }

    /// <summary>
    /// Character count field length per mode and version (M1 to M4).
    /// </summary>
    private static int CountBits(int mode, int version)
    {
        switch (mode)
        {
            case 0: return version + 2;
            case 3: return version;
            default: return version + 1;
        }
    }

    /// <summary>
    /// The symbol numbers the error correction level allows, smallest first. M1 only detects
    /// errors, so it serves the lowest level or an explicit M1 request.
    /// </summary>
    private List<int> CandidateSymbols()
    {
        List<int> symbols = new List<int>();
        for (int symbol = 0; symbol < 8; symbol++)
        {
            int version = symbolVersions[symbol];
            if (microVersion != MicroQRVersion.Auto && (int)microVersion != version) continue;
            int level = symbol == 0 ? 0 : (symbol == 7 ? 2 : (symbol + 1) % 2);
            if (symbol == 0 ? (errorCorrection == QrErrorCorrectionLevel.Low || microVersion == MicroQRVersion.M1)
                            : level == (int)errorCorrection)
                symbols.Add(symbol);
        }
        return symbols;
    }

    /// <summary>
    /// Chooses the symbol, builds its bit stream and codewords, places them and applies the best
    /// mask; returns the module matrix (true for dark).
    /// </summary>
    private bool[,] BuildMatrix(List<int> tokens, out int symbol)
    {
        int mode = SelectMode(tokens);
        string segment = EncodeSegment(tokens, mode);
        int count = mode == 3 ? tokens.Count / 2 : tokens.Count;
        string bits = null;
        symbol = -1;
        foreach (int candidate in CandidateSymbols())
        {
            int version = symbolVersions[candidate];
            // M1 holds numeric data only, M2 numeric and alphanumeric.
            if (version < 3 && mode >= version) continue;
            int countBits = CountBits(mode, version);
            if (count >= (1 << countBits)) continue;
            string stream = (version > 1 ? ToBits(mode, version - 1) : string.Empty) + ToBits(count, countBits) + segment;
            if (stream.Length <= dataBitCounts[candidate])
            {
                bits = stream;
                symbol = candidate;
                break;
            }
        }
        if (symbol < 0)
        {
            throw new PrinterException(15000);
        }

        int[] codewords = BuildCodewords(bits, symbol);
        return PlaceModules(codewords, symbol);
    }

    /// <summary>
    /// Terminator, zero bits to the codeword boundary, pad codewords 0xEC and 0x11 in turn, then
    /// the Reed-Solomon codewords. In M1 and M3 the last data codeword has 4 bits, kept in its
    /// high half.
    /// </summary>
    private static int[] BuildCodewords(string bits, int symbol)
    {
        int capacity = dataBitCounts[symbol];
        int version = symbolVersions[symbol];
        StringBuilder stream = new StringBuilder(bits);
        stream.Append('0', Math.Min(2 * version + 1, capacity - stream.Length));
        while (stream.Length % 8 != 0 && stream.Length < capacity) stream.Append('0');
        bool first = true;
        while (stream.Length + 8 <= capacity)
        {
            stream.Append(first ? "11101100" : "00010001");
            first = !first;
        }
        stream.Append('0', capacity - stream.Length);
        stream.Append('0', (8 - capacity % 8) % 8);

        int dataCount = stream.Length / 8;
        int eccCount = eccCodewordCounts[symbol];
        int[] codewords = new int[dataCount + eccCount];
        for (int i = 0; i < dataCount; i++)
        {
            codewords[i] = Convert.ToInt32(stream.ToString(i * 8, 8), 2);
        }
        ReedSolomonEncoder encoder = new ReedSolomonEncoder();
        encoder.InitTables(285);
        encoder.BuildGenerator(eccCount, 0);
        encoder.Encode(ref codewords, dataCount);
        return codewords;
    }

    private bool[,] PlaceModules(int[] codewords, int symbol)
    {
        int version = symbolVersions[symbol];
        int size = 9 + 2 * version;
        bool[,] dark = new bool[size, size];
        bool[,] reserved = new bool[size, size];

        // Finder pattern with its separator, timing patterns, and the format information area.
        for (int row = 0; row < 8; row++)
        {
            for (int col = 0; col < 8; col++)
            {
                reserved[row, col] = true;
                dark[row, col] = row < 7 && col < 7 && (row == 0 || row == 6 || col == 0 || col == 6 || (row >= 2 && row <= 4 && col >= 2 && col <= 4));
            }
        }
        for (int i = 8; i < size; i++)
        {
            reserved[0, i] = reserved[i, 0] = true;
            dark[0, i] = dark[i, 0] = i % 2 == 0;
        }
        for (int i = 1; i <= 8; i++)
        {
            reserved[8, i] = reserved[i, 8] = true;
        }

        // Codeword bits, most significant first, up and down two-module columns from the bottom
        // right corner. The 4-bit codeword of M1 and M3 gives only its high half.
        int dataCount = codewords.Length - eccCodewordCounts[symbol];
        bool shortLast = dataBitCounts[symbol] % 8 != 0;
        List<bool> bits = new List<bool>();
        for (int i = 0; i < codewords.Length; i++)
        {
            int length = (shortLast && i == dataCount - 1) ? 4 : 8;
            for (int b = 7; b > 7 - length; b--) bits.Add(((codewords[i] >> b) & 1) != 0);
        }
        int index = 0;
        bool upward = true;
        for (int right = size - 1; right >= 2; right -= 2)
        {
            for (int k = 0; k < size; k++)
            {
                int row = upward ? size - 1 - k : k;
                for (int col = right; col >= right - 1; col--)
                {
                    if (!reserved[row, col] && index < bits.Count)
                    {
                        dark[row, col] = bits[index++];
                    }
                }
            }
            upward = !upward;
        }

        // The mask with the highest score wins: the dark modules of the right column (SUM1) and
        // of the bottom row (SUM2), timing modules excluded, scored as 16 × the smaller + the larger.
        int bestMask = 0;
        int bestScore = -1;
        for (int mask = 0; mask < 4; mask++)
        {
            int sum1 = 0, sum2 = 0;
            for (int i = 1; i < size; i++)
            {
                if (dark[i, size - 1] ^ (!reserved[i, size - 1] && IsMasked(mask, i, size - 1))) sum1++;
                if (dark[size - 1, i] ^ (!reserved[size - 1, i] && IsMasked(mask, size - 1, i))) sum2++;
            }
            int score = Math.Min(sum1, sum2) * 16 + Math.Max(sum1, sum2);
            if (score > bestScore)
            {
                bestScore = score;
                bestMask = mask;
            }
        }
        for (int row = 0; row < size; row++)
        {
            for (int col = 0; col < size; col++)
            {
                if (!reserved[row, col] && IsMasked(bestMask, row, col)) dark[row, col] = !dark[row, col];
            }
        }

        // Format information: symbol number and mask, BCH(15,5) with generator 0x537, XOR 0x4445.
        // Bits 14 to 7 run along row 8 from column 1, bits 6 to 0 up column 8 from row 7.
        int format = (symbol << 2) | bestMask;
        int remainder = format << 10;
        for (int b = 14; b >= 10; b--)
        {
            if ((remainder & (1 << b)) != 0) remainder ^= 0x537 << (b - 10);
        }
        format = ((format << 10) | remainder) ^ 0x4445;
        for (int i = 1; i <= 8; i++)
        {
            dark[8, i] = ((format >> (15 - i)) & 1) != 0;
        }
        for (int i = 1; i <= 7; i++)
        {
            dark[i, 8] = ((format >> (i - 1)) & 1) != 0;
        }
        return dark;
    }

    private static bool IsMasked(int mask, int row, int col)
    {
        switch (mask)
        {
            case 0: return row % 2 == 0;
            case 1: return (row / 2 + col / 3) % 2 == 0;
            case 2: return ((row * col) % 2 + (row * col) % 3) % 2 == 0;
            default: return ((row + col) % 2 + (row * col) % 3) % 2 == 0;
        }
    }
}
