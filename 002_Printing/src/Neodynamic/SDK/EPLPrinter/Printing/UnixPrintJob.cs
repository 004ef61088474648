using System;
using System.Collections.Generic;
using Neodynamic.SDK.EPLPrinter;


namespace Neodynamic.SDK.EPLPrinter.Printing
{
    /// <summary>
    ///  Provides methods to print EPL2/ZPLII commands (RAW commands) according to current state of the 
    /// PrinterSettings for Unix platforms (ie. OSX, Linux).
    /// </summary>
    public class UnixPrintJob : IDisposable
    {
        #region Private Members
        private PrinterSettings _printerSettings;
        private int _copies = 1;
        internal List<byte> outputBuffer = new List<byte>();
        private PrinterSender _printJob = new PrinterSender();
        #endregion

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the PrintJob class. PrinterSettings is initialized by a new instance.
        /// </summary>
        public UnixPrintJob()
        { }

        /// <summary>
        /// Initializes a new instance of the PrintJob class.
        /// </summary>
        /// <param name="printerSettings">
        /// The printer settings for this print job.
        /// </param>
        public UnixPrintJob(PrinterSettings printerSettings)
        {
            this.PrinterSettings = printerSettings;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Printer settings to print in an EPL compatible printer. If PrinterSettings isn't defined then a new PrinterSettings() is assumed at print time.
        /// </summary>
        public PrinterSettings PrinterSettings
        {
            get
            {
                // Lazily creates a default PrinterSettings on first read, so setting null makes
                // the next read return a fresh default instance.
                if (_printerSettings == null)
                    _printerSettings = new PrinterSettings();

                return _printerSettings;
            }
            set
            {
                _printerSettings = value;
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Sends the List of EPLPrintRenderer outputs to the default printer.
        /// Printer Settings are assumed from PrinterSettings property
        /// </summary>
        /// <param name="EPLPrinterOutput"> List returned by method EPLPrinter.Render()</param>
        public void PrintRawCommands(List<byte[]> EPLPrinterOutput)
        {
			byte[] commands = null;

            // This reads the property, not the backing field, so the getter's lazy default
            // is applied here when PrinterSettings was never set or read beforehand.
            if (PrinterSettings == null)
                throw new Exception("Printer Settings must be defined (PrinterSettings property).");

            if (EPLPrinterOutput == null)
                throw new ArgumentNullException("EPLPrinterOutput");

            // Each buffer goes out as its own job. An empty list sends nothing.
            foreach (byte[] b in EPLPrinterOutput)
            {				
                commands = b;
                // Raw mode, exactly one copy per buffer.
                _printJob.SendToPrinter(_printerSettings, commands, true, 1);
            }
        }

        /// <summary>
        /// Sends the List of EPLPrintRenderer outputs to the default printer.
        /// Printer Settings are assumed from PrinterSettings property
        /// </summary>
        /// <param name="EPLPrinterOutput"> List returned by method EPLPrinter.Render()</param>
		/// <param name="copies">Specify how many copies you want to print.</param>
        public void PrintPDF(List<byte[]> EPLPrinterOutput, int copies = 1)
        {
			byte[] commands = null;

            if (PrinterSettings == null)
                throw new Exception("Printer Settings must be defined (PrinterSettings property).");

            if (EPLPrinterOutput == null)
                throw new ArgumentNullException("EPLPrinterOutput");

            // Copies must be at least 1. The same count applies to every buffer in the list.
            if (copies < 1)
                throw new ArgumentException("copies param value must be greater than one.");

            foreach (byte[] b in EPLPrinterOutput)
            {
                commands = b;
                // Non-raw mode, so the copy count is passed on instead of fixed at 1.
                _printJob.SendToPrinter(_printerSettings, commands, false, copies);			
            }
        }

        /// <summary>
        /// This method must be called at the end of your PrintJob code in order to release all resource used during printing.
        /// </summary>
        public void Dispose()
        {
            // Exceptions from disposing the sender are swallowed, so Dispose never throws.
            try
            {
                _printJob.Dispose();
            }
            catch { }
        }

        #endregion
    }
}
