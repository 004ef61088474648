/*
 * Builds the codeword list for a symbol whose row count comes from Version. QrTables encodes the
 * GS1-expanded content into a bit string plus column and depth sizes. The bits are packed into
 * bytes and encoded, padding fills the data area, and error-correction codewords computed over the
 * whole list are appended to the base's dataCodewords.
 */
using System;
using System.Collections.Generic;
using System.Collections;

internal sealed class QrCodeBuilder : LookupTables
{
    internal int Version;
    protected override bool BuildCodewords()
    {
        int K;
        QrTables.BlockInfo pdf417;
        int n;
        // Example: Version 10 gives (110 + 16) / 17 - 4 = 3 rows, while Version 6 gives 82 / 17 -
        // 4 = 0 and throws.
        int R = (Version * 11 + 22 - 1 - 5) / 17 - 4;
        if (R < 1) throw new ArgumentException();
        pdf417 = QrTables.Encode(Gs1Encoder.ExpandAiSyntax(GetContent()), 3, (short)R);
        // Total slots minus the error-correction count; this count is itself stored as the first
        // codeword.
        int numCW = R * pdf417.Columns - pdf417.Depth;
        dataCodewords = new ArrayList();
        dataCodewords.Add(numCW);
        dataCodewords.Add(920);
        string data = pdf417.Text;
        // Integer division drops trailing bits, so a 20-character bit string yields 2 octets.
        int numOctets = data.Length / 8;
        byte[] octets = new byte[numOctets];
        for (n = 0; n < numOctets; n++)
            octets[n] = (byte) Convert.ToInt32(data.Substring(n * 8, 8), 2);
        dataCodewords.AddRange(EncodeBytes(octets));
        int numDataCW = dataCodewords.Count;
        int numECCCW = pdf417.Depth;
        int ECCLevel = 0;
        // Picks the level whose 2^(level+1) equals the depth; for example, a depth of 8 gives
        // level 2.
        for (ECCLevel = 0; ECCLevel <= 8; ECCLevel++)
        {
            if ((int) Math.Pow(2, ECCLevel + 1) == numECCCW) break;
        }
        SetErrorCorrectionLevel((ErrorCorrectionLevel)ECCLevel);
        rows = R;
        columns = pdf417.Columns;
        // These properties are recorded before the size check, so they are set even when the
        // method returns false.
        GetProperties().Add(StringTable.Get(1869669793), rows);
        GetProperties().Add(StringTable.Get(1869669773), columns);
        if (columns * rows > 928)
        {
            return false;
        }
        // Value 900 is appended until the list reaches numCW entries.
        int extraPads = numCW - numDataCW;
        if (extraPads > 0)
        {
            for (K = 0; K < extraPads; K++)
            {
                dataCodewords.Add(900);
            }
        }
        // Snapshot of the data and padding taken before the error-correction codewords are
        // appended to the same list.
        int[] intCW = (int[]) dataCodewords.ToArray(typeof(int));
        dataCodewords.AddRange(ComputeErrorCorrection(intCW, LookupTables.ErrorCorrectionTable,
        numECCCW, ECCLevel));
        return true;
    }
}
