using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using SkiaSharp;
using System.Text.RegularExpressions;


namespace Neodynamic.SDK.EPLPrinter
{
    public class EPLPrinter : IDisposable
    {
        #region PrintEngine Methods & Events
        private EplPageRenderer renderer;

        // Render event
        private RenderEventHandler renderHandlers;

        /// <summary>
        /// Custom accessors add and remove handlers with a compare-and-swap loop, so concurrent
        /// subscribers never overwrite each other's change.
        /// </summary>
        public event RenderEventHandler Render
        {
            add
            {
                // Keep trying to make the property change until it succeeds.
                RenderEventHandler head = this.renderHandlers;
                while (true)
                {
                    // Make the comparison.
                    RenderEventHandler previousHandler = head;
                    // Delegate.Combine builds a new delegate; the shared field changes only
                    // through the CompareExchange below.
                    RenderEventHandler handler = (RenderEventHandler)Delegate.Combine(previousHandler, value);

                    // Update the delegate for the event.
                    head = System.Threading.Interlocked.CompareExchange<RenderEventHandler>(
                        ref this.renderHandlers,
                        handler,
                        previousHandler);
                    // CompareExchange returns the value it actually found. A match means no other
                    // thread changed the field in between; otherwise head now holds the newer list
                    // and the loop combines again.
                    if (head == previousHandler)
                    {
                        // Combine succeeded.
                        return;
                    }
                    // Otherwise, try the whole thing again.
                }
            }

            remove
            {
                // Keep trying to make the property change until it succeeds.
                RenderEventHandler head = this.renderHandlers;
                while (true)
                {
                    // Make the comparison.
                    RenderEventHandler previousHandler = head;
                    // Delegate.Remove on a handler that was never added returns the same list, so
                    // the exchange still succeeds and the loop ends.
                    RenderEventHandler handler = (RenderEventHandler)Delegate.Remove(previousHandler, value);

                    // Update the delegate for the event.
                    head = System.Threading.Interlocked.CompareExchange<RenderEventHandler>(
                        ref this.renderHandlers,
                        handler,
                        previousHandler);
                    if (head == previousHandler)
                    {
                        // Remove succeeded.
                        return;
                    }
                    // Otherwise, try the whole thing again.
                }
            }

        }

         
        /// <summary>
        /// Raises the Render event.
        /// </summary>
        /// <param name="e">A RenderEventArgs that contains the event data.</param>
        protected virtual void OnRender(RenderEventArgs e)
        {

            // Copy to a temporary variable to be thread-safe.
            RenderEventHandler handler = this.renderHandlers;

            // Reading the field once into a local means a handler removed on another thread cannot
            // turn it null between the check and the call.
            if (handler == null)
                return;

            handler(this, e);
        }

        /// <summary>
        /// The renderer's own render events are raised again as this object's Render event, with
        /// this object as sender.
        /// </summary>
        private void OnRendererRender(object sender, RenderEventArgs e)
        {
            OnRender(e);
        }


        private RenderOutputFormat renderOutputFormat;
        private RenderOutputRotation renderOutputRotation;
        #endregion

        #region Public API	
        /// <summary>
        /// Gets or Sets the RenderOutputFormat to use when creating the final print-job commands.
        /// </summary>
        public RenderOutputFormat RenderOutputFormat 
        {
            get { return renderOutputFormat; }
            set { renderOutputFormat = value; }
        }


        /// <summary>
        /// Gets or Sets the RenderOutputRotation to use when creating the final print-job commands.
        /// </summary>
        public RenderOutputRotation RenderOutputRotation
        {
            get { return renderOutputRotation; }
            set { renderOutputRotation = value; }
        }

        #endregion

        #region Default Settings
        private bool antiAlias;
        private float dpi;
        private float labelWidth;
        private float labelHeight;
        private string labelBackColor = "#FFFFFFFF";
        private string ribbonColor = "#000000FF";
        private string name;
        private string description;
        private string pdfMetadataAuthor;
        private string pdfMetadataCreator;
        private string pdfMetadataProducer;
        private string pdfMetadataTitle;
        private string pdfMetadataSubject;

        /// <summary>
        /// Gets or Sets a Boolean value indicating whether to anti-alias rendering image. By default, is enabled (true).
        /// </summary>
        public bool AntiAlias
        {
            get { return antiAlias; }
            set { antiAlias = value; }
        }


        /// <summary>
        /// Gets or sets a floating number indicating the physical printer's Dot per inch resolution (DPI). By default is 203.0 DPI.
        /// </summary>
        public float Dpi
        {
            get { return dpi; }
            set { dpi = value; }
        }


