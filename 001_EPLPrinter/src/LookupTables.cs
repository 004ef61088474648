using System;
using System.Collections;
using System.Collections.Generic;
using System.Numerics;
using System.Text;

/// <summary>
/// The PDF417 encoder (ISO/IEC 15438), used for PDF417, compact (truncated) PDF417 and Macro PDF417,
/// and the base of the CC-C composite component (QrCodeBuilder). Its compaction and Reed-Solomon
/// helpers are shared with the MicroPDF417 encoder, Barcode.
/// Names follow the callers: BarcodeRenderer's Pdf417Rows (0 to 30) is the number of data columns
/// and its Pdf417Columns (3 to 90) the number of rows, and QrCodeBuilder stores the data columns in
/// rows; so here rows counts data columns and columns counts rows.
/// </summary>
internal partial class LookupTables : EncoderBase
{
    /// <summary>
    /// A Macro PDF417 file ID: groups of three digits, each one codeword from 000 to 899.
    /// </summary>
    internal const string FileIdPattern = "^([0-8][0-9][0-9])*$";

    /// <summary>
    /// Generator coefficients a0..a(k-1) for error-correction level 0 to 8, k = 2^(level+1).
    /// </summary>
    internal static readonly int[][] ErrorCorrectionTable = new int[9][];

    private const int StartPattern = 81111113;
    private const int StopPattern = 711311121;

    // Symbol length descriptor, data, padding, Macro PDF417 block, then error correction.
    protected ArrayList dataCodewords;
    // Number of data columns (1 to 30); 0 chooses it.
    protected int rows;
    // Number of rows (3 to 90); 0 chooses it.
    protected int columns;
    private ErrorCorrectionLevel errorCorrectionLevel = ErrorCorrectionLevel.Level2;
    private ResourceKind compaction;
    private bool truncated;
    private double aspectRatio;
    private string encodingName;
    private int segmentIndex;
    private int segmentCount;
    private string fileId = string.Empty;

    static LookupTables()
    {
        for (int level = 0; level < ErrorCorrectionTable.Length; level++)
            ErrorCorrectionTable[level] = GeneratorCoefficients(2 << level);
    }

    public void SetErrorCorrectionLevel(ErrorCorrectionLevel value) { errorCorrectionLevel = value; }
    public void SetRows(int value) { rows = value; }
    public void SetColumns(int value) { columns = value; }
    public void SetAspectRatio(double value) { aspectRatio = value; }
    public void SetTruncated(bool value) { truncated = value; }
    public void SetResourceKind(ResourceKind value) { compaction = value; }
    public void SetEncodingName(string value) { encodingName = value; }
    public void SetSegmentIndex(int value) { segmentIndex = value; }
    public void SetSegmentCount(int value) { segmentCount = value; }
    public void SetFileId(string value) { fileId = value; }

    internal override void Encode()
    {
        if (GetContent() == null || GetContent().Length == 0)
            throw new PrinterException(10000);

        base.Encode();

        if (!BuildCodewords())
            throw new PrinterException(15000);

        DrawRows();
    }

    /// <summary>
    /// Fills dataCodewords for the content and chooses the grid. Returns false when the codewords
    /// do not fit a PDF417 symbol (at most 30 data columns, 90 rows and 928 codewords).
    /// </summary>
    protected virtual bool BuildCodewords()
    {
        int eccCount = 2 << (int)errorCorrectionLevel;
        int[] macro = MacroControlBlock(segmentIndex, segmentCount, fileId);

        dataCodewords = new ArrayList();
        dataCodewords.Add(0);
        dataCodewords.AddRange(Compact(GetBytes(GetContent()), (int)compaction, false));
        int used = dataCodewords.Count + macro.Length + eccCount;

        if (rows <= 0)
            rows = columns > 0 ? (used + columns - 1) / columns : ChooseDataColumns(used);
        columns = Math.Max(Math.Max(columns, 3), (used + rows - 1) / rows);

        GetProperties().Add(StringTable.Get(1869669793), rows);
        GetProperties().Add(StringTable.Get(1869669773), columns);

        if (rows > 30 || columns > 90 || rows * columns > 928)
            return false;

        // Pad codewords come before the Macro PDF417 block, which must end the data.
        for (int i = used; i < rows * columns; i++)
            dataCodewords.Add(900);
        dataCodewords.AddRange(macro);
        dataCodewords[0] = dataCodewords.Count;

        int[] data = (int[])dataCodewords.ToArray(typeof(int));
        dataCodewords.AddRange(ComputeErrorCorrection(data, ErrorCorrectionTable, eccCount, (int)errorCorrectionLevel));
        return true;
    }

