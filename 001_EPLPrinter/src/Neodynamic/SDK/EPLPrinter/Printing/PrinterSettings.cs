namespace Neodynamic.SDK.EPLPrinter.Printing
{
    /// <summary>
    /// Represents all the settings of a specific EPLPrinter printer.
    /// </summary>
    public class PrinterSettings
    {
        /// <summary>
        /// Created lazily by the Communication getter, so it is never null when read from outside.
        /// </summary>
        private PrinterCommunication _oCommunication;
        private bool _bUseDefaultPrinter;
        /// <summary>
        /// Defaults to 203 dpi; any double is accepted, including zero or negative values.
        /// </summary>
        private double _dDpi = 203;
        /// <summary>
        /// Empty string by default, never null unless a caller assigns null.
        /// </summary>
        private string _sPrinterName = string.Empty;


        /// <summary>
        /// Gets the PrinterCommunication instance that contains the actual communication settings including CommunicationType and physical connection settings like Serial, Parallel and Network.
        /// </summary>        
        public PrinterCommunication Communication
        {
            get
            {
                // There is no setter, so every caller gets and edits this same lazily created
                // instance.
                if (this._oCommunication == null)
                {
                    this._oCommunication = new PrinterCommunication();
                }
                return this._oCommunication;
            }
        }


        /// <summary>
        /// Gets or sets whether the default printer is used.
        /// </summary>        
        public bool UseDefaultPrinter
        {
            get
            {
                return _bUseDefaultPrinter;
            }
            set
            {
                _bUseDefaultPrinter = value;
            }
        }


        /// <summary>
        /// Gets or sets the Dpi of the selected EPL printer.
        /// </summary>        
        public double Dpi
        {
            get
            {
                return _dDpi;
            }
            set
            {
                _dDpi = value;
            }
        }


        /// <summary>
        /// Gets or sets the printer name.
        /// </summary>        
        public string PrinterName
        {
            get
            {
                return _sPrinterName;
            }
            set
            {
                _sPrinterName = value;
            }
        }


    }
}