        /// <summary>
        /// Gets or sets a floating number indicating the physical Label/Page width. This value is used as a default value for rendering label when PW command is not used in EPL commands. Default value is 4 inches.
        /// </summary>
        public float LabelWidth
        {
            get { return labelWidth; }
            set { labelWidth = value; }
        }


        /// <summary>
        /// Gets or sets a floating number indicating the physical Label/Page height. This value is used as a default value for rendering label when LL command is not used in EPL commands. Default value is 6 inches.
        /// </summary>
        public float LabelHeight
        {
            get { return labelHeight; }
            set { labelHeight = value; }
        }

        /// <summary>
        /// Accepts '#' followed by 3, 4, 6 or 8 hex digits, so "#FFF" and "#FF0000" pass as well as
        /// "#RRGGBBAA". A null value makes Regex.IsMatch throw ArgumentNullException rather than
        /// the ArgumentException below.
        /// </summary>
        private string colorPattern = @"^#(?:[0-9a-fA-F]{3,4}|[0-9a-fA-F]{6}|[0-9a-fA-F]{8})$";

        /// <summary>
        /// Gets or sets the Label Back Color. Format is RGB hexadecimal with alpha channel (#RRGGBBAA). By default is white (#FFFFFFFF). 
        /// </summary>
        public string LabelBackColor
        {
            get { return labelBackColor; }
            set
            {
                if (Regex.IsMatch(value, colorPattern))
                    labelBackColor = value;
                else
                    throw new ArgumentException("LabelBackColor value is invalid. The correct format is RGB hexadecimal with alpha channel (#RRGGBBAA). Examples: White #FFFFFFFF, opaque red #FF0000FF, opaque purple #800080FF, red-tranparent #FF000080, etc.");
            }
        }

       
        /// <summary>
        /// Gets or sets the Ribbon Color. Format is RGB hexadecimal with alpha channel (#RRGGBBAA). By default is black (#000000FF). 
        /// </summary>
        public string RibbonColor
        {
            get { return ribbonColor; }
            set
            {
                if (Regex.IsMatch(value, colorPattern))
                    ribbonColor = value;
                else
                    throw new ArgumentException("RibbonColor value is invalid. The correct format is RGB hexadecimal with alpha channel (#RRGGBBAA). Examples: Black #000000FF, opaque red #FF0000FF, opaque purple #800080FF, red-tranparent #FF000080, etc.");
            }
        }


        /// <summary>
        /// Gets or Sets a string value indicating logical PrintJob's Name.
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }


        /// <summary>
        /// Gets or Sets a string value indicating logical PrintJob's description;
        /// </summary>
        public string Description
        {
            get { return description; }
            set { description = value; }
        }


        /// <summary>
        /// Gets or Sets the PDF metadata Author.
        /// </summary>
        public string PdfMetadataAuthor
        {
            get { return pdfMetadataAuthor; }
            set { pdfMetadataAuthor = value; }
        }


        /// <summary>
        /// Gets or Sets the PDF metadata Creator.
        /// </summary>
        public string PdfMetadataCreator
        {
            get { return pdfMetadataCreator; }
            set { pdfMetadataCreator = value; }
        }


        /// <summary>
        /// Gets or Sets the PDF metadata Producer.
        /// </summary>
        public string PdfMetadataProducer
        {
            get { return pdfMetadataProducer; }
            set { pdfMetadataProducer = value; }
        }


        /// <summary>
        /// Gets or Sets the PDF metadata Title.
        /// </summary>
        public string PdfMetadataTitle
        {
            get { return pdfMetadataTitle; }
            set { pdfMetadataTitle = value; }
        }


        /// <summary>
        /// Gets or Sets the PDF metadata Subject.
        /// </summary>
        public string PdfMetadataSubject
        {
            get { return pdfMetadataSubject; }
            set { pdfMetadataSubject = value; }
        }
        #endregion

        #region Background Image
        private string backgroundImageFile;

        /// <summary>
        /// Gets or Sets a string value indicating the background image's file path. Acceptable file formats are vector files (*.svg), bitmap files (*.png, *.jpg, *.gif, *.bmp) and device commands files 
        /// (*.eplx, *.eplxz, *.zpl, *.zplx, *.zplxz) generated with Virtual Printer Driver (v2.2 o greater). Prefix 'file:///' can be used.
        /// 
        /// E.g. (file path):       "C:\Users\UserName\Desktop\MyImage.svg"
        /// 
        /// E.g. (file url):        "file:///C:/Users/UserName/Desktop/MyImage.svg"
        /// 
        /// E.g (UNC path):         "\\\\ourNetwork\\sharedImages\\MyImage.svg"
        /// 
        /// E.g (UNC path):         "file:///\\\\ourNetwork/sharedImages/MyImage.svg"
        /// </summary>
        public string BackgroudImageFile
        {
            get { return backgroundImageFile; }
            set { backgroundImageFile = value; }
        }

