/*
 * Holds four non-negative float bounds (left, top, right, bottom) read from one separated field
 * list, and reports itself as the LabelWidth command, which is always active.
 */
namespace Neodynamic.SDK.EPLPrinter
{
    using System;

    internal class BoundsEntry : Dimensions
    {
        /// <summary>
        /// Starts at 0. ReadFields stores only absolute values, so parsing never makes a bound
        /// negative.
        /// </summary>
        private float left;
        private float top;
        private float right;
        private float bottom;
        internal override PrinterCommandCode GetCommandCode()
        {
            return PrinterCommandCode.LabelWidth;
        }

        /// <summary>
        /// Always true, whatever the bounds hold.
        /// </summary>
        internal override bool IsActive()
        {
            return true;
        }

        internal float GetLeft()
        {
            return this.left;
        }

        internal void SetLeft(float value)
        {
            this.left = value;
        }

        internal float GetTop()
        {
            return this.top;
        }

        internal void SetTop(float value)
        {
            this.top = value;
        }

        internal float GetRight()
        {
            return this.right;
        }

        internal void SetRight(float value)
        {
            this.right = value;
        }

        internal float GetBottom()
        {
            return this.bottom;
        }

        internal void SetBottom(float value)
        {
            this.bottom = value;
        }
        
        /// <summary>
        /// Fields map by position: first to left, second to top, third to right, fourth to bottom,
        /// and any further fields are ignored. A missing or blank field keeps the current value,
        /// which is also passed to NumberParser as its second argument. Example: "5,-3,,8" with ','
        /// gives left 5, top 3, right unchanged and bottom 8.
        /// </summary>
        internal override void ReadFields(string text, char separator)
        {
            var parts = text.Split(new[] {separator});
            if (parts.Length != 0)
            {
                if (!string.IsNullOrWhiteSpace(parts[0]))
                {
                    this.SetLeft(Math.Abs(NumberParser.ParseFloat(parts[0], this.GetLeft())));
                }
            }

            if (parts.Length > 1 && !string.IsNullOrWhiteSpace(parts[1]))
            {
                this.SetTop(Math.Abs(NumberParser.ParseFloat(parts[1], this.GetTop())));
            }

            if (parts.Length > 2 && !string.IsNullOrWhiteSpace(parts[2]))
            {
                this.SetRight(Math.Abs(NumberParser.ParseFloat(parts[2], this.GetRight())));
            }

            if (parts.Length > 3 && !string.IsNullOrWhiteSpace(parts[3]))
            {
                this.SetBottom(Math.Abs(NumberParser.ParseFloat(parts[3], this.GetBottom())));
            }
        }
    }
}
