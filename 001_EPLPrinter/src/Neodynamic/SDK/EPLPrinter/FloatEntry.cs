/*
 * Holds one non-negative float amount for the Quiet command. It is 812 until a parsed first field
 * replaces it.
 */
namespace Neodynamic.SDK.EPLPrinter
{
    using System;

    internal class FloatEntry : Dimensions
    {
        private float amount = 812;
        public FloatEntry()
        {
        }

        internal override PrinterCommandCode GetCommandCode()
        {
            return PrinterCommandCode.Quiet;
        }

        internal float GetAmount()
        {
            return this.amount;
        }

        internal void SetAmount(float value)
        {
            this.amount = value;
        }
        
        /// <summary>
        /// Only the first field is read, and it is stored as an absolute value. Blank text keeps
        /// the current amount, and further fields are ignored.
        /// </summary>
        internal override void ReadFields(string text, char separator)
        {
            var parts = text.Split(new[] {separator});
            if (parts.Length != 0)
            {
                if (!string.IsNullOrWhiteSpace(parts[0]))
                {
                    this.SetAmount(Math.Abs(NumberParser.ParseFloat(parts[0], this.GetAmount())));
                }
            }
        }
    }
}