        private string backgroundImageUrl;

        /// <summary>
        /// Gets or Sets a string value indicating the background image's url. Any of the following protocols can be used in the URL: http, https or ftp.  
        /// Acceptable file formats are vector files (*.svg), bitmap files (*.png, *.jpg, *.gif, *.bmp) and device commands files (*.eplx, *.eplxz, *.zpl, *.zplx, *.zplxz) generated with Virtual Printer Driver (v2.2 o greater)
        /// 
        /// E.g:        "http://www.site.com/folder/MyImage.svg"
        /// 
        /// E.g:        "https://www.site.com/folder/MyImage.svg"
        /// 
        /// E.g:        "ftp://www.site.com/folder/MyImage.svg"
        /// </summary>
        public string BackgroudImageUrl
        {
            get { return backgroundImageUrl; }
            set { backgroundImageUrl = value; }
        }

        private string backgroundImageBase64;

        /// <summary>
        /// Gets or Sets a string value indicating the Base64-encoded string data of the clip art image to import into the Label. 
        /// It can contain any of the following Data URIs protocols: 'data:,' , 'data:;base64,'  or  'data:image/type;base64,'.
        /// The format of the imported image will depend on the Data URIs info in the imageData value: Vector file (*.svg), Bitmap file (*.png, *.jpg, *.gif, *.bmp) or device commands file (*.eplx, *.eplxz, *.zpl, *.zplx, *.zplxz) generated with Virtual Printer Driver (v2.2 o greater)
        /// E.g:  imageData = 'data:,[Base64-encoded-clip art]'  when Base64-encoded-clip art is the base64-encoded svg vectorial data.
        /// E.g:  imageData = 'data:;base64,[Base64-encoded-clip art]'  when Base64-encoded-clip art is the base64-encoded svg vectorial data.
        /// E.g:  imageData = 'data:image/svg+xml;base64,...[Base64-encoded-clip art]'  when Base64-encoded-clip art is the base64-encoded svg vectorial data.
        /// E.g:  imageData = 'data:image/png;base64,...[Base64-encoded-clip art]'  when Base64-encoded-clip art is the base64-encoded PNG bitmap data.
        /// E.g:  imageData = 'data:image/jpeg;base64,...[Base64-encoded-clip art]'  when Base64-encoded-clip art is the base64-encoded JPEG bitmap data.
        /// E.g:  imageData = 'data:image/gif;base64,...[Base64-encoded-clip art]'  when Base64-encoded-clip art is the base64-encoded GIF bitmap data.
        /// E.g:  imageData = 'data:image/bmp;base64,...[Base64-encoded-clip art]'  when Base64-encoded-clip art is the base64-encoded BMP bitmap data.
        /// E.g.:   imageData = 'data:application/octet-stream;base64,...[Base64-encoded-device-file-binary]' when Base64-encoded-device-file-binary is the base64-encoded of a binary device-ready-file (.eplx, .eplxz, .zpl, .zplx, .zplxz) generated by the Virtual Printer Driver in the 'file' spool mode (v2.2 or greater) 
        /// </summary>
        public string BackgroudImageBase64
        {
            get { return backgroundImageBase64; }
            set { backgroundImageBase64 = value; }
        }


        private byte[] backgroundImageBinary;

        /// <summary>
        /// Gets or Sets a byte array containing the binary data of the clip art image to import into the Label. The format of the imported image will depend on the binary data: Vector file (*.svg), Bitmap file (*.png, *.jpg, *.gif, *.bmp) or device commands file (*.eplx, *.eplxz, *.zpl, *.zplx, *.zplxz) generated with Virtual Printer Driver (v2.2 or greater)
        /// </summary>
        public byte[] BackgroudImageBinary
        {
            get { return backgroundImageBinary; }
            set { backgroundImageBinary = value; }
        }
        #endregion

        #region Thumbnails
        private int thumbnailSize;

        /// <summary>
        /// Gets or Sets a value representing the label's thumbnail width in pixels. Thumbnail respects its parent width/height ratio.
        /// When set >0, thumbnails are generated instead of fully renderized labels. Set to zero (0) to fully renderize labels (ThumbnailSize = 0 is the default).
        /// </summary>
        public int ThumbnailSize
        {
            get { return thumbnailSize; }
            set { thumbnailSize = value; }
        }


        private bool forceLabelWidth;

