namespace Neodynamic.SDK.EPLPrinter
{
    using System;
    
    internal class LabelEntry : Dimensions
    {
        private string label = "0";
        public LabelEntry()
        {
        }

        internal override PrinterCommandCode GetCommandCode()
        {
            return PrinterCommandCode.TextDirection;
        }

        internal string GetLabel()
        {
            return this.label;
        }

        internal void SetLabel(string value)
        {
            this.label = value;
        }

        internal override void ReadFields(string text, char separator)
        {
            if (!string.IsNullOrWhiteSpace(text))
            {
                //for TD
                if (text.Contains("0") || text.Contains("90") || text.Contains("180") || text.Contains("270") || text.Contains(StringTable.Get(1869649531)))
                {
                    // The replacements run in order. Because "0" is replaced first, 90 becomes 9R
                    // and 180 becomes 18R, so the later replacements never match.
                    this.SetLabel(
                        text.Replace("0", "R").Replace("90", "B").Replace("180", "I").Replace("270", "T")
                    );
                }
            }
        }
    }
}
