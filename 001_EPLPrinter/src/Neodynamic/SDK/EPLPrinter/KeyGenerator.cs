/*
 * Builds a bar pattern from the content: a fixed start pattern, then each character's digitTable
 * pattern followed by the same separator pattern, then an optional check digit coded the same way,
 * then a fixed end pattern. It also sets the label when auto-labelling is on.
 */
namespace Neodynamic.SDK.EPLPrinter
{
    using System;
    using System.Globalization;
    
    internal class KeyGenerator : LuhnCheckDigit
    {
        protected override void EncodeBars()
        {
            this.AddPattern("011000", "0");
            this.AddPattern("100011", "100");
            for (var index = 0; index < this.GetContent().Length; index++)
            {
                // Each content character is used as a digitTable key, and its pattern is always
                // followed by the same separator pattern.
                this.AddPattern((string)this.digitTable[this.GetContent()[index]], "0");
                this.AddPattern("100011", "100");
            }

            if (this.GetHasChecksum())
            {
                try
                {
                    // The check digit must be a single character, because char.Parse fails on
                    // longer text. SetTag stores it so the label can use it.
                    var checkDigit = char.Parse(this.ComputeCheckDigit().ToString(CultureInfo.InvariantCulture));
                    this.AddPattern((string)this.digitTable[checkDigit], "0");
                    this.AddPattern("100011", "100");
                    this.SetTag(checkDigit);
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }

            this.AddPattern("011000", "0");

            // With a checksum and guards shown, the label is the content plus the check digit;
            // otherwise it is the content alone.
            if (this.GetAutoLabel())
            {
                if (this.GetHasChecksum() && this.GetShowGuards())
                {
                    this.SetLabel(this.GetContent() + this.GetTag().ToString());
                }
                else
                {
                    this.SetLabel(this.GetContent());
                }
            }
        }
    }
}
