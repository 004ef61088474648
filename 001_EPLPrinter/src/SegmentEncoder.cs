using System.Collections;

internal sealed class SegmentEncoder : Barcode
{
    internal short Variant = 2;
    public SegmentEncoder() {}

    /// <summary>
    /// Builds the codeword list only when there is data and returns false otherwise. It starts from
    /// the leading 918, then the encoded data, then 900 padding up to the capacity of the chosen
    /// size, then the codewords from eii.
    /// </summary>
    protected override bool BuildSegments()
    {
        if (__n368ffb93d49db4ef8439c2e9() != null && __n368ffb93d49db4ef8439c2e9().Length > 0)
        {
            efx = new ArrayList();
            efx.Add(918);
            efx.AddRange(eie(__n368ffb93d49db4ef8439c2e9(), 2));
            // The cap of 126 is checked before padding and eii add their codewords, so the limit
            // applies to the leading 918 plus the data.
            if (efx.Count > 126)
                throw new PrinterException(15000);

            int index;
            RectangularMatrixSize v;
            int i;

            int length = efx.Count;

            v = dpc(length);

            if (v == RectangularMatrixSize.Auto)
                throw new PrinterException(15000);
            
            // A size set by the caller is kept only if it is at least as large as the smallest
            // size that fits. A smaller one throws rather than truncating.
            if (doz == RectangularMatrixSize.Auto)
                doz = v;
            else if (doz < v)
                throw new PrinterException(15000);
            
            brr().Add(StringTable.bad(1869665284), doz);

            index = (int)doz - 1;

            efr = dov[index][0];

            // Any size whose first dov entry is below 4 is replaced by row 23 with 4 and V4X4, so
            // efq and the padding below come from that row.
            if (efr < 4)
            {    
                index = 23; efr = 4; doz = RectangularMatrixSize.V4X4;
            }

            efq = dov[index][1];

            brr().Add(StringTable.bad(1869669793), efr);
            brr().Add(StringTable.bad(1869669773), efq);

            // Example: a capacity of 20 and 14 codewords gives k3 = 6 padding values of 900. When
            // k3 is zero or negative, nothing is added.
            int k3 = dov[index][4] - length;

            if (k3 > 0)
            {
                for (i = 0; i < k3; i++)
                    efx.Add(900);
            }

            int k1 = dov[index][3];

            // Snapshot taken after padding, so eii sees the padded list. Its output is appended to
            // the same list.
            int[] b = (int[])efx.ToArray(typeof(int));

            efx.AddRange(eii(b, dou, k1, dov[index][5]));

            return true;
        }

        return false;
    }

}
