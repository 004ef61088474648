using System.Collections;

internal sealed class SegmentEncoder : Barcode
{
    internal short Variant = 2;
    public SegmentEncoder() {}

    /// <summary>
    /// Builds the codeword list only when there is data and returns false otherwise. It starts from
    /// the leading 918, then the encoded data, then 900 padding up to the capacity of the chosen
    /// size, then the codewords from ComputeErrorCorrection.
    /// </summary>
    protected override bool BuildSegments()
    {
        if (GetContent() != null && GetContent().Length > 0)
        {
            codewords = new ArrayList();
            codewords.Add(918);
            codewords.AddRange(EncodeData(GetContent(), 2));
            // The cap of 126 is checked before padding and ComputeErrorCorrection add their
            // codewords, so the limit applies to the leading 918 plus the data.
            if (codewords.Count > 126)
                throw new PrinterException(15000);

            int index;
            RectangularMatrixSize v;
            int i;

            int length = codewords.Count;

            v = SmallestSize(length);

            if (v == RectangularMatrixSize.Auto)
                throw new PrinterException(15000);
            
            // A size set by the caller is kept only if it is at least as large as the smallest
            // size that fits. A smaller one throws rather than truncating.
            if (size == RectangularMatrixSize.Auto)
                size = v;
            else if (size < v)
                throw new PrinterException(15000);
            
            GetProperties().Add(StringTable.bad(1869665284), size);

            index = (int)size - 1;

            columnCount = SymbolSizes[index][0];

            // Any size whose first SymbolSizes entry is below 4 is replaced by row 23 with 4 and
            // V4X4, so rowCount and the padding below come from that row.
            if (columnCount < 4)
            {    
                index = 23; columnCount = 4; size = RectangularMatrixSize.V4X4;
            }

            rowCount = SymbolSizes[index][1];

            GetProperties().Add(StringTable.bad(1869669793), columnCount);
            GetProperties().Add(StringTable.bad(1869669773), rowCount);

            // Example: a capacity of 20 and 14 codewords gives k3 = 6 padding values of 900. When
            // k3 is zero or negative, nothing is added.
            int k3 = SymbolSizes[index][4] - length;

            if (k3 > 0)
            {
                for (i = 0; i < k3; i++)
                    codewords.Add(900);
            }

            int k1 = SymbolSizes[index][3];

            // Snapshot taken after padding, so ComputeErrorCorrection sees the padded list. Its
            // output is appended to the same list.
            int[] b = (int[])codewords.ToArray(typeof(int));

            codewords.AddRange(ComputeErrorCorrection(b, EccCoefficients, k1, SymbolSizes[index][5]));

            return true;
        }

        return false;
    }

}
