using System;
using System.Collections;

internal sealed class SecondaryEncoder : Barcode
{
    public SecondaryEncoder()
    {
    }

    protected override bool TryBuild()
    {
        // Null or empty content returns false and builds nothing.
        if (this.GetContent() != null && this.GetContent().Length > 0)
        {
            this.efx = new ArrayList();
            this.efx.Add(920);
            string bgb = QrTables.Encode(Gs1Encoder.ExpandAiSyntax(this.GetContent()), 2, this.mode).bgb;
            // Integer division drops any trailing bits that do not fill a whole byte.
            int byteCount = bgb.Length / 8;
            byte[] byteArray = new byte[byteCount];
            for (int i = 0; i < byteCount; i++)
            {
                byteArray[i] = (byte)Convert.ToInt32(bgb.Substring(i * 8, 8), 2);
            }
            this.efx.AddRange(this.eib(byteArray));
            int num2 = this.efx.Count;
            int num3 = -1;
            int j;
            // Takes the first of the 34 rows whose column 0 equals mode and whose column 4
            // capacity holds all the codewords. If no row fits, this throws.
            for (j = 0; j < 34; j++)
            {
                if (dov[j][0] == this.mode && dov[j][4] >= num2)
                {
                    num3 = j;
                    break;
                }
            }
            if (num3 == -1)
            {
                throw new Exception();
            }
            this.efr = dov[num3][0];
            this.efq = dov[num3][1];
            this.GetProperties().Add(StringTable.bad(1869669793), this.efr);
            this.GetProperties().Add(StringTable.bad(1869669773), this.efq);
            // Pads with 900 up to that capacity, before the error-correction words are computed
            // from the padded list.
            int num4 = dov[num3][4] - num2;
            if (num4 > 0)
            {
                for (j = 0; j < num4; j++)
                {
                    this.efx.Add(900);
                }
            }
            int num5 = dov[num3][3];
            int[] values = (int[])this.efx.ToArray(typeof(int));
            this.efx.AddRange(this.eii(values, dou, num5, dov[num3][5]));
            // Size enum values are the row index plus one.
            this.dpb((RectangularMatrixSize)(num3 + 1));
            return true;
        }
        return false;
    }

    internal short mode = 2;
}