    /// <summary>
    /// With no aspect ratio the grid is kept near 3 codewords per column of rows (symbol about
    /// square for a row height of 3 modules). Otherwise the column count whose height/width ratio,
    /// in modules with the row height GetWideRatio, is closest to aspectRatio.
    /// </summary>
    private int ChooseDataColumns(int used)
    {
        if (aspectRatio <= 0)
            return Math.Min(30, Math.Max(1, (int)(0.5 + Math.Sqrt(used / 3.0))));

        int best = 1;
        double bestDistance = double.MaxValue;
        for (int c = 1; c <= 30; c++)
        {
            int r = Math.Max(3, (used + c - 1) / c);
            if (r > 90)
                continue;
            double width = 17 * c + (truncated ? 35 : 69);
            double distance = Math.Abs(r * GetWideRatio() / width - aspectRatio);
            if (distance < bestDistance)
            {
                bestDistance = distance;
                best = c;
            }
        }
        return best;
    }

    /// <summary>
    /// Each row: start pattern, left row indicator, the data columns, right row indicator and stop
    /// pattern; a truncated symbol drops the right indicator and ends with a one-module bar. The
    /// row is GetUnitWidth() × GetWideRatio() tall, the ratio being row height over module width.
    /// </summary>
    private void DrawRows()
    {
        double height = GetUnitWidth() * GetWideRatio();
        int level = (int)errorCorrectionLevel;
        int n = 0;

        for (int r = 0; r < columns; r++)
        {
            int cluster = r % 3;
            int group = 30 * (r / 3);
            int[] indicators =
            {
                group + (columns - 1) / 3,
                group + level * 3 + (columns - 1) % 3,
                group + rows - 1,
            };
            double y = r * height;

            SetCursorX(0.0);
            AddModules(this, StartPattern, height, y);
            AddModules(this, ClusterPatterns[cluster][indicators[cluster]], height, y);
            for (int c = 0; c < rows; c++)
                AddModules(this, ClusterPatterns[cluster][(int)dataCodewords[n++]], height, y);
            if (truncated)
            {
                AddModules(this, 1, height, y);
            }
            else
            {
                AddModules(this, ClusterPatterns[cluster][indicators[(cluster + 2) % 3]], height, y);
                AddModules(this, StopPattern, height, y);
            }
        }
    }

    /// <summary>
    /// Draws the element widths given as decimal digits, bar first, on the encoder's current row.
    /// </summary>
    internal static void AddModules(EncoderBase encoder, int widths, double height, double y)
    {
        string digits = widths.ToString();
        for (int i = 0; i < digits.Length; i++)
            encoder.AddElement(i % 2 == 0, encoder.GetUnitWidth() * (digits[i] - '0'), height, y);
    }

    private byte[] GetBytes(string text)
    {
        return string.IsNullOrEmpty(encodingName) ? EncodeString(text) : Encoding.GetEncoding(encodingName).GetBytes(text);
    }

    /// <summary>
    /// Byte compaction of all the bytes: latch 924 when their count is a multiple of 6, else 901;
    /// each 6 bytes become 5 base-900 codewords, the remaining bytes one codeword each.
    /// </summary>
    internal static int[] EncodeBytes(byte[] bytes)
    {
        List<int> result = new List<int>();
        result.Add(bytes.Length % 6 == 0 ? 924 : 901);
        AppendBytes(result, bytes, 0, bytes.Length);
        return result.ToArray();
    }

    private static void AppendBytes(List<int> result, byte[] bytes, int start, int count)
    {
        int i = start;
        for (; i + 6 <= start + count; i += 6)
        {
            long value = 0;
            for (int j = 0; j < 6; j++)
                value = (value << 8) | bytes[i + j];
            int[] group = new int[5];
            for (int j = 4; j >= 0; j--)
            {
                group[j] = (int)(value % 900);
                value /= 900;
            }
            result.AddRange(group);
        }
        for (; i < start + count; i++)
            result.Add(bytes[i]);
    }

