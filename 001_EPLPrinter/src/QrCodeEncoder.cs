using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// QR Code model 2 (ISO/IEC 18004): versions 1 to 40 (QrVersion.Auto takes the smallest that holds
/// the data), error correction levels L, M, Q and H, numeric, alphanumeric, byte and Kanji segments
/// (EncodingMode.Auto takes the shortest mix; a fixed mode is used for every character it can
/// hold), ECI and FNC1 from QrEncoderBase's escapes, Reed-Solomon blocks interleaved, and the best
/// of the eight masks by the standard's penalty score. The matrix holds QrEncoderBase's module codes,
/// odd ones dark: 2/3 finder, 4/5 alignment, 8 separator, 16/17 timing, 32/33 version information,
/// 64/65 format information, 129 the dark module, 0/1 data.
/// </summary>
internal class QrCodeEncoder : QrEncoderBase
{
    // ISO/IEC 18004 Table 9, indexed [level, version - 1] with the levels in QrErrorCorrectionLevel
    // order (L, M, Q, H): error correction codewords per block, and the number of blocks.
    private static readonly int[,] eccPerBlock =
    {
        { 7, 10, 15, 20, 26, 18, 20, 24, 30, 18, 20, 24, 26, 30, 22, 24, 28, 30, 28, 28, 28, 28, 30, 30, 26, 28, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30 },
        { 10, 16, 26, 18, 24, 16, 18, 22, 22, 26, 30, 22, 22, 24, 24, 28, 28, 26, 26, 26, 26, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28 },
        { 13, 22, 18, 26, 18, 24, 18, 22, 20, 24, 28, 26, 24, 20, 30, 24, 28, 28, 26, 30, 28, 30, 30, 30, 30, 28, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30 },
        { 17, 28, 22, 16, 22, 28, 26, 26, 24, 28, 24, 28, 22, 24, 24, 30, 28, 28, 26, 28, 30, 24, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30 },
    };
    private static readonly int[,] blockCounts =
    {
        { 1, 1, 1, 1, 1, 2, 2, 2, 2, 4, 4, 4, 4, 4, 6, 6, 6, 6, 7, 8, 8, 9, 9, 10, 12, 12, 12, 13, 14, 15, 16, 17, 18, 19, 19, 20, 21, 22, 24, 25 },
        { 1, 1, 1, 2, 2, 4, 4, 4, 5, 5, 5, 8, 9, 9, 10, 10, 11, 13, 14, 16, 17, 17, 18, 20, 21, 23, 25, 26, 28, 29, 31, 33, 35, 37, 38, 40, 43, 45, 47, 49 },
        { 1, 1, 2, 2, 4, 4, 6, 6, 8, 8, 8, 10, 12, 16, 12, 17, 16, 18, 21, 20, 23, 23, 25, 27, 29, 34, 34, 35, 38, 40, 43, 45, 48, 51, 53, 56, 59, 62, 65, 68 },
        { 1, 1, 2, 4, 4, 4, 5, 6, 8, 8, 11, 11, 16, 16, 18, 16, 19, 21, 25, 25, 25, 34, 30, 32, 35, 37, 40, 42, 45, 48, 51, 54, 57, 60, 63, 66, 70, 74, 77, 81 },
    };
    // The format information's level bits, in QrErrorCorrectionLevel order: L 01, M 00, Q 11, H 10.
    private static readonly int[] levelBits = { 1, 0, 3, 2 };
    private static readonly CharacterMode[] modes = { CharacterMode.Numeric, CharacterMode.Alphanumeric, CharacterMode.Byte, CharacterMode.Kanji };

    private QrVersion selectedVersion;
    private RenderOptions renderOptions;

    public void SetVersion(QrVersion value)
    {
        selectedVersion = value;
    }

    public void SetRenderOptions(RenderOptions value)
    {
        renderOptions = value;
    }

    internal override void Encode()
    {
        if (String.IsNullOrEmpty(GetContent()))
        {
            throw new PrinterException(10000);
        }
        base.Encode();
        EncodeSymbol();
        DrawMatrix();
    }