        /// <summary>
        /// Gets or Sets a boolean value indicating whether to force rendering labels with the LabelWidth value. This is useful when the EPL source does not contain the "PW" command. By default is FALSE.
        /// </summary>
        public bool ForceLabelWidth
        {
            get { return forceLabelWidth; }
            set { forceLabelWidth = value; }
        }


        private bool forceLabelHeight;

        /// <summary>
        /// Gets or Sets a boolean value indicating whether to force rendering labels with the LabelHeight value. This is useful when the EPL source does not contain the "LL" command. By default is False.
        /// </summary>
        public bool ForceLabelHeight
        {
            get { return forceLabelHeight; }
            set { forceLabelHeight = value; }
        }
        #endregion

        #region Watermark Image
        private string watermarkImageFile;

        /// <summary>
        /// Gets or Sets a string value indicating the watermark image's file path. Acceptable file formats are vector files (*.svg), bitmap files (*.png, *.jpg, *.gif, *.bmp) and device commands files 
        /// (*.eplx, *.eplxz, *.zpl, *.zplx, *.zplxz) generated with Virtual Printer Driver (v2.2 o greater). Prefix 'file:///' can be used.
        /// 
        /// E.g. (file path):       "C:\Users\UserName\Desktop\MyImage.svg"
        /// 
        /// E.g. (file url):        "file:///C:/Users/UserName/Desktop/MyImage.svg"
        /// 
        /// E.g (UNC path):         "\\\\ourNetwork\\sharedImages\\MyImage.svg"
        /// 
        /// E.g (UNC path):         "file:///\\\\ourNetwork/sharedImages/MyImage.svg"
        /// </summary>
        public string WatermarkImageFile
        {
            get { return watermarkImageFile; }
            set { watermarkImageFile = value; }
        }

        private string watermarkImageUrl;

        /// <summary>
        /// Gets or sets a string value indicating the watermark image's url. Any of the following protocols can be used in the URL: http, https or ftp.  
        /// Acceptable file formats are vector-files (*.svg), bitmap-files (*.png, *.jpg, *.gif, *.bmp) and device commands files (*.eplx, *.eplxz, *.zpl, *.zplx, *.zplxz) generated with Virtual Printer Driver (v2.2 o greater)
        /// E.g:        "http://www.site.com/folder/MyImage.svg"
        /// E.g:        "https://www.site.com/folder/MyImage.svg"
        /// E.g:        "ftp://www.site.com/folder/MyImage.svg"
        /// </summary>
        public string WatermarkImageUrl
        {
            get { return watermarkImageUrl; }
            set { watermarkImageUrl = value; }
        }

        private string watermarkImageBase64;

        /// <summary>
        /// Gets or Sets a string value indicating the Base64-encoded string data of the Watermark image to import into the Label. It can contain any of the following Data URIs protocols: 'data:,' , 'data:;base64,'  or  'data:image/type;base64,'.
        /// The format of the imported image will depend on the Data URIs info in the imageData value: Vector file (*.svg), Bitmap file (*.png, *.jpg, *.gif, *.bmp) or device commands file (*.eplx, *.eplxz, *.zpl, *.zplx, *.zplxz) generated with Virtual Printer Driver (v2.2 o greater).
        /// E.g:  imageData = 'data:,[Base64-encoded-clip art]'  when Base64-encoded-clip art is the base64-encoded svg vectorial data.
        /// E.g:  imageData = 'data:;base64,[Base64-encoded-clip art]'  when Base64-encoded-clip art is the base64-encoded svg vectorial data.
        /// E.g:  imageData = 'data:image/svg+xml;base64,...[Base64-encoded-clip art]'  when Base64-encoded-clip art is the base64-encoded svg vectorial data.
        /// E.g:  imageData = 'data:image/png;base64,...[Base64-encoded-clip art]'  when Base64-encoded-clip art is the base64-encoded PNG bitmap data.
        /// E.g:  imageData = 'data:image/jpeg;base64,...[Base64-encoded-clip art]'  when Base64-encoded-clip art is the base64-encoded JPEG bitmap data.
        /// E.g:  imageData = 'data:image/gif;base64,...[Base64-encoded-clip art]'  when Base64-encoded-clip art is the base64-encoded GIF bitmap data.
        /// E.g:  imageData = 'data:image/bmp;base64,...[Base64-encoded-clip art]'  when Base64-encoded-clip art is the base64-encoded BMP bitmap data.
        /// E.g.:   imageData = 'data:application/octet-stream;base64,...[Base64-encoded-device-file-binary]' when Base64-encoded-device-file-binary is the base64-encoded of a binary device-ready-file (.eplx, .eplxz, .zpl, .zplx, .zplxz) generated by the Virtual Printer Driver in the 'file' spool mode (v2.2 or greater) 
        /// </summary>
        public string WatermarkImageBase64
        {
            get { return watermarkImageBase64; }
            set { watermarkImageBase64 = value; }
        }


