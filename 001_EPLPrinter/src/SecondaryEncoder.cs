/*
 * Builds the codeword list for a rectangular matrix symbol from GS1 content. The list is a leading
 * 920 codeword, the byte-compacted data, 900 padding up to the chosen size's capacity, and then
 * error correction. The first SymbolSizes row whose first entry equals mode and whose capacity
 * fits the codewords sets the symbol size, and its column and row counts are also added as
 * properties.
 */
using System;
using System.Collections;

internal sealed class SecondaryEncoder : Barcode
{
    public SecondaryEncoder()
    {
    }

    protected override bool BuildSegments()
    {
        if (this.GetContent() != null && this.GetContent().Length > 0)
        {
            this.codewords = new ArrayList();
            this.codewords.Add(920);
            string bgb = QrTables.Encode(Gs1Encoder.ExpandAiSyntax(this.GetContent()), 2, this.mode).Text;
            // The encoder yields a bit string that is cut into 8-bit groups; trailing bits short
            // of a full byte are dropped, so 20 bits give 2 bytes.
            int byteCount = bgb.Length / 8;
            byte[] byteArray = new byte[byteCount];
            for (int i = 0; i < byteCount; i++)
            {
                byteArray[i] = (byte)Convert.ToInt32(bgb.Substring(i * 8, 8), 2);
            }
            this.codewords.AddRange(this.EncodeBytes(byteArray));
            int num2 = this.codewords.Count;
            int num3 = -1;
            int j;
            for (j = 0; j < 34; j++)
            {
                if (SymbolSizes[j][0] == this.mode && SymbolSizes[j][4] >= num2)
                {
                    num3 = j;
                    break;
                }
            }
            // No size for this mode can hold the codewords, so encoding fails with an exception.
            if (num3 == -1)
            {
                throw new Exception();
            }
            this.columnCount = SymbolSizes[num3][0];
            this.rowCount = SymbolSizes[num3][1];
            this.GetProperties().Add(StringTable.bad(1869669793), this.columnCount);
            this.GetProperties().Add(StringTable.bad(1869669773), this.rowCount);
            // With a capacity of 20 and 17 codewords, three 900 padding codewords are added.
            int num4 = SymbolSizes[num3][4] - num2;
            if (num4 > 0)
            {
                for (j = 0; j < num4; j++)
                {
                    this.codewords.Add(900);
                }
            }
            int num5 = SymbolSizes[num3][3];
            int[] values = (int[])this.codewords.ToArray(typeof(int));
            this.codewords.AddRange(this.ComputeErrorCorrection(values, EccCoefficients, num5, SymbolSizes[num3][5]));
            // Sizes are numbered from 1, so table row num3 maps to size num3 + 1.
            this.SetSize((RectangularMatrixSize)(num3 + 1));
            return true;
        }
        return false;
    }

    internal short mode = 2;
}