    /// <summary>
    /// Builds EncodedBits: data codewords, error correction, function patterns, data placement and
    /// the mask with the lowest penalty. Data that fits no version, or not the fixed one, raises 15000.
    /// </summary>
    private void EncodeSymbol()
    {
        ParseTokens(GetContent());
        int level = (int)ErrorCorrection;
        int version = 1;
        string bits = BuildBitStream(version);
        while (bits.Length > GetDataCodewordCount(version, level) * 8)
        {
            if (++version > 40)
            {
                throw new PrinterException(15000);
            }
            bits = BuildBitStream(version);
        }
        if (selectedVersion != QrVersion.Auto)
        {
            if ((int)selectedVersion < version)
            {
                throw new PrinterException(15000);
            }
            version = (int)selectedVersion;
            bits = BuildBitStream(version);
        }
        GetProperties()[StringTable.bad(1869653753)] = (QrVersion)version;
        FormatBits = AddErrorCorrection(GetDataCodewords(bits, GetDataCodewordCount(version, level)), version, level);
        BuildMatrix(version, level);
    }

    /// <summary>
    /// The raw modules left for codewords once the function patterns and format/version areas are
    /// taken: the symbol's area less finders, timing, alignment patterns and information areas.
    /// </summary>
    private static int GetRawModuleCount(int version)
    {
        int count = (16 * version + 128) * version + 64;
        if (version >= 2)
        {
            int alignments = version / 7 + 2;
            count -= (25 * alignments - 10) * alignments - 55;
            if (version >= 7)
            {
                count -= 36;
            }
        }
        return count;
    }

    private static int GetDataCodewordCount(int version, int level)
    {
        return GetRawModuleCount(version) / 8 - eccPerBlock[level, version - 1] * blockCounts[level, version - 1];
    }

    /// <summary>
    /// The data bits: ECI headers where the tokens carry -1002, the FNC1 first-position indicator
    /// when the data starts with -1001, then one segment per run of characters in one mode.
    /// </summary>
    private string BuildBitStream(int version)
    {
        StringBuilder bits = new StringBuilder();
        bool fnc1 = false;
        bool started = false;
        int position = 0;
        while (position < DataTokens.Length)
        {
            if (DataTokens[position] == -1002)
            {
                int eci = EciAssignments[position];
                bits.Append(ToPaddedBinary(7, 4));
                // The assignment number takes 8, 16 or 24 bits led by 0, 10 or 110.
                if (eci <= 127)
                {
                    bits.Append(ToPaddedBinary(eci, 8));
                }
                else if (eci <= 16383)
                {
                    bits.Append(ToPaddedBinary(0x8000 | eci, 16));
                }
                else
                {
                    bits.Append(ToPaddedBinary(0xC00000 | eci, 24));
                }
                position++;
                continue;
            }
            if (!started && DataTokens[position] == -1001)
            {
                bits.Append(ToPaddedBinary(5, 4));
                fnc1 = true;
                started = true;
                position++;
                continue;
            }
            started = true;
            int end = Array.IndexOf(DataTokens, -1002, position);
            if (end < 0)
            {
                end = DataTokens.Length;
            }
            int[] runModes = ChooseModes(position, end, version, fnc1);
            for (int start = position; start < end;)
            {
                int mode = runModes[start - position];
                int stop = start;
                while (stop < end && runModes[stop - position] == mode)
                {
                    stop++;
                }
                AppendSegment(bits, mode, start, stop, version, fnc1);
                start = stop;
            }
            position = end;
        }
        return bits.ToString();
    }

    private bool CanEncode(int mode, int token)
    {
        switch (mode)
        {
            case 0:
                return IsDigit(token);
            case 1:
                return IsAlphanumericMode(token);
            case 2:
                return (token >= 0 && token <= 255) || token == -1001;
            default:
                return IsDoubleByte(token);
        }
    }