        private byte[] watermarkImageBinary;

        /// <summary>
        /// Gets or Sets a byte array containing the binary data of the clip art image to import into the Label. The format of the imported image will depend on the binary data: Vector file (*.svg), Bitmap file (*.png, *.jpg, *.gif, *.bmp) or device commands file (*.eplx, *.eplxz, *.zpl, *.zplx, *.zplxz) generated with Virtual Printer Driver (v2.2 or greater)
        /// </summary>
        public byte[] WatermarkImageBinary
        {
            get { return watermarkImageBinary; }
            set { watermarkImageBinary = value; }
        }


        private int watermarkOpacity;

        /// <summary>
        /// Gets or Sets a value representing the watermark image's opacity in percentage with range (0-100). Lower value means higher transparency. Value of 10 will render watermark image within 10% opacity. By default is set to 50 (50%).
        /// </summary>
        public int WatermarkOpacity
        {
            get { return watermarkOpacity; }
            set { watermarkOpacity = value; }
        }
        #endregion

        private List<List<EPLElement>> renderedElements;

        /// <summary>
        /// Gets the list of EPLElement elements to draw down in generated label in case the traceRenderedElements argument is set to TRUE.
        /// </summary>
        public List<List<EPLElement>> RenderedElements
        {
            get { return renderedElements; }
        }

        private void SetRenderedElements(List<List<EPLElement>> elements)
        {
            this.renderedElements = elements;
        }

        /// <summary>
        /// JSON string representation of RenderedElements list
        /// </summary>
        public string RenderedElementsAsJson
        {
            get
            {
                return JsonConvert.SerializeObject(this.RenderedElements, new JsonSerializerSettings
                {
                    ContractResolver = new CamelCasePropertyNamesContractResolver()
                });
            }
        }

        private int compressionQuality;
        /// <summary>
        /// Gets or Sets the jpeg compression quality level when jpeg format is used for rendering print-job. The compression level must be in the range [0..100], where 100 is the maximum quality.
        /// </summary>
        public int CompressionQuality
        {
            get { return compressionQuality; }
            set { compressionQuality = value; }
        }

        private bool invertColors;

        public bool InvertColors
        {
            get { return invertColors; }
            set { invertColors = value; }
        }


        private bool enablePrinting;

        /// <summary>
        /// Gets or Sets a value indicating whether to produce the actual printjob from ProcessFile or ProcessCommands methods. If False, (printing is disabled) no printjob is generated - it is skipped - otherwise (printing is enabled) 
        /// the printjob is generated. This property is useful for situations when you only want to render printjob into graphics (e.g. jpeg) or ZPL commands only.
        /// </summary>
        public bool EnablePrinting
        {
            get { return enablePrinting; }
            set { enablePrinting = value; }
        }



        /// <summary>
        /// Gets printer's Real Time Clock value (only for  to Zebra and Eltron printers)
        /// </summary>
        public RealTimeClock RTC
        {
            get { return renderer.Clock; }
        }

        #region Public Methods
        public List<string> GetFonts()
        {
            return renderer.DataStore.FontData.Keys.ToList();
        }

        public bool FontExists(string fontName)
        {
            // Font keys are looked up upper-cased, so a null name throws NullReferenceException
            // here.
            return renderer.DataStore.FontData.ContainsKey(fontName.ToUpperInvariant());
        }

        /// <summary>
        /// Resets the printer
        /// </summary>
        public void PowerOnReset()
        {
            // Resets only the renderer's state; the settings on this object remain and are applied
            // again on the next process call.
            renderer.ResetState();
        }
        #endregion

        #region Private

