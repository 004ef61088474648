/*
 * Holds two non-negative integer offsets, a one-character code ('N' by default) and a label for
 * the Vertical command. All four are filled by position from a separated field list.
 */
namespace Neodynamic.SDK.EPLPrinter
{
    using System;
    
    internal class ScaledEntry : Dimensions
    {
        private int offsetX;
        private int offsetY;
        private char code = 'N';
        private string label = string.Empty;
        public ScaledEntry()
        {
        }

        internal override PrinterCommandCode GetCommandCode()
        {
            return PrinterCommandCode.Vertical;
        }

        internal int GetOffsetX()
        {
            return this.offsetX;
        }

        internal void SetOffsetX(int value)
        {
            this.offsetX = value;
        }

        internal int GetOffsetY()
        {
            return this.offsetY;
        }

        internal void SetOffsetY(int value)
        {
            this.offsetY = value;
        }

        internal char GetCode()
        {
            return this.code;
        }

        internal void SetCode(char value)
        {
            this.code = value;
        }

        internal string GetLabel()
        {
            return this.label;
        }

        internal void SetLabel(string value)
        {
            this.label = value;
        }
        
        /// <summary>
        /// Fields map by position. A blank or missing field keeps its current value, and fields
        /// after the fourth are ignored. Example: 10,-20,R,abc gives offsets 10 and 20, code R and
        /// label abc.
        /// </summary>
        internal override void ReadFields(string text, char separator)
        {
            var parts = text.Split(new[] {separator});
            if (parts.Length != 0)
            {
                if (!string.IsNullOrWhiteSpace(parts[0]))
                {
                    this.SetOffsetX(Math.Abs(NumberParser.ParseInt(parts[0], this.GetOffsetX())));
                }
            }

            if (parts.Length > 1 && !string.IsNullOrWhiteSpace(parts[1]))
            {
                this.SetOffsetY(Math.Abs(NumberParser.ParseInt(parts[1], this.GetOffsetY())));
            }

            if (parts.Length > 2 && !string.IsNullOrWhiteSpace(parts[2]))
            {
                // Only the first character of the third field is kept, so RX stores R.
                this.SetCode(parts[2][0]);
            }

            if (parts.Length > 3 && !string.IsNullOrWhiteSpace(parts[3]))
            {
                // The fourth field is stored exactly as given, without trimming.
                this.SetLabel(parts[3]);
            }
        }
    }
}