    /// <summary>
    /// Cost of one character in sixths of a bit: numeric 10 bits per 3 digits, alphanumeric 11 per
    /// 2, byte 8, Kanji 13. Under FNC1 a '%' is written twice in alphanumeric mode.
    /// </summary>
    private static int GetCharacterCost(int mode, int token, bool fnc1)
    {
        switch (mode)
        {
            case 0:
                return 20;
            case 1:
                return fnc1 && token == '%' ? 66 : 33;
            case 2:
                return 48;
            default:
                return 78;
        }
    }

    /// <summary>
    /// The mode of each token from start to end, by the shortest path through the four modes: a
    /// segment costs its 4-bit indicator and count field, and a switch rounds the bits so far up to
    /// a whole bit. A fixed EncodingMode leaves only that mode for the tokens it can hold.
    /// </summary>
    private int[] ChooseModes(int start, int end, int version, bool fnc1)
    {
        int count = end - start;
        int[,] previous = new int[count, 4];
        int[] costs = new int[4];
        for (int j = 0; j < count; j++)
        {
            int token = DataTokens[start + j];
            int fixedMode = (int)ErrorLog - 1;
            bool forced = ErrorLog != EncodingMode.Auto && CanEncode(fixedMode, token);
            int[] next = new int[4];
            for (int mode = 0; mode < 4; mode++)
            {
                next[mode] = int.MaxValue;
                if ((forced && mode != fixedMode) || !CanEncode(mode, token))
                {
                    continue;
                }
                int cost = GetCharacterCost(mode, token, fnc1);
                int header = (4 + modes[mode].GetCharCountBits(version)) * 6;
                if (j == 0)
                {
                    next[mode] = header + cost;
                    continue;
                }
                for (int from = 0; from < 4; from++)
                {
                    if (costs[from] == int.MaxValue)
                    {
                        continue;
                    }
                    int total = from == mode ? costs[from] + cost : (costs[from] + 5) / 6 * 6 + header + cost;
                    if (total < next[mode])
                    {
                        next[mode] = total;
                        previous[j, mode] = from;
                    }
                }
            }
            costs = next;
        }
        int[] result = new int[count];
        int best = 0;
        for (int mode = 1; mode < 4; mode++)
        {
            if (costs[mode] < costs[best])
            {
                best = mode;
            }
        }
        for (int j = count - 1; j >= 0; j--)
        {
            result[j] = best;
            best = previous[j, best];
        }
        return result;
    }

    /// <summary>
    /// One segment: mode indicator, character count, data. FNC1 (-1001) is '%' in alphanumeric and
    /// GS (29) in byte mode; Kanji codes are rebased from 0x8140 or 0xC140 and packed as
    /// high * 0xC0 + low in 13 bits.
    /// </summary>
    private void AppendSegment(StringBuilder bits, int mode, int start, int end, int version, bool fnc1)
    {
        List<int> values = new List<int>();
        for (int i = start; i < end; i++)
        {
            int token = DataTokens[i];
            if (mode == 0)
            {
                values.Add(token - 48);
            }
            else if (mode == 1)
            {
                if (fnc1 && token == '%')
                {
                    values.Add(38);
                }
                values.Add(GetAlphanumericValue(token));
            }
            else if (mode == 2)
            {
                values.Add(token == -1001 ? 29 : token);
            }
            else
            {
                int code = token - (token <= 40956 ? 33088 : 49472);
                values.Add((code >> 8) * 192 + (code & 255));
            }
        }
        bits.Append(ToPaddedBinary((int)modes[mode].GetBits(), 4));
        bits.Append(ToPaddedBinary(values.Count, modes[mode].GetCharCountBits(version)));
        for (int i = 0; i < values.Count;)
        {
            if (mode == 0)
            {
                int digits = Math.Min(3, values.Count - i);
                int number = 0;
                for (int k = 0; k < digits; k++)
                {
                    number = number * 10 + values[i + k];
                }
                bits.Append(ToPaddedBinary(number, digits * 3 + 1));
                i += digits;
            }
            else if (mode == 1)
            {
                if (i + 1 < values.Count)
                {
                    bits.Append(ToPaddedBinary(values[i] * 45 + values[i + 1], 11));
                    i += 2;
                }
                else
                {
                    bits.Append(ToPaddedBinary(values[i], 6));
                    i++;
                }
            }
            else
            {
                bits.Append(ToPaddedBinary(values[i], mode == 2 ? 8 : 13));
                i++;
            }
        }
    }

