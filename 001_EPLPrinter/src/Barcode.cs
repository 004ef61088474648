using System.Collections;
using System.Text;

/// <summary>
/// The MicroPDF417 encoder (ISO/IEC 24728), and the base of the composite components CC-A
/// (PatternGenerator) and CC-B (SecondaryEncoder) and of SegmentEncoder. Data compaction and error
/// correction are PDF417's (LookupTables); the symbol has one to four data columns between row
/// address patterns (RAPs) in one of the 34 sizes of SymbolSizes. To use it: SetContent,
/// SetUnitWidth (module width), SetBarHeight (row height), then Encode.
/// </summary>
internal class Barcode : EncoderBase
{
    /// <summary>
    /// One row per RectangularMatrixSize (value - 1): data columns, rows, total codewords, error
    /// correction codewords, data codewords, the EccCoefficients index, then the left, centre and
    /// right RAP numbers and the cluster (0, 3 or 6) of the first row.
    /// </summary>
    protected static readonly int[][] SymbolSizes = new int[][]
    {
        new int[] { 1, 11, 11, 7, 4, 7, 1, 0, 9, 0 },
        new int[] { 1, 14, 14, 7, 7, 7, 8, 0, 8, 3 },
        new int[] { 1, 17, 17, 7, 10, 7, 36, 0, 36, 6 },
        new int[] { 1, 20, 20, 8, 12, 8, 19, 0, 19, 0 },
        new int[] { 1, 24, 24, 8, 16, 8, 9, 0, 17, 6 },
        new int[] { 1, 28, 28, 8, 20, 8, 25, 0, 33, 0 },
        new int[] { 2, 8, 16, 8, 8, 8, 1, 0, 1, 0 },
        new int[] { 2, 11, 22, 9, 13, 9, 1, 0, 9, 0 },
        new int[] { 2, 14, 28, 9, 19, 9, 8, 0, 8, 3 },
        new int[] { 2, 17, 34, 10, 24, 10, 36, 0, 36, 6 },
        new int[] { 2, 20, 40, 11, 29, 11, 19, 0, 19, 0 },
        new int[] { 2, 23, 46, 13, 33, 13, 9, 0, 17, 6 },
        new int[] { 2, 26, 52, 15, 37, 15, 27, 0, 35, 6 },
        new int[] { 3, 6, 18, 12, 6, 12, 1, 1, 1, 0 },
        new int[] { 3, 8, 24, 14, 10, 14, 7, 7, 7, 0 },
        new int[] { 3, 10, 30, 16, 14, 16, 15, 15, 15, 6 },
        new int[] { 3, 12, 36, 18, 18, 18, 25, 25, 25, 0 },
        new int[] { 3, 15, 45, 21, 24, 21, 37, 37, 37, 0 },
        new int[] { 3, 20, 60, 26, 34, 26, 1, 17, 33, 0 },
        new int[] { 3, 26, 78, 32, 46, 32, 1, 9, 17, 0 },
        new int[] { 3, 32, 96, 38, 58, 38, 21, 29, 37, 6 },
        new int[] { 3, 38, 114, 44, 70, 44, 15, 31, 47, 6 },
        new int[] { 3, 44, 132, 50, 82, 50, 1, 25, 49, 0 },
        new int[] { 4, 4, 16, 8, 8, 8, 47, 19, 43, 3 },
        new int[] { 4, 6, 24, 12, 12, 12, 1, 1, 1, 0 },
        new int[] { 4, 8, 32, 14, 18, 14, 7, 7, 7, 0 },
        new int[] { 4, 10, 40, 16, 24, 16, 15, 15, 15, 6 },
        new int[] { 4, 12, 48, 18, 30, 18, 25, 25, 25, 0 },
        new int[] { 4, 15, 60, 21, 39, 21, 37, 37, 37, 0 },
        new int[] { 4, 20, 80, 26, 54, 26, 1, 17, 33, 0 },
        new int[] { 4, 26, 104, 32, 72, 32, 1, 9, 17, 0 },
        new int[] { 4, 32, 128, 38, 90, 38, 21, 29, 37, 6 },
        new int[] { 4, 38, 152, 44, 108, 44, 15, 31, 47, 6 },
        new int[] { 4, 44, 176, 50, 126, 50, 1, 25, 49, 0 },
    };

