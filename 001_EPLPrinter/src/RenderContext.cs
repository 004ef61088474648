/*
 * Turns one parsed label element, held in Source, into a SkiaSharp bitmap measured in printer dots
 * at Resolution. RenderBitmap picks a path from the runtime type of Source. Boxes, filled areas
 * and lines are drawn directly. Stored graphics come from the Assets pool and raw bit rows are
 * unpacked into pixels. Linear barcodes, two-dimensional codes and text go to RenderBarcode,
 * RenderCode and RenderText, which set up a BarcodeRenderer2 in inches and request an image scaled
 * by Resolution / 96; several of these paths also move the element's coordinates so a rotated
 * bitmap still lands on the element's anchor, and null is returned for anything that cannot be
 * drawn.
 */
using System;
using System.Collections.Generic;
using System.Text;

/// <summary>
/// Every setting is a plain field read at render time, so a color, encoding or resolution changed
/// on an instance affects every later RenderBitmap call made through it.
/// </summary>
internal sealed class RenderContext
{
    /// <summary>
    /// The element to draw. RenderBitmap chooses a branch only from this field's runtime type; a
    /// null value or an unmatched type produces a null bitmap.
    /// </summary>
    internal Dimensions Source;

    /// <summary>
    /// Sets anti-aliasing on the paints used for lines and text, and is also passed to the barcode
    /// drawer's SetInverted in RenderBarcode and RenderCode.
    /// </summary>
    internal bool Antialias;

    /// <summary>
    /// Typeface cache keyed by name, shared with the barcode drawer as painter options; GetTypeface
    /// and the EAN, UPC and ITF branches add a face from FontPages bytes the first time a name is
    /// asked for.
    /// </summary>
    internal TypefaceCache Typefaces;

    /// <summary>
    /// Ink color for box strokes, fills, lines and normal text, and for clear bits in
    /// RenderMonochrome.
    /// </summary>
    internal SkiaSharp.SKColor ForeColor = SkiaSharp.SKColors.Black;

    /// <summary>
    /// Color for set bits in RenderMonochrome and for the PCX decoder's background; the barcode
    /// drawers also receive it.
    /// </summary>
    internal SkiaSharp.SKColor BackColor = SkiaSharp.SKColors.Transparent;

    /// <summary>
    /// Color used for reversed content: BoundsEntry fills, text in mode 'R', and 2D codes whose
    /// tags ask for reversal.
    /// </summary>
    internal SkiaSharp.SKColor InvertedColor = SkiaSharp.SKColors.Transparent;

    /// <summary>
    /// Decodes a CodeElement's raw payload bytes into the string that becomes 2D barcode data.
    /// </summary>
    internal System.Text.Encoding InputEncoding;

    /// <summary>
    /// Decodes a BinaryTextElement's bytes into the string RenderText measures and draws.
    /// </summary>
    internal System.Text.Encoding TextEncoding;

    /// <summary>
    /// Holds downloaded graphics in Bitmaps and font data in FontData, both keyed by name;
    /// RenderStoredGraphic and RenderText look names up here.
    /// </summary>
    internal ElementPool Assets = new ElementPool();

    /// <summary>
    /// Dots per inch. Element sizes arrive in dots and are divided by this value to get the inches
    /// the barcode drawer works in; for example, a 2-dot narrow bar at 203 becomes about 0.00985
    /// inch.
    /// </summary>
    internal float Resolution = 203;

    /// <summary>
    /// When true, RenderText replaces every character whose low byte is 127 or more with 'X' before
    /// measuring, so only plain ASCII reaches the typeface.
    /// </summary>
    internal bool ReplaceNonAscii = true;

    /// <summary>
    /// Set by EplPageRenderer for every element. The evaluation watermark itself is drawn by the
    /// renderer over the whole label, so nothing here reads it.
    /// </summary>
    internal bool EvaluationMode;

    /// <summary>
    /// Sets both encodings to code page 850 after making that code page available.
    /// </summary>
    internal RenderContext()
    {
        // On .NET Core and later, code page 850 is not among the built-in encodings, so
        // GetEncoding(850) would throw unless CodePagesEncodingProvider is registered first.
        System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
        // Both encodings start on code page 850; callers can replace either one independently
        // before rendering.
        InputEncoding = System.Text.Encoding.GetEncoding(850);
        TextEncoding = System.Text.Encoding.GetEncoding(850);
    }

    /// <summary>
    /// Returns a newly created bitmap for Source, or null when Source is null, its type matches no
    /// branch, or the specialised renderer fails. Callers own the returned bitmap.
    /// </summary>
    internal SkiaSharp.SKBitmap RenderBitmap()
    {
        float width = 0, height = 0, lineWidth = 0;
        RectangleElement graphicCircle = null;

        if (Source == null)
            return null;

        SkiaSharp.SKBitmap skbitmap = null;

        // RectangleElement is drawn as a stroked outline whose size comes from the distance
        // between its start and end points.
        if (Source is RectangleElement)
        {
            RectangleElement cDLGraphicCircle = Source as RectangleElement;
            graphicCircle = cDLGraphicCircle;
            using (var paint = new SkiaSharp.SKPaint())
            {
                // The stroke width is the element's thickness, raised to at least 1 dot so a zero
                // or negative thickness still draws.
                float circleDiameter = graphicCircle.GetThickness();
                if (circleDiameter < 1)
                    circleDiameter = 1;

                paint.IsStroke = true;
                paint.Color = ForeColor;
                paint.StrokeWidth = circleDiameter;

                // The absolute difference lets the end point lie left of or above the start point.
                // The width is clamped to at least 1 dot and at least the stroke width, so the
                // stroke always fits.
                width = (float)System.Math.Abs(graphicCircle.GetEndX() - graphicCircle.GetStartX());
                if (width < 1)
                    width = 1;

                if (width < circleDiameter)
                    width = circleDiameter;

                // Height follows the same rules as width: absolute span, then at least 1 dot, then
                // at least the stroke width.
                height = (float)System.Math.Abs(graphicCircle.GetEndY() - graphicCircle.GetStartY());
                if (height < 1)
                    height = 1;

                if (height < circleDiameter)
                    height = circleDiameter;

                skbitmap = new SkiaSharp.SKBitmap(NumericExtensions.ToPositiveInt(width), NumericExtensions.ToPositiveInt(height), false);
                using (var canvas = new SkiaSharp.SKCanvas(skbitmap))
                {
                    canvas.Clear(SkiaSharp.SKColors.Transparent);
                    // A stroke is centred on its path, so the rectangle is inset by half the
                    // stroke. With thickness 4 and a 100×50 bitmap, the rect sits at (2,2) with
                    // size 96×46, and the outer stroke edge reaches exactly 0..100 by 0..50.
                    canvas.DrawRect(paint.StrokeWidth / 2, paint.StrokeWidth / 2, width - paint.StrokeWidth, height - paint.StrokeWidth, paint);
                }
            }
        }
        else if (Source is PaddingValues || Source is OverlayElement || Source is BoundsEntry)
        {
            // These three types share one path: a solid fill covering the whole bitmap, sized by
            // each type's own extent getters.
            width = 0;
            height = 0;

            if (Source is PaddingValues)
            {
                width = (((PaddingValues)Source).GetRight());
                height = (((PaddingValues)Source).GetBottom());
            }
            else if (Source is OverlayElement)
            {
                width = (((OverlayElement)Source).GetWidth());
                height = (((OverlayElement)Source).GetHeight());
            }
            else if (Source is BoundsEntry)
            {
                width = (((BoundsEntry)Source).GetRight());
                height = (((BoundsEntry)Source).GetBottom());
            }

            using (var paint = new SkiaSharp.SKPaint())
            {
                paint.IsStroke = false;
                // BoundsEntry fills in InvertedColor; PaddingValues and OverlayElement fill in
                // ForeColor.
                paint.Color = (Source is BoundsEntry ? InvertedColor : ForeColor);

                // Zero or negative extents are clamped to 1 dot so the SKBitmap can always be
                // created.
                if (width < 1)
                    width = 1;

                if (height < 1)
                    height = 1;

                skbitmap = new SkiaSharp.SKBitmap(NumericExtensions.ToPositiveInt(width), NumericExtensions.ToPositiveInt(height), false);
                using (var canvas = new SkiaSharp.SKCanvas(skbitmap))
                {
                    canvas.Clear(SkiaSharp.SKColors.Transparent);
                    // The paint is fill, not stroke, so the whole width × height area is covered
                    // with no inset.
                    canvas.DrawRect(0, 0, width, height, paint);
                }
            }
        }
        else if (Source is BoundsElement)
        {
            // BoundsElement is drawn as a single stroked line from the top-left to the
            // bottom-right of its bounding box.
            BoundsElement cDLGraphicLine = Source as BoundsElement;
            using (var paint = new SkiaSharp.SKPaint())
            {
                // Line thickness is raised to at least 1 dot and becomes the stroke width.
                float lineThickness = cDLGraphicLine.GetThickness();
                if (lineThickness < 1)
                    lineThickness = 1;

                paint.IsAntialias = Antialias;
                paint.IsStroke = true;
                paint.Color = ForeColor;
                paint.StrokeWidth = lineThickness;

                // The horizontal span is the absolute start-to-end X difference, at least 1 dot
                // and at least the thickness. The vertical span on the following lines follows the
                // same rules.
                lineWidth = (float)System.Math.Abs(cDLGraphicLine.GetEndX() - cDLGraphicLine.GetStartX());
                if (lineWidth < 1)
                    lineWidth = 1;

                if (lineWidth < lineThickness)
                    lineWidth = lineThickness;

                height = (float)System.Math.Abs(cDLGraphicLine.GetEndY() - cDLGraphicLine.GetStartY());
                if (height < 1)
                    height = 1;

                if (height < lineThickness)
                    height = lineThickness;

                // The bitmap is one thickness wider than the span so the end of the stroke has
                // room. For example, a span of 50 with thickness 3 gives a bitmap 53 dots wide.
                skbitmap = new SkiaSharp.SKBitmap(NumericExtensions.ToPositiveInt(lineWidth + lineThickness), NumericExtensions.ToPositiveInt(height), false);
                using (var canvas = new SkiaSharp.SKCanvas(skbitmap))
                {
                    canvas.Clear(SkiaSharp.SKColors.Transparent);
                    // The line runs from half a thickness above the top-left to half a thickness
                    // below the bottom-right. With thickness 3, span 50 and height 3, it goes from
                    // (0,-1.5) to (53,4.5).
                    canvas.DrawLine(0, -lineThickness / 2, lineWidth + lineThickness, height + lineThickness / 2, paint);
                }
            }
        }
        else if (Source is MarkerElement)
        {
            // The caption of a MarkerElement names a graphic stored in Assets.Bitmaps; see
            // RenderStoredGraphic.
            skbitmap = RenderStoredGraphic(((MarkerElement)Source).GetCaption());
        }
        else if (Source is RecordParser)
        {
            // A RecordParser carries raw 1-bit rows that RenderMonochrome unpacks.
            skbitmap = RenderMonochrome((RecordParser)Source);
        }
        else if (Source is StringElement)
        {
            // StringElement is a linear barcode; RenderBarcode may also change the element's X/Y
            // for rotation.
            skbitmap = RenderBarcode((StringElement)Source);
        }
        else if (Source is CodeElement)
        {
            // CodeElement is a two-dimensional code; RenderCode may adjust the element's first and
            // second values for rotation and MaxiCode offset.
            skbitmap = RenderCode((CodeElement)Source);
        }
        else if (Source is BinaryTextElement)
        {
            // BinaryTextElement is a text field drawn with a font page typeface by RenderText.
            skbitmap = RenderText((BinaryTextElement)Source);
        }
        return skbitmap;
    }