        /// <summary>
        /// Copies every public setting onto the shared renderer. Each process method calls this
        /// first, so changes made between calls take effect on the next call and never partway
        /// through one.
        /// </summary>
        private void ApplySettings()
        {

            renderer.DataStore.Title = Name;
            renderer.DataStore.Subtitle = Description;
            renderer.Dpi = Dpi;
            var pageWidth = new FloatEntry();
            pageWidth.SetAmount(LabelWidth);
            renderer.PageWidth = pageWidth;
            var pageHeight = new PageHeight();
            pageHeight.SetScale(LabelHeight);
            renderer.PageHeight = pageHeight;
            renderer.Antialias = AntiAlias;
            // The pattern also accepts 3-, 4- and 6-digit forms, so a value need not carry an
            // alpha pair.
            renderer.TintColor = ParseRgba(LabelBackColor);// default;
            renderer.ForegroundColor = ParseRgba(RibbonColor);// default;
            // The renderer's background color is always reset to transparent here, whatever the
            // previous job left.
            renderer.BackgroundColor = SKColors.Transparent;// default;
            renderer.OutputFormat = RenderOutputFormat;
            renderer.OutputRotation = RenderOutputRotation;
            renderer.PdfAuthor = PdfMetadataAuthor;
            renderer.PdfCreator = PdfMetadataCreator;
            renderer.PdfProducer = PdfMetadataProducer;
            renderer.PdfSubject = PdfMetadataSubject;
            renderer.PdfTitle = PdfMetadataTitle;
            renderer.BackgroundEncodedData = BackgroudImageBase64;
            renderer.BackgroundBytes = BackgroudImageBinary;
            renderer.BackgroundPath = BackgroudImageFile;
            renderer.BackgroundFallbackPath = BackgroudImageUrl;
            // ThumbnailSize, ForceLabelWidth and ForceLabelHeight are passed on to renderer
            // members with other names; these pairings must be kept when either side is renamed.
            renderer.Padding = ThumbnailSize;
            renderer.LayoutLocked = ForceLabelWidth;
            renderer.StyleLocked = ForceLabelHeight;
            renderer.WatermarkEncodedData = WatermarkImageBase64;
            renderer.WatermarkBytes = WatermarkImageBinary;
            renderer.WatermarkPath = WatermarkImageFile;
            renderer.WatermarkFallbackPath = WatermarkImageUrl;
            renderer.WatermarkOpacity = WatermarkOpacity;
            renderer.JpegQuality = CompressionQuality;
            renderer.ApplyTint = InvertColors;
            // EnablePrinting and InvertColors also reach the renderer under other names; the
            // mapping is one-to-one.
            renderer.WrapCommands = EnablePrinting;
            renderer.RegistrationName = licenseOwner;
            renderer.RegistrationCode = licenseKey;
        }

        /// <summary>
        /// The colour properties hold #RRGGBBAA (or #RGBA), while SKColor.Parse reads the alpha
        /// first (#AARRGGBB, #ARGB), so the alpha digits are moved to the front.
        /// </summary>
        private static SKColor ParseRgba(string color)
        {
            if (color.Length == 9)
                color = "#" + color.Substring(7, 2) + color.Substring(1, 6);
            else if (color.Length == 5)
                color = "#" + color.Substring(4, 1) + color.Substring(1, 3);
            return SKColor.Parse(color);
        }

        #endregion
        private string licenseOwner = string.Empty;
        private string licenseKey = string.Empty;
        public EPLPrinter(string licenseOwner, string licenseKey)
        {
            this.licenseOwner = licenseOwner;
            this.licenseKey = licenseKey;
            // Code page 850 is not available on .NET Standard until this provider is registered;
            // every overload that defaults to GetEncoding(850) depends on this call having run
            // first.
            System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
            renderer = new EplPageRenderer();
            // The reset runs before the listener is attached and before the defaults below are
            // set, so the defaults sit only on this object until ApplySettings copies them across
            // at the start of each process call.
            PowerOnReset();
            renderer.AddRenderListener(new RenderEventHandler(OnRendererRender));
            Dpi = 203;
            AntiAlias = true;
            // Label sizes are stored in dots, not inches: 203 * 6 = 1218 and 203 * 4 = 812. They
            // are computed from Dpi once here, so a later change to Dpi does not rescale them.
            LabelHeight = Dpi * 6;
            LabelWidth = Dpi * 4;
            LabelBackColor = "#FFFFFFFF";
            RibbonColor = "#000000FF";
            RenderOutputFormat = RenderOutputFormat.PNG;
            RenderOutputRotation = RenderOutputRotation.None;
            Name = string.Empty;
            Description = string.Empty;
            PdfMetadataAuthor = "Neodynamic";
            // Creator and Producer carry the SDK version string, giving "Neodynamic.SDK.EPLPrinter
            // v3.0.0" with the value below.
            PdfMetadataCreator = "Neodynamic.SDK.EPLPrinter v" + ProductVersion;
            PdfMetadataProducer = "Neodynamic.SDK.EPLPrinter v" + ProductVersion;
            PdfMetadataTitle = string.Empty;
            PdfMetadataSubject = string.Empty;
            CompressionQuality = 100;
            WatermarkOpacity = 50;
        }

        // Current SDK version
        internal static string ProductVersion = "3.0.0";

        // EPL processing methods

        #region Process EPL file

        private List<CommandGroup> LoadCommandGroups(byte[] source, System.Text.Encoding dataEncoding)
        {
            return new EntryParser() { TextEncoding = dataEncoding }.ParseRecords(source);
        }