    /// <summary>
    /// Left and right RAPs 1 to 52 (entry 0 unused): six element widths, bar first, as digits.
    /// </summary>
    protected static readonly int[] SideRowAddressPatterns = new int[]
    {
        0, 221311, 311311, 312211, 222211, 213211, 214111, 223111, 313111, 322111,
        412111, 421111, 331111, 241111, 232111, 231211, 321211, 411211, 411121, 411112,
        321112, 312112, 311212, 311221, 311131, 311122, 311113, 221113, 221122, 221131,
        221221, 222121, 312121, 321121, 231121, 231112, 222112, 213112, 212212, 212221,
        212131, 212122, 212113, 211213, 211123, 211132, 211141, 211231, 211222, 211312,
        211321, 211411, 212311,
    };

    /// <summary>
    /// Centre RAPs 1 to 52 (entry 0 unused), as SideRowAddressPatterns.
    /// </summary>
    protected static readonly int[] CentreRowAddressPatterns = new int[]
    {
        0, 112231, 121231, 122131, 131131, 131221, 132121, 141121, 141211, 142111,
        133111, 132211, 131311, 122311, 123211, 124111, 115111, 114211, 114121, 123121,
        123112, 122212, 122221, 121321, 121411, 112411, 113311, 113221, 113212, 113122,
        122122, 131122, 131113, 122113, 113113, 112213, 112222, 112312, 112321, 111421,
        111331, 111322, 111232, 111223, 111133, 111124, 111214, 112114, 121114, 121123,
        121132, 112132, 112141,
    };

    /// <summary>
    /// Generator coefficients indexed by the number of error correction codewords (1 to 50).
    /// </summary>
    protected static readonly int[][] EccCoefficients = new int[51][];

    // Data, padding, Macro block, then error correction codewords, row by row.
    protected ArrayList codewords;
    protected int rowCount;
    protected int columnCount;
    // Top of the row being drawn.
    protected double rowTop;
    protected RectangularMatrixSize size;
    private ResourceKind compaction;
    private string encodingName;
    private int segmentIndex;
    private int segmentCount;
    private string fileId = string.Empty;

    static Barcode()
    {
        for (int k = 1; k < EccCoefficients.Length; k++)
            EccCoefficients[k] = LookupTables.GeneratorCoefficients(k);
    }

    public void SetSize(RectangularMatrixSize value) { size = value; }
    public void SetResourceKind(ResourceKind value) { compaction = value; }
    public void SetEncodingName(string value) { encodingName = value; }
    public void SetSegmentIndex(int value) { segmentIndex = value; }
    public void SetSegmentCount(int value) { segmentCount = value; }
    public void SetFileId(string value) { fileId = value; }

    internal override void Encode()
    {
        base.Encode();
        RenderSequence();
    }

    /// <summary>
    /// The first size, in RectangularMatrixSize order, holding count data codewords; Auto if none.
    /// </summary>
    protected RectangularMatrixSize SmallestSize(int count)
    {
        for (int i = 0; i < SymbolSizes.Length; i++)
        {
            if (SymbolSizes[i][4] >= count)
                return (RectangularMatrixSize)(i + 1);
        }
        return RectangularMatrixSize.Auto;
    }

    /// <summary>
    /// Data codewords for text, compacted as LookupTables.Compact does for mode (a ResourceKind),
    /// with the text latch written out when the data starts with text.
    /// </summary>
    protected int[] EncodeData(string text, int mode)
    {
        byte[] bytes = string.IsNullOrEmpty(encodingName) ? EncodeString(text) : Encoding.GetEncoding(encodingName).GetBytes(text);
        return LookupTables.Compact(bytes, mode, true);
    }

