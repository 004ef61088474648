/*
 * Builds a bar pattern that codes characters in pairs between fixed start and end patterns. For
 * each pair, the five-element digitTable pattern of the first character is interleaved, element by
 * element, with that of the second. The content length and the checksum flag must agree so the
 * coded string has even length, and the label is set from the content.
 */
namespace Neodynamic.SDK.EPLPrinter
{
    using System;
    using System.Globalization;
    
    internal class PairedKeyGenerator : LuhnCheckDigit
    {
        protected override void EncodeBars()
        {
            object encoded = default(object);
            int bitIndex;
            // Even-length content must not add a check digit, and odd-length content needs one to
            // make the total even. Any other combination throws PrinterException 11000. Example:
            // 1234 without a checksum codes as the pairs 12 and 34, and 123 with a checksum codes
            // as 123 plus its check digit.
            if (this.GetContent().Length % 2 == 0)
            {
                if (this.GetHasChecksum())
                {
                    this.ReportError("InvalidChecksumExpr -> " + this.GetContent());
                }
            }
            else
            {
                if (!this.GetHasChecksum())
                {
                    this.ReportError("InvalidChecksumExpr -> " + this.GetContent());
                }
            }

            if (this.GetHasChecksum())
            {
                try
                {
                    var checkValue = this.ComputeCheckDigit();
                    var checkDigit = char.Parse(checkValue.ToString(CultureInfo.InvariantCulture));
                    var withCheckDigit = this.GetContent() + checkDigit.ToString();
                    this.SetTag(checkDigit);
                    encoded = withCheckDigit;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            else
            {
                encoded = this.GetContent();
            }

            this.AddPattern("000000", "000000");
            // Steps by two, which relies on the even length checked above. Each pair adds ten
            // patterns: five from the first character with the "0" argument and five from the
            // second with "100".
            for (var index = 0; index < ((string)encoded).Length; index += 2)
            {
                string barPattern = (string)this.digitTable[((string)encoded)[index]];
                var spacePattern = (string)this.digitTable[((string)encoded)[index + 1]];
                // Only the first five characters of each digitTable pattern are read.
                for (bitIndex = 0; bitIndex < 5; bitIndex++)
                {
                    var bit = barPattern[bitIndex];
                    this.AddPattern(bit.ToString(CultureInfo.InvariantCulture), "0");

                    bit = spacePattern[bitIndex];
                    this.AddPattern(bit.ToString(CultureInfo.InvariantCulture), "100");
                }
            }

            this.AddPattern("100000", "000000");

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

        /// <summary>
        /// Rejects the value as invalid input, with the given detail as the message.
        /// </summary>
        private void ReportError(string message)
        {
            // Error code 11000 is the same code ProductKeyValidator uses for content it rejects.
            throw new PrinterException(11000, message);
        }
    }
}
