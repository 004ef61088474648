/*
 * Lays out and paints a barcode symbol and its human-readable texts onto a SkiaSharp canvas. It
 * works in inches and turns them into pixels with a dots-per-inch factor, defaultDPIndex.
 * CalculateLayoutSize predicts the pixel size a symbol will need from its module bounds, padding,
 * a side margin (secondaryBarWidth) on the left and right, the text margins and the measured
 * texts. DrawSymbol repeats the same text measurements and offsets while painting, so the two must
 * change together. DrawSymbol stores the symbol in m_doc and moves the canvas past the padding and
 * any leading text. It then paints the modules, rings, bearer bars, indicators, logo and cross,
 * and finally places the trailing texts; the text helpers share the caller's SKPaint and read
 * m_doc.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// An instance keeps two pieces of state: Options, which each wrapped-text layout receives as its
/// font source, and m_doc, which DrawSymbol overwrites on every call and which the drawing helpers
/// read instead of taking the symbol as a parameter.
/// </summary>
internal sealed class SymbolRenderer
{
    /// <summary>
    /// Handed to each TextLayout as its Fonts in MeasureTextLayout and DrawText, so it has to be
    /// assigned before wrapped text is measured or aligned text is drawn.
    /// </summary>
    internal TypefaceCache Options;

    /// <summary>
    /// The symbol currently being drawn, assigned at the start of DrawSymbol. GetMaxiCodeHexModule,
    /// SkiaDrawSwissCross and the human-readable text helpers read it, while CalculateLayoutSize
    /// neither reads nor sets it.
    /// </summary>
    private BarcodeRenderer m_doc;

    
    /// <summary>
    /// Measures in a 96-pixels-per-inch space and converts back to inches. The wrap width is
    /// multiplied by 96 before MeasureTextLayout, and both sides of the result are divided by 96.
    /// Example: a 2 in limit becomes 192 px, and a 192 x 40 px result comes back as 2 x 0.4167 in.
    /// A maxWith of zero or less stays zero after scaling, which selects the unwrapped single-line
    /// measurement.
    /// </summary>
    internal SkiaSharp.SKSize MeasureTextInches(string theText, SkiaSharp.SKTypeface tf, float fontSize, bool antialias, float maxWith)  
    {
        SkiaSharp.SKSize sz = MeasureTextLayout(theText, tf, fontSize, antialias, maxWith * 96);

        sz.Width /= 96;
        sz.Height /= 96;

        return sz;
    }

    /// <summary>
    /// Returns a size in pixels of the 96-per-inch space. With a positive maxWith the text is
    /// wrapped by a TextLayout, and the width returned is maxWith itself rather than the widest
    /// line, while the height comes from the layout. Without a positive maxWith, the width is the
    /// bounds width of the whole string, and the height is one line of ascent plus descent, however
    /// many line breaks the text holds.
    /// </summary>
    internal SkiaSharp.SKSize MeasureTextLayout(string theText, SkiaSharp.SKTypeface tf, float fontSize, bool antialias, float maxWith) 
    {
        SkiaSharp.SKSize s;
        using (SkiaSharp.SKPaint paint = new SkiaSharp.SKPaint())
        {
            // fontSize is in points: dividing by 72 gives inches and multiplying by 96 gives
            // pixels. For example, 9 pt becomes 0.125 in and then a 12 px text size, and 12 pt
            // becomes 16 px.
            paint.TextSize = ConvertPointToInches(fontSize) * 96;
            paint.IsAntialias = antialias;
            paint.Color = SkiaSharp.SKColors.Black;
            paint.Typeface = tf;

            if (maxWith > 0)
            {
                using (TextLayout jt = new TextLayout())
                {
                    jt.Fonts = Options;
                    jt.GetRuns().Add(new TextRun(theText, false, false, false, false));
                    // Line gap and margins use the same proportions DrawText gives its layout:
                    // 0.225 of the text size between lines, with the font's ascent above and its
                    // descent below. This keeps measured and drawn heights in the same ratio to
                    // the text size.
                    jt.SetLineGap(paint.TextSize * 0.225f);
                    jt.SetTopMargin(Math.Abs(paint.FontMetrics.Ascent));
                    jt.SetBottomMargin(Math.Abs(paint.FontMetrics.Descent));

                    int countOfLines = 0;
                    float textHeight = jt.Measure(paint, maxWith, out countOfLines);

                    s = new SkiaSharp.SKSize((float)maxWith, (float)textHeight);
                }
            }
            else
            {
                // The unwrapped branch measures the glyph bounds of the string, which can be
                // narrower than its advance. The height ignores those bounds and always uses
                // ascent plus descent, so every text of the same font gets the same height.
                paint.SubpixelText = true;
                SkiaSharp.SKRect m = new SkiaSharp.SKRect();
                paint.MeasureText(theText, ref m);
                s = new SkiaSharp.SKSize((float)m.Width, Math.Abs(paint.FontMetrics.Ascent) + Math.Abs(paint.FontMetrics.Descent));
            }
        }
        
        return s;
    }

    /// <summary>
    /// Converts points to inches at 72 points per inch, so 18 pt gives 0.25 in. The ISBT 128
    /// drawing also uses it to compute the scale of its rotated text.
    /// </summary>
    private float ConvertPointToInches(float pointSize)
    {
        float num = pointSize + 0;
        return (float)(num / 72);
    }


    /// <summary>
    /// Returns the pixel size the symbol needs at defaultDPIndex dots per inch, with the real part
    /// as width and the imaginary part as height. It returns a zero Complex when cmd is null or has
    /// no module items. Every inch length is multiplied by defaultDPIndex before it is added, and
    /// text sizes are measured in inches and scaled the same way. The additions mirror the offsets
    /// DrawSymbol applies, so any change to text placement must be made in both methods.
    /// </summary>
    public Complex CalculateLayoutSize(BarcodeRenderer cmd, float defaultDPIndex, SkiaSharp.SKSize customSize)
    {
        Complex rsz = default(Complex);

        if (cmd != null && cmd.GetBounds().GetItems().Count > 0)
        {
            // Combined module bounds. The real part is used as width and the imaginary part as
            // height, in inches, which is what the later ToInches additions require.
            Complex cmdSize = cmd.GetBounds().GetCombinedBounds();

            //calculate scale
            float scale = 1;
            // A custom size replaces the symbol size outright. scale is only the vertical ratio
            // and is used later for the extended-barcode height. Example: a custom height of 1 in
            // over a 0.5 in symbol gives scale 2.
            if (customSize != SkiaSharp.SKSize.Empty)
            {
                float ImgScaleY = customSize.Height / (float)cmdSize.GetImaginary();

                scale = ImgScaleY;
                cmdSize.SetReal(customSize.Width);
                cmdSize.SetImaginary(customSize.Height);
            }


            // Width adds secondaryBarWidth on both sides plus the left and right padding converted
            // from the document unit. Example at 203 dpi, with padding already in inches: a 1.5 in
            // symbol, a 0.1 in side margin and 0.05 in padding per side give (1.5 + 0.2 + 0.1) x
            // 203 = 365.4 px. Height starts with the symbol height plus the top and bottom
            // padding; text heights are added below.
            rsz.SetReal(rsz.GetReal() + (cmdSize.GetReal() + (cmd.secondaryBarWidth * 2d) + LengthConverter.ToInches(cmd.GetUnit(), cmd.GetPadding().GetLeft() + cmd.GetPadding().GetRight())) * defaultDPIndex);
            rsz.SetImaginary(rsz.GetImaginary() + (cmdSize.GetImaginary() + LengthConverter.ToInches(cmd.GetUnit(), cmd.GetPadding().GetTop() + cmd.GetPadding().GetBottom())) * defaultDPIndex);

            SkiaSharp.SKSize textMaxWidth = SkiaSharp.SKSize.Empty;
            // Text may wrap within the symbol width, in inches as MeasureTextInches takes it. When
            // text is allowed over the quiet zones, one extra quiet-zone width is added, which
            // matches the limit DrawSymbol uses.
            textMaxWidth.Width = (float)cmdSize.GetReal();
            if (cmd.GetFlipHorizontal())
            {
                textMaxWidth.Width += (float)cmd.secondaryBarWidth;
            }

            SkiaSharp.SKSize topTextSize = SkiaSharp.SKSize.Empty;
            SkiaSharp.SKSize bottomTextSize = SkiaSharp.SKSize.Empty;

            // The GetText text is measured with the caption font and is placed according to
            // GetCodePosition. Its inch size is turned into pixels here, whereas DrawSymbol keeps
            // the same measurement in inches.
            if (cmd.GetText() != null && cmd.GetText().Length > 0)
            {
                topTextSize = MeasureTextInches(cmd.GetText(), cmd.GetCaptionFont(), cmd.GetCaptionFontSize(), cmd.GetAntiAliasing(), textMaxWidth.Width);
                
                topTextSize.Height *= defaultDPIndex;
                topTextSize.Width *= defaultDPIndex;

            }

            // The code text is the caption when the caption has non-blank content, otherwise
            // renderedText, so a caption made only of spaces falls back to renderedText. It is
            // measured only when GetDisplayCode is true and the chosen text is non-empty.
            string ht = (cmd.GetCaption() != null && cmd.GetCaption().Trim() != string.Empty ? cmd.GetCaption() : cmd.renderedText);
            if (cmd.GetDisplayCode() && ht != null && ht.Length > 0)
            {
                bottomTextSize = MeasureTextInches(ht, cmd.GetFont(), cmd.GetFontSize(), cmd.GetAntiAliasing(), textMaxWidth.Width);

                bottomTextSize.Height *= defaultDPIndex;
                bottomTextSize.Width *= defaultDPIndex;
            }


            float barcodeHeight = 0;

            // Picks the single height that goes before the bars, that is, for a position whose
            // name starts with the string from StringTable.Get(1869676298). With only the GetText
            // text, its height counts if the code position has that prefix. With only the code
            // text, its height counts if the text position has it. When both texts exist, the text
            // position alone decides: the code text's height if it has the prefix, otherwise the
            // GetText height. With neither text, the added height is zero.
            if (topTextSize != SkiaSharp.SKSize.Empty && bottomTextSize == SkiaSharp.SKSize.Empty)
            {
                if (cmd.GetCodePosition().ToString().StartsWith(StringTable.Get(1869676298)))
                {
                    barcodeHeight += topTextSize.Height;
                }
            }
            else if (topTextSize == SkiaSharp.SKSize.Empty && bottomTextSize != SkiaSharp.SKSize.Empty)
            {
                if (cmd.GetTextPosition().ToString().StartsWith(StringTable.Get(1869676298)))
                {
                    barcodeHeight += bottomTextSize.Height;
                }
            }
            else if (cmd.GetTextPosition().ToString().StartsWith(StringTable.Get(1869676298)))
            {
                barcodeHeight += bottomTextSize.Height;
            }
            else
            {
                barcodeHeight += topTextSize.Height;
            }

            rsz.SetImaginary(rsz.GetImaginary() + barcodeHeight);

            //extra space for HumanReadableMargin
            if (barcodeHeight > 0)
            {
                // The text margin is added only when some text sits before the bars. This matches
                // the extra shift DrawSymbol adds to measuredBarcodeHeight.
                rsz.SetImaginary(rsz.GetImaginary() + (float)LengthConverter.ToInches(cmd.GetUnit(), cmd.GetTextMargin()) * defaultDPIndex);
            }


            // Texts whose position starts with the string from StringTable.Get(1869676286) are
            // drawn after the bars. If either text is placed that way, one top-margin gap is
            // reserved, which is the same gap DrawSymbol adds to moveToPoint.Y.
            if ((topTextSize != SkiaSharp.SKSize.Empty && cmd.GetCodePosition().ToString().StartsWith(StringTable.Get(1869676286))) || (bottomTextSize != SkiaSharp.SKSize.Empty && cmd.GetTextPosition().ToString().StartsWith(StringTable.Get(1869676286))))
            {
                //extra space for TopAndBottomMargin
                rsz.SetImaginary(rsz.GetImaginary() + (float)LengthConverter.ToInches(cmd.GetUnit(), cmd.GetTopMargin()) * defaultDPIndex);
            }

            //let's get the more height between top text and bottom text (if any)
            barcodeHeight = 0;
            // The space after the bars is the larger of the two trailing text heights, not their
            // sum, because DrawSymbol draws both trailing texts at the same y.
            if (topTextSize != SkiaSharp.SKSize.Empty && cmd.GetCodePosition().ToString().StartsWith(StringTable.Get(1869676286)))
            {
                barcodeHeight = topTextSize.Height;
            }
            if (bottomTextSize != SkiaSharp.SKSize.Empty && cmd.GetTextPosition().ToString().StartsWith(StringTable.Get(1869676286)))
            {
                // For a symbol with alternate text, automatic text placement and no caption, the
                // trailing space comes from how far the extended part reaches past the text
                // margin, not from the measured text height. Example at 203 dpi with scale 1: a
                // 0.5 in bar height plus a 0.15 in digit height gives 131.95 px, and a 0.6 in text
                // margin gives 121.8 px. The difference of 10.15 px is used, or the top text
                // height if that is larger.
                if (cmd.GetAutoTextPosition() && cmd.hasAltText && (cmd.GetCaption() == null || cmd.GetCaption().Trim() == string.Empty))//extended barcode
                {
                    double extCodeHeight = (LengthConverter.ToInches(cmd.GetUnit(), cmd.GetBarHeight()) * scale + MeasureTextInches(StringTable.Get(1869670410), cmd.GetFont(), cmd.GetFontSize(), cmd.GetAntiAliasing(), 0f).Height) * defaultDPIndex;
                    double mainCodeHeight = LengthConverter.ToInches(cmd.GetUnit(), cmd.GetTextMargin()) * scale * defaultDPIndex;
                    if (extCodeHeight > mainCodeHeight)//only get height difference if extCodeHeight is greater than mainCodeHeight
                    {
                        if (barcodeHeight > 0) //use the maximum height between top text and bottom text size (which is the ext code size)
                        {
                            barcodeHeight = (float)Math.Max(barcodeHeight, (float)(extCodeHeight - mainCodeHeight));
                        }
                        else
                        {
                            barcodeHeight += (float)(extCodeHeight - mainCodeHeight);
                        }
                    }
                }
                else
                {
                    // Otherwise the trailing code text height competes with the top text height,
                    // because both share one trailing line.
                    barcodeHeight = (float)Math.Max(barcodeHeight, bottomTextSize.Height);
                }

            }
            rsz.SetImaginary(rsz.GetImaginary() + barcodeHeight);
        }

        // Stays zero when cmd is null or has no items, because rsz is only built inside the
        // guarded block.
        return rsz;
    }


    /// <summary>
    /// Paints one symbol whose origin is p (in inches) plus padding, in pixels at defaultDPIndex
    /// dots per inch. The order matters. Leading texts are drawn first; then the canvas is shifted
    /// by the side margin and by their height, and scaled to customSize for the below-barcode logo,
    /// the modules and the MaxiCode rings. It is unscaled before the borders, marks and trailing
    /// texts. The translations are not undone, and the shared paint is reconfigured many times, so
    /// each stage sets the paint properties it needs.
    /// </summary>
    public void DrawSymbol(BarcodeRenderer cmd, SkiaSharp.SKCanvas g, SkiaSharp.SKPoint p, SkiaSharp.SKSize customSize, float defaultDPIndex)
    {
        // Stored for the helpers before the guard, so a null cmd, or one without items, draws
        // nothing but still replaces m_doc.
        m_doc = cmd;
        if (m_doc != null && m_doc.GetBounds().GetItems().Count > 0 && g != null)
        {
            //cmd size
            Complex cmdSize = m_doc.GetBounds().GetCombinedBounds();

            //calculate scale
            float ImgScaleX = 1;
            float ImgScaleY = 1;
            // Separate horizontal and vertical ratios stretch the module drawing to customSize,
            // and cmdSize then holds customSize so all later placement measures against the
            // requested size. Example: a 2 x 0.5 in symbol with a custom size of 3 x 1 in gives
            // ratios of 1.5 and 2.
            if (customSize != SkiaSharp.SKSize.Empty)
            {
                ImgScaleX = customSize.Width / (float)cmdSize.GetReal();
                ImgScaleY = customSize.Height / (float)cmdSize.GetImaginary();
                cmdSize.SetReal(customSize.Width);
                cmdSize.SetImaginary(customSize.Height);
            }

            //text max width
            SkiaSharp.SKSize textMaxWidth = SkiaSharp.SKSize.Empty;
            textMaxWidth.Width = (float)cmdSize.GetReal();

            //let's adjust width -> barcodes doesn't include left/right quiet zones, so we need to add them to the max width available
            if (m_doc.GetFlipHorizontal())
            {
                textMaxWidth.Width += (float)m_doc.secondaryBarWidth;
            }

            
            //measure texts
            SkiaSharp.SKSize topTextSize = SkiaSharp.SKSize.Empty;
            SkiaSharp.SKSize bottomTextSize = SkiaSharp.SKSize.Empty;
            using (SkiaSharp.SKPaint paint = new SkiaSharp.SKPaint())
            {
                // Sizes stay in inches here, because DrawText and the translations convert with
                // ToPixels themselves. They are only tested for emptiness and used as offsets.
                if (m_doc.GetText() != null && m_doc.GetText().Length > 0)
                {
                    topTextSize = MeasureTextInches(m_doc.GetText(), m_doc.GetCaptionFont(), m_doc.GetCaptionFontSize(), m_doc.GetAntiAliasing(), textMaxWidth.Width);
                }

                string ht = (m_doc.GetCaption() != null && m_doc.GetCaption().Trim() != string.Empty ? m_doc.GetCaption() : m_doc.renderedText);
                if (m_doc.GetDisplayCode() && ht != null && ht.Length > 0)
                {
                    bottomTextSize = MeasureTextInches(ht, m_doc.GetFont(), m_doc.GetFontSize(), m_doc.GetAntiAliasing(), textMaxWidth.Width);
                }


                //offset by margins
                SkiaSharp.SKPoint centerOffSet = p;
                // Padding is added in inches to the caller's point before a single conversion to
                // pixels. This first translation is the origin for the leading texts.
                centerOffSet.X += (float)LengthConverter.ToInches(m_doc.GetUnit(), m_doc.GetPadding().GetLeft());
                centerOffSet.Y += (float)LengthConverter.ToInches(m_doc.GetUnit(), m_doc.GetPadding().GetTop());

                g.Translate(
                    (float)LengthConverter.ToPixels(centerOffSet.X, defaultDPIndex), 
                    (float)LengthConverter.ToPixels(centerOffSet.Y, defaultDPIndex));


                //move to -> barcodes doesn't include left/right quiet zones, so we need to move the draw-area to the right
                float moveToX = 0;
                SkiaSharp.SKPoint moveToPoint = SkiaSharp.SKPoint.Empty;
                // Without a horizontal flip, leading texts start after the left side margin
                // through moveToPoint.X. With a flip they start at the outer edge, and moveToX
                // passes one side margin as extra width to DrawText.
                if (!(m_doc.GetFlipHorizontal()))
                {
                    moveToPoint.X += (float)m_doc.secondaryBarWidth;
                }
                else
                {
                    moveToX = (float)m_doc.secondaryBarWidth;
                }

                // Texts whose position starts with the string from StringTable.Get(1869676298) are
                // drawn now, before the bars move down, so they fill the space reserved before the
                // bars. The GetText text uses the border color, takes custom flags 3 and 4 as
                // underline and strikethrough, and is drawn without clipping.
                if (topTextSize != SkiaSharp.SKSize.Empty)
                {
                    if ((m_doc.GetCodePosition().ToString().StartsWith(StringTable.Get(1869676298))))
                    {
                        DrawText(m_doc.GetText(), g, paint, m_doc.GetCaptionFont(), m_doc.GetBorderColor(), m_doc.GetCaptionFontSize(), m_doc.GetAntiAliasing(), m_doc.GetCodePosition(), defaultDPIndex, textMaxWidth, moveToPoint, moveToX, false, m_doc.GetCustomFlag3(), m_doc.GetCustomFlag4());
                    } 
                }

                if (bottomTextSize != SkiaSharp.SKSize.Empty)
                {
                    if ((m_doc.GetTextPosition().ToString().StartsWith(StringTable.Get(1869676298))))
                    {
                        // ISBT 128 symbols and symbols with alternate text use their own placement
                        // routines. Any other code text goes through DrawText with clipping to the
                        // text width.
                        if (m_doc.GetSymbology() == BarcodeSymbology.Isbt128 || m_doc.GetSymbology() == BarcodeSymbology.Isbt128DataMatrix)
                        {
                            Draw_ISBT128_DonationIdentificationNumberText(g, paint, moveToPoint, textMaxWidth, moveToX, new SkiaSharp.SKSize((float)cmdSize.GetReal(), (float)cmdSize.GetImaginary()), defaultDPIndex);
                        }
                        else if (m_doc.hasAltText)
                        {
                            DrawExtHumanReadableTextAbove(g, paint, new SkiaSharp.SKSize((float)cmdSize.GetReal(), (float)cmdSize.GetImaginary()), ImgScaleX, ImgScaleY, defaultDPIndex);
                        }
                        else
                        {
                            DrawText(ht, g, paint, m_doc.GetFont(), m_doc.GetTextColor(), m_doc.GetFontSize(), m_doc.GetAntiAliasing(), m_doc.GetTextPosition(), defaultDPIndex, textMaxWidth, moveToPoint, moveToX, true, m_doc.GetCustomFlag1(), m_doc.GetCustomFlag2());
                        }

                    }
                }

                // Recomputes the leading height with the same rules as CalculateLayoutSize, but in
                // inches. The bars then start directly after the leading text.
                float extraTextMarginY = 0;
                if (topTextSize != SkiaSharp.SKSize.Empty && bottomTextSize == SkiaSharp.SKSize.Empty)
                {
                    if ((m_doc.GetCodePosition().ToString().StartsWith(StringTable.Get(1869676298))))
                    {
                        extraTextMarginY += topTextSize.Height;
                    }
                }
                else if (topTextSize == SkiaSharp.SKSize.Empty && bottomTextSize != SkiaSharp.SKSize.Empty)
                {
                    if ((m_doc.GetTextPosition().ToString().StartsWith(StringTable.Get(1869676298))))
                    {
                        extraTextMarginY += bottomTextSize.Height;
                    } 
                }
                else
                {
                    if ((m_doc.GetTextPosition().ToString().StartsWith(StringTable.Get(1869676298))))
                    {
                        extraTextMarginY += bottomTextSize.Height;
                    }
                    else
                    {
                        extraTextMarginY += topTextSize.Height;
                    }
                }

                //extra space for HumanReadableMargin
                float xMove = (float)m_doc.secondaryBarWidth;
                float measuredBarcodeHeight = extraTextMarginY;
                if (extraTextMarginY > 0)
                {
                    measuredBarcodeHeight += (float)LengthConverter.ToInches(m_doc.GetUnit(), m_doc.GetTextMargin());
                }

                g.Translate(
                    (float)LengthConverter.ToPixels(xMove, defaultDPIndex), 
                    (float)LengthConverter.ToPixels(measuredBarcodeHeight, defaultDPIndex)); 

                // Scaling affects only the below-barcode logo, the modules and the MaxiCode rings.
                // It is undone before the bearer bars, marks and texts, so those are not
                // stretched.
                if (customSize != SkiaSharp.SKSize.Empty)
                {
                    g.Scale(ImgScaleX, ImgScaleY);
                }

                //draw watermark
                if (!string.IsNullOrEmpty(cmd.GetLogoData()) && cmd.GetLogoPosition() == LogoPosition.BelowBarcode)
                {
                    // A logo placed below the barcode is painted before the modules, so the
                    // modules cover it.
                    SkiaProcessWatermarkImage(g, cmd, new SkiaSharp.SKSize((float)cmdSize.GetReal(), (float)cmdSize.GetImaginary()), defaultDPIndex);
                }

                //barcode image
                paint.IsAntialias = false;
                // These resets are needed because DrawText changed antialiasing and color on this
                // same paint. Modules are drawn filled, without antialiasing, in the bar color.
                paint.IsStroke = false;
                paint.Color = m_doc.GetBarColor();

                SkiaSharp.SKBitmap bmp = null;
                SkiaSharp.SKShader bmpShader = null;

                // A non-empty GetLogoFileName is decoded as Base64 image data and tiled as the
                // paint's shader. Everything drawn with this paint until the shader is removed
                // shows the image, which includes the modules, bearer bars and ITF-14 marks. Any
                // decoding error is rethrown to the caller.
                if (!string.IsNullOrEmpty(m_doc.GetLogoFileName()))
                {
                    try
                    {
                        //set original image as shader
                        bmp = SkiaSharp.SKBitmap.Decode(Convert.FromBase64String(m_doc.GetLogoFileName()));
                        bmpShader = SkiaSharp.SKShader.CreateBitmap(bmp, SkiaSharp.SKShaderTileMode.Repeat, SkiaSharp.SKShaderTileMode.Repeat);
                        paint.Shader = bmpShader;
                    }
                    catch (Exception ex)
                    {
                        throw (ex);
                    }
                }

                // Each module rectangle is converted from inches by multiplying its position and
                // size by defaultDPIndex directly. MaxiCode and DotCode draw only dark modules.
                // Every other symbology draws every item whatever IsDark returns; colored items
                // get a fill of their own color, and the rest use the shared paint.
                for (int i=0; i<m_doc.GetBounds().GetItems().Count;i++)
                {
                    ModuleRect cvm = m_doc.GetBounds().GetItems()[i];
                    SkiaSharp.SKRect reg = new SkiaSharp.SKRect();
                    reg.Left = (float)cvm.GetX() * defaultDPIndex;
                    reg.Top = (float)cvm.GetY() * defaultDPIndex;
                    reg.Right = reg.Left + (float)cvm.GetWidth() * defaultDPIndex;
                    reg.Bottom = reg.Top + (float)cvm.GetHeight() * defaultDPIndex;

                    if (m_doc.GetSymbology() == BarcodeSymbology.MaxiCode)
                    {
                        if (cvm.IsDark())
                        {
                            // The hexagon path is anchored at the module's top-left corner; its
                            // size comes from fixed dimensions, not from reg.
                            g.DrawPath(GetMaxiCodeHexModule(reg, defaultDPIndex), paint);
                        }
                    }
                    else if (m_doc.GetSymbology() == BarcodeSymbology.DotCode)
                    {
                        if (cvm.IsDark())
                        {
                            if (m_doc.GetDotCodeModuleShape() == 0)
                            {
                                // Shape 0 draws each dot as an oval inside the module rectangle;
                                // any other value fills the whole rectangle.
                                g.DrawOval(reg, paint);
                            }
                            else
                            {
                                g.DrawRect(reg, paint);
                            }
                        }
                    }
                    else
                    {
                        // Pharmacode2D items with a positive color and all JABCode items are
                        // filled with the item's own color, read as an ARGB value. The temporary
                        // paint is disposed as the using block ends, and continue then skips the
                        // shared-paint draw.
                        if (((m_doc.GetSymbology() == BarcodeSymbology.Pharmacode2D && cvm.GetColor() > 0) || m_doc.GetSymbology() == BarcodeSymbology.JABCode))
                        {
                            using (SkiaSharp.SKPaint fill = new SkiaSharp.SKPaint())
                            {
                                fill.Style = SkiaSharp.SKPaintStyle.Fill;
                                fill.Color = new SkiaSharp.SKColor(cvm.GetColor());
                                g.DrawRect(reg, fill);
                                continue;
                            }
                        }
                        g.DrawRect(reg, paint);
                    }

                }

                // MaxiCode's three centre rings are concentric circles around a point derived from
                // the hex grid. With the default sizes, HEX_DISS = 0.03464567 / 2 x sin 30°, which
                // is about 0.0086614 in. That gives rowHeight ≈ 0.0228346 in, ringX = 14.5 x
                // HEX_WIDTH ≈ 0.50236 in and ringY = 8.5 x HEX_HEIGHT + 8 x rowHeight ≈ 0.52402
                // in.
                if (m_doc.GetSymbology() == BarcodeSymbology.MaxiCode)
                {
                    float HEX_WIDTH = (float)0.03464567, HEX_HEIGHT = (float)0.040157482; //in Inches
                    float HEX_DISS = (HEX_WIDTH / 2) * (float)Math.Sin(Math.PI / 6);
                    // With a vertical flip, the sizes are replaced for 200/203 and 300/305 dpi
                    // only, and HEX_DISS is set directly rather than derived. Other resolutions
                    // keep the defaults.
                    if (m_doc.GetFlipVertical())
                    {
                        if (defaultDPIndex == 200 || defaultDPIndex == 203)
                        {
                            HEX_WIDTH = (float)0.03444882;
                            HEX_HEIGHT = (float)0.03937008;
                            HEX_DISS = (float)0.00984252;
                        }
                        else if (defaultDPIndex == 300 || defaultDPIndex == 305)
                        {
                            HEX_WIDTH = (float)0.032795276;
                            HEX_HEIGHT = (float)0.03937008;
                            HEX_DISS = (float)0.00984252;
                        }
                    }

                    float rowHeight = HEX_HEIGHT - (2 * HEX_DISS);

                    float ringY = (8.5f * HEX_HEIGHT) + (8 * rowHeight);
                    float ringX = (float)14.5 * HEX_WIDTH;

                    paint.IsStroke = true;
                    // The stroke width is twice the inward inflation applied to each oval. Because
                    // a stroke is centred on its path, shrinking each oval by half the stroke
                    // keeps its outer edge at the nominal diameter.
                    paint.StrokeWidth = (float)LengthConverter.ToPixels(0.026377953588962555, defaultDPIndex);

                    SkiaSharp.SKSize compRing2 = new SkiaSharp.SKSize(-(float)LengthConverter.ToPixels(0.013188976794481277, defaultDPIndex), -(float)LengthConverter.ToPixels(0.013188976794481277, defaultDPIndex));
                    SkiaSharp.SKPoint ringPoint = new SkiaSharp.SKPoint((float)LengthConverter.ToPixels(ringX - 0.1523622f, defaultDPIndex), (float)LengthConverter.ToPixels(ringY - 0.1523622f, defaultDPIndex));
                    // Each bounding box starts half its diameter before the centre and is one
                    // diameter wide, so the circles are concentric. Their diameters are about
                    // 0.3047, 0.1992 and 0.0929 in.
                    SkiaSharp.SKRect ellipse = new SkiaSharp.SKRect(ringPoint.X, ringPoint.Y, ringPoint.X + (float)LengthConverter.ToPixels(0.30472439527511597, defaultDPIndex), ringPoint.Y + (float)LengthConverter.ToPixels(0.30472439527511597, defaultDPIndex));

                    ellipse.Inflate(compRing2);
                    g.DrawOval(ellipse, paint);


                    ringPoint.X = (float)LengthConverter.ToPixels(ringX - 0.0996063f, defaultDPIndex);
                    ringPoint.Y = (float)LengthConverter.ToPixels(ringY - 0.0996063f, defaultDPIndex);

                    ellipse = new SkiaSharp.SKRect(ringPoint.X, ringPoint.Y, ringPoint.X + (float)LengthConverter.ToPixels(0.19921259582042694, defaultDPIndex), ringPoint.Y + (float)LengthConverter.ToPixels(0.19921259582042694, defaultDPIndex));
                    ellipse.Inflate(compRing2);
                    g.DrawOval(ellipse, paint);


                    ringPoint.X = (float)LengthConverter.ToPixels(ringX - 0.046456695f, defaultDPIndex);
                    ringPoint.Y = (float)LengthConverter.ToPixels(ringY - 0.046456695f, defaultDPIndex);

                    ellipse = new SkiaSharp.SKRect(ringPoint.X, ringPoint.Y, ringPoint.X + (float)LengthConverter.ToPixels(0.09291338920593262, defaultDPIndex), ringPoint.Y + (float)LengthConverter.ToPixels(0.09291338920593262, defaultDPIndex));
                    ellipse.Inflate(compRing2);
                    g.DrawOval(ellipse, paint);                
                }

                // Undoes the module scaling, so the following borders and marks are placed in
                // unscaled inches against cmdSize, which already equals customSize.
                if (customSize != SkiaSharp.SKSize.Empty)
                {
                    g.Scale(1 / ImgScaleX, 1 / ImgScaleY);
                }


                //draw border
                if (m_doc.hasBearerBars)
                {
                    // The border rectangle spans both side margins and is inset by half the
                    // stroke, because strokes are centred on their path. The bottom is placed so
                    // the stroke ends at the symbol height. Example: an 8 px stroke gives
                    // halfBorder 4, so a top edge at y 4 covers pixels 0 to 8.
                    double BORDER_WIDTH_IN = LengthConverter.ToInches(m_doc.GetUnit(), m_doc.GetBearerBarWidth());

                    paint.IsAntialias = false;
                    paint.IsStroke = true;
                    paint.StrokeWidth = (float)LengthConverter.ToPixels(BORDER_WIDTH_IN, defaultDPIndex); 

                    float halfBorder = paint.StrokeWidth / 2;

                    SkiaSharp.SKRect borderRect = new SkiaSharp.SKRect(
                        halfBorder - (float)LengthConverter.ToPixels((float)m_doc.secondaryBarWidth, defaultDPIndex),
                        halfBorder,
                        (float)LengthConverter.ToPixels((float)(cmdSize.GetReal() + m_doc.secondaryBarWidth), defaultDPIndex) - halfBorder,
                        (float)LengthConverter.ToPixels((float)(cmdSize.GetImaginary() - BORDER_WIDTH_IN), defaultDPIndex) + halfBorder);

                    if (m_doc.GetBearerBarStyle() == LineStyle.Rectangular)
                    {
                        g.DrawRect(borderRect, paint);
                    }
                    else if (m_doc.GetBearerBarStyle() == LineStyle.TopAndBottom)
                    {
                        // The top and bottom bars extend half a stroke past each end, so they
                        // cover the same outer width as the rectangle style does.
                        g.DrawLine(borderRect.Left - halfBorder, borderRect.Top, borderRect.Right + halfBorder, borderRect.Top, paint);
                        g.DrawLine(borderRect.Left - halfBorder, borderRect.Bottom, borderRect.Right + halfBorder, borderRect.Bottom, paint);
                    }
                }

                //ITF-14 (bearer_bar_width and bearer_bar_height)
                if (m_doc.GetSymbology() == BarcodeSymbology.Itf14)
                {
                    // ITF-14 indicator marks are drawn only when a left or right indicator value
                    // is set. Each mark is a vertical bar, a horizontal bar as long as the
                    // indicator value, and a second vertical bar, all centred on the symbol
                    // height. The fixed lengths are in inches and go through
                    // LengthConverter.SnapToDots when GetPreserveAspect is true.
                    if (m_doc.GetItf14LeftIndicator() != 0 || m_doc.GetItf14RightIndicator() != 0)
                    {
                        float leftOffset = (float)0.11811024; //in Inches
                        if (m_doc.GetPreserveAspect())
                        {
                            leftOffset = (float)LengthConverter.SnapToDots(leftOffset, m_doc.GetUnit(), defaultDPIndex);
                        }

                        float vBarWidth = (float)0.031496063;
                        if (m_doc.GetPreserveAspect())
                        {
                            vBarWidth = (float)LengthConverter.SnapToDots(vBarWidth, m_doc.GetUnit(), defaultDPIndex);
                        }

                        float vBarHeight = (float)0.39370078;
                        if (m_doc.GetPreserveAspect())
                        {
                            vBarHeight = (float)LengthConverter.SnapToDots(vBarHeight, m_doc.GetUnit(), defaultDPIndex);
                        }

                        float hBarHeight = (float)0.03937008;
                        if (m_doc.GetPreserveAspect())
                        {
                            hBarHeight = (float)LengthConverter.SnapToDots(hBarHeight, m_doc.GetUnit(), defaultDPIndex);
                        }

                        if (m_doc.GetItf14LeftIndicator() != 0)
                        {
                            // The indicator value is divided by 10 and then by 25.4, reading it as
                            // tenths of a millimetre and converting it to inches. For example, 50
                            // becomes 5 mm, which is 0.19685 in.
                            float Lw_in = (float)((int)m_doc.GetItf14LeftIndicator() / (float) 10) / (float)25.4;
                            if (m_doc.GetPreserveAspect())
                            {
                                Lw_in = (float)LengthConverter.SnapToDots(Lw_in, m_doc.GetUnit(), defaultDPIndex);
                            }

                            paint.IsStroke = false;
                            paint.IsAntialias = false;

                            // Left marks are measured from the outer left edge, which lies one
                            // side margin before the module origin, so leftOffset -
                            // secondaryBarWidth is their x. Each bar is centred vertically by
                            // starting (height - its height) / 2 down.
                            SkiaSharp.SKRect bearerBarRect = new SkiaSharp.SKRect(
                                (float)LengthConverter.ToPixels(leftOffset - (float)m_doc.secondaryBarWidth, defaultDPIndex),
                                (float)LengthConverter.ToPixels((cmdSize.GetImaginary() - vBarHeight) / 2, defaultDPIndex),
                                (float)LengthConverter.ToPixels((leftOffset - (float)m_doc.secondaryBarWidth) + vBarWidth, defaultDPIndex),
                                (float)LengthConverter.ToPixels(((cmdSize.GetImaginary() - vBarHeight) / 2) + vBarHeight, defaultDPIndex));

                            g.DrawRect(bearerBarRect, paint);

                            //horizontal line
                            bearerBarRect = new SkiaSharp.SKRect(
                                (float)LengthConverter.ToPixels(leftOffset + vBarWidth - (float)m_doc.secondaryBarWidth, defaultDPIndex),
                                (float)LengthConverter.ToPixels((cmdSize.GetImaginary() - hBarHeight) / 2, defaultDPIndex),
                                (float)LengthConverter.ToPixels((leftOffset + vBarWidth - (float)m_doc.secondaryBarWidth) + Lw_in, defaultDPIndex),
                                (float)LengthConverter.ToPixels(((cmdSize.GetImaginary() - hBarHeight) / 2) + hBarHeight, defaultDPIndex));

                            g.DrawRect(bearerBarRect, paint);

                            //second vertical line
                            bearerBarRect = new SkiaSharp.SKRect(
                                (float)LengthConverter.ToPixels(leftOffset + vBarWidth + Lw_in - (float)m_doc.secondaryBarWidth, defaultDPIndex),
                                (float)LengthConverter.ToPixels((cmdSize.GetImaginary() - vBarHeight) / 2, defaultDPIndex),
                                (float)LengthConverter.ToPixels((leftOffset + vBarWidth + Lw_in - (float)m_doc.secondaryBarWidth) + vBarWidth, defaultDPIndex),
                                (float)LengthConverter.ToPixels(((cmdSize.GetImaginary() - vBarHeight) / 2) + vBarHeight, defaultDPIndex));

                            g.DrawRect(bearerBarRect, paint);

                        }

                        if (m_doc.GetItf14RightIndicator() != 0)
                        {
                            float Rw_in = (float)((int)m_doc.GetItf14RightIndicator() / (float)10) / (float)25.4;
                            if (m_doc.GetPreserveAspect())
                            {
                                Rw_in = (float)LengthConverter.SnapToDots(Rw_in, m_doc.GetUnit(), defaultDPIndex);
                            }

                            paint.IsStroke = false;
                            paint.IsAntialias = false;

                            // The right mark mirrors the left one. Its second vertical bar ends
                            // leftOffset before the outer right edge at width + secondaryBarWidth,
                            // and its first bar starts two bar widths plus the indicator length
                            // earlier.
                            SkiaSharp.SKRect bearerBarRect = new SkiaSharp.SKRect(
                                (float)LengthConverter.ToPixels(cmdSize.GetReal() + (float)m_doc.secondaryBarWidth - leftOffset - (vBarWidth * 2) - Rw_in, defaultDPIndex),
                                (float)LengthConverter.ToPixels((cmdSize.GetImaginary() - vBarHeight) / 2, defaultDPIndex),
                                (float)LengthConverter.ToPixels(cmdSize.GetReal() + (float)m_doc.secondaryBarWidth - leftOffset - (vBarWidth * 2) - Rw_in + vBarWidth, defaultDPIndex),
                                (float)LengthConverter.ToPixels(((cmdSize.GetImaginary() - vBarHeight) / 2) + vBarHeight, defaultDPIndex));

                            g.DrawRect(bearerBarRect, paint);

                            //horizontal line
                            bearerBarRect = new SkiaSharp.SKRect(
                                (float)LengthConverter.ToPixels(cmdSize.GetReal() + (float)m_doc.secondaryBarWidth - leftOffset - vBarWidth - Rw_in, defaultDPIndex),
                                (float)LengthConverter.ToPixels((cmdSize.GetImaginary() - hBarHeight) / 2, defaultDPIndex),
                                (float)LengthConverter.ToPixels(cmdSize.GetReal() + (float)m_doc.secondaryBarWidth - leftOffset - vBarWidth - Rw_in + Rw_in, defaultDPIndex),
                                (float)LengthConverter.ToPixels(((cmdSize.GetImaginary() - hBarHeight) / 2) + hBarHeight, defaultDPIndex));

                            g.DrawRect(bearerBarRect, paint);

                            //second vertical line
                            bearerBarRect = new SkiaSharp.SKRect(
                                (float)LengthConverter.ToPixels(cmdSize.GetReal() + (float)m_doc.secondaryBarWidth - leftOffset - vBarWidth, defaultDPIndex),
                                (float)LengthConverter.ToPixels((cmdSize.GetImaginary() - vBarHeight) / 2, defaultDPIndex),
                                (float)LengthConverter.ToPixels(cmdSize.GetReal() + (float)m_doc.secondaryBarWidth - leftOffset - vBarWidth + vBarWidth, defaultDPIndex),
                                (float)LengthConverter.ToPixels(((cmdSize.GetImaginary() - vBarHeight) / 2) + vBarHeight, defaultDPIndex));

                            g.DrawRect(bearerBarRect, paint);
                        }
                    }
                }

                
                //restore paint shader
                if (!string.IsNullOrEmpty(m_doc.GetLogoFileName()))
                {
                    // The shader is cleared from the shared paint before it is disposed, so the
                    // later text and cross drawing does not reference the disposed shader or
                    // bitmap.
                    paint.Shader = null;
                    if (bmpShader != null)
                        ((SkiaSharp.SKObject)bmpShader).Dispose();
                    if (bmp != null)
                        ((SkiaSharp.SKObject)bmp).Dispose();
                }


                // Text and fill drawing after this point need fill mode again, because the ring,
                // border and box code switched the paint to stroke.
                paint.IsStroke = false;

                //draw watermark
                if (!string.IsNullOrEmpty(cmd.GetLogoData()) && cmd.GetLogoPosition() == LogoPosition.AboveBarcode)
                {
                    // A logo placed above the barcode is drawn after the modules and borders, so
                    // it covers them, at the unscaled symbol size.
                    SkiaProcessWatermarkImage(g, cmd, new SkiaSharp.SKSize((float)cmdSize.GetReal(), (float)cmdSize.GetImaginary()), defaultDPIndex);
                }

                //Swiss Cross:
                if (m_doc.GetSymbology() == BarcodeSymbology.SwissQRCode)
                {
                    // The cross is added only for Swiss QR Code and is centred on the symbol area.
                    SkiaDrawSwissCross(g, new SkiaSharp.SKSize((float)cmdSize.GetReal(), (float)cmdSize.GetImaginary()), defaultDPIndex);
                }

                //human readable
                moveToPoint.X = 0;
                // Trailing texts start at the module origin, or one side margin further left under
                // a horizontal flip. In the flipped case, moveToX again widens the allowed text
                // width.
                if (m_doc.GetFlipHorizontal())
                {
                    moveToPoint.X -= (float)m_doc.secondaryBarWidth;
                }

                // Trailing texts start at the bottom of the symbol area. A top-margin gap is added
                // first when any text uses the prefix from StringTable.Get(1869676286), matching
                // the gap CalculateLayoutSize reserves.
                moveToPoint.Y = (float)cmdSize.GetImaginary();

                if ((topTextSize != SkiaSharp.SKSize.Empty && m_doc.GetCodePosition().ToString().StartsWith(StringTable.Get(1869676286))) || (bottomTextSize != SkiaSharp.SKSize.Empty && m_doc.GetTextPosition().ToString().StartsWith(StringTable.Get(1869676286))))
                {
                    moveToPoint.Y += (float)LengthConverter.ToInches(m_doc.GetUnit(), m_doc.GetTopMargin());
                }


                // Here the GetText text is clipped to the text width, unlike its leading
                // placement, which passes false.
                if (topTextSize != SkiaSharp.SKSize.Empty)
                {
                    if ((m_doc.GetCodePosition().ToString().StartsWith(StringTable.Get(1869676286))))
                    {
                        DrawText(m_doc.GetText(), g, paint, m_doc.GetCaptionFont(), m_doc.GetBorderColor(), m_doc.GetCaptionFontSize(), m_doc.GetAntiAliasing(), m_doc.GetCodePosition(), defaultDPIndex, textMaxWidth, moveToPoint, moveToX, true, m_doc.GetCustomFlag3(), m_doc.GetCustomFlag4());
                    } 
                }

                if (bottomTextSize != SkiaSharp.SKSize.Empty)
                {
                    if ((m_doc.GetTextPosition().ToString().StartsWith(StringTable.Get(1869676286))))
                    {
                        // The ISBT 128 and alternate-text routines draw their complete trailing
                        // layout, and the method returns right after them.
                        if (m_doc.GetSymbology() == BarcodeSymbology.Isbt128 || m_doc.GetSymbology() == BarcodeSymbology.Isbt128DataMatrix)
                        {
                            Draw_ISBT128_DonationIdentificationNumberText(g, paint, moveToPoint, textMaxWidth, moveToX, new SkiaSharp.SKSize((float)cmdSize.GetReal(), (float)cmdSize.GetImaginary()), defaultDPIndex);
                            return;//we're done
                        }
                        else if (m_doc.hasAltText)
                        {
                            DrawExtHumanReadableTextAsImage(g, paint, new SkiaSharp.SKSize((float)cmdSize.GetReal(), (float)cmdSize.GetImaginary()), ImgScaleX, ImgScaleY, defaultDPIndex);
                            return;//we're done
                        }
                        else
                        {
                            DrawText(ht, g, paint, m_doc.GetFont(), m_doc.GetTextColor(), m_doc.GetFontSize(), m_doc.GetAntiAliasing(), m_doc.GetTextPosition(), defaultDPIndex, textMaxWidth, moveToPoint, moveToX, true, m_doc.GetCustomFlag1(), m_doc.GetCustomFlag2());
                        }

                    }
                }
            }
        }
    }

    
    /// <summary>
    /// Builds a new path for one dark MaxiCode module, using only reg's left and top edges as its
    /// corner. Unflipped symbols get a hexagon with the default sizes. Flipped symbols at 300/305
    /// or 200/203 dpi get a fixed octagon in whole pixels. At any other resolution, flipped symbols
    /// get a smaller hexagon shifted by compX and compY.
    /// </summary>
    private SkiaSharp.SKPath GetMaxiCodeHexModule(SkiaSharp.SKRect reg, float defaultDPIndex)
    {
        float HEX_WIDTH = (float)0.03464567, HEX_HEIGHT = (float)0.040157482; //in Inches
        float compX, compY;

        compX = 0;
        compY = 0;
        if (m_doc.GetFlipVertical())
        {
            if (defaultDPIndex == 300 || defaultDPIndex == 305)
            {
                SkiaSharp.SKPath path300;
                
                path300 = new SkiaSharp.SKPath();
                // A pixel-exact outline: the module corner is rounded half away from zero to a
                // whole pixel, and the eight vertices lie 1 to 10 px across and 1 to 11 px down.
                // They run clockwise from the top edge.
                path300.MoveTo((float)Math.Round(reg.Left, 0, MidpointRounding.AwayFromZero) + 4, (float)Math.Round(reg.Top, 0, MidpointRounding.AwayFromZero) + 1);
                path300.LineTo((float)Math.Round(reg.Left, 0, MidpointRounding.AwayFromZero) + 6, (float)Math.Round(reg.Top, 0, MidpointRounding.AwayFromZero) + 1);
                path300.LineTo((float)Math.Round(reg.Left, 0, MidpointRounding.AwayFromZero) + 10, (float)Math.Round(reg.Top, 0, MidpointRounding.AwayFromZero) + 4);
                path300.LineTo((float)Math.Round(reg.Left, 0, MidpointRounding.AwayFromZero) + 10, (float)Math.Round(reg.Top, 0, MidpointRounding.AwayFromZero) + 8);
                path300.LineTo((float)Math.Round(reg.Left, 0, MidpointRounding.AwayFromZero) + 6, (float)Math.Round(reg.Top, 0, MidpointRounding.AwayFromZero) + 11);
                path300.LineTo((float)Math.Round(reg.Left, 0, MidpointRounding.AwayFromZero) + 4, (float)Math.Round(reg.Top, 0, MidpointRounding.AwayFromZero) + 11);
                path300.LineTo((float)Math.Round(reg.Left, 0, MidpointRounding.AwayFromZero) + 1, (float)Math.Round(reg.Top, 0, MidpointRounding.AwayFromZero) + 8);
                path300.LineTo((float)Math.Round(reg.Left, 0, MidpointRounding.AwayFromZero) + 1, (float)Math.Round(reg.Top, 0, MidpointRounding.AwayFromZero) + 4);
                path300.Close();

                return path300;
            }
            else if (defaultDPIndex == 200 || defaultDPIndex == 203)
            {
                SkiaSharp.SKPath path200;

                path200 = new SkiaSharp.SKPath();
                // The same clockwise outline scaled for 200/203 dpi, with offsets of 1 to 7 px
                // across and 1 to 8 px down.
                path200.MoveTo((float)Math.Round(reg.Left, 0, MidpointRounding.AwayFromZero) + 3, (float)Math.Round(reg.Top, 0, MidpointRounding.AwayFromZero) + 1);
                path200.LineTo((float)Math.Round(reg.Left, 0, MidpointRounding.AwayFromZero) + 4, (float)Math.Round(reg.Top, 0, MidpointRounding.AwayFromZero) + 1);
                path200.LineTo((float)Math.Round(reg.Left, 0, MidpointRounding.AwayFromZero) + 7, (float)Math.Round(reg.Top, 0, MidpointRounding.AwayFromZero) + 4);
                path200.LineTo((float)Math.Round(reg.Left, 0, MidpointRounding.AwayFromZero) + 7, (float)Math.Round(reg.Top, 0, MidpointRounding.AwayFromZero) + 5);
                path200.LineTo((float)Math.Round(reg.Left, 0, MidpointRounding.AwayFromZero) + 4, (float)Math.Round(reg.Top, 0, MidpointRounding.AwayFromZero) + 8);
                path200.LineTo((float)Math.Round(reg.Left, 0, MidpointRounding.AwayFromZero) + 3, (float)Math.Round(reg.Top, 0, MidpointRounding.AwayFromZero) + 8);
                path200.LineTo((float)Math.Round(reg.Left, 0, MidpointRounding.AwayFromZero) + 1, (float)Math.Round(reg.Top, 0, MidpointRounding.AwayFromZero) + 6);
                path200.LineTo((float)Math.Round(reg.Left, 0, MidpointRounding.AwayFromZero) + 1, (float)Math.Round(reg.Top, 0, MidpointRounding.AwayFromZero) + 3);
                path200.Close();

                return path200;
            }
            else
            {
                // Below 200 dpi the sizes and shift come from one set of values; any other
                // unlisted resolution of 200 or more uses a second set.
                if (defaultDPIndex < 200)
                {
                    HEX_WIDTH = (float)0.029527562;
                    HEX_HEIGHT = (float)0.034448817;

                    compX = (float)0.0049212603;
                    compY = (float)0.00492126;

                }
                else
                {
                    HEX_WIDTH = (float)0.029515749;
                    HEX_HEIGHT = (float)0.0328084;

                    compX = (float)0.0032795276;
                    compY = (float)0.0032808399;
                }
            }
        }

        // HEX_DISS is a quarter of the width (half the width times sin 30°) and is the vertical
        // rise of each slanted edge; rowHeight is the length of the straight sides. With the
        // defaults, HEX_DISS ≈ 0.0086614 in and rowHeight ≈ 0.0228346 in. The bottom point
        // therefore lands at rowHeight + 2 x HEX_DISS = HEX_HEIGHT.
        float HEX_DISS = (HEX_WIDTH / 2) * (float)Math.Sin(Math.PI / 6);

        float rowHeight = HEX_HEIGHT - (2 * HEX_DISS);

        SkiaSharp.SKPath hex = new SkiaSharp.SKPath();

        // The vertices run clockwise from the top point: upper right, lower right, bottom point,
        // lower left and upper left. Each is converted from inches with ToPixels and added to the
        // module corner.
        hex.MoveTo((float)(reg.Left + LengthConverter.ToPixels((compX + (HEX_WIDTH / 2)), defaultDPIndex)), (float)(reg.Top + LengthConverter.ToPixels(compY, defaultDPIndex)));

        hex.LineTo((float)(reg.Left + LengthConverter.ToPixels((compX + HEX_WIDTH), defaultDPIndex)), (float)(reg.Top + LengthConverter.ToPixels((compY + HEX_DISS), defaultDPIndex)));

        hex.LineTo((float)(reg.Left + LengthConverter.ToPixels((compX + HEX_WIDTH), defaultDPIndex)), (float)(reg.Top + LengthConverter.ToPixels((compY + rowHeight + HEX_DISS), defaultDPIndex)));

        hex.LineTo((float)(reg.Left + LengthConverter.ToPixels((compX + (HEX_WIDTH / 2)), defaultDPIndex)), (float)(reg.Top + LengthConverter.ToPixels((compY + rowHeight + (2 * HEX_DISS)), defaultDPIndex)));

        hex.LineTo((float)(reg.Left + LengthConverter.ToPixels(compX, defaultDPIndex)), (float)(reg.Top + LengthConverter.ToPixels((compY + rowHeight + HEX_DISS), defaultDPIndex)));

        hex.LineTo((float)(reg.Left + LengthConverter.ToPixels(compX, defaultDPIndex)), (float)(reg.Top + LengthConverter.ToPixels((compY + HEX_DISS), defaultDPIndex)));

        hex.Close();

        return hex;
    }


    /// <summary>
    /// Returns the longest prefix of theText whose measured width fits actW pixels, dropping one
    /// trailing character per recursive call; fontSize is already a pixel text size here. If even a
    /// single character is wider than actW, the result is empty. Example: with a 40 px limit, and
    /// "ABCDE" measuring 55, "ABCD" 44 and "ABC" 33, the result is "ABC".
    /// </summary>
    private string JustifyText(string theText, bool antialias, SkiaSharp.SKTypeface tf, float fontSize, float actW)
    {
        string justifiedText;
        using (SkiaSharp.SKPaint paint = new SkiaSharp.SKPaint())
        {
            paint.SubpixelText = true;
            paint.IsAntialias = antialias;
            paint.Color = SkiaSharp.SKColors.Black;
            paint.Typeface = tf;
            paint.TextSize = fontSize;

            SkiaSharp.SKRect textSize = new SkiaSharp.SKRect();
            paint.MeasureText(theText, ref textSize);

            if (textSize.Width <= actW)
            {
                justifiedText = theText;
            }
            else
            {
                if (theText.Length == 1)
                {
                    justifiedText = string.Empty;
                }
                else
                {
                    justifiedText = JustifyText(theText.Substring(0, theText.Length - 1), antialias, tf, fontSize, actW);
                }
            }
        }

        return justifiedText;
    }

    /// <summary>
    /// Draws one text block with its top-left at point (in inches), inside bounds widened by
    /// extraWidth. It leaves the shared paint set to this text's color, typeface, size and
    /// antialiasing. With clipText, overlong text is cut by JustifyText. Positions whose name
    /// contains the string from StringTable.Get(1869676274) spread the characters over the width
    /// through DrawTextMono; other positions use a TextLayout. Any exception ends the call without
    /// drawing the text.
    /// </summary>
    private void DrawText(string theText, SkiaSharp.SKCanvas g, SkiaSharp.SKPaint paint, SkiaSharp.SKTypeface tf, SkiaSharp.SKColor col, float fontSize, bool antialias, TextPosition align, float defaultDPIndex, SkiaSharp.SKSize bounds, SkiaSharp.SKPoint point, float extraWidth, bool clipText, bool underline, bool strikethru)
    {
        string justifiedText = null;

        try
        {
            paint.IsAntialias = antialias;
            paint.Color = col;
            paint.Typeface = tf;
            // The point size becomes inches (divided by 72) and then pixels at defaultDPIndex.
            // JustifyText receives the same pixel size and a pixel width, so its measurements
            // match what is drawn.
            paint.TextSize = (float)LengthConverter.ToPixels((float)fontSize / (float)72, defaultDPIndex);

            justifiedText = theText;
            if (clipText)
            {
                justifiedText = JustifyText(theText, antialias, tf, (float)LengthConverter.ToPixels((float)fontSize / (float)72, defaultDPIndex), (float)LengthConverter.ToPixels(bounds.Width + extraWidth, defaultDPIndex));
            }

            if (justifiedText.Length > 0)
            {
                // When clipping shortened the text, the last kept character is replaced with the
                // string from StringTable.Get(1869668927). If only one character survived, that
                // string is drawn alone. An empty result draws nothing.
                if (justifiedText != theText)
                {
                    if (justifiedText.Length == 1)
                    {
                        justifiedText = StringTable.Get(1869668927);
                    }
                    else
                    {
                        justifiedText = justifiedText.Substring(0, justifiedText.Length - 1) + StringTable.Get(1869668927);
                    }
                }

                paint.SubpixelText = true;

                if (align.ToString().Contains(StringTable.Get(1869676274)))
                {
                    this.DrawTextMono(g, paint, justifiedText,
                        new SkiaSharp.SKPoint((float)LengthConverter.ToPixels(point.X, defaultDPIndex), (float)LengthConverter.ToPixels(point.Y, defaultDPIndex)),
                        new SkiaSharp.SKSize((float)LengthConverter.ToPixels(bounds.Width + extraWidth, defaultDPIndex), (float)LengthConverter.ToPixels(bounds.Height, defaultDPIndex)),
                        underline, strikethru);
                }
                else
                {
                    using (TextLayout jt = new TextLayout())
                    {
                        jt.Fonts = this.Options;
                        // The run's bold and italic flags come from comparing the typeface's
                        // FontStyle with SKFontStyle's Bold, Italic and BoldItalic values.
                        bool bold = (tf.FontStyle == SkiaSharp.SKFontStyle.Bold || tf.FontStyle == SkiaSharp.SKFontStyle.BoldItalic);
                        bool italic = (tf.FontStyle == SkiaSharp.SKFontStyle.Italic || tf.FontStyle == SkiaSharp.SKFontStyle.BoldItalic);

                        jt.GetRuns().Add(new TextRun(justifiedText, bold, italic, underline, strikethru));
                        jt.SetLineGap(paint.TextSize * 0.225f);
                        jt.SetTopMargin(Math.Abs(paint.FontMetrics.Ascent));
                        jt.SetBottomMargin(Math.Abs(paint.FontMetrics.Descent));

                        // Alignment codes 0, 2 and 1 are chosen by which of three position strings
                        // the name contains, tested in that order. A name that matches none keeps
                        // the layout's own default alignment.
                        if (align.ToString().Contains(StringTable.Get(1869676256)))
                        {
                            jt.SetAlignment(0);
                        }
                        else if (align.ToString().Contains(StringTable.Get(1869676251)))
                        {
                            jt.SetAlignment(2);
                        }
                        else if (align.ToString().Contains(StringTable.Get(1869676239)))
                        {
                            jt.SetAlignment(1);
                        }

                        // The y passed is the block's top plus the layout's top margin, which is
                        // the font ascent set above, so point marks the top of the text. The width
                        // matches the one used for clipping.
                        jt.DrawLayout(g, paint, (float)LengthConverter.ToPixels(point.X, defaultDPIndex), (float)LengthConverter.ToPixels(point.Y, defaultDPIndex) + jt.GetTopMargin(), (float)LengthConverter.ToPixels(bounds.Width + extraWidth, defaultDPIndex));
                    }
                }

                
            }

        }
        catch
        {
        }
    }

    /// <summary>
    /// Draws the code text for EAN, JAN, UPC, ISBN, ISMN, ISSN and composite variants in separate
    /// digit groups, at x positions taken from m_doc.GetBounds(), and then an optional supplement
    /// caption to the right. DrawSymbol calls it after its second translation, so x = 0 is the
    /// module origin and leading digits sit at negative x. renderedText needs 8 characters for
    /// EAN-8, 13 for EAN-13, 12 for UPC-A and 8 for UPC-E. A shorter text throws inside the try,
    /// and the rest of the drawing is skipped silently.
    /// </summary>
    private void DrawExtHumanReadableTextAsImage(SkiaSharp.SKCanvas g, SkiaSharp.SKPaint paint, SkiaSharp.SKSize actualSizeInPixels, float scaleX, float scaleY, float defaultDPIndex)
    {
        try
        {
            SkiaSharp.SKSize quietZoneMarkSize = SkiaSharp.SKSize.Empty;
            // Design mode measures the mark string from StringTable.Get(1869676220), so the later
            // mark box can use its height.
            if (m_doc.GetDesignMode())
            {
                quietZoneMarkSize = MeasureTextInches(StringTable.Get(1869676220), m_doc.GetFont(), m_doc.GetFontSize(), m_doc.GetAntiAliasing(), 0f);
            }

            double barHeight = m_doc.GetBarHeight();
            // For composite CCA/CCB variants, the bar height comes from the combined bounds
            // converted from inches to the document unit. Under automatic text placement, it is
            // then reduced by however much the text margin exceeds the bar height. Example in
            // inches: bounds of 1.2, a text margin of 0.8 and a bar height of 0.6 give 1.2 - 0.2 =
            // 1.0.
            if (m_doc.GetSymbology() == BarcodeSymbology.Ean13CCA || m_doc.GetSymbology() == BarcodeSymbology.Ean13CCB ||
                m_doc.GetSymbology() == BarcodeSymbology.Ean8CCA || m_doc.GetSymbology() == BarcodeSymbology.Ean8CCB ||
                m_doc.GetSymbology() == BarcodeSymbology.UpcACCA || m_doc.GetSymbology() == BarcodeSymbology.UpcACCB ||
                m_doc.GetSymbology() == BarcodeSymbology.UpcECCA || m_doc.GetSymbology() == BarcodeSymbology.UpcECCB)
            {
                Complex symbolSize = m_doc.GetBounds().GetCombinedBounds();
                barHeight = LengthConverter.ConvertUnits(MeasureUnit.Inch, symbolSize.GetImaginary(), m_doc.GetUnit());
                if (m_doc.GetAutoTextPosition())
                {
                    if (m_doc.GetTextMargin() - m_doc.GetBarHeight() > 0)
                    {
                        barHeight = barHeight - (m_doc.GetTextMargin() - m_doc.GetBarHeight());
                    }
                }
            }

            // Digit groups start at the bar height times scaleY plus the top margin, in inches.
            // Only x changes from group to group.
            SkiaSharp.SKPoint aPoint = new SkiaSharp.SKPoint(0, (float)(LengthConverter.ToInches(m_doc.GetUnit(), barHeight) * scaleY + LengthConverter.ToInches(m_doc.GetUnit(), m_doc.GetTopMargin())));

            // Every group box is one line high, using the measured height of the string from
            // StringTable.Get(1869670410).
            SkiaSharp.SKSize digitSize = MeasureTextInches(StringTable.Get(1869670410), m_doc.GetFont(), m_doc.GetFontSize(), m_doc.GetAntiAliasing(), 0f);
            SkiaSharp.SKSize textBounds = new SkiaSharp.SKSize(0, digitSize.Height);

            if (m_doc.GetSymbology() == BarcodeSymbology.Ean8 ||
                m_doc.GetSymbology() == BarcodeSymbology.Jan8 ||
                m_doc.GetSymbology() == BarcodeSymbology.EanVelocity ||
                m_doc.GetSymbology() == BarcodeSymbology.Ean8CCA || m_doc.GetSymbology() == BarcodeSymbology.Ean8CCB)
            {
                // Each group's x is a bounds value plus one left margin, scaled by scaleX. Its
                // width is the distance to the next bounds value minus two left margins, or three
                // for the second group, so the text is inset from both bounds values.
                aPoint.X = (float)(m_doc.GetBounds().GetRight() + LengthConverter.ToInches(m_doc.GetUnit(), m_doc.GetLeftMargin())) * scaleX;
                textBounds.Width = (float)(m_doc.GetBounds().GetBottom() - m_doc.GetBounds().GetRight() - (LengthConverter.ToInches(m_doc.GetUnit(), m_doc.GetLeftMargin()) * 2)) * scaleX;
                DrawText(m_doc.renderedText.Substring(0, 4), g, paint, m_doc.GetFont(), m_doc.GetTextColor(), m_doc.GetFontSize(), m_doc.GetAntiAliasing(), m_doc.GetTextPosition(), defaultDPIndex, textBounds, aPoint, 0, true, m_doc.GetCustomFlag1(), m_doc.GetCustomFlag2());

                aPoint.X = (float)(m_doc.GetBounds().GetOffsetX() + LengthConverter.ToInches(m_doc.GetUnit(), m_doc.GetLeftMargin())) * scaleX;
                textBounds.Width = (float)(m_doc.GetBounds().GetOffsetY() - m_doc.GetBounds().GetOffsetX() - (LengthConverter.ToInches(m_doc.GetUnit(), m_doc.GetLeftMargin()) * 3)) * scaleX;
                DrawText(m_doc.renderedText.Substring(4, 4), g, paint, m_doc.GetFont(), m_doc.GetTextColor(), m_doc.GetFontSize(), m_doc.GetAntiAliasing(), m_doc.GetTextPosition(), defaultDPIndex, textBounds, aPoint, 0, true, m_doc.GetCustomFlag1(), m_doc.GetCustomFlag2());

                if (m_doc.GetDesignMode())
                {
                    // Design mode also places marks in the side margins: the string from
                    // StringTable.Get(1869676212) left of the modules, and the string from
                    // StringTable.Get(1869676220) on the right when GetEanEncodingKind is 0.
                    aPoint.X = -(float)m_doc.secondaryBarWidth;
                    textBounds.Width = (float)m_doc.secondaryBarWidth;
                    DrawText(StringTable.Get(1869676212), g, paint, m_doc.GetFont(), m_doc.GetTextColor(), m_doc.GetFontSize(), m_doc.GetAntiAliasing(), TextPosition.BelowLeft, defaultDPIndex, textBounds, aPoint, 0, true, false, false);

                    if (m_doc.GetEanEncodingKind() == 0)
                    {
                        aPoint.X = (float)(m_doc.GetBounds().GetScale() - LengthConverter.ToInches(m_doc.GetUnit(), m_doc.GetLeftMargin())) * scaleX;
                        textBounds.Width = (float)m_doc.secondaryBarWidth;
                        DrawText(StringTable.Get(1869676220), g, paint, m_doc.GetFont(), m_doc.GetTextColor(), m_doc.GetFontSize(), m_doc.GetAntiAliasing(), TextPosition.BelowRight, defaultDPIndex, textBounds, aPoint, 0, true, false, false);
                    }
                }
            }
            else if (m_doc.GetSymbology() == BarcodeSymbology.Ean13 ||
                m_doc.GetSymbology() == BarcodeSymbology.Jan13 ||
                m_doc.GetSymbology() == BarcodeSymbology.Ean99 ||
                m_doc.GetSymbology() == BarcodeSymbology.Isbn ||
                m_doc.GetSymbology() == BarcodeSymbology.Ismn ||
                m_doc.GetSymbology() == BarcodeSymbology.Issn ||
                m_doc.GetSymbology() == BarcodeSymbology.Ean13CCA || m_doc.GetSymbology() == BarcodeSymbology.Ean13CCB)
            {
                // The leading digit sits in the left side margin, shifted one further left margin
                // outward. The two following groups of six use the same bounds pairs as EAN-8.
                aPoint.X = (float)(-m_doc.secondaryBarWidth - LengthConverter.ToInches(m_doc.GetUnit(), m_doc.GetLeftMargin()));
                textBounds.Width = (float)m_doc.secondaryBarWidth;
                DrawText(m_doc.renderedText.Substring(0, 1), g, paint, m_doc.GetFont(), m_doc.GetTextColor(), m_doc.GetFontSize(), m_doc.GetAntiAliasing(), m_doc.GetTextPosition(), defaultDPIndex, textBounds, aPoint, 0, true, m_doc.GetCustomFlag1(), m_doc.GetCustomFlag2());

                aPoint.X = (float)(m_doc.GetBounds().GetRight() + LengthConverter.ToInches(m_doc.GetUnit(), m_doc.GetLeftMargin())) * scaleX;
                textBounds.Width = (float)(m_doc.GetBounds().GetBottom() - m_doc.GetBounds().GetRight() - (LengthConverter.ToInches(m_doc.GetUnit(), m_doc.GetLeftMargin()) * 2)) * scaleX;
                DrawText(m_doc.renderedText.Substring(1, 6), g, paint, m_doc.GetFont(), m_doc.GetTextColor(), m_doc.GetFontSize(), m_doc.GetAntiAliasing(), m_doc.GetTextPosition(), defaultDPIndex, textBounds, aPoint, 0, true, m_doc.GetCustomFlag1(), m_doc.GetCustomFlag2());

                aPoint.X = (float)(m_doc.GetBounds().GetOffsetX() + LengthConverter.ToInches(m_doc.GetUnit(), m_doc.GetLeftMargin())) * scaleX;
                textBounds.Width = (float)(m_doc.GetBounds().GetOffsetY() - m_doc.GetBounds().GetOffsetX() - (LengthConverter.ToInches(m_doc.GetUnit(), m_doc.GetLeftMargin()) * 3)) * scaleX;
                DrawText(m_doc.renderedText.Substring(7, 6), g, paint, m_doc.GetFont(), m_doc.GetTextColor(), m_doc.GetFontSize(), m_doc.GetAntiAliasing(), m_doc.GetTextPosition(), defaultDPIndex, textBounds, aPoint, 0, true, m_doc.GetCustomFlag1(), m_doc.GetCustomFlag2());

                if (m_doc.GetDesignMode() && m_doc.GetEanEncodingKind() == 0 && m_doc.GetEanEncodingKind() == 0)
                {
                    aPoint.X = (float)(m_doc.GetBounds().GetScale() - LengthConverter.ToInches(m_doc.GetUnit(), m_doc.GetLeftMargin())) * scaleX;
                    textBounds.Width = (float)m_doc.secondaryBarWidth;
                    DrawText(StringTable.Get(1869676220), g, paint, m_doc.GetFont(), m_doc.GetTextColor(), m_doc.GetFontSize(), m_doc.GetAntiAliasing(), TextPosition.BelowRight, defaultDPIndex, textBounds, aPoint, 0, true, false, false);
                }
            }
            else if (m_doc.GetSymbology() == BarcodeSymbology.UpcA || m_doc.GetSymbology() == BarcodeSymbology.UpcACCA || m_doc.GetSymbology() == BarcodeSymbology.UpcACCB)
            {
                // UPC-A puts its first and last digits in the left and right side margins with
                // fixed left and right alignment. Its inner groups of five sit between the bounds
                // values, and the second group is inset by four left margins in total.
                aPoint.X = -(float)m_doc.secondaryBarWidth;
                textBounds.Width = (float)m_doc.secondaryBarWidth;
                DrawText(m_doc.renderedText.Substring(0, 1), g, paint, m_doc.GetFont(), m_doc.GetTextColor(), m_doc.GetFontSize(), m_doc.GetAntiAliasing(), TextPosition.BelowLeft, defaultDPIndex, textBounds, aPoint, 0, true, m_doc.GetCustomFlag1(), m_doc.GetCustomFlag2());

                aPoint.X = (float)(m_doc.GetBounds().GetRight() + LengthConverter.ToInches(m_doc.GetUnit(), m_doc.GetLeftMargin())) * scaleX;
                textBounds.Width = (float)(m_doc.GetBounds().GetBottom() - m_doc.GetBounds().GetRight() - (LengthConverter.ToInches(m_doc.GetUnit(), m_doc.GetLeftMargin()) * 2)) * scaleX;
                DrawText(m_doc.renderedText.Substring(1, 5), g, paint, m_doc.GetFont(), m_doc.GetTextColor(), m_doc.GetFontSize(), m_doc.GetAntiAliasing(), m_doc.GetTextPosition(), defaultDPIndex, textBounds, aPoint, 0, true, m_doc.GetCustomFlag1(), m_doc.GetCustomFlag2());

                aPoint.X = (float)(m_doc.GetBounds().GetOffsetX() + LengthConverter.ToInches(m_doc.GetUnit(), m_doc.GetLeftMargin())) * scaleX;
                textBounds.Width = (float)(m_doc.GetBounds().GetOffsetY() - m_doc.GetBounds().GetOffsetX() - (LengthConverter.ToInches(m_doc.GetUnit(), m_doc.GetLeftMargin()) * 4)) * scaleX;
                DrawText(m_doc.renderedText.Substring(6, 5), g, paint, m_doc.GetFont(), m_doc.GetTextColor(), m_doc.GetFontSize(), m_doc.GetAntiAliasing(), m_doc.GetTextPosition(), defaultDPIndex, textBounds, aPoint, 0, true, m_doc.GetCustomFlag1(), m_doc.GetCustomFlag2());

                aPoint.X = (float)(m_doc.GetBounds().GetScale() - LengthConverter.ToInches(m_doc.GetUnit(), m_doc.GetLeftMargin())) * scaleX;
                textBounds.Width = (float)m_doc.secondaryBarWidth;
                DrawText(m_doc.renderedText.Substring(11, 1), g, paint, m_doc.GetFont(), m_doc.GetTextColor(), m_doc.GetFontSize(), m_doc.GetAntiAliasing(), TextPosition.BelowRight, defaultDPIndex, textBounds, aPoint, 0, true, m_doc.GetCustomFlag1(), m_doc.GetCustomFlag2());
            }
            else if (m_doc.GetSymbology() == BarcodeSymbology.UpcE || m_doc.GetSymbology() == BarcodeSymbology.UpcECCA || m_doc.GetSymbology() == BarcodeSymbology.UpcECCB)
            {
                // UPC-E draws one leading digit, six middle digits between GetRight and
                // GetOffsetY, and one trailing digit in the right side margin.
                aPoint.X = -(float)m_doc.secondaryBarWidth;
                textBounds.Width = (float)m_doc.secondaryBarWidth;
                DrawText(m_doc.renderedText.Substring(0, 1), g, paint, m_doc.GetFont(), m_doc.GetTextColor(), m_doc.GetFontSize(), m_doc.GetAntiAliasing(), TextPosition.BelowLeft, defaultDPIndex, textBounds, aPoint, 0, true, m_doc.GetCustomFlag1(), m_doc.GetCustomFlag2());

                aPoint.X = (float)(m_doc.GetBounds().GetRight() + LengthConverter.ToInches(m_doc.GetUnit(), m_doc.GetLeftMargin())) * scaleX;
                textBounds.Width = (float)(m_doc.GetBounds().GetOffsetY() - m_doc.GetBounds().GetRight() - (LengthConverter.ToInches(m_doc.GetUnit(), m_doc.GetLeftMargin()) * 2)) * scaleX;
                DrawText(m_doc.renderedText.Substring(1, 6), g, paint, m_doc.GetFont(), m_doc.GetTextColor(), m_doc.GetFontSize(), m_doc.GetAntiAliasing(), m_doc.GetTextPosition(), defaultDPIndex, textBounds, aPoint, 0, true, m_doc.GetCustomFlag1(), m_doc.GetCustomFlag2());

                aPoint.X = (float)(m_doc.GetBounds().GetScale() - LengthConverter.ToInches(m_doc.GetUnit(), m_doc.GetLeftMargin())) * scaleX;
                textBounds.Width = (float)m_doc.secondaryBarWidth;
                DrawText(m_doc.renderedText.Substring(7, 1), g, paint, m_doc.GetFont(), m_doc.GetTextColor(), m_doc.GetFontSize(), m_doc.GetAntiAliasing(), TextPosition.BelowRight, defaultDPIndex, textBounds, aPoint, 0, true, m_doc.GetCustomFlag1(), m_doc.GetCustomFlag2());
            }

            // heightAdjusted is the combined height of a composite symbol minus its main height,
            // in inches. The main height is the larger of the bar height and, under automatic
            // placement, the text margin. It stays zero for non-composite symbols and lowers the
            // supplement caption and mark by the extra part.
            double heightAdjusted = 0d;
            if (m_doc.GetSymbology() == BarcodeSymbology.Ean13CCA || m_doc.GetSymbology() == BarcodeSymbology.Ean13CCB ||
                m_doc.GetSymbology() == BarcodeSymbology.Ean8CCA || m_doc.GetSymbology() == BarcodeSymbology.Ean8CCB ||
                m_doc.GetSymbology() == BarcodeSymbology.UpcACCA || m_doc.GetSymbology() == BarcodeSymbology.UpcACCB ||
                m_doc.GetSymbology() == BarcodeSymbology.UpcECCA || m_doc.GetSymbology() == BarcodeSymbology.UpcECCB)
            {
                //get main barcode height (1D only)
                Complex cmdSize = m_doc.GetBounds().GetCombinedBounds();
                heightAdjusted = cmdSize.GetImaginary() - LengthConverter.ToInches(m_doc.GetUnit(), Math.Max(m_doc.GetAutoTextPosition() ? m_doc.GetTextMargin() : 0, m_doc.GetBarHeight()));
            }

            //draw extended barcode additional information: last scanned number
            if (m_doc.GetDesignMode() && m_doc.GetEanEncodingKind() != 0)
            {
                // In design mode with a supplement, the mark goes at the right edge of the symbol
                // area. It is raised by the current paint's ascent, converted from pixels to
                // inches by dividing by defaultDPIndex, so it depends on the font left in the
                // paint by the previous DrawText.
                aPoint.X = actualSizeInPixels.Width;
                aPoint.Y = (float)(LengthConverter.ToInches(m_doc.GetUnit(), m_doc.GetEanQuietZone() - m_doc.GetTextMargin()) + heightAdjusted) - Math.Abs(paint.FontMetrics.Ascent) / defaultDPIndex;

                textBounds.Width = (float)m_doc.secondaryBarWidth;
                textBounds.Height = quietZoneMarkSize.Height;

                DrawText(StringTable.Get(1869676220), g, paint, m_doc.GetFont(), m_doc.GetTextColor(), m_doc.GetFontSize(), m_doc.GetAntiAliasing(), TextPosition.AboveRight, defaultDPIndex, textBounds, aPoint, 0, true, false, false);
            }

            //RIGHT-ALIGNED
            if (m_doc.GetEanEncodingKind() != 0)
            {
                //measure text
                SkiaSharp.SKSize supportingTextSize = MeasureTextInches(m_doc.GetEanCaption(), m_doc.GetFont(), m_doc.GetFontSize(), m_doc.GetAntiAliasing(), 0f);

                //adjust point
                aPoint.X = (float)(m_doc.GetBounds().GetScale() + LengthConverter.ToInches(m_doc.GetUnit(), m_doc.GetEanGapWidth())) * scaleX;
                // The caption starts one gap width after the x from GetBounds().GetScale(). Its y
                // is GetEanQuietZone minus GetTextMargin in inches, plus heightAdjusted, raised by
                // the same ascent correction as the mark.
                aPoint.Y = (float)(LengthConverter.ToInches(m_doc.GetUnit(), m_doc.GetEanQuietZone() - m_doc.GetTextMargin()) + heightAdjusted) - Math.Abs(paint.FontMetrics.Ascent) / defaultDPIndex;

                // The caption width runs to the right edge of the symbol area passed in as
                // actualSizeInPixels; DrawSymbol fills that argument from the inch-based cmdSize.
                textBounds.Width = actualSizeInPixels.Width - aPoint.X;
                textBounds.Height = supportingTextSize.Height;

                DrawText(m_doc.GetEanCaption(), g, paint, m_doc.GetFont(), m_doc.GetTextColor(), m_doc.GetFontSize(), m_doc.GetAntiAliasing(), m_doc.GetTextPosition(), defaultDPIndex, textBounds, aPoint, 0, true, m_doc.GetCustomFlag1(), m_doc.GetCustomFlag2());
            }

        }
        catch
        {
        }
    }

    /// <summary>
    /// Counterpart for alternate-text symbols whose code text is placed before the bars. DrawSymbol
    /// calls it before its second translation, so x = 0 is the outer left edge, and positions add
    /// the secondaryBarWidth that the trailing version leaves out. The whole renderedText is drawn
    /// as one block across the module width; only the design-mode marks and the supplement caption
    /// are placed separately, and their y values get no ascent correction.
    /// </summary>
    private void DrawExtHumanReadableTextAbove(SkiaSharp.SKCanvas g, SkiaSharp.SKPaint paint, SkiaSharp.SKSize actualSizeInPixels, float scaleX, float scaleY, float defaultDPIndex)
    {
        try
        {
            SkiaSharp.SKSize quietZoneMarkSize = SkiaSharp.SKSize.Empty;
            if (m_doc.GetDesignMode())
            {
                quietZoneMarkSize = MeasureTextInches(StringTable.Get(1869676220), m_doc.GetFont(), m_doc.GetFontSize(), m_doc.GetAntiAliasing(), 0f);
            }

            SkiaSharp.SKPoint aPoint = SkiaSharp.SKPoint.Empty;

            SkiaSharp.SKSize digitSize = MeasureTextInches(StringTable.Get(1869670410), m_doc.GetFont(), m_doc.GetFontSize(), m_doc.GetAntiAliasing(), 0f);
            SkiaSharp.SKSize textBounds = new SkiaSharp.SKSize(0, digitSize.Height);

            // One block that starts after the left side margin and is as wide as
            // GetBounds().GetScale() times scaleX.
            aPoint.X = (float)m_doc.secondaryBarWidth;
            textBounds.Width = (float)m_doc.GetBounds().GetScale() * scaleX;
            DrawText(m_doc.renderedText, g, paint, m_doc.GetFont(), m_doc.GetTextColor(), m_doc.GetFontSize(), m_doc.GetAntiAliasing(), m_doc.GetTextPosition(), defaultDPIndex, textBounds, aPoint, 0, true, m_doc.GetCustomFlag1(), m_doc.GetCustomFlag2());

            if (m_doc.GetSymbology() == BarcodeSymbology.Ean8 ||
                m_doc.GetSymbology() == BarcodeSymbology.Jan8 ||
                m_doc.GetSymbology() == BarcodeSymbology.EanVelocity ||
                m_doc.GetSymbology() == BarcodeSymbology.Ean8CCA || m_doc.GetSymbology() == BarcodeSymbology.Ean8CCB)
            {
                if (m_doc.GetDesignMode())
                {
                    aPoint.X = 0;
                    textBounds.Width = (float)m_doc.secondaryBarWidth;
                    DrawText(StringTable.Get(1869676212), g, paint, m_doc.GetFont(), m_doc.GetTextColor(), m_doc.GetFontSize(), m_doc.GetAntiAliasing(), TextPosition.BelowLeft, defaultDPIndex, textBounds, aPoint, 0, true, false, false);

                    if (m_doc.GetEanEncodingKind() == 0)
                    {
                        aPoint.X = (float)(m_doc.GetBounds().GetScale() + m_doc.secondaryBarWidth) * scaleX;
                        textBounds.Width = (float)m_doc.secondaryBarWidth;
                        DrawText(StringTable.Get(1869676220), g, paint, m_doc.GetFont(), m_doc.GetTextColor(), m_doc.GetFontSize(), m_doc.GetAntiAliasing(), TextPosition.BelowRight, defaultDPIndex, textBounds, aPoint, 0, true, false, false);
                    }
                }
            }
            else if (m_doc.GetSymbology() == BarcodeSymbology.Ean13 ||
                m_doc.GetSymbology() == BarcodeSymbology.Jan13 ||
                m_doc.GetSymbology() == BarcodeSymbology.Ean99 ||
                m_doc.GetSymbology() == BarcodeSymbology.Isbn ||
                m_doc.GetSymbology() == BarcodeSymbology.Ismn ||
                m_doc.GetSymbology() == BarcodeSymbology.Issn ||
                m_doc.GetSymbology() == BarcodeSymbology.UpcA ||
                m_doc.GetSymbology() == BarcodeSymbology.UpcE ||
                m_doc.GetSymbology() == BarcodeSymbology.Ean13CCA || m_doc.GetSymbology() == BarcodeSymbology.Ean13CCB)
            {
                //other symbologies draws extended human readable text
                if ((m_doc.GetSymbology() != BarcodeSymbology.UpcA && m_doc.GetSymbology() != BarcodeSymbology.UpcE) && (m_doc.GetDesignMode() && m_doc.GetEanEncodingKind() == 0 && m_doc.GetEanEncodingKind() == 0))
                {
                    // UPC-A and UPC-E never get the right-hand mark here; the other listed
                    // symbologies get it only in design mode without a supplement.
                    aPoint.X = (float)(m_doc.GetBounds().GetScale() + m_doc.secondaryBarWidth) * scaleX;
                    textBounds.Width = (float)m_doc.secondaryBarWidth;
                    DrawText(StringTable.Get(1869676220), g, paint, m_doc.GetFont(), m_doc.GetTextColor(), m_doc.GetFontSize(), m_doc.GetAntiAliasing(), TextPosition.BelowRight, defaultDPIndex, textBounds, aPoint, 0, true, false, false);
                }
            }

            // The same composite height offset as in the trailing version, used below to place the
            // supplement mark and caption.
            double heightAdjusted = 0d;
            if (m_doc.GetSymbology() == BarcodeSymbology.Ean13CCA || m_doc.GetSymbology() == BarcodeSymbology.Ean13CCB ||
                m_doc.GetSymbology() == BarcodeSymbology.Ean8CCA || m_doc.GetSymbology() == BarcodeSymbology.Ean8CCB ||
                m_doc.GetSymbology() == BarcodeSymbology.UpcACCA || m_doc.GetSymbology() == BarcodeSymbology.UpcACCB ||
                m_doc.GetSymbology() == BarcodeSymbology.UpcECCA || m_doc.GetSymbology() == BarcodeSymbology.UpcECCB)
            {
                //get main barcode height (1D only)
                Complex cmdSize = m_doc.GetBounds().GetCombinedBounds();
                heightAdjusted = cmdSize.GetImaginary() - LengthConverter.ToInches(m_doc.GetUnit(), Math.Max(m_doc.GetAutoTextPosition() ? m_doc.GetTextMargin() : 0, m_doc.GetBarHeight()));
            }

            //draw extended barcode additional information: last scanned number
            if (m_doc.GetDesignMode() && m_doc.GetEanEncodingKind() != 0)
            {
                // The same design-mode mark as in the trailing version, shifted right by one side
                // margin for this origin and with no ascent subtracted.
                aPoint.X = actualSizeInPixels.Width + (float)m_doc.secondaryBarWidth;
                aPoint.Y = (float)(LengthConverter.ToInches(m_doc.GetUnit(), m_doc.GetEanQuietZone() - m_doc.GetTextMargin()) + heightAdjusted);

                textBounds.Width = (float)m_doc.secondaryBarWidth;
                textBounds.Height = quietZoneMarkSize.Height;

                DrawText(StringTable.Get(1869676220), g, paint, m_doc.GetFont(), m_doc.GetTextColor(), m_doc.GetFontSize(), m_doc.GetAntiAliasing(), TextPosition.AboveRight, defaultDPIndex, textBounds, aPoint, 0, true, false, false);
            }

            //RIGHT-ALIGNED
            if (m_doc.GetEanEncodingKind() != 0)
            {
                //measure text
                SkiaSharp.SKSize supportingTextSize = MeasureTextInches(m_doc.GetEanCaption(), m_doc.GetFont(), m_doc.GetFontSize(), m_doc.GetAntiAliasing(), 0f);

                //adjust point
                aPoint.X = (float)(m_doc.GetBounds().GetScale() + LengthConverter.ToInches(m_doc.GetUnit(), m_doc.GetEanGapWidth()) + m_doc.secondaryBarWidth) * scaleX;
                aPoint.Y = (float)(LengthConverter.ToInches(m_doc.GetUnit(), m_doc.GetEanQuietZone() - m_doc.GetTextMargin()) + heightAdjusted);

                // The caption width reaches the right edge of the symbol area plus one side
                // margin, measured from the shifted aPoint.X.
                textBounds.Width = actualSizeInPixels.Width - aPoint.X + (float)m_doc.secondaryBarWidth;
                textBounds.Height = supportingTextSize.Height;

                DrawText(m_doc.GetEanCaption(), g, paint, m_doc.GetFont(), m_doc.GetTextColor(), m_doc.GetFontSize(), m_doc.GetAntiAliasing(), m_doc.GetTextPosition(), defaultDPIndex, textBounds, aPoint, 0, true, m_doc.GetCustomFlag1(), m_doc.GetCustomFlag2());
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Draws ISBT 128 code text and acts only for the two ISBT symbologies. Whether a flag
    /// character is boxed is looked up in ChecksumIdentifier.CheckDigitFlags by the numeric value
    /// of GetIsbtIdKind. For kind 0, the text is split: the last character is boxed, characters 16
    /// and 17 are drawn rotated 90 degrees to its left, and characters 0 to 15 end before those.
    /// Kind 0 without a flag draws nothing. Other kinds draw renderedText as one block and box its
    /// last character; any exception ends drawing silently.
    /// </summary>
    private void Draw_ISBT128_DonationIdentificationNumberText(SkiaSharp.SKCanvas g, SkiaSharp.SKPaint paint, SkiaSharp.SKPoint point, SkiaSharp.SKSize bounds, float xOffset, SkiaSharp.SKSize actualSizeInPixels, float defaultDPIndex)
    {
        try
	    {
            if (m_doc.GetSymbology() == BarcodeSymbology.Isbt128 ||
                m_doc.GetSymbology() == BarcodeSymbology.Isbt128DataMatrix)
            {
                TextPosition alignText = m_doc.GetTextPosition();

                //measure data
                SkiaSharp.SKSize donationIdNumberSize = MeasureTextInches(m_doc.renderedText, m_doc.GetFont(), m_doc.GetFontSize(), m_doc.GetAntiAliasing(), 0f);

                //let's check data to know if donation id number has space for flag character
                bool withFlagCharacter = ChecksumIdentifier.CheckDigitFlags[(int)m_doc.GetIsbtIdKind()];

                string flagCharacter = string.Empty;
                SkiaSharp.SKSize flagCharacterTextSize = SkiaSharp.SKSize.Empty;
                    
                //DonationIdentificationNumber with FlagCharacter?
                if (withFlagCharacter)
	            {
		            //get flag character
                    flagCharacter = m_doc.renderedText.Substring(m_doc.renderedText.Length - 1, 1);
		            flagCharacterTextSize = MeasureTextInches(flagCharacter, m_doc.GetFont(), m_doc.GetFontSize(), m_doc.GetAntiAliasing(), 0f);
                    // Heights here leave out the descent. The paint's descent is in pixels and
                    // dividing by defaultDPIndex gives inches; it reflects whatever font the
                    // shared paint currently holds.
                    flagCharacterTextSize.Height -= (float)Math.Abs(paint.FontMetrics.Descent) / defaultDPIndex;
	            }
                
                if (m_doc.GetIsbtIdKind() == 0)
                {
                    // For kind 0, a position whose name ends with the string from
                    // StringTable.Get(1869676274) is replaced by a centred position. It becomes
                    // AboveCenter when the name starts with the prefix from
                    // StringTable.Get(1869676298), and BelowCenter otherwise.
                    if (m_doc.GetTextPosition().ToString().EndsWith(StringTable.Get(1869676274)))
                    {
                        if (m_doc.GetTextPosition().ToString().StartsWith(StringTable.Get(1869676298)))
                        {
                            alignText = TextPosition.AboveCenter;
                        }
                        else
                        {
                            alignText = TextPosition.BelowCenter;
                        }
                    }
                }
                else
                {
                    DrawText(m_doc.renderedText, g, paint, m_doc.GetFont(), m_doc.GetTextColor(), m_doc.GetFontSize(), m_doc.GetAntiAliasing(), alignText, defaultDPIndex, bounds, point, xOffset, true, m_doc.GetCustomFlag1(), m_doc.GetCustomFlag2());
                }

                
                if (withFlagCharacter)
                {
                    if (alignText.ToString().EndsWith(StringTable.Get(1869676274)))
                    {
                        // For such an end-matching alignment, the text width used to place the box
                        // becomes the whole symbol area, plus one side margin under a horizontal
                        // flip.
                        donationIdNumberSize.Width = actualSizeInPixels.Width + (float)(m_doc.GetFlipHorizontal() ? m_doc.secondaryBarWidth : 0d);
                    }

                    SkiaSharp.SKRect flagCharacterRect = SkiaSharp.SKRect.Empty;

                    if (alignText.ToString().EndsWith(StringTable.Get(1869676274)))
                    {
                        // The box's left edge is set from the alignment suffix: from the text's
                        // right end, from the area's right edge, or from the right end of the
                        // centred text. Cases with the StringTable.Get(1869676298) prefix add
                        // secondaryBarWidth, because those texts are drawn before DrawSymbol's
                        // second translation.
                        flagCharacterRect.Left = donationIdNumberSize.Width - flagCharacterTextSize.Width;
                        if (m_doc.GetTextPosition().ToString().StartsWith(StringTable.Get(1869676298)))
                        {
                            flagCharacterRect.Left += (float)m_doc.secondaryBarWidth;
                        }
                    }
                    else if (alignText.ToString().EndsWith(StringTable.Get(1869676251)))
                    {
                        if (m_doc.GetFlipHorizontal())
                        {
                            flagCharacterRect.Left = actualSizeInPixels.Width - flagCharacterTextSize.Width + (float)m_doc.secondaryBarWidth;
                        }
                        else
                        {
                            flagCharacterRect.Left = actualSizeInPixels.Width - flagCharacterTextSize.Width;
                        }
                        if (alignText.ToString().StartsWith(StringTable.Get(1869676298)))
                        {
                            flagCharacterRect.Left += (float)m_doc.secondaryBarWidth;
                        }
                    }
                    else if (alignText.ToString().EndsWith(StringTable.Get(1869676256)))
                    {
                        if (m_doc.GetFlipHorizontal())
                        {
                            flagCharacterRect.Left = donationIdNumberSize.Width - flagCharacterTextSize.Width;
                        }
                        else
                        {
                            flagCharacterRect.Left = (donationIdNumberSize.Width - flagCharacterTextSize.Width) + (float)m_doc.secondaryBarWidth;
                        }
                        if (alignText == TextPosition.BelowLeft)
                        {
                            flagCharacterRect.Left -= (float)m_doc.secondaryBarWidth;
                        }
                    }
                    else if (alignText.ToString().EndsWith(StringTable.Get(1869676239)))
                    {
                        // Centred example: a 2 in area with a 1.2 in text and a 0.1 in flag gives
                        // (2 - 1.2) / 2 + 1.2 - 0.1 = 1.5 in.
                        flagCharacterRect.Left = (actualSizeInPixels.Width - donationIdNumberSize.Width) / 2 + (donationIdNumberSize.Width) - flagCharacterTextSize.Width;
                        if (alignText.ToString().StartsWith(StringTable.Get(1869676298)))
                        {
                            flagCharacterRect.Left += (float)m_doc.secondaryBarWidth;
                        }
                    }

                    // The box top is the text top moved down by one descent. Its bottom subtracts
                    // the descent again, so the box is the flag height, already without descent,
                    // minus one more descent.
                    flagCharacterRect.Top = point.Y + (float)(Math.Abs(paint.FontMetrics.Descent) / defaultDPIndex);
                    flagCharacterRect.Right = flagCharacterRect.Left + flagCharacterTextSize.Width;

                    flagCharacterRect.Bottom = flagCharacterRect.Top + flagCharacterTextSize.Height;
                    flagCharacterRect.Bottom -= (float)(Math.Abs(paint.FontMetrics.Descent) / defaultDPIndex);

                    if (m_doc.GetIsbtIdKind() == 0)
                    {
                        // For kind 0, the flag character is drawn left-aligned at the box's left
                        // edge, one line at point.Y.
                        DrawText(flagCharacter, g, paint, m_doc.GetFont(), m_doc.GetTextColor(), m_doc.GetFontSize(), m_doc.GetAntiAliasing(), TextPosition.BelowLeft, defaultDPIndex, flagCharacterTextSize, new SkiaSharp.SKPoint(flagCharacterRect.Left, point.Y), xOffset, true, false, false);

                        SkiaSharp.SKSize digitSize = MeasureTextInches(StringTable.Get(1869670410), m_doc.GetFont(), m_doc.GetFontSize(), m_doc.GetAntiAliasing(), 0f);
                        string checkText = m_doc.renderedText.Substring(16, 2);
                        SkiaSharp.SKSize checkTextSize = MeasureTextInches(checkText, m_doc.GetFont(), m_doc.GetFontSize(), m_doc.GetAntiAliasing(), 0f);
                        checkTextSize.Height -= Math.Abs(paint.FontMetrics.Descent) / defaultDPIndex;

                        // The check pair is placed left of the flag by one digit width plus its
                        // own width. The translation adds the pair's height to x because the
                        // 90-degree rotation turns the text's height into horizontal extent; Save
                        // and Restore confine the rotation and scale to this pair.
                        SkiaSharp.SKRect checkTextRect = new SkiaSharp.SKRect(flagCharacterRect.Left - digitSize.Width - checkTextSize.Width, point.Y, point.X + checkTextSize.Width, point.Y + checkTextSize.Height);

                        //rotated characters
                        g.Save();
                        g.Translate((float)LengthConverter.ToPixels(checkTextRect.Left + checkTextSize.Height, defaultDPIndex), (float)LengthConverter.ToPixels(flagCharacterRect.Top, defaultDPIndex) - Math.Abs(paint.FontMetrics.Descent));
                        g.RotateDegrees(90f, 0f, 0f);
                        // The rotated text is scaled by the trimmed text height over the font size
                        // in inches. Example: a 0.12 in height at 12 pt (0.1667 in) gives a scale
                        // of 0.72.
                        float textScale = checkTextSize.Height / ConvertPointToInches(m_doc.GetFontSize());
                        g.Scale(textScale);
                        DrawText(checkText, g, paint, m_doc.GetFont(), m_doc.GetTextColor(), m_doc.GetFontSize(), m_doc.GetAntiAliasing(), TextPosition.BelowLeft, defaultDPIndex, new SkiaSharp.SKSize(checkTextSize.Width * 1.1f, checkTextSize.Height), new SkiaSharp.SKPoint(0f, 0f), 0f, true, false, false);
                        g.Restore();

                        // Characters 0 to 15 end where the flag box starts, less the width of that
                        // text with the string from StringTable.Get(1869676204) appended. The
                        // appended string's width therefore separates the number from the box.
                        string donationIdNumber = m_doc.renderedText.Substring(0, 16);
                        SkiaSharp.SKSize donationIdNumberSpacedSize = MeasureTextInches(donationIdNumber + StringTable.Get(1869676204), m_doc.GetFont(), m_doc.GetFontSize(), m_doc.GetAntiAliasing(), 0f);
                        DrawText(donationIdNumber, g, paint, m_doc.GetFont(), m_doc.GetTextColor(), m_doc.GetFontSize(), m_doc.GetAntiAliasing(), TextPosition.BelowLeft, defaultDPIndex, bounds, new SkiaSharp.SKPoint(point.X + flagCharacterRect.Left - donationIdNumberSpacedSize.Width, point.Y), xOffset, true, m_doc.GetCustomFlag1(), m_doc.GetCustomFlag2());
                    }

                    paint.IsAntialias = false;
                    paint.IsStroke = true;                        
                    // The box stroke width is defaultDPIndex / 100, rounded half away from zero:
                    // 203 dpi gives 2 px and 300 dpi gives 3 px. The box is then inflated on every
                    // side by two stroke widths converted to inches.
                    paint.StrokeWidth = (float)Math.Round((float)(defaultDPIndex / 100), 0, MidpointRounding.AwayFromZero);
                    paint.Color = m_doc.GetTextColor();

                    flagCharacterRect.Inflate(paint.StrokeWidth / defaultDPIndex * 2, paint.StrokeWidth / defaultDPIndex * 2);

                    g.DrawRect(new SkiaSharp.SKRect(
                            (float)LengthConverter.ToPixels(flagCharacterRect.Left, defaultDPIndex), (float)LengthConverter.ToPixels(flagCharacterRect.Top, defaultDPIndex),
                            (float)LengthConverter.ToPixels(flagCharacterRect.Right, defaultDPIndex), (float)LengthConverter.ToPixels(flagCharacterRect.Bottom, defaultDPIndex)),
                            paint);
                }
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Measures each character on its own with the caller's paint and returns their bounds sizes in
    /// order. The rectangle is reused between measurements, so each entry is copied out through
    /// Size. It also switches subpixel text on for the shared paint.
    /// </summary>
    private System.Collections.Generic.List<SkiaSharp.SKSize> MeasureTextMono(string theText, SkiaSharp.SKPaint paint)
    {
        System.Collections.Generic.List<SkiaSharp.SKSize> measures = new System.Collections.Generic.List<SkiaSharp.SKSize>();
        SkiaSharp.SKRect textSize = SkiaSharp.SKRect.Empty;
        for (int i = 0; i < theText.Length; i++)
        {
            paint.SubpixelText = true;
            paint.MeasureText(theText.Substring(i, 1), ref textSize);
            measures.Add(textSize.Size);
        }

        return measures;
    }

    /// <summary>
    /// Draws each line character by character, so that the characters span bounds.Width with equal
    /// gaps between them. Lines are split on Environment.NewLine and on the string from
    /// StringTable.Get(1869676197), and are stacked 1.225 text sizes apart. point marks the top of
    /// the first line, whose baseline lies one ascent below it. Underline and strikethrough run
    /// across the full bounds width on every line.
    /// </summary>
    private void DrawTextMono(SkiaSharp.SKCanvas g, SkiaSharp.SKPaint paint, string theText, SkiaSharp.SKPoint point, SkiaSharp.SKSize bounds, bool underline, bool strikethrough)
    {
        // Null or empty text draws nothing, including no underline or strikethrough.
        if (string.IsNullOrEmpty(theText)) return;

        string[] lines = theText.Split(new string[] { StringTable.Get(1869676197), Environment.NewLine }, StringSplitOptions.None);

        int maxLenChars = 0;
        for (int i = 0; i < lines.Length; i++)
        {
            maxLenChars = Math.Max(maxLenChars, lines[i].Length);
        }

        string[,] chars = new string[lines.Length, maxLenChars];
        SkiaSharp.SKSize[,] charMeasures = new SkiaSharp.SKSize[lines.Length, maxLenChars];

        float[] wordSpacing = new float[lines.Length];

        SkiaSharp.SKSize charSize = SkiaSharp.SKSize.Empty;
        float totalCharsWidth = 0;
        float blankSpace = 0;
        string ch = string.Empty;
        for (int li = 0; li < lines.Length; li++)
        {
            List<SkiaSharp.SKSize> sizes = MeasureTextMono(lines[li], paint);
            for (int i = 0; i < sizes.Count; i++)
            {
                ch = lines[li].Substring(i, 1);
                charSize = sizes[i];

                totalCharsWidth += charSize.Width;

                chars[li, i] = ch;

                charMeasures[li, i] = charSize;
            }

            // Example: bounds of 200 px and five characters totalling 60 px leave 140 px, or 35 px
            // for each of the four gaps. The spacing is then rounded down to a multiple of 0.5, so
            // 35.25 becomes 35 and 35.7 becomes 35.5.
            blankSpace = bounds.Width - totalCharsWidth;
            if (lines[li].Length > 1)
            {
                wordSpacing[li] = blankSpace / (lines[li].Length - 1);
            }
            else
            {
                wordSpacing[li] = blankSpace / 2;
            }

            if (wordSpacing[li] - (int)wordSpacing[li] >= 0.5f)
            {
                wordSpacing[li] = ((int)wordSpacing[li]) + 0.5f;
            }
            else
            {
                wordSpacing[li] = (int)wordSpacing[li];
            }

            // Reset for each line, because the width accumulates per line and would otherwise
            // include earlier lines in the spacing.
            totalCharsWidth = 0;

        }
       

        float x = point.X;
        float y = point.Y + Math.Abs(paint.FontMetrics.Ascent);
        float lineOffset = 0;
        
        float lineHeight = paint.TextSize*1.225f;

        for (int li = 0; li < lines.Length; li++)
        {
            // A single-character line gets half the free space as its spacing and starts indented
            // by it, which centres the character.
            if (lines[li].Length == 1)
            {
                x += wordSpacing[li];
            }

            // The loop runs to the longest line's length. Slots past the end of a shorter line
            // hold null and a zero size, so they are not drawn but still advance x by the spacing.
            for (int ci = 0; ci < chars.GetLength(1); ci++)
            {
                if (chars[li,ci] != null)
                {
                    g.DrawText(chars[li, ci], x, y + lineOffset, paint);
                }
                
                x += charMeasures[li, ci].Width + wordSpacing[li];
            }

            //draw underline
            if (underline)
            {
                using (SkiaSharp.SKPaint linePaint = paint.Clone())
                {
                    linePaint.IsAntialias = false;
                    linePaint.IsStroke = true;
                    // Line thickness is a tenth of the text size, rounded half up to whole pixels;
                    // for example, 25 px text gives 3 px.
                    linePaint.StrokeWidth = (float)(int)(paint.TextSize * 0.1f + 0.5f);

                    // The underline's offset below the baseline comes from the font's
                    // UnderlinePosition when it has one; otherwise the shared paint's current
                    // stroke width is used.
                    float uderlinePos = paint.StrokeWidth;
                    if (paint.FontMetrics.UnderlinePosition.HasValue)
                        uderlinePos = paint.FontMetrics.UnderlinePosition.Value;

                    g.DrawLine(point.X, y + lineOffset + (uderlinePos), point.X + bounds.Width, y + lineOffset + (uderlinePos), linePaint);
                }
            }

            //draw strikethrough
            if (strikethrough)
            {
                using (SkiaSharp.SKPaint linePaint = paint.Clone())
                {
                    linePaint.IsAntialias = false;
                    linePaint.IsStroke = true;
                    linePaint.StrokeWidth = (float)(int)(paint.TextSize * 0.1f + 0.5f);

                    
                    // Strikethrough sits one third of the ascent above the baseline.
                    float stikethroughPos = -Math.Abs(paint.FontMetrics.Ascent) / 3;//approx
                    g.DrawLine(point.X, y + lineOffset + stikethroughPos, point.X + bounds.Width, y + lineOffset + stikethroughPos, linePaint);
                }
                    
            }


            //move down to continue drawing the rest of the lines
            x = point.X;
            
            // The next line goes one line height lower, starting again at the left edge.
            lineOffset += lineHeight;
        }

    }

    /// <summary>
    /// Draws the Base64 image from GetLogoData, centred in cmdSize (in inches), at
    /// GetLogoSizePercent of the width, with the image's aspect ratio kept and faded by
    /// GetLogoOpacity. Example: a 2 in wide area at 50% gives 1 in. A 192 x 96 px image counts as 2
    /// x 1 in at 96 px per inch, so its scale is 0.5 and its height is 0.5 in. Any error is
    /// rethrown to DrawSymbol's caller.
    /// </summary>
    private void SkiaProcessWatermarkImage(SkiaSharp.SKCanvas g, BarcodeRenderer cmd, SkiaSharp.SKSize cmdSize, float defaultDPIndex)
    {
        try
        {
            using (SkiaSharp.SKBitmap watermark = SkiaSharp.SKBitmap.Decode(Convert.FromBase64String(cmd.GetLogoData())))
            {
                float watermarkW = cmdSize.Width * cmd.GetLogoSizePercent() / 100f;

                float watermarkScale = watermarkW / (watermark.Width / 96f);

                float watermarkH = watermark.Height / 96f * watermarkScale;
                if (watermarkW > 0 && watermarkH > 0)
                {

                    using (SkiaSharp.SKPaint p = new SkiaSharp.SKPaint())
                    {
                        // Converts opacity percent to an alpha value, truncated, so 50 gives 127.
                        // The DstIn blend with white at that alpha keeps the image's colors and
                        // multiplies its alpha by that amount.
                        byte alphaChanel = (byte)(cmd.GetLogoOpacity() / 100f * 255f);
                        using (SkiaSharp.SKColorFilter watermarkFilter = SkiaSharp.SKColorFilter.CreateBlendMode(SkiaSharp.SKColors.White.WithAlpha(alphaChanel), SkiaSharp.SKBlendMode.DstIn))
                        {
                            p.ColorFilter = watermarkFilter;
                            float moveToX = (cmdSize.Width - watermarkW) / 2;
                            float moveToY = (cmdSize.Height - watermarkH) / 2;

                            // The image is first resized to the target pixel size with high filter
                            // quality, then drawn into the matching rectangle. The pixel
                            // dimensions are truncated to whole numbers.
                            using (SkiaSharp.SKBitmap resizedWatermark = watermark.Resize(new SkiaSharp.SKImageInfo((int)(watermarkW * defaultDPIndex), (int)(watermarkH * defaultDPIndex)), SkiaSharp.SKFilterQuality.High))
                            {
                                g.DrawBitmap(resizedWatermark, new SkiaSharp.SKRect((moveToX * defaultDPIndex), (moveToY * defaultDPIndex), (moveToX + watermarkW) * defaultDPIndex, (watermarkH + moveToY) * defaultDPIndex), p);

                            }
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            throw (ex);
        }
    }

    /// <summary>
    /// Paints a centred 0.27559057 in square over the symbol area in cmdSize (in inches). It draws
    /// white first, then a bar-colored square inset 0.02 in, then a white 0.05 x 0.153333 in
    /// vertical bar and a white 0.1566667 x 0.0466667 in horizontal bar crossing it. Inches are
    /// multiplied by defaultDPIndex directly. Example: a 1 in wide area puts the square at x ≈
    /// 0.3622 in. Nothing is drawn when either side of cmdSize is zero or less.
    /// </summary>
    private void SkiaDrawSwissCross(SkiaSharp.SKCanvas g, SkiaSharp.SKSize cmdSize, float defaultDPIndex)
    {
        if (cmdSize.Width > 0 && cmdSize.Height > 0)
        {
            using (SkiaSharp.SKPaint p = new SkiaSharp.SKPaint())
            {
                //paint white square around cross and black square inside the white square
                float crossSize = (float)0.27559057;
                float crossX = (cmdSize.Width - crossSize) / 2;
                float crossY = (cmdSize.Height - crossSize) / 2;
                //Square (white)
                p.Style = SkiaSharp.SKPaintStyle.Fill;
                p.Color = SkiaSharp.SKColors.White;
                g.DrawRect(new SkiaSharp.SKRect((crossX * defaultDPIndex), (crossY * defaultDPIndex), (crossX + crossSize) * defaultDPIndex, (crossY + crossSize) * defaultDPIndex), p);

                //Square (black)
                p.Color = m_doc.GetBarColor();
                g.DrawRect(new SkiaSharp.SKRect((crossX + 0.02f) * defaultDPIndex, (crossY + 0.02f) * defaultDPIndex, (crossX + crossSize - 0.02f) * defaultDPIndex, (crossY + crossSize - 0.02f) * defaultDPIndex), p);

                //Vertical (white)
                p.Color = SkiaSharp.SKColors.White;
                g.DrawRect(new SkiaSharp.SKRect((crossX + 0.113333f) * defaultDPIndex, (crossY + 0.0566667f) * defaultDPIndex, (crossX + 0.113333f + 0.05f) * defaultDPIndex, (crossY + 0.0566667f + 0.153333f) * defaultDPIndex), p);

                //Horizontal (white)         
                p.Color = SkiaSharp.SKColors.White;
                g.DrawRect(new SkiaSharp.SKRect((crossX + 0.06f) * defaultDPIndex, (crossY + 0.11f) * defaultDPIndex, (crossX + 0.06f + 0.1566667f) * defaultDPIndex, (crossY + 0.11f + 0.0466667f) * defaultDPIndex), p);
            }
        }
    }
}
