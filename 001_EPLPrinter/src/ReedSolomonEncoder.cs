/*
 * Computes Reed-Solomon check codewords over a Galois field defined by a primitive polynomial.
 * InitTables must run first to fill the exponent and log tables. BuildGenerator must run next to
 * build the generator polynomial. Encode then divides the data by that polynomial and writes the
 * remainder after the data.
 */
using System;

internal sealed class ReedSolomonEncoder
{
    internal void InitTables(int poly)
    {
        int bitMask = 1;
        int bits = 0;
        // Finds the bit width of poly; for 301 (0x12D) the loop stops at bits 9 and bitMask 512,
        // which gives bits 8, bitMask 256 and coeffsize 255.
        while (bitMask <= poly)
        {
            bits++;
            bitMask <<= 1;
        }
        bitMask >>= 1;
        bits--;
        this.coeffsize = (1 << bits) - 1;
        this.logTable = new int[this.coeffsize + 1];
        this.expTable = new int[this.coeffsize];
        int value = 1;
        for (int i = 0; i < this.coeffsize; i++)
        {
            this.expTable[i] = value;
            this.logTable[value] = i;
            value <<= 1;
            // When the shift reaches the top bit, XOR with poly reduces the value back into the
            // field, so expTable lists successive powers of 2 and logTable is its inverse for
            // nonzero values.
            if ((value & bitMask) != 0)
            {
                value ^= poly;
            }
        }
    }

    internal void BuildGenerator(int nsym, int index)
    {
        this.ncoeffs = nsym;
        this.rscoeffs = new int[this.ncoeffs + 1];
        this.rscoeffs[0] = 1;
        // Each round multiplies the polynomial by a factor whose root is 2 to the power index, and
        // index grows by one per round, so the nsym roots are consecutive powers.
        for (int i = 1; i <= this.ncoeffs; i++)
        {
            this.rscoeffs[i] = 1;
            for (int k = i - 1; k > 0; k--)
            {
                if (this.rscoeffs[k] != 0)
                {
                    this.rscoeffs[k] = this.expTable[(this.logTable[this.rscoeffs[k]] + index) % this.coeffsize];
                }
                this.rscoeffs[k] ^= this.rscoeffs[k - 1];
            }
            this.rscoeffs[0] = this.expTable[(this.logTable[this.rscoeffs[0]] + index) % this.coeffsize];
            index++;
        }
    }

    /// <summary>
    /// data must have room for length + ncoeffs entries, because the check symbols are copied in
    /// right after the first length values.
    /// </summary>
    internal void Encode(ref int[] data, int length)
    {
        int[] remainder = new int[this.ncoeffs];
        for (int i = 0; i < length; i++)
        {
            // The feedback term is the top remainder coefficient XOR the next data symbol;
            // products are formed by adding logs modulo coeffsize, and zero operands skip the
            // tables because zero has no logarithm.
            int m = remainder[this.ncoeffs - 1] ^ data[i];
            for (int k = this.ncoeffs - 1; k > 0; k--)
            {
                if (m != 0 && this.rscoeffs[k] != 0)
                {
                    remainder[k] = remainder[k - 1] ^ this.expTable[(this.logTable[m] + this.logTable[this.rscoeffs[k]]) % this.coeffsize];
                }
                else
                {
                    remainder[k] = remainder[k - 1];
                }
            }
            if (m != 0 && this.rscoeffs[0] != 0)
            {
                remainder[0] = this.expTable[(this.logTable[m] + this.logTable[this.rscoeffs[0]]) % this.coeffsize];
            }
            else
            {
                remainder[0] = 0;
            }
        }
        // The remainder is held lowest degree first, so it is reversed to place the highest-degree
        // check symbol directly after the data.
        Array.Reverse(remainder);
        Array.Copy(remainder, 0, data, length, this.ncoeffs);
    }

    private int coeffsize;

    private int[] expTable;

    private int[] logTable;

    private int ncoeffs;

    private int[] rscoeffs;
}