    /// <summary>
    /// Terminator (up to four 0 bits), 0 bits to the byte boundary, then pad codewords 236 and 17
    /// in turn up to the version's data codeword count.
    /// </summary>
    private int[] GetDataCodewords(string bits, int dataCodewords)
    {
        StringBuilder padded = new StringBuilder(bits);
        padded.Append('0', Math.Min(4, dataCodewords * 8 - padded.Length));
        padded.Append('0', (8 - padded.Length % 8) % 8);
        int[] codewords = new int[dataCodewords];
        for (int i = 0; i < dataCodewords; i++)
        {
            codewords[i] = i * 8 < padded.Length ? ParseBinary(padded.ToString(i * 8, 8)) : ((i - padded.Length / 8) % 2 == 0 ? 236 : 17);
        }
        return codewords;
    }

    /// <summary>
    /// Splits the data into the version's blocks (the later blocks one codeword longer where the
    /// count does not divide), adds each block's Reed-Solomon codewords over GF(256) with the
    /// polynomial 0x11D, and interleaves: data codewords block by block, then the error correction.
    /// </summary>
    private static int[] AddErrorCorrection(int[] data, int version, int level)
    {
        int blocks = blockCounts[level, version - 1];
        int ecc = eccPerBlock[level, version - 1];
        int total = GetRawModuleCount(version) / 8;
        int shortBlocks = blocks - total % blocks;
        int shortLength = total / blocks - ecc;
        ReedSolomonEncoder encoder = new ReedSolomonEncoder();
        encoder.InitTables(285);
        encoder.BuildGenerator(ecc, 0);
        int[][] blockWords = new int[blocks][];
        int offset = 0;
        for (int b = 0; b < blocks; b++)
        {
            int length = shortLength + (b < shortBlocks ? 0 : 1);
            blockWords[b] = new int[length + ecc];
            Array.Copy(data, offset, blockWords[b], 0, length);
            encoder.Encode(ref blockWords[b], length);
            offset += length;
        }
        int[] result = new int[total];
        int index = 0;
        for (int i = 0; i <= shortLength; i++)
        {
            for (int b = 0; b < blocks; b++)
            {
                if (i < shortLength || b >= shortBlocks)
                {
                    result[index++] = blockWords[b][i];
                }
            }
        }
        for (int i = 0; i < ecc; i++)
        {
            for (int b = 0; b < blocks; b++)
            {
                result[index++] = blockWords[b][blockWords[b].Length - ecc + i];
            }
        }
        return result;
    }