    /// <summary>
    /// Looks up a stored graphic by name and decodes it, returning null when the name is unknown or
    /// decoding fails.
    /// </summary>
    private SkiaSharp.SKBitmap RenderStoredGraphic(string word)
    {
        SkiaSharp.SKBitmap skbitmap = default(SkiaSharp.SKBitmap);
        // Every occurrence of a fixed StringTable string is removed from the caption (Replace with
        // a null new value deletes matches), then surrounding whitespace is trimmed to form the
        // key into Assets.Bitmaps.
        string size = word.Replace(StringTable.Get(1869648382), default(string)).Trim();

        if (Assets.Bitmaps.ContainsKey(size))
        {
            var data = Assets.Bitmaps[size];

            try
            {
                // A leading byte of 10 is the PCX signature, so those bytes go to PcxDecoder along
                // with the foreground and background colors. Any other data goes to
                // SKBitmap.Decode, which handles the usual compressed image formats.
                if (data[0] == 10)
                {
                    skbitmap = new PcxDecoder(data, ForeColor, BackColor).GetBitmap();
                }
                else
                {
                    skbitmap = SkiaSharp.SKBitmap.Decode(data);
                }
            }
            catch
            {
                return null;
            }
        }
        else
        {
            return null;
        }

        return skbitmap;
    }

    /// <summary>
    /// Unpacks 1-bit rows into a bitmap. Each byte holds eight pixels with the most significant bit
    /// leftmost, and the record's third value gives the row width in bytes.
    /// </summary>
    internal SkiaSharp.SKBitmap RenderMonochrome(RecordParser record)
    {
        int pixelIndex;
        SkiaSharp.SKColor[] pixels;
        byte value = 0;
        int byteIndex = 0;
        // With no bytes there is nothing to draw, so the result is null.
        if (record.GetValues().Count == 0)
        {
            return null;
        }
        int byteCount = record.GetValues().Count;
        int cDLGraphicBoxWidthInBytes = record.GetThirdValue();
        // A width of zero or less, or wider than the available bytes, returns null; this also
        // keeps the height division on the next lines from dividing by zero.
        if (cDLGraphicBoxWidthInBytes <= 0 || cDLGraphicBoxWidthInBytes > byteCount)
        {
            return null;
        }
        // Example: 6 bytes with a width of 2 bytes give a bitmap 16 pixels wide and 6 / 2 = 3
        // rows. With 7 bytes the height still floors to 3, and the seventh byte is never read
        // because the pixel array is already full.
        int cDLGraphicBoxWidth = cDLGraphicBoxWidthInBytes * 8;
        int cDLGraphicBoxHeight = byteCount / cDLGraphicBoxWidthInBytes;
        // Each pass reads one byte and writes eight pixels: seven increments of pixelIndex happen
        // inside the body and the eighth in the loop header. The loop stops when either the bytes
        // or the pixel slots run out.
        for (pixelIndex = 0, value = 0, pixels = new SkiaSharp.SKColor[cDLGraphicBoxWidth * cDLGraphicBoxHeight]; byteIndex < byteCount && pixelIndex < pixels.Length; ++pixelIndex, ++byteIndex)
        {
            value = record.GetValues()[byteIndex];
            // A set bit becomes BackColor and a clear bit becomes ForeColor, so a byte of 0xF0
            // yields four BackColor pixels followed by four ForeColor pixels.
            pixels[pixelIndex] = (value & 128) == 128 ? BackColor : ForeColor;
            ++pixelIndex;
            pixels[pixelIndex] = (value & 64) == 64 ? BackColor : ForeColor;
            ++pixelIndex;
            pixels[pixelIndex] = (value & 32) == 32 ? BackColor : ForeColor;
            ++pixelIndex;
            pixels[pixelIndex] = (value & 16) == 16 ? BackColor : ForeColor;
            ++pixelIndex;
            pixels[pixelIndex] = (value & 8) == 8 ? BackColor : ForeColor;
            ++pixelIndex;
            pixels[pixelIndex] = (value & 4) == 4 ? BackColor : ForeColor;
            ++pixelIndex;
            pixels[pixelIndex] = (value & 2) == 2 ? BackColor : ForeColor;
            ++pixelIndex;
            pixels[pixelIndex] = (value & 1) == 1 ? BackColor : ForeColor;
        }
        // The pixel array is assigned through the Pixels property after the bitmap is created at
        // the computed size.
        return new SkiaSharp.SKBitmap(cDLGraphicBoxWidth, cDLGraphicBoxHeight, false) { Pixels = pixels };
    }