    /// <summary>
    /// Data codewords for the bytes, starting in text compaction (upper case). mode is a
    /// ResourceKind: First chooses per run (13 or more digits numeric, 5 or more text
    /// characters text, else bytes), Second is byte compaction only, Third prefers text and
    /// Fourth numeric for every run they can hold. latchText writes the 900 latch before leading
    /// text too (MicroPDF417).
    /// </summary>
    internal static int[] Compact(byte[] data, int mode, bool latchText)
    {
        if (mode == (int)ResourceKind.Second)
            return EncodeBytes(data);

        int minDigits = mode == (int)ResourceKind.Fourth ? 1 : mode == (int)ResourceKind.Third ? int.MaxValue : 13;
        int minText = mode == (int)ResourceKind.Third ? 1 : 5;
        List<int> result = new List<int>();
        int current = latchText ? 0 : 900;
        int subMode = 0;
        int pos = 0;

        while (pos < data.Length)
        {
            int digits = CountDigits(data, pos);
            if (digits >= minDigits)
            {
                result.Add(902);
                current = 902;
                subMode = 0;
                AppendNumeric(result, Encoding.ASCII.GetString(data, pos, digits));
                pos += digits;
                continue;
            }

            int text = CountText(data, pos, minDigits);
            if (text >= minText || text == data.Length - pos)
            {
                if (current != 900)
                {
                    result.Add(900);
                    current = 900;
                    subMode = 0;
                }
                subMode = AppendText(result, data, pos, text, subMode);
                pos += text;
                continue;
            }

            int bytes = CountBytes(data, pos, minDigits, minText);
            if (bytes == 1 && current == 900)
            {
                result.Add(913);
                result.Add(data[pos]);
            }
            else
            {
                result.Add(bytes % 6 == 0 ? 924 : 901);
                current = 901;
                AppendBytes(result, data, pos, bytes);
            }
            pos += bytes;
        }
        return result.ToArray();
    }

    private static bool IsDigit(byte b) { return b >= '0' && b <= '9'; }

    private static bool IsText(byte b) { return (b >= ' ' && b <= '~') || b == '\t' || b == '\n' || b == '\r'; }

    private static int CountDigits(byte[] data, int pos)
    {
        int i = pos;
        while (i < data.Length && IsDigit(data[i]))
            i++;
        return i - pos;
    }

    private static int CountText(byte[] data, int pos, int minDigits)
    {
        int i = pos;
        while (i < data.Length && IsText(data[i]))
        {
            int digits = CountDigits(data, i);
            if (digits >= minDigits)
                break;
            i += Math.Max(digits, 1);
        }
        return Math.Min(i, data.Length) - pos;
    }

    private static int CountBytes(byte[] data, int pos, int minDigits, int minText)
    {
        int i = pos;
        while (i < data.Length)
        {
            if (CountDigits(data, i) >= minDigits || (i > pos && CountText(data, i, minDigits) >= minText))
                break;
            i++;
        }
        return Math.Max(1, i - pos);
    }

    // Text compaction sub-mode tables; each character's value is its index.
    private const string Mixed = "0123456789&\r\t,:#-.$/+%*=^";
    private const string Punctuation = ";<>@[\\]_`~!\r\t,:\n-.$/\"|*()?{}'";