    /// <summary>
    /// Lays out the function patterns, places the codewords in FormatBits two columns at a time
    /// from the bottom right corner, and keeps the mask with the lowest penalty in EncodedBits and
    /// MaskId.
    /// </summary>
    private void BuildMatrix(int version, int level)
    {
        int size = GetVersionSize(version);
        Version = size;
        ModuleCount = size;
        int[] matrix = new int[size * size];
        DrawFinderPattern(ref matrix, size, 0, 0);
        DrawFinderPattern(ref matrix, size, size - 7, 0);
        DrawFinderPattern(ref matrix, size, 0, size - 7);
        for (int i = 0; i < 8; i++)
        {
            matrix[7 * size + i] = 8;
            matrix[i * size + 7] = 8;
            matrix[7 * size + size - 1 - i] = 8;
            matrix[i * size + size - 8] = 8;
            matrix[(size - 8) * size + i] = 8;
            matrix[(size - 1 - i) * size + 7] = 8;
        }
        for (int i = 8; i < size - 8; i++)
        {
            matrix[6 * size + i] = 16 + (i + 1) % 2;
            matrix[i * size + 6] = 16 + (i + 1) % 2;
        }
        int[] centres = GetAlignmentCentres(version, size);
        foreach (int row in centres)
        {
            foreach (int col in centres)
            {
                // The three corners the finder patterns hold get no alignment pattern.
                if ((row == 6 && (col == 6 || col == size - 7)) || (row == size - 7 && col == 6))
                {
                    continue;
                }
                for (int r = -2; r <= 2; r++)
                {
                    for (int c = -2; c <= 2; c++)
                    {
                        matrix[(row + r) * size + col + c] = Math.Max(Math.Abs(r), Math.Abs(c)) == 1 ? 4 : 5;
                    }
                }
            }
        }
        matrix[(size - 8) * size + 8] = 129;
        DrawFormatInformation(matrix, size, 0);
        if (version >= 7)
        {
            int versionBits = version << 12 | GetBchRemainder(version, 0x1F25, 12);
            for (int i = 0; i < 18; i++)
            {
                int code = 32 + ((versionBits >> i) & 1);
                matrix[(i / 3) * size + size - 11 + i % 3] = code;
                matrix[(size - 11 + i % 3) * size + i / 3] = code;
            }
        }
        bool[] isFunction = new bool[matrix.Length];
        for (int i = 0; i < matrix.Length; i++)
        {
            isFunction[i] = matrix[i] != 0;
        }
        int bitIndex = 0;
        int bitCount = FormatBits.Length * 8;
        for (int right = size - 1; right >= 1; right -= 2)
        {
            // Column 6 holds the vertical timing pattern, so the pairs left of it shift by one.
            if (right == 6)
            {
                right = 5;
            }
            bool upward = ((right + 1) & 2) == 0;
            for (int step = 0; step < size; step++)
            {
                int row = upward ? size - 1 - step : step;
                for (int j = 0; j < 2; j++)
                {
                    int cell = row * size + right - j;
                    if (!isFunction[cell] && bitIndex < bitCount)
                    {
                        matrix[cell] = (FormatBits[bitIndex >> 3] >> (7 - (bitIndex & 7))) & 1;
                        bitIndex++;
                    }
                }
            }
        }
        int bestPenalty = int.MaxValue;
        for (int mask = 0; mask < 8; mask++)
        {
            int[] masked = (int[])matrix.Clone();
            for (int row = 0; row < size; row++)
            {
                for (int col = 0; col < size; col++)
                {
                    if (!isFunction[row * size + col] && IsMasked(mask, row, col))
                    {
                        masked[row * size + col] ^= 1;
                    }
                }
            }
            DrawFormatInformation(masked, size, GetFormatInformation(level, mask));
            int penalty = GetPenalty(masked, size);
            if (penalty < bestPenalty)
            {
                bestPenalty = penalty;
                EncodedBits = masked;
                MaskId = mask;
            }
        }
    }

    /// <summary>
    /// Row and column of the alignment pattern centres: 6, then evenly spaced (an even step) up to
    /// size - 7. Version 1 has none.
    /// </summary>
    private static int[] GetAlignmentCentres(int version, int size)
    {
        if (version == 1)
        {
            return new int[0];
        }
        int count = version / 7 + 2;
        int step = version == 32 ? 26 : (version * 4 + count * 2 + 1) / (count * 2 - 2) * 2;
        int[] centres = new int[count];
        centres[0] = 6;
        for (int i = count - 1, position = size - 7; i >= 1; i--, position -= step)
        {
            centres[i] = position;
        }
        return centres;
    }

    private static bool IsMasked(int mask, int row, int col)
    {
        switch (mask)
        {
            case 0: return (row + col) % 2 == 0;
            case 1: return row % 2 == 0;
            case 2: return col % 3 == 0;
            case 3: return (row + col) % 3 == 0;
            case 4: return (row / 2 + col / 3) % 2 == 0;
            case 5: return row * col % 2 + row * col % 3 == 0;
            case 6: return (row * col % 2 + row * col % 3) % 2 == 0;
            default: return ((row + col) % 2 + row * col % 3) % 2 == 0;
        }
    }

