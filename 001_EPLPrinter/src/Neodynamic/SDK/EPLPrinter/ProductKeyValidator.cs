/*
 * Checks that the content holds only digits and the listed separator characters, then decodes it
 * into symbols through KeyCodec. When auto-labelling is on, it also formats the content as a
 * dash-separated label.
 */
namespace Neodynamic.SDK.EPLPrinter
{
    using System.Text;
    
    internal class ProductKeyValidator : EncoderBase
    {
        /// <summary>
        /// Characters accepted besides digits. They pass the Encode check but may still be filtered
        /// out of the key by LengthConverter.IsValidCharacter.
        /// </summary>
        private static string specialCharacters = "~!@#$?();:|\\[]{}<>=-_&./+,' \"";
        internal override void Encode()
        {
            // Null or empty input is rejected with error 10000. Text other than digits and the
            // separators in specialCharacters is rejected with error 11000.
            if (this.GetContent() == null || this.GetContent().Length == 0)
            {
                throw new PrinterException(10000);
            }

            if (!ContainsOnly(this.GetContent(), "0123456789" + specialCharacters))
            {
                throw new PrinterException(11000);
            }

            base.Encode();
            this.BuildKey();
        }

        protected void BuildKey()
        {
            int index;
            var filtered = new StringBuilder();
            for (index = 0; index < this.GetContent().Length; index++)
            {
                if (LengthConverter.IsValidCharacter(this.GetContent()[index]))
                {
                    filtered.Append(this.GetContent()[index]);
                }
            }

            var key = filtered.ToString();
            // The filtered key must have at least 20 characters, or Substring throws
            // ArgumentOutOfRangeException. The first 20 characters and the rest are passed
            // separately to KeyCodec.Decode, and a null result adds no symbols.
            string head = key.Substring(0, 20);
            string tail = key.Substring(20);
            string decoded = KeyCodec.Decode(head, tail);
            if (decoded != null)
            {
                foreach (var character in decoded)
                {
                    AddSymbol(character);
                }
            }

            if (GetAutoLabel())
            {
                // Groups are cut from the raw content, not the filtered key, at sizes 2, 3, 6 and
                // 9. Content lengths of 25, 29 and 31 add further groups of 5, 4 and 2. Example:
                // 12345678901234567890 becomes 12-345-678901-234567890.
                key = this.GetContent().Substring(0, 2) + "-" + this.GetContent().Substring(2, 3) + "-" +
                       this.GetContent().Substring(5, 6) + "-" + this.GetContent().Substring(11, 9);
                if (this.GetContent().Length == 25)
                {
                    key += "-" + this.GetContent().Substring(20, 5);
                }
                else if (this.GetContent().Length == 29)
                {
                    key += "-" + this.GetContent().Substring(20, 5) + "-" + this.GetContent().Substring(25, 4);
                }
                else if (this.GetContent().Length == 31)
                {
                    key += "-" + this.GetContent().Substring(20, 5) + "-" + this.GetContent().Substring(25, 4) + "-" +
                           this.GetContent().Substring(29, 2);
                }

                SetLabel(key);
            }
        }
    }
}