    protected int[] EncodeBytes(byte[] bytes)
    {
        return LookupTables.EncodeBytes(bytes);
    }

    protected int[] ComputeErrorCorrection(int[] data, int[][] table, int count, int index)
    {
        return LookupTables.ComputeErrorCorrection(data, table, count, index);
    }

    /// <summary>
    /// Fills codewords for the content and returns false when there is none. The size set by
    /// SetSize is kept if it holds the data; with Auto the smallest that does is taken.
    /// </summary>
    protected virtual bool BuildSegments()
    {
        if (GetContent() == null || GetContent().Length == 0)
            return false;

        codewords = new ArrayList();
        codewords.AddRange(EncodeData(GetContent(), (int)compaction));
        int[] macro = LookupTables.MacroControlBlock(segmentIndex, segmentCount, fileId);
        int length = codewords.Count + macro.Length;

        RectangularMatrixSize fit = SmallestSize(length);
        if (fit == RectangularMatrixSize.Auto)
            throw new PrinterException(15000);
        if (size == RectangularMatrixSize.Auto)
            size = fit;
        else if (SymbolSizes[(int)size - 1][4] < length)
            throw new PrinterException(15000);

        int index = (int)size - 1;
        columnCount = SymbolSizes[index][0];
        rowCount = SymbolSizes[index][1];
        GetProperties().Add(StringTable.bad(1869665284), size);
        GetProperties().Add(StringTable.bad(1869669793), columnCount);
        GetProperties().Add(StringTable.bad(1869669773), rowCount);

        // Pad codewords come before the Macro PDF417 block, which must end the data.
        for (int i = length; i < SymbolSizes[index][4]; i++)
            codewords.Add(900);
        codewords.AddRange(macro);

        int[] data = (int[])codewords.ToArray(typeof(int));
        codewords.AddRange(ComputeErrorCorrection(data, EccCoefficients, SymbolSizes[index][3], SymbolSizes[index][5]));
        return true;
    }

    /// <summary>
    /// Draws the rows GetBarHeight() tall: left RAP, the data columns with the centre RAP after the
    /// first (three columns) or second (four columns), the right RAP and a one-module stop bar. RAP numbers run 1 to 52 and the cluster cycles 0, 3, 6
    /// from the size's starting values.
    /// </summary>
    protected virtual void RenderSequence()
    {
        rowTop = 0.0;
        if (!BuildSegments())
            return;

        int[] sizeRow = SymbolSizes[(int)size - 1];
        int left = sizeRow[6];
        int centre = sizeRow[7];
        int right = sizeRow[8];
        int cluster = sizeRow[9] / 3;
        int n = 0;

        for (int row = 0; row < rowCount; row++)
        {
            SetCursorX(0.0);
            LookupTables.AddModules(this, SideRowAddressPatterns[left], GetBarHeight(), rowTop);
            for (int column = 0; column < columnCount; column++)
            {
                LookupTables.AddModules(this, LookupTables.ClusterPatterns[cluster][(int)codewords[n++]], GetBarHeight(), rowTop);
                if ((columnCount == 3 && column == 0) || (columnCount == 4 && column == 1))
                    LookupTables.AddModules(this, CentreRowAddressPatterns[centre], GetBarHeight(), rowTop);
            }
            LookupTables.AddModules(this, SideRowAddressPatterns[right], GetBarHeight(), rowTop);
            LookupTables.AddModules(this, 1, GetBarHeight(), rowTop);
            rowTop += GetBarHeight();

            left = left % 52 + 1;
            centre = centre % 52 + 1;
            right = right % 52 + 1;
            cluster = (cluster + 1) % 3;
        }
    }
}