        /// <summary>
        /// The method produces the equivalent printjob from source file (EPL commands text file).
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="traceRenderedElements"></param>
        /// <returns></returns>
        public List<byte[]> ProcessCommandsFromFile(string filePath, bool traceRenderedElements = false)
        {
            this.ApplySettings();
            var textEncoding = System.Text.Encoding.GetEncoding(850); //IBM850 Western
            byte[] buffer = File.ReadAllBytes(filePath);
            // A UTF-8 byte order mark (EF BB BF) in the first three bytes switches decoding to
            // UTF-8; any other file, including one shorter than three bytes, is read as code page
            // 850. The bytes passed on still include the mark.
            var enc = buffer.Length >= 3 && buffer[0] == 0xEF && buffer[1] == 0xBB && buffer[2] == 0xBF ? System.Text.Encoding.UTF8 : textEncoding;
            renderer.ContentEncoding = enc;
            renderer.Blocks = LoadCommandGroups(buffer, enc);
            // Elements from a previous call are cleared before rendering, so after an untraced
            // call RenderedElements is null rather than stale.
            this.SetRenderedElements(null);
            renderer.CollectElements = traceRenderedElements;
            renderer.ProcessCommands();
            if (traceRenderedElements)
            {
                // Elements are only taken from the renderer when tracing was requested for this
                // call.
                this.SetRenderedElements(renderer.PageElements);
            }
            // The returned list belongs to the renderer; it is the same list the renderer holds
            // after rendering.
            return renderer.RenderedPages;
        }

        /// <summary>
        /// The method produces the equivalent printjob from source file (EPL commands text file).
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="fileEncoding"></param>
        /// <param name="traceRenderedElements"></param>
        /// <returns></returns>
        public List<byte[]> ProcessCommandsFromFile(string filePath, System.Text.Encoding fileEncoding, bool traceRenderedElements = false)
        {
            this.ApplySettings();
            renderer.ContentEncoding = fileEncoding;
            // Unlike the overload without an encoding, this one does no byte order mark detection
            // and uses the given encoding as is.
            renderer.Blocks = LoadCommandGroups(File.ReadAllBytes(filePath), fileEncoding);
            this.SetRenderedElements(null);
            renderer.CollectElements = traceRenderedElements;
            renderer.ProcessCommands();
            if (traceRenderedElements)
            {
                this.SetRenderedElements(renderer.PageElements);
            }
            return renderer.RenderedPages;
        }
        #endregion

        #region Process Commands Text string

        /// <summary>
        /// The method produces the equivalent printjob from source string.
        /// </summary>
        /// <param name="EPLCommands"></param>
        /// <param name="traceRenderedElements"></param>
        /// <returns></returns>
        public List<byte[]> ProcessCommands(string EPLCommands, bool traceRenderedElements = false)
        {
            // A string input is re-encoded to code page 850 bytes; characters that code page
            // cannot hold are replaced during GetBytes.
            return this.ProcessCommands(EPLCommands, System.Text.Encoding.GetEncoding(850), traceRenderedElements);
        }

        /// <summary>
        /// The method produces the equivalent printjob from source string using the specified text encoding
        /// </summary>
        /// <param name="EPLCommands"></param>
        /// <param name="textEncoding"></param>
        /// <param name="traceRenderedElements"></param>
        /// <returns></returns>
        public List<byte[]> ProcessCommands(string EPLCommands, System.Text.Encoding textEncoding, bool traceRenderedElements = false)
        {
            this.ApplySettings();
            renderer.ContentEncoding = textEncoding;
            // The text is turned back into bytes with the same encoding the parser is given, so
            // both sides agree on the byte values.
            var dataBinary = textEncoding.GetBytes(EPLCommands);
            renderer.Blocks = LoadCommandGroups(dataBinary, textEncoding);
            this.SetRenderedElements(null);
            renderer.CollectElements = traceRenderedElements;
            renderer.ProcessCommands();
            if (traceRenderedElements)
            {
                this.SetRenderedElements(renderer.PageElements);
            }
            return renderer.RenderedPages;
        }
        #endregion

        #region Process Commands Binary buffer

        /// <summary>
        /// The method produces the equivalent printjob from source binary buffer.
        /// </summary>
        /// <param name="EPLCommands"></param>
        /// <param name="traceRenderedElements"></param>
        /// <returns></returns>
        public List<byte[]> ProcessCommands(byte[] EPLCommands, bool traceRenderedElements = false)
        {
            // Raw bytes are parsed as code page 850 with no byte order mark check.
            return this.ProcessCommands(EPLCommands, System.Text.Encoding.GetEncoding(850), traceRenderedElements);
        }