    /// <summary>
    /// The remainder of value * x^degree divided by the generator, for the BCH codes of the format
    /// (0x537, 10 bits) and version (0x1F25, 12 bits) information.
    /// </summary>
    private static int GetBchRemainder(int value, int generator, int degree)
    {
        int remainder = value << degree;
        for (int bit = 31; bit >= degree; bit--)
        {
            if ((remainder >> bit & 1) != 0)
            {
                remainder ^= generator << (bit - degree);
            }
        }
        return remainder;
    }

    private static int GetFormatInformation(int level, int mask)
    {
        int data = levelBits[level] << 3 | mask;
        return (data << 10 | GetBchRemainder(data, 0x537, 10)) ^ 0x5412;
    }

    /// <summary>
    /// Writes the 15 format bits (bit 14 first along row 8 from the left) as codes 64/65 in both
    /// copies: around the top left finder, and split between the top right and bottom left ones.
    /// </summary>
    private static void DrawFormatInformation(int[] matrix, int size, int format)
    {
        for (int i = 0; i < 15; i++)
        {
            int code = 64 + ((format >> i) & 1);
            int first = i < 6 ? i * size + 8 : i < 8 ? (i + 1) * size + 8 : 8 * size + (i == 8 ? 7 : 14 - i);
            int second = i < 8 ? 8 * size + size - 1 - i : (size - 15 + i) * size + 8;
            matrix[first] = code;
            matrix[second] = code;
        }
    }

    /// <summary>
    /// ISO/IEC 18004 7.8.3: 3 + (n - 5) per run of n >= 5 same-coloured modules in a row or column,
    /// 3 per 2x2 block of one colour, 40 per 1:1:3:1:1 finder-like pattern with 4 light modules
    /// (or the quiet zone) on one side, and 10 per 5 % of dark modules away from half.
    /// </summary>
    private int GetPenalty(int[] matrix, int size)
    {
        int penalty = 0;
        int dark = 0;
        for (int line = 0; line < size; line++)
        {
            for (int pass = 0; pass < 2; pass++)
            {
                int run = 0;
                for (int i = 0; i < size; i++)
                {
                    bool current = IsDark(matrix, size, line, i, pass);
                    if (i > 0 && current == IsDark(matrix, size, line, i - 1, pass))
                    {
                        run++;
                        penalty += run == 5 ? 3 : run > 5 ? 1 : 0;
                    }
                    else
                    {
                        run = 1;
                    }
                    if (i + 7 <= size && IsFinderLike(matrix, size, line, i, pass))
                    {
                        penalty += 40;
                    }
                }
            }
            for (int col = 0; col < size; col++)
            {
                if (IsDark(matrix, size, line, col, 0))
                {
                    dark++;
                }
                if (line + 1 < size && col + 1 < size)
                {
                    bool colour = IsDark(matrix, size, line, col, 0);
                    if (colour == IsDark(matrix, size, line, col + 1, 0) && colour == IsDark(matrix, size, line + 1, col, 0) && colour == IsDark(matrix, size, line + 1, col + 1, 0))
                    {
                        penalty += 3;
                    }
                }
            }
        }
        return penalty + Math.Abs(dark * 20 - size * size * 10) / (size * size) * 10;
    }

    /// <summary>
    /// Module i of a row (pass 0) or column (pass 1); outside the symbol is light.
    /// </summary>
    private bool IsDark(int[] matrix, int size, int line, int i, int pass)
    {
        if (i < 0 || i >= size)
        {
            return false;
        }
        return IsControlCode(pass == 0 ? matrix[line * size + i] : matrix[i * size + line]);
    }

    private bool IsFinderLike(int[] matrix, int size, int line, int start, int pass)
    {
        for (int k = 0; k < 7; k++)
        {
            if (IsDark(matrix, size, line, start + k, pass) != (k != 1 && k != 5))
            {
                return false;
            }
        }
        bool lightBefore = true;
        bool lightAfter = true;
        for (int k = 1; k <= 4; k++)
        {
            lightBefore &= !IsDark(matrix, size, line, start - k, pass);
            lightAfter &= !IsDark(matrix, size, line, start + 6 + k, pass);
        }
        return lightBefore || lightAfter;
    }
}
