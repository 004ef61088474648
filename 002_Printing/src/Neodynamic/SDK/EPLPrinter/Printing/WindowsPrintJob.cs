using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;


namespace Neodynamic.SDK.EPLPrinter.Printing
{
    /// <summary>
    /// Provides methods to print rendered label images (PNG pages) through the system printer driver
    /// (System.Drawing.Printing; under Mono this reaches CUPS), according to current state of the PrinterSettings.
    /// </summary>
    public class WindowsPrintJob : IDisposable
    {
        #region Private Members
        private PrinterSettings _printerSettings;
        private PrintDocument _printDocument = new PrintDocument();
        private List<Image> _pages = new List<Image>();
        private int _nextPage;
        private string _paperName;
        private double _paperWidth;
        private double _paperHeight;
        #endregion

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the WindowsPrintJob class.
        /// </summary>
        /// <param name="printerSettings">
        /// The printer settings for this print job: PrinterName, or UseDefaultPrinter.
        /// </param>
        public WindowsPrintJob(PrinterSettings printerSettings)
        {
            _printerSettings = printerSettings;
            _printDocument.QueryPageSettings += OnQueryPageSettings;
            _printDocument.PrintPage += OnPrintPage;
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Prints the List of EPLPrinter PNG outputs as one job, one image a page.
        /// </summary>
        /// <param name="EPLPrinterOutput"> List returned by method EPLPrinter.ProcessCommands() with RenderOutputFormat.PNG</param>
        /// <param name="copies">Specify how many copies you want to print.</param>
        /// <param name="paperName">Name of the paper size.</param>
        /// <param name="paperWidth">Paper width in inches; -1 uses the page's own width (pixels / the PNG's resolution).</param>
        /// <param name="paperHeight">Paper height in inches; -1 uses the page's own height (pixels / the PNG's resolution).</param>
        public void PrintImage(List<byte[]> EPLPrinterOutput, int copies, string paperName, double paperWidth, double paperHeight)
        {
            _paperName = paperName;
            _paperWidth = paperWidth;
            _paperHeight = paperHeight;
            _nextPage = 0;
            foreach (byte[] b in EPLPrinterOutput)
                _pages.Add(Image.FromStream(new MemoryStream(b)));

            try
            {
                // Without a name the document keeps the system's default printer.
                if (!_printerSettings.UseDefaultPrinter)
                    _printDocument.PrinterSettings.PrinterName = _printerSettings.PrinterName;
                _printDocument.PrinterSettings.Copies = (short)copies;
                _printDocument.DefaultPageSettings.Margins = new Margins(0, 0, 0, 0);
                // The first page's paper is set beforehand too: Mono sizes the whole job from it.
                _printDocument.DefaultPageSettings.PaperSize = GetPaperSize(_pages[0]);
                _printDocument.Print();
            }
            finally
            {
                foreach (Image page in _pages)
                    page.Dispose();
                _pages.Clear();
            }
        }

        /// <summary>
        /// This method must be called at the end of your PrintJob code in order to release all resource used during printing.
        /// </summary>
        public void Dispose()
        {
            try
            {
                _printDocument.Dispose();
            }
            catch { }
        }

        #endregion

        #region Private Methods

        // Paper sizes are in hundredths of an inch.
        private PaperSize GetPaperSize(Image page)
        {
            double width = _paperWidth < 0 ? page.Width / page.HorizontalResolution : _paperWidth;
            double height = _paperHeight < 0 ? page.Height / page.VerticalResolution : _paperHeight;
            return new PaperSize(_paperName, (int)Math.Round(width * 100), (int)Math.Round(height * 100));
        }

        private void OnQueryPageSettings(object sender, QueryPageSettingsEventArgs e)
        {
            e.PageSettings.PaperSize = GetPaperSize(_pages[_nextPage]);
        }

        private void OnPrintPage(object sender, PrintPageEventArgs e)
        {
            // Each page is drawn at its own size (pixels / resolution), from the paper's top left corner.
            Image page = _pages[_nextPage];
            e.Graphics.PageUnit = GraphicsUnit.Inch;
            e.Graphics.DrawImage(page, 0f, 0f, page.Width / page.HorizontalResolution, page.Height / page.VerticalResolution);
            _nextPage++;
            e.HasMorePages = _nextPage < _pages.Count;
        }

        #endregion
    }
}