        /// <summary>
        /// The method produces the equivalent printjob from source binary buffer.
        /// </summary>
        /// <param name="EPLCommands"></param>
        /// <param name="textEncoding"></param>
        /// <param name="traceRenderedElements"></param>
        /// <returns></returns>
        public List<byte[]> ProcessCommands(byte[] EPLCommands, System.Text.Encoding textEncoding, bool traceRenderedElements = false)
        {
            ApplySettings();
            renderer.ContentEncoding = textEncoding;
            renderer.Blocks = LoadCommandGroups(EPLCommands, textEncoding);
            this.SetRenderedElements(null);
            renderer.CollectElements = traceRenderedElements;
            renderer.ProcessCommands();
            if (traceRenderedElements)
            {
                this.SetRenderedElements(renderer.PageElements);
            }
            return renderer.RenderedPages;
        }
        #endregion

        #region Additional Methods

        /// <summary>
        /// Adds a new secondary Graphic to the EPLPrinter internal Graphics folder from buffer.
        /// Internal Graphics folder can be accesed by the ones/ogLM command &lt;M&gt; parameter when calling the specified program.
        /// </summary>
        /// <param name="graphicName">The graphic name (it must be a valid ser or program name without extension).</param>
        /// <param name="graphicBuffer">The binary buffer of the graphic. Graphic can be a bitmap or wmf vector file.</param>
        public void AddGraphic(string graphicName, byte[] graphicBuffer)
        {

            // An empty or null buffer is rejected before the first-byte check, which would
            // otherwise read past the end.
            if (graphicBuffer == null || graphicBuffer.Length == 0)
                throw new ArgumentException("The graphic's source buffer is empty or invalid.");

            if (graphicName == null || graphicName.Length == 0)
                throw new ArgumentException("The graphic's name is empty or invalid.");

            // Names are stored as given. FontExists upper-cases its argument, but graphics keys
            // are not normalized, so lookups are case sensitive as the dictionary compares them.
            string tkey = graphicName;
            //verify if binary buffer is already a printer-ready graphic (PCX header byte).
            if (graphicBuffer[0] == 0xa)
            {
                //store it as it is
                if (renderer.DataStore.Bitmaps.ContainsKey(tkey))
                    renderer.DataStore.Bitmaps[tkey] = graphicBuffer;
                else
                    renderer.DataStore.Bitmaps.Add(tkey, graphicBuffer);

                return;
            }


            //otherwise, let's convert buffer to bitmap
            var bmp = BitmapPrinterCodec.DecodeBitmap(graphicBuffer);
            byte[] bytes;

            //Convert bitmap to the printer graphic format
            bytes = BitmapPrinterCodec.EncodePcx(ref bmp, 96);
            //clean and release the bitmap from memory since we don't use it anymore
            bmp.Dispose();

            // Adding a name that already exists replaces its data instead of throwing.
            if (renderer.DataStore.Bitmaps.ContainsKey(tkey))
                renderer.DataStore.Bitmaps[tkey] = bytes;
            else
                renderer.DataStore.Bitmaps.Add(tkey, bytes);
        }


        /// <summary>
        /// Adds a new secondary Graphic to the EPLPrinter internal Graphics folder from a stream.
        /// Internal Graphics folder can be accesed by the ones/ogLM command &lt;M&gt; parameter when calling the specified program.
        /// </summary>
        /// <param name="graphicName">The graphic name (it must be a valid ser or program name without extension).</param>
        /// <param name="graphicStream">The Stream of the graphic. Graphic can be a bitmap or wmf vector file.</param>
        public void AddGraphic(string graphicName, Stream graphicStream)
        {
            // The whole stream is read into memory and handled like a buffer.
            AddGraphic(graphicName, GraphicLoader.ReadStream(graphicStream, 0));
        }

        /// <summary>
        /// Adds a new secondary Graphic to the EPLPrinter internal Graphics folder from a file.
        /// Internal Graphics folder can be accesed by the ones/ogLM command &lt;M&gt; parameter when calling the specified program.
        /// </summary>
        /// <param name="graphicName">The graphic name (it must be a valid ser or program name without extension).</param>
        /// <param name="graphicFilePath">The path of the graphic file. Graphic can be a bitmap or wmf vector file.</param>
        public void AddGraphic(string graphicName, string graphicFilePath)
        {
            AddGraphic(graphicName, GraphicLoader.ReadFile(graphicFilePath));
        }
        #endregion




        #region IDisposable Members

        public void Dispose()
        {
            // Dispose may be called more than once; the renderer field is never set to null, so
            // later calls dispose it again.
            if (renderer != null)
            {
                renderer.Dispose();
            }
        }

        #endregion


    }

}