    /// <summary>
    /// Text compaction of count bytes from pos, starting in subMode (0 upper, 1 lower, 2 mixed, 3
    /// punctuation); returns the sub-mode left at the end. Values are paired as 30 × high + low,
    /// an odd count padded with 29 (ps, or al in punctuation).
    /// </summary>
    private static int AppendText(List<int> result, byte[] data, int pos, int count, int subMode)
    {
        List<int> values = new List<int>();
        for (int i = pos; i < pos + count; )
        {
            char c = (char)data[i];
            bool upper = (c >= 'A' && c <= 'Z') || c == ' ';
            bool lower = (c >= 'a' && c <= 'z') || c == ' ';
            bool mixed = Mixed.IndexOf(c) >= 0 || c == ' ';
            bool punctuation = Punctuation.IndexOf(c) >= 0;

            switch (subMode)
            {
                case 0:
                    if (upper) { values.Add(c == ' ' ? 26 : c - 'A'); i++; }
                    else if (lower) { values.Add(27); subMode = 1; }
                    else if (mixed) { values.Add(28); subMode = 2; }
                    else { values.Add(29); values.Add(Punctuation.IndexOf(c)); i++; }
                    break;
                case 1:
                    if (lower) { values.Add(c == ' ' ? 26 : c - 'a'); i++; }
                    else if (upper) { values.Add(27); values.Add(c - 'A'); i++; }
                    else if (mixed) { values.Add(28); subMode = 2; }
                    else { values.Add(29); values.Add(Punctuation.IndexOf(c)); i++; }
                    break;
                case 2:
                    if (mixed) { values.Add(c == ' ' ? 26 : Mixed.IndexOf(c)); i++; }
                    else if (upper) { values.Add(28); subMode = 0; }
                    else if (lower) { values.Add(27); subMode = 1; }
                    else if (i + 1 < pos + count && Punctuation.IndexOf((char)data[i + 1]) >= 0) { values.Add(25); subMode = 3; }
                    else { values.Add(29); values.Add(Punctuation.IndexOf(c)); i++; }
                    break;
                default:
                    if (punctuation) { values.Add(Punctuation.IndexOf(c)); i++; }
                    else { values.Add(29); subMode = 0; }
                    break;
            }
        }

        if (values.Count % 2 != 0)
        {
            values.Add(29);
            if (subMode == 3)
                subMode = 0;
        }
        for (int i = 0; i < values.Count; i += 2)
            result.Add(values[i] * 30 + values[i + 1]);
        return subMode;
    }

    /// <summary>
    /// Numeric compaction without the 902 latch: each group of up to 44 digits, prefixed by 1, is
    /// written in base 900, most significant codeword first.
    /// </summary>
    internal static void AppendNumeric(List<int> result, string digits)
    {
        for (int start = 0; start < digits.Length; start += 44)
        {
            BigInteger value = BigInteger.Parse("1" + digits.Substring(start, Math.Min(44, digits.Length - start)));
            List<int> group = new List<int>();
            while (value > 0)
            {
                group.Insert(0, (int)(value % 900));
                value /= 900;
            }
            result.AddRange(group);
        }
    }

    /// <summary>
    /// The Macro PDF417 control block, written only when a segment count is set: 928, the segment
    /// index as five digits in numeric compaction, the file ID codewords, then the segment count
    /// field (923, 1, five digits) and 922 on the last segment.
    /// </summary>
    internal static int[] MacroControlBlock(int segmentIndex, int segmentCount, string fileId)
    {
        List<int> result = new List<int>();
        if (segmentCount <= 0)
            return result.ToArray();

        result.Add(928);
        AppendNumeric(result, segmentIndex.ToString("D5"));
        for (int i = 0; i < fileId.Length; i += 3)
            result.Add(int.Parse(fileId.Substring(i, Math.Min(3, fileId.Length - i))));
        result.Add(923);
        result.Add(1);
        AppendNumeric(result, segmentCount.ToString("D5"));
        if (segmentIndex == segmentCount - 1)
            result.Add(922);
        return result.ToArray();
    }

    /// <summary>
    /// Coefficients a0..a(k-1) of the generator polynomial (x - 3)(x - 3^2)...(x - 3^k) over
    /// GF(929), leading 1 left out.
    /// </summary>
    internal static int[] GeneratorCoefficients(int k)
    {
        int[] g = new int[k + 1];
        g[0] = 1;
        int root = 1;
        for (int i = 1; i <= k; i++)
        {
            root = root * 3 % 929;
            for (int j = i; j >= 0; j--)
                g[j] = ((j > 0 ? g[j - 1] : 0) - root * g[j] % 929 + 929) % 929;
        }
        int[] result = new int[k];
        Array.Copy(g, result, k);
        return result;
    }

    /// <summary>
    /// The count Reed-Solomon codewords for data, from the coefficients table[index] (ISO/IEC 15438
    /// Annex: a division register, the result complemented and read from the high end).
    /// </summary>
    internal static int[] ComputeErrorCorrection(int[] data, int[][] table, int count, int index)
    {
        int[] a = table[index];
        int[] e = new int[count];
        foreach (int d in data)
        {
            int t = (d + e[count - 1]) % 929;
            for (int j = count - 1; j > 0; j--)
                e[j] = (e[j - 1] + 929 - t * a[j] % 929) % 929;
            e[0] = (929 - t * a[0] % 929) % 929;
        }
        int[] result = new int[count];
        for (int j = 0; j < count; j++)
            result[j] = (929 - e[count - 1 - j]) % 929;
        return result;
    }
}