    /// <summary>
    /// Configures a BarcodeRenderer2 for a linear symbology chosen by the element's type string,
    /// renders it, and may stack a separately rendered text line under it. Returns null for blank
    /// data, when the drawer yields no image, or on any exception.
    /// </summary>
    private SkiaSharp.SKBitmap RenderBarcode(StringElement element)
    {
        SkiaSharp.SKBitmap barcodeBitmap = null;
        SkiaSharp.SKBitmap labelBitmap = default(SkiaSharp.SKBitmap);
        SkiaSharp.SKBitmap skbitmap = default(SkiaSharp.SKBitmap);

        // Null, empty or whitespace-only data returns null, so later code can index barcodeData[0]
        // safely.
        if (element.GetText() == null || string.IsNullOrWhiteSpace(element.GetText()))
        {
            return null;
        }

        SkiaSharp.SKColor barcodeColor = ForeColor;
        SkiaSharp.SKColor barcodeBackColor = BackColor;

        string barcodeData = element.GetText();
        string barcodeType;
        int drawToImage = 0;

        try
        {
            using (var drawer = new BarcodeRenderer2())
            {
                drawer.painter.Options = this.Typefaces;
                drawer.SetInverted(this.Antialias);
                drawer.SetForeground(barcodeBackColor);
                drawer.SetBackground(barcodeColor);
                drawer.SetTextColor(barcodeColor);
                drawer.SetLabelColor(barcodeColor);
                // The drawer works in inches. The narrow bar width in dots divided by Resolution
                // becomes the module spacing (2 dots at 203 ≈ 0.00985 inch), and the element
                // height becomes the bar height (100 dots at 203 ≈ 0.49 inch).
                drawer.SetSpacing(element.GetNarrowBarWidth() / (this.Resolution));

                drawer.SetBarWidth(element.GetHeight() / (this.Resolution));
                // Wide-to-narrow ratio taken from the element; several branches below replace it
                // when it comes out at 1 or less.
                drawer.SetBarRatio(element.GetWideBarWidth() / element.GetNarrowBarWidth());

                // Any human-readable flag other than 'N' switches compression on. That same flag
                // is read back as showTextUnderBarcode, which decides whether each branch renders
                // the text line itself.
                drawer.SetCompressed(element.GetHumanReadable() != 'N');

                bool showTextUnderBarcode = drawer.IsCompressed();

                barcodeType = element.GetBarcodeType();

                // Each branch compares barcodeType against StringTable entries, sets the
                // symbology, and normalises the data before SetTitleText. Only the first matching
                // branch runs, and an unmatched type leaves the drawer's defaults in place.
                if (barcodeType == StringTable.Get(1869670402) || barcodeType == StringTable.Get(1869648374) || barcodeType == StringTable.Get(1869648367))
                {
                    drawer.SetBarcodeType(BarcodeSymbology.Interleaved2of5);
                    drawer.SetGap(0);
                    if (drawer.GetBarRatio() <= 1)
                        drawer.SetBarRatio(3);

                    // Within this group, the first type string turns human-readable text off and
                    // the third turns on extended mode.
                    drawer.SetHumanReadable(barcodeType != StringTable.Get(1869670402));
                    drawer.SetExtendedMode(barcodeType == StringTable.Get(1869648367));
                    drawer.SetTitleText(barcodeData);
                    // For the text line, ComputeLayout must run first so
                    // drawer.barcode.renderedText is filled in; blank renderedText falls back to
                    // the title text. Compression is then turned off, the text is drawn with font
                    // '4' through RenderText, and drawToImage leaves a 3-dot gap above it. Later
                    // branches repeat this pattern.
                    if (showTextUnderBarcode)
                    {
                        drawer.ComputeLayout();
                        drawer.SetCompressed(false);
                        BinaryTextElement tempStr = new BinaryTextElement();
                        tempStr.SetFont('4');
                        tempStr.GetBytes().AddRange(System.Text.Encoding.UTF8.GetBytes(string.IsNullOrWhiteSpace(drawer.barcode.renderedText) ? drawer.GetTitleText() : drawer.barcode.renderedText));
                        labelBitmap = RenderText(tempStr);
                        drawToImage = 3;
                    }
                }
                else if (barcodeType == StringTable.Get(1869671418) || barcodeType == StringTable.Get(1869648352))
                {
                    drawer.SetBarcodeType(BarcodeSymbology.Code39);
                    drawer.SetGap(0);

                    // A ratio of 1 or less is replaced by 3 so wide and narrow elements differ.
                    if (drawer.GetBarRatio() <= 1)
                        drawer.SetBarRatio(3);

                    // Here only the second type string enables human-readable text; fixed width is
                    // on and embedded mode is off.
                    drawer.SetHumanReadable(barcodeType == StringTable.Get(1869648352));
                    drawer.SetFixedWidth(true);
                    drawer.SetEmbedded(false);
                    drawer.SetTitleText(barcodeData);

                    if (showTextUnderBarcode)
                    {
                        drawer.ComputeLayout();
                        drawer.SetCompressed(false);
                        BinaryTextElement tempStr = new BinaryTextElement();
                        tempStr.SetFont('4');
                        tempStr.GetBytes().AddRange(System.Text.Encoding.UTF8.GetBytes(string.IsNullOrWhiteSpace(drawer.barcode.renderedText) ? drawer.GetTitleText() : drawer.barcode.renderedText));
                        labelBitmap = RenderText(tempStr);
                        drawToImage = 3;
                    }
                }
                else if (barcodeType == StringTable.Get(1869671370))
                {
                    drawer.SetBarcodeType(BarcodeSymbology.Code93);
                    drawer.SetGap(0);
                    drawer.SetFixedWidth(true);
                    drawer.SetEmbedded(false);
                    drawer.SetExtendedMode(false);
                    drawer.SetTitleText(barcodeData);

                    if (showTextUnderBarcode)
                    {
                        drawer.ComputeLayout();
                        drawer.SetCompressed(false);
                        BinaryTextElement tempStr = new BinaryTextElement();
                        tempStr.SetFont('4');
                        tempStr.GetBytes().AddRange(System.Text.Encoding.UTF8.GetBytes(string.IsNullOrWhiteSpace(drawer.barcode.renderedText) ? drawer.GetTitleText() : drawer.barcode.renderedText));
                        labelBitmap = RenderText(tempStr);
                        drawToImage = 3;
                    }
                }
                else if (barcodeType == StringTable.Get(1869671217))
                {
                    drawer.SetBarcodeType(BarcodeSymbology.Codabar);
                    drawer.SetGap(0);

                    // Codabar uses a default ratio of 2 when the element's ratio is 1 or less.
                    if (drawer.GetBarRatio() <= 1)
                        drawer.SetBarRatio(2);

                    drawer.SetHumanReadable(false);

                    // A start character A–D picks the logo quadrant and a stop character A–D picks
                    // the watermark quadrant, so the drawer receives them separately from the
                    // digits.
                    if (barcodeData[0] == 'A')
                        drawer.SetLogo(Quadrant.First);
                    if (barcodeData[0] == 'B')
                        drawer.SetLogo(Quadrant.Second);
                    if (barcodeData[0] == 'C')
                        drawer.SetLogo(Quadrant.Third);
                    if (barcodeData[0] == 'D')
                        drawer.SetLogo(Quadrant.Fourth);
                    if (barcodeData[barcodeData.Length - 1] == 'A')
                        drawer.SetWatermark(Quadrant.First);
                    if (barcodeData[barcodeData.Length - 1] == 'B')
                        drawer.SetWatermark(Quadrant.Second);
                    if (barcodeData[barcodeData.Length - 1] == 'C')
                        drawer.SetWatermark(Quadrant.Third);
                    if (barcodeData[barcodeData.Length - 1] == 'D')
                        drawer.SetWatermark(Quadrant.Fourth);

                    // A non-digit first or last character is stripped from the title. For example,
                    // "A1234B" becomes "1234" with logo First and watermark Second. A
                    // one-character "A" gives Substring(1,-1), which throws, so the catch returns
                    // null.
                    int start = 0;
                    if (!char.IsDigit(barcodeData[0]))
                        start = 1;
                    int end = barcodeData.Length;
                    if (!Char.IsDigit(barcodeData[barcodeData.Length - 1]))
                        end -= 1;

                    drawer.SetTitleText(barcodeData.Substring(start, end - start));
                    if (showTextUnderBarcode)
                    {
                        drawer.ComputeLayout();
                        drawer.SetCompressed(false);
                        BinaryTextElement tempStr = new BinaryTextElement();
                        tempStr.SetFont('4');
                        tempStr.GetBytes().AddRange(System.Text.Encoding.UTF8.GetBytes(string.IsNullOrWhiteSpace(drawer.barcode.renderedText) ? drawer.GetTitleText() : drawer.barcode.renderedText));
                        labelBitmap = RenderText(tempStr);
                        drawToImage = 3;
                    }
                }
                else if (barcodeType == StringTable.Get(1869670410))
                {
                    drawer.SetBarcodeType(BarcodeSymbology.Sscc18);
                    drawer.SetGap(0);
                    // Data is left-padded with zeros or cut to exactly 19 characters; "12345"
                    // becomes fourteen zeros followed by "12345".
                    drawer.SetTitleText(barcodeData.Length < 19 ? barcodeData.PadLeft(19, '0') : barcodeData.Length > 19 ? barcodeData.Substring(0, 19) : barcodeData);
                    if (showTextUnderBarcode)
                    {
                        drawer.ComputeLayout();
                        drawer.SetCompressed(false);
                        BinaryTextElement tempStr = new BinaryTextElement();
                        tempStr.SetFont('4');
                        // The text line splits the 19 characters into groups of 2, 1, 7 and 9,
                        // followed by ConversionHelpers.ParseNumber of the whole title, all laid
                        // out by a StringTable format string.
                        tempStr.GetBytes().AddRange(System.Text.Encoding.UTF8.GetBytes(string.Format(StringTable.Get(1869648345), drawer.GetTitleText().Substring(0, 2), drawer.GetTitleText().Substring(2, 1), drawer.GetTitleText().Substring(3, 7), drawer.GetTitleText().Substring(10, 9), ConversionHelpers.ParseNumber(drawer.GetTitleText()))));
                        labelBitmap = RenderText(tempStr);
                        drawToImage = 3;
                    }
                }
                else if (barcodeType == StringTable.Get(1869669730) || barcodeType == StringTable.Get(1869648317) || barcodeType == StringTable.Get(1869648310) ||
                    barcodeType == StringTable.Get(1869648303))
                {
                    drawer.SetBarcodeType(BarcodeSymbology.Code128);
                    drawer.SetGap(0);
                    // The first type string selects code set 0. The others use their second
                    // character's code minus 64, so a second character of 'A', 'B' or 'C' gives 1,
                    // 2 or 3.
                    drawer.SetCodeSet((Code128CharSet)(barcodeType == StringTable.Get(1869669730) ? 0 : (byte)barcodeType[1] - 64));
                    // When the data matches the StringTable pattern, quoted escapes are rewritten.
                    // Example: "F1"ABC (quotes included) loses the opening quote, appends F and 1,
                    // then at the closing quote replaces them with 'Ĭ', giving ĬABC.
                    if (barcodeType != StringTable.Get(1869648303) && System.Text.RegularExpressions.Regex.IsMatch(barcodeData, StringTable.Get(1869648288)))
                    {
                        var rebuild = new System.Text.StringBuilder();
                        for (int j = 0; j < barcodeData.Length; j++)
                        {
                            if (barcodeData[j] == '"')
                            {
                                // A quote preceded by a backslash is kept as a literal quote; the
                                // backslash itself was already appended as an ordinary character.
                                if (j > 0 && barcodeData[j - 1] == '\\')
                                {
                                    rebuild.Append(barcodeData[j]);
                                }
                                else if (j > 1 && barcodeData[j - 2] == 'F' &&
                                    (barcodeData[j - 1] == '1' || barcodeData[j - 1] == '2' ||
                                     barcodeData[j - 1] == '3' || barcodeData[j - 1] == '4') &&
                                    (j == 2 || (j > 2 && barcodeData[j - 3] == '"')))
                                {
                                    // Two removals drop the F and digit that were appended on
                                    // earlier iterations, before the single replacement character
                                    // is added in their place.
                                    rebuild.Remove(rebuild.Length - 1, 1);
                                    rebuild.Remove(rebuild.Length - 1, 1);
                                    if (barcodeData[j - 1] == '1')
                                        rebuild.Append('Ĭ');
                                    if (barcodeData[j - 1] == '2')
                                        rebuild.Append('ĭ');
                                    if (barcodeData[j - 1] == '3')
                                        rebuild.Append('Į');
                                    if (barcodeData[j - 1] == '4')
                                        rebuild.Append('į');
                                }
                            }
                            else
                            {
                                rebuild.Append(barcodeData[j]);
                            }
                        }
                        drawer.SetTitleText(rebuild.ToString());
                    }
                    else
                    {
                        // Without escapes, the first and last characters are cut off.
                        // One-character data makes Substring(1,-1) throw, which the outer catch
                        // turns into null.
                        drawer.SetTitleText(barcodeData.Substring(1, barcodeData.Length - 2));
                    }

                    if (showTextUnderBarcode)
                    {
                        drawer.ComputeLayout();
                        drawer.SetCompressed(false);
                        BinaryTextElement tempStr = new BinaryTextElement();
                        tempStr.SetFont('4');
                        tempStr.GetBytes().AddRange(System.Text.Encoding.UTF8.GetBytes(string.IsNullOrWhiteSpace(drawer.barcode.renderedText) ? drawer.GetTitleText() : drawer.barcode.renderedText));
                        labelBitmap = RenderText(tempStr);
                        drawToImage = 3;
                    }
                }
                else if (barcodeType == StringTable.Get(1869648278))
                {
                    drawer.SetBarcodeType(BarcodeSymbology.DeutschePostBzl);
                    drawer.SetGap(0);
                    drawer.SetTitleText(barcodeData);
                    if (showTextUnderBarcode)
                    {
                        drawer.ComputeLayout();
                        drawer.SetCompressed(false);
                        BinaryTextElement tempStr = new BinaryTextElement();
                        // The postal symbologies draw their text line with font '3' instead of
                        // '4'.
                        tempStr.SetFont('3');
                        tempStr.GetBytes().AddRange(System.Text.Encoding.UTF8.GetBytes(string.IsNullOrWhiteSpace(drawer.barcode.renderedText) ? drawer.GetTitleText() : drawer.barcode.renderedText));
                        labelBitmap = RenderText(tempStr);
                        drawToImage = 3;
                    }
                }
                else if (barcodeType == StringTable.Get(1869648271))
                {
                    drawer.SetBarcodeType(BarcodeSymbology.DeutschePostLeitcode);
                    drawer.SetGap(0);
                    // The ratio is forced to 3 here regardless of the element's wide bar width.
                    drawer.SetBarRatio(3);
                    drawer.SetHumanReadable(true);
                    // Data is padded with zeros or cut to 13 characters; the text line groups them
                    // 5, 3, 3 and 2 and adds ParseNumber of the whole title.
                    drawer.SetTitleText(barcodeData.Length < 13 ? barcodeData.PadLeft(13, '0') : barcodeData.Length > 13 ? barcodeData.Substring(0, 13) : barcodeData);
                    if (showTextUnderBarcode)
                    {
                        drawer.ComputeLayout();
                        drawer.SetCompressed(false);
                        BinaryTextElement tempStr = new BinaryTextElement();
                        tempStr.SetFont('3');
                        tempStr.GetBytes().AddRange(System.Text.Encoding.UTF8.GetBytes(string.Format(StringTable.Get(1869648256), drawer.GetTitleText().Substring(0, 5), drawer.GetTitleText().Substring(5, 3), drawer.GetTitleText().Substring(8, 3), drawer.GetTitleText().Substring(11, 2), ConversionHelpers.ParseNumber(drawer.GetTitleText()))));
                        labelBitmap = RenderText(tempStr);
                        drawToImage = 3;
                    }
                }
                else if (barcodeType == StringTable.Get(1869648234) || barcodeType == StringTable.Get(1869648220) || barcodeType == StringTable.Get(1869648214))
                {
                    drawer.SetBarcodeType(BarcodeSymbology.Ean8);
                    // The type string chooses between no add-on, a two-digit add-on and a
                    // five-digit add-on.
                    drawer.SetErrorLevel(barcodeType == StringTable.Get(1869648234) ? EncodingKind.None : barcodeType == StringTable.Get(1869648220) ? EncodingKind.TwoDigit : EncodingKind.FiveDigit);
                    drawer.SetGap(0);
                    drawer.SetHumanReadable(true);
                    // Content height is the bar height plus five narrow modules; for example 0.49
                    // + 5 × 0.00985 ≈ 0.54 inch.
                    drawer.SetContentHeight(drawer.GetBarWidth() + 5 * drawer.GetSpacing());
                    if (showTextUnderBarcode)
                    {
                        // For EAN and UPC the drawer prints the digits itself, with a typeface
                        // loaded into Typefaces on first use. The text scale is 9 × spacing /
                        // 0.013, so a spacing of 0.013 inch gives 9 and 0.00985 gives about 6.8;
                        // line spacing and height are 2 dots.
                        string fontName = StringTable.Get(1869648200);
                        if (!this.Typefaces.Contains(fontName))
                            this.Typefaces.AddFromBytes(fontName, FontPages.GetPageBytes(fontName));

                        drawer.SetTypeface(this.Typefaces.Get(fontName));
                        drawer.SetTextScale(9f * (float)drawer.GetSpacing() / 0.013f);
                        double lineSpacing = 2d / Resolution;
                        drawer.SetHeight(lineSpacing);
                        drawer.SetLineSpacing(lineSpacing);
                    }

                    // The first 7 characters form the symbol, padded with zeros if shorter. For
                    // add-on types, characters from index 8 onward become the add-on, so
                    // "1234567012" encodes "1234567" with add-on "12".
                    drawer.SetTitleText(barcodeData.Length < 7 ? barcodeData.PadLeft(7, '0') : barcodeData.Length > 7 ? barcodeData.Substring(0, 7) : barcodeData);
                    if (barcodeType != StringTable.Get(1869648234) && barcodeData.Length > 8)
                        drawer.SetData(barcodeData.Substring(8));
                }
                else if (barcodeType == StringTable.Get(1869648191) || barcodeType == StringTable.Get(1869648177) || barcodeType == StringTable.Get(1869648171))
                {
                    drawer.SetBarcodeType(BarcodeSymbology.Ean13);
                    drawer.SetErrorLevel(barcodeType == StringTable.Get(1869648191) ? EncodingKind.None : barcodeType == StringTable.Get(1869648177) ? EncodingKind.TwoDigit : EncodingKind.FiveDigit);
                    drawer.SetHumanReadable(true);
                    drawer.SetContentHeight(drawer.GetBarWidth() + 5 * drawer.GetSpacing());
                    drawer.SetGap(0);

                    if (showTextUnderBarcode)
                    {
                        // With text shown, EAN-13 and UPC widen the gap to seven narrow modules,
                        // replacing the zero set just above.
                        drawer.SetGap(drawer.GetSpacing() * 7);
                        string fontName = StringTable.Get(1869648200);
                        if (!this.Typefaces.Contains(fontName))
                            this.Typefaces.AddFromBytes(fontName, FontPages.GetPageBytes(fontName));

                        drawer.SetTypeface(this.Typefaces.Get(fontName));
                        drawer.SetTextScale(9f * (float)drawer.GetSpacing() / 0.013f);
                        double lineSpacing = 2d / Resolution;
                        drawer.SetHeight(lineSpacing);
                        drawer.SetLineSpacing(lineSpacing);
                    }

                    // EAN-13 uses the first 12 characters, and the add-on is taken from index 13
                    // when the data is longer than 13.
                    drawer.SetTitleText(barcodeData.Length < 12 ? barcodeData.PadLeft(12, '0') : barcodeData.Length > 12 ? barcodeData.Substring(0, 12) : barcodeData);
                    if (barcodeType != StringTable.Get(1869648191) && barcodeData.Length > 13)
                        drawer.SetData(barcodeData.Substring(13));
                }
                else if (barcodeType == StringTable.Get(1869671177) || barcodeType == StringTable.Get(1869671225))
                {
                    drawer.SetBarcodeType(BarcodeSymbology.Postnet);
                    drawer.SetGap(0);
                    // The postal codes ignore the element's narrow bar width and use 3 dots, a
                    // ratio of 2.5, and fixed inch values for spacing and bar width.
                    drawer.SetSpacing(3 / Resolution);
                    drawer.SetBarRatio(2.5);

                    drawer.SetHumanReadable(true);

                    drawer.SetExtendedMode(false);
                    drawer.SetCompressed(false);
                    drawer.SetPostnetSpacing(0.125);

                    drawer.SetPostnetBarWidth(0.05);

                    // Only characters present in a StringTable character set survive, in their
                    // original order; see FilterCharacters.
                    drawer.SetTitleText(FilterCharacters(barcodeData, StringTable.Get(1869648157)));
                }
                else if (barcodeType == StringTable.Get(1869648142))
                {
                    drawer.SetBarcodeType(BarcodeSymbology.Planet);
                    drawer.SetGap(0);
                    drawer.SetSpacing(3 / Resolution);
                    drawer.SetBarRatio(2.5);

                    drawer.SetHumanReadable(true);

                    drawer.SetExtendedMode(false);
                    drawer.SetCompressed(false);

                    drawer.SetPlanetSpacing(0.125);

                    drawer.SetPlanetBarWidth(0.05);

                    drawer.SetTitleText(FilterCharacters(barcodeData, StringTable.Get(1869648157)));
                }
                else if (barcodeType == StringTable.Get(1869648135))
                {
                    drawer.SetBarcodeType(BarcodeSymbology.UccEan128);
                    drawer.SetGap(0);
                    drawer.SetTitleText(barcodeData.Replace('\x06', 'È'));

                    if (showTextUnderBarcode)
                    {
                        drawer.ComputeLayout();
                        drawer.SetCompressed(false);
                        BinaryTextElement tempStr = new BinaryTextElement();
                        tempStr.SetFont('4');
                        tempStr.GetBytes().AddRange(System.Text.Encoding.UTF8.GetBytes(string.IsNullOrWhiteSpace(drawer.barcode.renderedText) ? drawer.GetTitleText() : drawer.barcode.renderedText));
                        labelBitmap = RenderText(tempStr);
                        drawToImage = 3;
                    }
                }
                else if (barcodeType == StringTable.Get(1869648120) || barcodeType == StringTable.Get(1869648114) || barcodeType == StringTable.Get(1869648100))
                {
                    drawer.SetBarcodeType(BarcodeSymbology.UpcA);
                    drawer.SetErrorLevel(barcodeType == StringTable.Get(1869648120) ? EncodingKind.None : barcodeType == StringTable.Get(1869648114) ? EncodingKind.TwoDigit : EncodingKind.FiveDigit);
                    drawer.SetHumanReadable(true);
                    drawer.SetContentHeight(drawer.GetBarWidth() + 5 * drawer.GetSpacing());
                    drawer.SetGap(0);

                    if (showTextUnderBarcode)
                    {
                        drawer.SetGap(drawer.GetSpacing() * 7);
                        string fontName = StringTable.Get(1869648200);
                        if (!this.Typefaces.Contains(fontName))
                            this.Typefaces.AddFromBytes(fontName, FontPages.GetPageBytes(fontName));

                        drawer.SetTypeface(this.Typefaces.Get(fontName));
                        drawer.SetTextScale(9f * (float)drawer.GetSpacing() / 0.013f);
                        double lineSpacing = 2d / Resolution;
                        drawer.SetHeight(lineSpacing);
                        drawer.SetLineSpacing(lineSpacing);
                    }

                    // UPC-A keeps 11 characters with the add-on from index 12; UPC-E below keeps 6
                    // with the add-on from index 7.
                    drawer.SetTitleText(barcodeData.Length < 11 ? barcodeData.PadLeft(11, '0') : barcodeData.Length > 11 ? barcodeData.Substring(0, 11) : barcodeData);
                    if (barcodeType != StringTable.Get(1869648120) && barcodeData.Length > 12)
                        drawer.SetData(barcodeData.Substring(12));

                }
                else if (barcodeType == StringTable.Get(1869648094) || barcodeType == StringTable.Get(1869648080) || barcodeType == StringTable.Get(1869648074))
                {
                    drawer.SetBarcodeType(BarcodeSymbology.UpcE);
                    drawer.SetErrorLevel(barcodeType == StringTable.Get(1869648094) ? EncodingKind.None : barcodeType == StringTable.Get(1869648080) ? EncodingKind.TwoDigit : EncodingKind.FiveDigit);
                    drawer.SetHumanReadable(true);
                    drawer.SetContentHeight(drawer.GetBarWidth() + 5 * drawer.GetSpacing());
                    drawer.SetGap(0);

                    if (showTextUnderBarcode)
                    {
                        drawer.SetGap(drawer.GetSpacing() * 7);
                        string fontName = StringTable.Get(1869648200);
                        if (!this.Typefaces.Contains(fontName))
                            this.Typefaces.AddFromBytes(fontName, FontPages.GetPageBytes(fontName));

                        drawer.SetTypeface(this.Typefaces.Get(fontName));
                        drawer.SetTextScale(9f * (float)drawer.GetSpacing() / 0.013f);
                        double lineSpacing = 2d / Resolution;
                        drawer.SetHeight(lineSpacing);
                        drawer.SetLineSpacing(lineSpacing);
                    }

                    drawer.SetTitleText(barcodeData.Length < 6 ? barcodeData.PadLeft(6, '0') : barcodeData.Length > 6 ? barcodeData.Substring(0, 6) : barcodeData);
                    if (barcodeType != StringTable.Get(1869648094) && barcodeData.Length > 7)
                        drawer.SetData(barcodeData.Substring(7));
                }
                else if (barcodeType == StringTable.Get(1869648060))
                {
                    drawer.SetBarcodeType(BarcodeSymbology.Itf14);
                    // ITF-14 uses 4-dot modules, a ratio of 3, centred text of 0.1 inch and a gap
                    // of 0.3 − 0.1 = 0.2 inch.
                    drawer.SetSpacing(4 / Resolution);
                    drawer.SetBarRatio(3);
                    drawer.SetTextAlignment(LineStyle.Center);
                    drawer.SetTextSize(0.1);

                    drawer.SetGap(0.3 - drawer.GetTextSize());

                    drawer.SetTitleText(barcodeData);

                    if (showTextUnderBarcode)
                    {
                        string fontName = StringTable.Get(1869671410);
                        if (!this.Typefaces.Contains(fontName))
                            this.Typefaces.AddFromBytes(fontName, FontPages.GetPageBytes(fontName));

                        drawer.SetTypeface(this.Typefaces.Get(fontName));
                        // ITF-14 text uses its own typeface at a fixed scale of 16 rather than the
                        // spacing-based scale used by EAN and UPC.
                        drawer.SetTextScale(16);
                        drawer.SetLineSpacing(2 / Resolution);
                    }
                }
                else if (barcodeType == StringTable.Get(1869671209) || barcodeType == StringTable.Get(1869671201))
                {
                    drawer.SetBarcodeType(BarcodeSymbology.Msi);
                    // The first MSI type string selects a Mod10 check digit; the other selects
                    // none.
                    drawer.SetTextPosition(barcodeType == StringTable.Get(1869671209) ? CheckAlgorithm.Mod10 : CheckAlgorithm.None);
                    if (drawer.GetBarRatio() <= 1)
                        drawer.SetBarRatio(3);

                    drawer.SetGap(0);
                    drawer.SetHumanReadable(true);
                    drawer.SetExtendedMode(false);
                    drawer.SetTitleText(barcodeData);

                    if (showTextUnderBarcode)
                    {
                        drawer.ComputeLayout();
                        drawer.SetCompressed(false);
                        BinaryTextElement tempStr = new BinaryTextElement();
                        tempStr.SetFont('4');
                        tempStr.GetBytes().AddRange(System.Text.Encoding.UTF8.GetBytes(string.IsNullOrWhiteSpace(drawer.barcode.renderedText) ? drawer.GetTitleText() : drawer.barcode.renderedText));
                        labelBitmap = RenderText(tempStr);
                        drawToImage = 3;
                    }
                }
                else if (barcodeType == StringTable.Get(1869648053) || barcodeType == StringTable.Get(1869648047) || barcodeType == StringTable.Get(1869648032) || barcodeType == StringTable.Get(1869648025))
                {
                    if (barcodeType == StringTable.Get(1869648053))
                    {
                        drawer.SetBarcodeType(BarcodeSymbology.Rss14);
                        // The RSS bar heights are fixed multiples of the module: 33 for RSS-14
                        // (about 0.325 inch at 0.00985) and 13 for the other three.
                        drawer.SetBarWidth(33 * drawer.GetSpacing());
                    }
                    else if (barcodeType == StringTable.Get(1869648047))
                    {
                        drawer.SetBarcodeType(BarcodeSymbology.RssLimited);
                        drawer.SetBarWidth(13 * drawer.GetSpacing());
                    }
                    else if (barcodeType == StringTable.Get(1869648032))
                    {
                        drawer.SetBarcodeType(BarcodeSymbology.Rss14Stacked);
                        drawer.SetBarWidth(13 * drawer.GetSpacing());
                    }
                    else if (barcodeType == StringTable.Get(1869648025))
                    {
                        drawer.SetBarcodeType(BarcodeSymbology.Rss14Truncated);
                        drawer.SetBarWidth(13 * drawer.GetSpacing());
                    }

                    if (drawer.GetBarRatio() <= 1)
                        drawer.SetBarRatio(2);

                    drawer.SetGap(0);

                    drawer.SetTitleText(barcodeData);

                    if (showTextUnderBarcode)
                    {
                        drawer.ComputeLayout();
                        drawer.SetCompressed(false);
                        BinaryTextElement tempStr = new BinaryTextElement();
                        tempStr.SetFont('4');
                        tempStr.GetBytes().AddRange(System.Text.Encoding.UTF8.GetBytes(string.IsNullOrWhiteSpace(drawer.barcode.renderedText) ? drawer.GetTitleText() : drawer.barcode.renderedText));
                        labelBitmap = RenderText(tempStr);
                        drawToImage = 3;
                    }
                }

                float lblResolution = this.Resolution;
                // Rotation is given to the drawer only when no separate text image exists;
                // otherwise the combined image is rotated afterwards so the text turns with the
                // bars.
                if (labelBitmap == null)
                {
                    drawer.SetRotation((Orientation)element.GetRotation());
                }

                // The drawer's images are scaled relative to 96 per inch, so at 203 dpi the factor
                // is about 2.115.
                barcodeBitmap = drawer.GetImage(lblResolution / 96);

                if (barcodeBitmap == null)
                {
                    return null;
                }
                else
                {
                    if (labelBitmap != null)
                    {
                        // The composite is as wide as the wider part and tall enough for the bars,
                        // a 3-dot gap and the text, with both parts aligned to the left edge.
                        var completeImage = new SkiaSharp.SKBitmap(
                            System.Math.Max(barcodeBitmap.Width, labelBitmap.Width),
                            barcodeBitmap.Height + labelBitmap.Height + drawToImage, false);

                        completeImage.Erase(SkiaSharp.SKColors.Transparent);
                        using (var canvas = new SkiaSharp.SKCanvas(completeImage))
                        {
                            canvas.DrawBitmap(barcodeBitmap, new SkiaSharp.SKPoint(0, 0));
                            canvas.DrawBitmap(labelBitmap, new SkiaSharp.SKPoint(0, barcodeBitmap.Height + drawToImage));
                        }

                        // Both source bitmaps are disposed once they have been copied into the
                        // composite.
                        barcodeBitmap.Dispose();
                        labelBitmap.Dispose();

                        // Rotation codes 1, 2 and 3 mean 90°, 180° and 270°. The anchor moves back
                        // by the rotated size so the image extends away from the original point;
                        // for example, an X of 400 with a rotated width of 120 becomes 280.
                        if (element.GetRotation() == 1)
                        {
                            skbitmap = BitmapPrinterCodec.RotateBitmap(ref completeImage, 90);
                            completeImage.Dispose();
                            element.SetX(element.GetX() - skbitmap.Width);

                            return skbitmap;
                        }
                        else if (element.GetRotation() == 2)
                        {
                            skbitmap = BitmapPrinterCodec.RotateBitmap(ref completeImage, 180);
                            completeImage.Dispose();
                            element.SetX(element.GetX() - skbitmap.Width);
                            element.SetY(element.GetY() - skbitmap.Height);

                            return skbitmap;
                        }
                        else if (element.GetRotation() == 3)
                        {
                            skbitmap = BitmapPrinterCodec.RotateBitmap(ref completeImage, 270);
                            completeImage.Dispose();
                            element.SetY(element.GetY() - skbitmap.Height);

                            return skbitmap;
                        }
                        else
                        {
                            return completeImage;
                        }
                    }
                    else
                    {
                        // When the drawer rotated the image itself, the same offsets apply: X
                        // moves for 90° and 180°, and Y moves for 180° and 270°.
                        if (drawer.GetRotation() == Orientation.Rotate90 || drawer.GetRotation() == Orientation.Rotate180)
                            element.SetX(element.GetX() - barcodeBitmap.Width);

                        if (drawer.GetRotation() == Orientation.Rotate270 || drawer.GetRotation() == Orientation.Rotate180)
                            element.SetY(element.GetY() - barcodeBitmap.Height);

                        return barcodeBitmap;
                    }
                }
            }
        }
        catch (System.Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Builds a two-dimensional code from the element's payload and tags, adjusting the element's
    /// first and second values for rotation. Returns null for an empty payload, an unknown outcome
    /// from the drawer, or any exception.
    /// </summary>
    private SkiaSharp.SKBitmap RenderCode(CodeElement element)
    {
        SkiaSharp.SKBitmap barcodeBitmap = null;
        try
        {
            if (element.GetPayload() == null || element.GetPayload().Count == 0)
            {
                return null;
            }

            string barcodeType;
            // The payload bytes are decoded with InputEncoding, code page 850 by default, into the
            // data string.
            string chunk = InputEncoding.GetString(element.GetPayload().ToArray());

            barcodeBitmap = default(SkiaSharp.SKBitmap);

            using (var drawer = new BarcodeRenderer2())
            {
                drawer.painter.Options = this.Typefaces;
                drawer.SetInverted(this.Antialias);
                drawer.SetForeground(BackColor);
                drawer.SetBackground(ForeColor);
                drawer.SetTextColor(ForeColor);
                drawer.SetLabelColor(ForeColor);

                barcodeType = element.GetLabel();

                if (barcodeType == StringTable.Get(1869671297))
                {
                    #region Aztec
                    drawer.SetBarcodeType(BarcodeSymbology.AztecCode);
                    drawer.SetGap(0);

                    // The module size in dots defaults to 3 and can be overridden by a 'd' tag; it
                    // becomes a margin of lblResolution / Resolution inches, for example 3 / 203 ≈
                    // 0.0148.
                    float lblResolution = 3f;
                    foreach (string item in element.GetTags())
                    {
                        if (item[0] == 'd')
                        {
                            lblResolution = NumberParser.ParseFloat(item, lblResolution);
                        }
                        else if (item[0] == 'e')
                        {
                            // An 'e' tag below 100 sets a module count directly; higher values are
                            // mapped to symbol sizes as below.
                            int width = NumberParser.ParseInt(item, 23);
                            if (width < 100)
                                drawer.SetModuleCount(width);
                            else if (width <= 104)
                                drawer.SetEncoding((SquareSymbolSize)(2 * (width - 100) - 1));
                            else if (width <= 232)
                            {
                                // Values from 200 up: 203 gives 3 and doubles to 6, while 210
                                // gives 10 and maps to 9 + 10 − 5 = 14.
                                int errCorLev = width - 200;
                                if (errCorLev < 5)
                                    errCorLev = errCorLev * 2;
                                else
                                    errCorLev = 9 + errCorLev - 5;

                                drawer.SetEncoding((SquareSymbolSize)errCorLev);
                            }
                            else if (width == 300)
                                drawer.SetBorderWidth(255);
                        }
                        else if (item[0] == 'r')
                        {
                            // An 'r' tag switches to ForeColor on InvertedColor for a reversed
                            // symbol.
                            drawer.SetForeground(ForeColor);
                            drawer.SetBackground(InvertedColor);
                        }
                    }

                    drawer.SetMargin(1f / Resolution * lblResolution);

                    if (drawer.GetBorderWidth() >= 0 && drawer.GetBorderWidth() <= 255)
                    {
                        // When the border width is within 0–255, the first three characters of the
                        // data are parsed as a number (shorter data is left-padded with zeros).
                        // The default is 1, values outside 1–255 become 1, and the result is
                        // stored as the border width.
                        int menu = NumberParser.ParseInt(chunk.Length >= 3 ? chunk.Substring(0, 3) : chunk.PadLeft(3, '0'), 1);
                        if (menu < 1 || menu > 255)
                            menu = 1;

                        drawer.SetBorderWidth(menu);
                    }
                    else
                    {
                        // Otherwise the decoded data becomes the title text.
                        drawer.SetTitleText(chunk);
                    }
                    #endregion
                }
                else if (barcodeType == StringTable.Get(1869671273))
                {
                    #region DataMatrix
                    drawer.SetBarcodeType(BarcodeSymbology.DataMatrix);
                    // The 'c' and 'r' tags give the symbol's column and row counts, 'h' gives the
                    // module size in dots, and 'v' reverses the colors.
                    int c = 0;
                    int r = 0;
                    int w = 0;

                    foreach (string item in element.GetTags())
                    {
                        if (item[0] == 'c')
                        {
                            c = NumberParser.ParseInt(item, 0);
                        }
                        else if (item[0] == 'r')
                        {
                            r = NumberParser.ParseInt(item, 0);
                        }
                        else if (item[0] == 'h')
                        {
                            w = NumberParser.ParseInt(item, 0);
                        }
                        else if (item[0] == 'v')
                        {
                            drawer.SetForeground(ForeColor);
                            drawer.SetBackground(InvertedColor);
                        }
                    }

                    if (c > 0 && r > 0)
                    {
                        try
                        {
                            // The size is looked up by name, built from the row and column counts
                            // with a StringTable format. A combination with no matching enum
                            // member throws inside the try and is ignored, leaving automatic
                            // sizing.
                            drawer.SetDataMatrixSize((DataMatrixSize)Enum.Parse(typeof(DataMatrixSize), string.Format(StringTable.Get(1869648018), r, c)));
                        }
                        catch
                        {

                        }
                    }
                    // A module size outside 1–40 dots becomes 5. It is used as the minimum height
                    // in inches and as the quiet-zone padding; for example 5 / 203 ≈ 0.0246 inch.
                    if (w < 1 || w > 40)
                        w = 5;

                    drawer.SetMinimumHeight(w / Resolution);
                    drawer.SetGap(0);
                    drawer.SetPadding(new Margins(drawer.GetMinimumHeight()));
                    drawer.SetTitleText(chunk);
                    #endregion
                }
                else if (barcodeType == StringTable.Get(1869671201))
                {
                    #region Maxicode
                    drawer.SetBarcodeType(BarcodeSymbology.MaxiCode);
                    drawer.SetGap(0);
                    drawer.SetCompressed(false);
                    drawer.SetSecure(true);

                    int mode = 0;
                    int errorLevel = 0;
                    int structuredCarrierMessagePartNo = 0;
                    // An 'm' tag sets the mode. The first other tag that parses to a nonzero value
                    // sets errorLevel, and every later one overwrites
                    // structuredCarrierMessagePartNo.
                    foreach (string item in element.GetTags())
                    {
                        if (item[0] == 'm')
                        {
                            mode = NumberParser.ParseInt(item, 0);
                        }
                        else if (errorLevel == 0)
                        {
                            errorLevel = NumberParser.ParseInt(item, 0);
                        }
                        else
                        {
                            structuredCarrierMessagePartNo = NumberParser.ParseInt(item, 0);
                        }
                    }

                    // The data is split on commas. Modes 2 and 3, and automatic mode detection,
                    // read items[2], so fewer than three fields throw and the method returns null.
                    string[] items = chunk.Split(',');
                    if (mode == 0)
                    {
                        // Without an 'm' tag, the mode is chosen by matching the third field
                        // against a StringTable pattern: a match gives mode 2, otherwise mode 3.
                        mode = System.Text.RegularExpressions.Regex.IsMatch(items[2], StringTable.Get(1869664680)) ? 2 : 3;
                    }

                    if (mode == 2 || mode == 3)
                    {
                        drawer.SetCaptionStyle(mode == 2 ? MaxiCodeMode.Mode2 : MaxiCodeMode.Mode3);

                        string zipCode = items[0];
                        string country = items[1];
                        string service = items[2];
                        // A tracking number is taken from the fourth field only when there are at
                        // least five fields.
                        string trackNo = (items.Length >= 5) ? items[3] : string.Empty;

                        string gsOne = StringTable.Get(1869648001);
                        int gsOnePos = chunk.IndexOf(gsOne);

                        // The leading fields are rebuilt in the order service plus trackNo,
                        // country, zipCode, joined by the separator string and followed by the
                        // rest of the data. The offset skips the field lengths plus one character
                        // per separator consumed, and never goes past the end of the data.
                        if (gsOnePos < 0)
                        {
                            chunk = service + trackNo + StringTable.Get(1869647988) + country + StringTable.Get(1869647988) + zipCode + StringTable.Get(1869647988) + chunk.Substring(Math.Min(chunk.Length, service.Length + trackNo.Length + country.Length + zipCode.Length + (items.Length >= 5 ? 4 : 3)));
                        }
                        else
                        {
                            // When the StringTable marker occurs, the five characters after it
                            // stay immediately after the marker, followed by the reordered fields
                            // and then the remaining data. Fewer than five following characters
                            // make Substring throw, so the method returns null.
                            string post = chunk.Substring(gsOnePos + gsOne.Length, 5);
                            string rest = chunk.Substring(gsOnePos + gsOne.Length + post.Length);
                            chunk = gsOne + post + service + trackNo + StringTable.Get(1869647988) + country + StringTable.Get(1869647988) + zipCode + StringTable.Get(1869647988) + rest;
                        }

                        // Every occurrence of another StringTable string is removed from the
                        // rebuilt data.
                        chunk = chunk.Replace(StringTable.Get(1869647980), string.Empty);
                    }
                    else if (mode == 4)
                    {
                        drawer.SetCaptionStyle(MaxiCodeMode.Mode4);
                    }
                    else if (mode == 6)
                    {
                        drawer.SetCaptionStyle(MaxiCodeMode.Mode6);
                    }

                    // The two structured values are applied only when both are positive.
                    if (structuredCarrierMessagePartNo > 0 && errorLevel > 0)
                    {
                        drawer.SetColumns(structuredCarrierMessagePartNo);
                        drawer.SetSegmentCount(errorLevel);
                    }

                    drawer.SetTitleText(chunk);
                    #endregion
                }
                else if (barcodeType == StringTable.Get(1869671169))
                {
                    #region QRCode
                    drawer.SetBarcodeType(BarcodeSymbology.QRCode);
                    drawer.SetGap(0);
                    drawer.SetCompressed(false);
                    // QR module size in dots defaults to 3, can be set by an 's' tag, and becomes
                    // a padding scale of lblResolution / Resolution.
                    float lblResolution = 3;
                    foreach (string item in element.GetTags())
                    {
                        if (item[0] == 's')
                        {
                            lblResolution = NumberParser.ParseFloat(item, lblResolution);
                        }
                        else if (item[0] == 'e' && item.Length == 2 && (item[1] == 'L' || item[1] == 'M' || item[1] == 'Q' || item[1] == 'H'))
                        {
                            // An 'e' tag must be exactly two characters with L, M, Q or H as the
                            // second to set the error correction level; any other 'e' tag is
                            // ignored.
                            drawer.SetAlignment(item[1] == 'L' ? QrErrorCorrectionLevel.Low : item[1] == 'M' ? QrErrorCorrectionLevel.Medium : item[1] == 'Q' ? QrErrorCorrectionLevel.Quartile : QrErrorCorrectionLevel.High);
                        }
                        else if (item[0] == 'r')
                        {
                            drawer.SetForeground(ForeColor);
                            drawer.SetBackground(InvertedColor);
                        }
                    }

                    drawer.SetPaddingScale(1f / Resolution * lblResolution);
                    drawer.SetTitleText(chunk);
                    #endregion
                }
                else if (barcodeType == StringTable.Get(1869671177))
                {
                    #region PDF417
                    drawer.SetBarcodeType(BarcodeSymbology.Pdf417);
                    drawer.SetGap(0);
                    drawer.SetCompressed(false);
                    int secLevel = 0, colCount = 0, rowLimit = 0;
                    int moduleHeight = 0, rowHeight = 0;
                    int maxWidth = 0, maxHeight = 0;
                    int narrowingMode = 1;
                    int fitMode = 1;
                    foreach (string item in element.GetTags())
                    {
                        if (item[0] == 's')
                        {
                            // The security level is mapped to an enum member by a formatted name;
                            // a value with no matching member throws, and the outer catch returns
                            // null.
                            secLevel = NumberParser.ParseInt(item, 0);
                            drawer.SetMaskPattern((ErrorCorrectionLevel)Enum.Parse(typeof(ErrorCorrectionLevel), string.Format(StringTable.Get(1869647972), secLevel)));
                        }
                        else if (item[0] == 'c')
                        {
                            colCount = NumberParser.ParseInt(item, 0);
                            // A column count of 0 selects automatic columns; any other value
                            // selects manual.
                            drawer.SetEncodingMode((ResourceKind)((colCount) == 0 ? ResourceKind.Auto : ResourceKind.Manual));
                        }
                        else if (item[0] == 'x')
                        {
                            moduleHeight = NumberParser.ParseInt(item, 1);
                            // An 'x' tag gives the module width in dots, for example 2 / 203 ≈
                            // 0.00985 inch. A 'y' tag's row height is divided by that module width
                            // to form the bar ratio.
                            drawer.SetSpacing(moduleHeight / (double)Resolution);
                        }
                        else if (item[0] == 'y')
                        {
                            rowHeight = NumberParser.ParseInt(item, 1);
                            drawer.SetBarRatio(rowHeight / (double)moduleHeight);
                        }
                        else if (item[0] == 'r')
                        {
                            NumberParser.ParseInt(item, 0);
                        }
                        else if (item[0] == 'l')
                        {
                            rowLimit = NumberParser.ParseInt(item, 0);
                        }
                        else if (item[0] == 't')
                        {
                            narrowingMode = NumberParser.ParseInt(item, 0);
                            // A 't' value of 1 turns on SetUpperCase; any other value turns it
                            // off.
                            drawer.SetUpperCase(narrowingMode == 1);
                        }
                        else if (item[0] == 'o')
                        {
                            // The 'o' tag value is cast straight to Orientation, and the rotation
                            // offsets below are based on it.
                            drawer.SetRotation((Orientation)NumberParser.ParseInt(item, 0));
                        }
                        else if (item[0] == 'f')
                        {
                            fitMode = NumberParser.ParseInt(item, 0);
                        }
                        else if (maxWidth == 0)
                        {
                            maxWidth = NumberParser.ParseInt(item, 0);
                            drawer.SetWidth(maxWidth / (double)Resolution);
                        }
                        else if (maxHeight == 0)
                        {
                            maxHeight = NumberParser.ParseInt(item, 0);
                            drawer.SetTotalHeight(maxHeight / (double)Resolution);
                        }
                    }
                    drawer.SetTitleText(chunk);

                    // With both limits set, every row count from the 'l' limit (or 30) down to 1
                    // is laid out. The ones whose bounds in inches times Resolution fit within the
                    // dot limits are kept.
                    if (maxWidth > 0 && maxHeight > 0)
                    {
                        Dictionary<int, Complex> sizes = new Dictionary<int, Complex>();
                        int maxRows = rowLimit > 0 ? rowLimit : 30;
                        try
                        {
                            for (int i = maxRows; i > 0; i--)
                            {
                                drawer.SetVersion(i);

                                drawer.ComputeLayout();
                                Complex extends = drawer.barcode.GetBounds().GetCombinedBounds();

                                if (extends.GetReal() * Resolution <= maxWidth && extends.GetImaginary() * Resolution <= maxHeight)
                                    sizes.Add(i, extends);
                            }
                        }
                        catch (Exception)
                        {

                        }

                        int finalRows = 0;
                        if (sizes.Count > 0)
                        {
                            // The kept size whose width-to-height ratio is closest to 3 wins; for
                            // example 2.0 × 0.6 inch gives 3.33, a distance of 0.33. Distance
                            // starts at 10, so no candidate means finalRows stays 0.
                            double wantedRatio = 3;
                            double distance = 10, temp;
                            foreach (KeyValuePair<int, Complex> item in sizes)
                            {
                                temp = Math.Abs(item.Value.GetReal() / item.Value.GetImaginary() - wantedRatio);
                                if (temp < distance)
                                {
                                    distance = temp;
                                    finalRows = item.Key;
                                }
                            }
                        }
                        drawer.SetVersion(finalRows);

                        // A fit mode of 1 turns off auto sizing, so the chosen row count is kept.
                        if (fitMode == 1)
                            drawer.SetAutoSize(false);
                    }
                    #endregion
                }

                // Above 305 dpi, MaxiCode renders at the nearest lower multiple of 96: 600 becomes
                // 576 and 406 becomes 384. Lower resolutions are used unchanged.
                float labelResolution = (((drawer.GetBarcodeType() == BarcodeSymbology.MaxiCode) && (Resolution > 305)) ? (96 * (float)Math.Truncate(Resolution / (float)96)) : Resolution);
                barcodeBitmap = drawer.GetImage(labelResolution / 96);

                if (barcodeBitmap == null)
                {
                    return null;
                }
                else
                {
                    if (drawer.GetBarcodeType() == BarcodeSymbology.MaxiCode)
                    {
                        // MaxiCode is shifted right and down by one millimetre in dots:
                        // labelResolution × 0.03937 gives about 7.99 dots at 203 dpi.
                        element.SetFirstValue(element.GetFirstValue() + (labelResolution * 0.0393700787f));
                        element.SetSecondValue(element.GetSecondValue() + (labelResolution * 0.0393700787f));
                    }

                    // As with linear barcodes, the first value moves back by the width for 90° and
                    // 180°, and the second by the height for 180° and 270°.
                    if (drawer.GetRotation() == Orientation.Rotate90 || drawer.GetRotation() == Orientation.Rotate180)
                        element.SetFirstValue(element.GetFirstValue() - barcodeBitmap.Width);

                    if (drawer.GetRotation() == Orientation.Rotate270 || drawer.GetRotation() == Orientation.Rotate180)
                        element.SetSecondValue(element.GetSecondValue() - barcodeBitmap.Height);

                    return barcodeBitmap;
                }
            }
        }
        catch (System.Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Draws text bytes with a font page typeface, scaled by the element's multipliers and then
    /// rotated. The element's X/Y is adjusted to match the rotated size.
    /// </summary>
    private SkiaSharp.SKBitmap RenderText(BinaryTextElement element)
    {
        using (SkiaSharp.SKPaint paint = new SkiaSharp.SKPaint())
        {
            // In mode 'R' the text uses InvertedColor over a ForeColor background; otherwise
            // ForeColor text is drawn on a transparent background.
            if (element.GetMode() == 'R')
            {
                paint.Color = InvertedColor;
            }
            else
            {
                paint.Color = ForeColor;
            }

            paint.IsAntialias = Antialias;
            paint.TextEncoding = SkiaSharp.SKTextEncoding.Utf8;

            byte[] fontStyleByte = null;
            // The font name is the element's font character as a string, so font '4' looks up "4".
            var aux = element.GetFont().ToString();
            bool useTypeFace = false;
            string fontNameWithStyle = aux;

            SkiaSharp.SKBitmap skbitmap = null;

            fontStyleByte = Assets.FontData.ContainsKey(fontNameWithStyle) ? Assets.FontData[fontNameWithStyle] : null;

            // Names present in Assets.FontData are not drawn by this method; it returns null for
            // them.
            if (fontStyleByte != null)
            {
                return null;
            }

            paint.Typeface = GetTypeface(fontNameWithStyle);
            useTypeFace = true;

            var msg = element.GetBytes();

            float horMult = 1;
            float verMult = 1;
            // The font page's first size value becomes the text size, and the element's
            // multipliers are applied later through canvas scaling.
            var fontSize = FontPages.GetPageSize(fontNameWithStyle);
            if (useTypeFace)
            {
                horMult = (float)element.GetHorizontalMultiplier();
                verMult = (float)element.GetVerticalMultiplier();
                paint.TextSize = fontSize.Item1;
            }
            string data = TextEncoding.GetString(msg.ToArray());

            if (ReplaceNonAscii && useTypeFace)
            {
                StringBuilder replaced = new StringBuilder();
                for (int i = 0; i < data.Length; i++)
                {
                    // The cast to byte keeps the character's low 8 bits, so 'é' (0xE9) becomes 'X'
                    // while ordinary letters, digits and spaces pass through.
                    replaced.Append((byte)data[i] < 127 ? data[i] : 'X');
                }
                data = replaced.ToString();
            }

            SkiaSharp.SKRect rc = SkiaSharp.SKRect.Empty;
            rc = TextUtils.MeasureTextBounds(data, paint);

            // The bitmap size is the measured text bounds times the multipliers; bounds of 40×12
            // with multipliers 2 and 3 give an 80×36 bitmap.
            float width = (float)(rc.Width * horMult);
            float height = (float)(rc.Height * verMult);
            skbitmap = new SkiaSharp.SKBitmap(NumericExtensions.ToPositiveInt(width), NumericExtensions.ToPositiveInt(height), false);
            using (var canvas = new SkiaSharp.SKCanvas(skbitmap))
            {
                if (element.GetMode() == 'R')
                {
                    canvas.Clear(ForeColor);
                }
                else
                {
                    canvas.Clear(SkiaSharp.SKColors.Transparent);
                }

                // Scaling the canvas lets the text be drawn in unscaled coordinates while filling
                // the enlarged bitmap.
                canvas.Scale(horMult, verMult);

                // The width of the leading spaces is measured separately and added to the x
                // offset, so those spaces still push the text right.
                int leftSpace = data.Length - data.TrimStart(new char[] { ' ' }).Length;
                float horSpace = (leftSpace > 0) ? (float)TextUtils.MeasureTextBounds(data.Substring(0, leftSpace), paint).Width : 0;

                // Offsetting by the negative left and top of the bounds places the top-left of the
                // measured glyph box at the bitmap origin.
                canvas.DrawText(data, -rc.Left + horSpace, -rc.Top, paint);
            }

            if (skbitmap != null && element.GetRotation() > 0)
            {
                // Rotation 1 means 90°, 2 means 180°, and any other positive value means 270°. The
                // unrotated bitmap is disposed after the rotated copy is made.
                var ret = BitmapPrinterCodec.RotateBitmap(ref skbitmap, element.GetRotation() == 1 ? 90 : (element.GetRotation() == 2 ? 180 : 270));
                skbitmap.Dispose();
                // X moves back by the rotated width for 90° and 180°, and Y moves back by the
                // rotated height for 270° and 180°, keeping the anchor fixed.
                if (element.GetRotation() == 1 || element.GetRotation() == 2)
                    element.SetX(element.GetX() - ret.Width);

                if (element.GetRotation() == 3 || element.GetRotation() == 2)
                    element.SetY(element.GetY() - ret.Height);

                return ret;
            }

            return skbitmap;
        }
    }

    /// <summary>
    /// Returns the cached typeface for a name, loading it from FontPages.LoadPageBytes into
    /// Typefaces the first time that name is used.
    /// </summary>
    private SkiaSharp.SKTypeface GetTypeface(string fontName)
    {
        if (!Typefaces.Contains(fontName))
        {
            Typefaces.AddFromBytes(fontName, FontPages.LoadPageBytes(fontName));
        }

        return Typefaces.Get(fontName);
    }

    /// <summary>
    /// Keeps only the characters of data that occur in codes, in their original order; with codes
    /// "0123456789", "12-34 5" would become "12345".
    /// </summary>
    private string FilterCharacters(string data, string codes)
    {
        StringBuilder tmp = new StringBuilder();
        for (int i = 0, max = data.Length; i < max; i++)
            if (codes.IndexOf(data[i]) >= 0) tmp.Append(data[i]);
        return tmp.ToString();
    }
}
