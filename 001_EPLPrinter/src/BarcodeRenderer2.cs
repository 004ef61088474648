/*
 * Wraps a barcode model (barcode) and a painter (painter) behind a large set of get/set pairs.
 * Most pairs forward straight to barcode, and many setters reject out-of-range values with
 * ArgumentException before storing them. Output goes through CreateBitmap, which records the DPI,
 * can snap stored lengths to whole dots, and calls ComputeLayout; when the model is dirty,
 * ComputeLayout re-renders it and, in compact mode, first fits it into the configured box.
 * CreateBitmap then sizes a bitmap in whole dots, rotates the canvas, draws through DrawContent
 * and adds an optional frame. currentDpi is shared state: CreateBitmap and DrawContent write it,
 * and ComputeLayout reads it for its one-dot limits. The two static texts are shared by every
 * instance and copied into barcode on each layout.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

/// <summary>
/// Most members are one-line forwards to barcode, and the wrapper's name often differs from the
/// member it forwards to. To see which setting a call really changes, and which getter reads it
/// back, follow the forwarded member rather than the wrapper name.
/// </summary>
[Serializable]
internal sealed class BarcodeRenderer2 : ISerializable, IXmlSerializable, IDisposable
{
    /// <summary>
    /// Pixel size of the bitmap made by the last CreateBitmap call, after the width/height swap for
    /// 90 and 270 degree rotation. Both are reset to 0 at the start of each call.
    /// </summary>
    internal int ImageWidth;
    internal int ImageHeight;
    /// <summary>
    /// Kept here and not forwarded to barcode. CreateBitmap turns it into a canvas rotation of 0,
    /// 90, 180 or 270 degrees.
    /// </summary>
    private Orientation rotation;
    /// <summary>
    /// Multiplier used by ApplyXDimension. Zero switches that scaling off; SetXDimension rejects
    /// negatives.
    /// </summary>
    private float xDimension;
    /// <summary>
    /// Only takes effect when autoSize is false. ComputeLayout then fits the symbol into Width x
    /// TotalHeight, and CreateBitmap sizes the bitmap to that box without the frame allowance.
    /// </summary>
    private bool compactLayout;
    internal BarcodeRenderer barcode = new BarcodeRenderer();
    internal SymbolRenderer painter = new SymbolRenderer();
    /// <summary>
    /// Defaults to true, in which case the bitmap is sized from the painter's layout, ComputeLayout
    /// snaps lengths to dots, and the compact fitting block is skipped.
    /// </summary>
    private bool autoSize = true;
    /// <summary>
    /// Real part is the layout width and imaginary part the layout height, in inches at scale 1.
    /// CreateBitmap fills it from painter.CalculateLayoutSize and uses it both to size the bitmap
    /// and to centre the content.
    /// </summary>
    private Complex layoutSize = new Complex(0d, 0d);
    /// <summary>
    /// Starts at 96. CreateBitmap and DrawContent overwrite it with the DPI being rendered.
    /// ComputeLayout reads it as the one-dot minimum, 1 / currentDpi inch, and also copies it into
    /// barcode.maxiCodeScale.
    /// </summary>
    private float currentDpi = 96f;
    /// <summary>
    /// Document metadata texts that CreatePdfMetadata copies into the PDF metadata object. Their
    /// initial values come from StringTable lookups.
    /// </summary>
    internal string Author = StringTable.bad(1869664863);
    internal string Creator = StringTable.bad(1869664821);
    internal string Producer = StringTable.bad(1869664821);
    internal string Title = StringTable.bad(1869664774);
    internal string Subject = StringTable.bad(1869664774);

    /// <summary>
    /// Static, so every instance shares one prefix and one suffix. ComputeLayout copies them into
    /// barcode.noteText and barcode.extraNoteText at the start of every call, so a change shows up
    /// in each instance's next layout.
    /// </summary>
    private static string sharedPrefix = string.Empty;
    private static string sharedSuffix = string.Empty;

    /// <summary>
    /// A new instance turns on barcode's extended-mode flag through SetFixedWidth(true); every
    /// other setting keeps barcode's defaults.
    /// </summary>
    public BarcodeRenderer2()
    {
        SetFixedWidth(true);
    }

    protected BarcodeRenderer2(SerializationInfo info, StreamingContext context)
    {
    }

    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
    }

    public XmlSchema GetSchema()
    {
        return null;
    }

    public void ReadXml(XmlReader reader)
    {
    }

    public void WriteXml(XmlWriter writer)
    {
    }

    /// <summary>
    /// No null check is made here. A null stored here is passed as-is into barcode at the next
    /// ComputeLayout.
    /// </summary>
    public static string GetSharedPrefix() { return sharedPrefix; }
    public static void SetSharedPrefix(string value) { sharedPrefix = value; }
    public static string GetSharedSuffix() { return sharedSuffix; }
    public static void SetSharedSuffix(string value) { sharedSuffix = value; }

    /// <summary>
    /// The pairs are crossed over. IsBarcodeValid and SetHumanReadable share barcode's checksum
    /// flag. IsHumanReadable and SetInverted share the anti-aliasing flag.
    /// </summary>
    public bool IsBarcodeValid() { return barcode.GetAddChecksum(); }
    public void SetHumanReadable(bool value) { barcode.SetAddChecksum(value); }
    /// <summary>
    /// CreateBitmap uses this value as the frame paint's IsAntialias. ComputeLayout passes it to
    /// painter.MeasureTextInches for both header and code text.
    /// </summary>
    public bool IsHumanReadable() { return barcode.GetAntiAliasing(); }
    public void SetInverted(bool value) { barcode.SetAntiAliasing(value); }

    public bool IsAutoSize() { return autoSize; }
    /// <summary>
    /// Only changes the local field and does not mark barcode dirty. The new mode is used by the
    /// next CreateBitmap and by the next ComputeLayout that finds the model dirty.
    /// </summary>
    public void SetAutoSize(bool value)
    {
        if (autoSize != value) autoSize = value;
    }

    public int GetModuleCount() { return barcode.GetAztecEccPercent(); }
    public void SetModuleCount(int value) { barcode.SetAztecEccPercent(value); }
    public SquareSymbolSize GetEncoding() { return barcode.GetAztecSymbolSize(); }
    public void SetEncoding(SquareSymbolSize value) { barcode.SetAztecSymbolSize(value); }

    /// <summary>
    /// Reads and writes barcode's Aztec module size. In compact mode ComputeLayout overwrites that
    /// size with the fitted module size.
    /// </summary>
    public double GetMargin() { return barcode.GetAztecModuleSize(); }
    public void SetMargin(double value)
    {
        // !(value > 0d) rejects zero, negatives and NaN, because any comparison with NaN is false.
        // The same form guards the other positive-length setters below.
        if (!(value > 0d)) throw new ArgumentException(StringTable.bad(1869667828));
        barcode.SetAztecModuleSize(value);
    }

    public int GetBorderWidth() { return barcode.GetAztecMaskPattern(); }
    public void SetBorderWidth(int value) { barcode.SetAztecMaskPattern(value); }
    /// <summary>
    /// Reads barcode's back colour. CreateBitmap clears the whole bitmap with this colour before
    /// drawing.
    /// </summary>
    public SkiaSharp.SKColor GetForeground() { return barcode.GetBackColor(); }
    public void SetForeground(SkiaSharp.SKColor value) { barcode.SetBackColor(value); }
    public Margins GetPadding() { return barcode.GetPadding(); }
    public void SetPadding(Margins value) { barcode.SetPadding(value); }
    public MeasureUnit GetUnit() { return barcode.GetUnit(); }

    /// <summary>
    /// Stored lengths are converted from the old unit to the new one before the unit changes.
    /// ConvertUnits receives barcode.GetUnit() while it still holds the old unit; reversing the two
    /// lines would turn the conversion into a no-op. For example, inches to millimetres turns 0.5
    /// into 12.7. The conversion goes through the validating setters, so a stored length that a
    /// setter rejects throws partway through: earlier lengths are already converted and the unit
    /// stays unchanged.
    /// </summary>
    public void SetUnit(MeasureUnit value)
    {
        ConvertUnits(barcode.GetUnit(), value);
        barcode.SetUnit(value);
    }

    public SkiaSharp.SKColor GetBackground() { return barcode.GetBarColor(); }
    public void SetBackground(SkiaSharp.SKColor value) { barcode.SetBarColor(value); }

    /// <summary>
    /// Reads and writes barcode's bar height. ApplyXDimension writes the scaled bar height through
    /// this pair.
    /// </summary>
    public double GetBarWidth() { return barcode.GetBarHeight(); }
    public void SetBarWidth(double value)
    {
        if (!(value > 0d)) throw new ArgumentException(StringTable.bad(1869667828));
        barcode.SetBarHeight(value);
    }

    public double GetBarRatio() { return barcode.GetBarRatio(); }
    public void SetBarRatio(double value)
    {
        if (!(value > 0d)) throw new ArgumentException(StringTable.bad(1869667828));
        barcode.SetBarRatio(value);
    }

    /// <summary>
    /// Reads and writes barcode's bar width. ComputeLayout later resets this value to one dot as
    /// the compact-mode base module.
    /// </summary>
    public double GetSpacing() { return barcode.GetBarWidth(); }
    public void SetSpacing(double value)
    {
        if (!(value > 0d)) throw new ArgumentException(StringTable.bad(1869667828));
        barcode.SetBarWidth(value);
    }

    /// <summary>
    /// Reads and writes barcode's bar width adjustment. No range check is applied.
    /// </summary>
    public double GetQuietZone() { return barcode.GetBarWidthAdjustment(); }
    public void SetQuietZone(double value) { barcode.SetBarWidthAdjustment(value); }
    public LineStyle GetTextAlignment() { return barcode.GetBearerBarStyle(); }
    public void SetTextAlignment(LineStyle value) { barcode.SetBearerBarStyle(value); }

    /// <summary>
    /// Reads and writes barcode's bearer bar width. ComputeLayout subtracts twice this value from
    /// the measured height when bearer bars are present.
    /// </summary>
    public double GetTextSize() { return barcode.GetBearerBarWidth(); }
    public void SetTextSize(double value)
    {
        // value <= 0d rejects zero and negatives. Unlike the !(value > 0d) checks, a NaN compares
        // false here and is stored.
        if (value <= 0d) throw new ArgumentException(StringTable.bad(1869667828));
        barcode.SetBearerBarWidth(value);
    }

    public SkiaSharp.SKTypeface GetTypeface() { return barcode.GetFont(); }
    public void SetTypeface(SkiaSharp.SKTypeface value) { barcode.SetFont(value); }
    /// <summary>
    /// barcode's font size. ApplyXDimension sets it to 8 x xDimension when code text is shown.
    /// </summary>
    public float GetTextScale() { return barcode.GetFontSize(); }
    public void SetTextScale(float value) { barcode.SetFontSize(value); }
    public SkiaSharp.SKColor GetTextColor() { return barcode.GetForeColor(); }
    public void SetTextColor(SkiaSharp.SKColor value) { barcode.SetForeColor(value); }
    public SkiaSharp.SKTypeface GetLabelTypeface() { return barcode.GetCaptionFont(); }
    public void SetLabelTypeface(SkiaSharp.SKTypeface value) { barcode.SetCaptionFont(value); }
    public float GetLabelSize() { return barcode.GetCaptionFontSize(); }
    public void SetLabelSize(float value) { barcode.SetCaptionFontSize(value); }
    /// <summary>
    /// Maps to barcode's border colour, which is separate from the palette colour that
    /// GetBorderColor further down returns.
    /// </summary>
    public SkiaSharp.SKColor GetLabelColor() { return barcode.GetBorderColor(); }
    public void SetLabelColor(SkiaSharp.SKColor value) { barcode.SetBorderColor(value); }
    public bool IsTextBold() { return barcode.GetCustomFlag1(); }
    public void SetTextBold(bool value) { barcode.SetCustomFlag1(value); }
    public bool IsTextItalic() { return barcode.GetCustomFlag2(); }
    public void SetTextItalic(bool value) { barcode.SetCustomFlag2(value); }
    public bool IsTextUnderline() { return barcode.GetCustomFlag3(); }
    public void SetTextUnderline(bool value) { barcode.SetCustomFlag3(value); }
    public bool IsLabelVisible() { return barcode.GetCustomFlag4(); }
    public void SetLabelVisible(bool value) { barcode.SetCustomFlag4(value); }
    /// <summary>
    /// barcode's text colour is used as the frame line colour. CreateBitmap skips the frame when
    /// this is transparent.
    /// </summary>
    public SkiaSharp.SKColor GetLineColor() { return barcode.GetTextColor(); }
    public void SetLineColor(SkiaSharp.SKColor value) { barcode.SetTextColor(value); }
    /// <summary>
    /// barcode's angle value acts as the frame line width. CreateBitmap and ComputeLayout both
    /// reserve it on each side of the symbol, and ApplyXDimension rewrites it only when it is
    /// already positive.
    /// </summary>
    public double GetLineWidth() { return barcode.GetAngle(); }
    public void SetLineWidth(double value) { barcode.SetAngle(value); }
    /// <summary>
    /// barcode's top margin. ComputeLayout subtracts it from TotalHeight as part of the usable
    /// height.
    /// </summary>
    public double GetLineSpacing() { return barcode.GetTopMargin(); }
    public void SetLineSpacing(double value) { barcode.SetTopMargin(value); }
    public Quadrant GetLogo() { return barcode.GetPrimaryQuadrant(); }
    public void SetLogo(Quadrant value) { barcode.SetPrimaryQuadrant(value); }
    public Quadrant GetWatermark() { return barcode.GetSecondaryQuadrant(); }
    public void SetWatermark(Quadrant value) { barcode.SetSecondaryQuadrant(value); }
    /// <summary>
    /// Reads and writes barcode's data code, which is separate from the header text held by
    /// GetHeader and SetHeader.
    /// </summary>
    public string GetTitleText() { return barcode.GetCode(); }
    public void SetTitleText(string value) { barcode.SetCode(value); }
    public Code128CharSet GetCodeSet() { return barcode.GetCode128CharSet(); }
    public void SetCodeSet(Code128CharSet value) { barcode.SetCode128CharSet(value); }
    public SymbolOption GetOutputFormat() { return barcode.GetSymbolOption(); }
    public void SetOutputFormat(SymbolOption value) { barcode.SetSymbolOption(value); }
    public TextPosition GetColorScheme() { return barcode.GetCodePosition(); }
    public void SetColorScheme(TextPosition value) { barcode.SetCodePosition(value); }
    public CompactionMode GetResolutionProfile() { return barcode.GetDataMatrixCompaction(); }
    public void SetResolutionProfile(CompactionMode value) { barcode.SetDataMatrixCompaction(value); }
    public DataMatrixSize GetDataMatrixSize() { return barcode.GetDataMatrixSize(); }
    public void SetDataMatrixSize(DataMatrixSize value) { barcode.SetDataMatrixSize(value); }

    public double GetMinimumHeight() { return barcode.GetDataMatrixModuleSize(); }
    public void SetMinimumHeight(double value)
    {
        if (!(value > 0d)) throw new ArgumentException(StringTable.bad(1869667828));
        barcode.SetDataMatrixModuleSize(value);
    }

    public bool IsChecksumRequired() { return barcode.GetDataMatrixEscapeEnabled(); }
    public void SetChecksumRequired(bool value) { barcode.SetDataMatrixEscapeEnabled(value); }
    public bool IsExtendedMode() { return barcode.GetDisplayStartStop(); }
    public void SetExtendedMode(bool value) { barcode.SetDisplayStartStop(value); }
    /// <summary>
    /// barcode's display-code flag. ComputeLayout measures code text only when this flag is set,
    /// and ApplyXDimension scales the text size only when it is set.
    /// </summary>
    public bool IsCompressed() { return barcode.GetDisplayCode(); }
    public void SetCompressed(bool value) { barcode.SetDisplayCode(value); }
    public bool IsGuarded() { return barcode.GetDesignMode(); }
    public void SetGuarded(bool value) { barcode.SetDesignMode(value); }
    public bool IsEmbedded() { return barcode.GetDisplayChecksum(); }
    public void SetEmbedded(bool value) { barcode.SetDisplayChecksum(value); }
    /// <summary>
    /// barcode's EAN encoding kind. FormatSupplementData reads it to choose between two and five
    /// digits, so set it before SetData.
    /// </summary>
    public EncodingKind GetErrorLevel() { return barcode.GetEanEncodingKind(); }
    public void SetErrorLevel(EncodingKind value) { barcode.SetEanEncodingKind(value); }

    public string GetData() { return barcode.GetEanCaption(); }
    /// <summary>
    /// Accepts three cases. A value that matches the looked-up pattern is formatted and stored. A
    /// null or empty value stores the formatted form of a fixed looked-up text. Anything else
    /// throws ArgumentException and leaves the stored caption unchanged.
    /// </summary>
    public void SetData(string value)
    {
        // The null guard comes first because Regex.IsMatch throws ArgumentNullException on null
        // input. An empty string reaches the second branch only when the pattern does not match
        // it.
        if (value != null && Regex.IsMatch(value, StringTable.bad(1869676189)))
        {
            barcode.SetEanCaption(FormatSupplementData(value));
            return;
        }
        if (string.IsNullOrEmpty(value))
        {
            barcode.SetEanCaption(FormatSupplementData(StringTable.bad(1869670410)));
            return;
        }
        throw new ArgumentException(StringTable.bad(1869667783));
    }

    public double GetXOffset() { return barcode.GetEanGapWidth(); }
    public void SetXOffset(double value) { barcode.SetEanGapWidth(value); }
    public double GetYOffset() { return barcode.GetEanQuietZone(); }
    public void SetYOffset(double value) { barcode.SetEanQuietZone(value); }
    /// <summary>
    /// barcode's extended-mode flag. The constructor sets it to true.
    /// </summary>
    public bool IsFixedWidth() { return barcode.GetExtendedMode(); }
    public void SetFixedWidth(bool value) { barcode.SetExtendedMode(value); }
    public bool IsWrapped() { return barcode.GetAutoTextPosition(); }
    public void SetWrapped(bool value) { barcode.SetAutoTextPosition(value); }
    /// <summary>
    /// barcode's text margin. ComputeLayout keeps its offset from the bar height constant when it
    /// rescales bars.
    /// </summary>
    public double GetContentHeight() { return barcode.GetTextMargin(); }
    public void SetContentHeight(double value) { barcode.SetTextMargin(value); }

    /// <summary>
    /// barcode's vertical scale is the box height. In compact mode it is the starting point for
    /// every usable-height formula in ComputeLayout.
    /// </summary>
    public double GetTotalHeight() { return barcode.GetVerticalScale(); }
    public void SetTotalHeight(double value)
    {
        if (!(value > 0d)) throw new ArgumentException(StringTable.bad(1869667828));
        barcode.SetVerticalScale(value);
    }

    public bool IsStretched() { return barcode.GetAutoValidate(); }
    public void SetStretched(bool value) { barcode.SetAutoValidate(value); }
    public string GetDisplayText() { return barcode.GetCaption(); }
    public void SetDisplayText(string value) { barcode.SetCaption(value); }
    public IdKind GetCheckDigitMode() { return barcode.GetIsbtIdKind(); }
    public void SetCheckDigitMode(IdKind value) { barcode.SetIsbtIdKind(value); }
    public MaxiCodeMode GetCaptionStyle() { return barcode.GetMaxiCodeMode(); }
    public void SetCaptionStyle(MaxiCodeMode value) { barcode.SetMaxiCodeMode(value); }
    public bool IsRotated() { return barcode.GetMaxiCodeProcessTilde(); }
    public void SetRotated(bool value) { barcode.SetMaxiCodeProcessTilde(value); }
    public bool IsSecure() { return barcode.GetMaxiCodeUseScale(); }
    public void SetSecure(bool value) { barcode.SetMaxiCodeUseScale(value); }
    public int GetSegmentCount() { return barcode.GetMaxiCodeSymbolIndex(); }
    public void SetSegmentCount(int value) { barcode.SetMaxiCodeSymbolIndex(value); }
    public int GetColumns() { return barcode.GetMaxiCodeSymbolCount(); }
    public void SetColumns(int value) { barcode.SetMaxiCodeSymbolCount(value); }
    public RectangularMatrixSize GetSeparatorStyle() { return barcode.GetMicroPdf417Size(); }
    public void SetSeparatorStyle(RectangularMatrixSize value) { barcode.SetMicroPdf417Size(value); }
    public MicroQRVersion GetGuardStyle() { return barcode.GetMicroQrVersion(); }
    public void SetGuardStyle(MicroQRVersion value) { barcode.SetMicroQrVersion(value); }
    public CheckAlgorithm GetTextPosition() { return barcode.GetMsiCheckAlgorithm(); }
    public void SetTextPosition(CheckAlgorithm value) { barcode.SetMsiCheckAlgorithm(value); }

    public double GetModuleSpacing() { return barcode.GetPdf417AspectRatio(); }
    /// <summary>
    /// Both ends are inclusive: 0 and 1 are accepted and 1.01 throws. NaN fails both comparisons
    /// and is stored.
    /// </summary>
    public void SetModuleSpacing(double value)
    {
        if (value < 0d || value > 1d) throw new ArgumentException(StringTable.bad(1869667730));
        barcode.SetPdf417AspectRatio(value);
    }

    public int GetVersion() { return barcode.GetPdf417Rows(); }
    /// <summary>
    /// Inclusive range 0 to 30. ComputeLayout sets this to 3 in compact mode when both it and the
    /// column count are 0.
    /// </summary>
    public void SetVersion(int value)
    {
        if (value > 30 || value < 0) throw new ArgumentException(StringTable.bad(1869667665));
        barcode.SetPdf417Rows(value);
    }

    public ResourceKind GetEncodingMode() { return barcode.GetPdf417ResourceKind(); }
    public void SetEncodingMode(ResourceKind value) { barcode.SetPdf417ResourceKind(value); }
    public ErrorCorrectionLevel GetMaskPattern() { return barcode.GetPdf417ErrorCorrection(); }
    public void SetMaskPattern(ErrorCorrectionLevel value) { barcode.SetPdf417ErrorCorrection(value); }

    public string GetSecondaryData() { return barcode.GetMacroPdfFileId(); }
    public void SetSecondaryData(string value)
    {
        // The value must match LookupTables.FileIdPattern. A null value makes Regex.IsMatch throw
        // ArgumentNullException instead of the ArgumentException raised here.
        if (!Regex.IsMatch(value, LookupTables.FileIdPattern)) throw new ArgumentException(StringTable.bad(1869667607));
        barcode.SetMacroPdfFileId(value);
    }

    public int GetRowCount() { return barcode.GetPdf417Columns(); }
    public void SetRowCount(int value)
    {
        // Zero is a separate allowed value; otherwise the range is 3 to 90 inclusive. For example,
        // 0 and 3 are accepted and 2 or 91 throw.
        if (value != 0 && (value > 90 || value < 3)) throw new ArgumentException(StringTable.bad(1869667426));
        barcode.SetPdf417Columns(value);
    }

    public int GetMaxRows() { return barcode.GetMacroPdfSegmentIndex(); }
    public void SetMaxRows(int value)
    {
        // Only an upper bound of 99999 is enforced, so negative values are stored.
        if (value > 99999) throw new ArgumentException(StringTable.bad(1869668323));
        barcode.SetMacroPdfSegmentIndex(value);
    }

    public int GetStartCode() { return barcode.GetMacroPdfSegmentCount(); }
    public void SetStartCode(int value)
    {
        // When GetMaxRows is positive the value must be below it; for example, with 5 only 0 to 4
        // pass. It must also lie in 0 to 99998. Set GetMaxRows first: later changes to it do not
        // re-check a value already stored here.
        if (GetMaxRows() > 0 && value >= GetMaxRows()) throw new ArgumentException(StringTable.bad(1869668249));
        if (value < 0 || value > 99998) throw new ArgumentException(StringTable.bad(1869668175));
        barcode.SetMacroPdfSegmentCount(value);
    }

    public bool IsUpperCase() { return barcode.GetPdf417Truncated(); }
    public void SetUpperCase(bool value) { barcode.SetPdf417Truncated(value); }

    /// <summary>
    /// The narrow, wide and space widths map to barcode's default, large and small module sizes. In
    /// compact mode ComputeLayout resets the small and large sizes and scales all three
    /// horizontally.
    /// </summary>
    public double GetNarrowBarWidth() { return barcode.GetDefaultModuleSize(); }
    public void SetNarrowBarWidth(double value)
    {
        if (!(value > 0d)) throw new ArgumentException(StringTable.bad(1869667828));
        barcode.SetDefaultModuleSize(value);
    }

    public double GetWideBarWidth() { return barcode.GetLargeModuleSize(); }
    public void SetWideBarWidth(double value)
    {
        if (!(value > 0d)) throw new ArgumentException(StringTable.bad(1869667828));
        barcode.SetLargeModuleSize(value);
    }

    public double GetSpaceWidth() { return barcode.GetSmallModuleSize(); }
    public void SetSpaceWidth(double value)
    {
        if (!(value > 0d)) throw new ArgumentException(StringTable.bad(1869667828));
        barcode.SetSmallModuleSize(value);
    }

    /// <summary>
    /// The Planet and Postnet pairs forward to the same two postal bar heights. ConvertUnits and
    /// ScaleToDpi call only one pair, chosen by barcode type, because calling both would convert
    /// these fields twice.
    /// </summary>
    public double GetPlanetBarWidth() { return barcode.GetPostalShortBarHeight(); }
    public void SetPlanetBarWidth(double value)
    {
        if (!(value > 0d)) throw new ArgumentException(StringTable.bad(1869667828));
        barcode.SetPostalShortBarHeight(value);
    }

    public double GetPlanetSpacing() { return barcode.GetPostalTallBarHeight(); }
    public void SetPlanetSpacing(double value)
    {
        if (!(value > 0d)) throw new ArgumentException(StringTable.bad(1869667828));
        barcode.SetPostalTallBarHeight(value);
    }

    public double GetPostnetBarWidth() { return barcode.GetPostalShortBarHeight(); }
    public void SetPostnetBarWidth(double value)
    {
        if (!(value > 0d)) throw new ArgumentException(StringTable.bad(1869667828));
        barcode.SetPostalShortBarHeight(value);
    }

    public double GetPostnetSpacing() { return barcode.GetPostalTallBarHeight(); }
    public void SetPostnetSpacing(double value)
    {
        if (!(value > 0d)) throw new ArgumentException(StringTable.bad(1869667828));
        barcode.SetPostalTallBarHeight(value);
    }

    /// <summary>
    /// barcode's IMB tracker width is scaled vertically in compact mode. For the listed four-state
    /// postal types it must stay at least one dot tall.
    /// </summary>
    public double GetCheckMargin() { return barcode.GetImbTrackerWidth(); }
    public void SetCheckMargin(double value)
    {
        if (!(value > 0d)) throw new ArgumentException(StringTable.bad(1869667828));
        barcode.SetImbTrackerWidth(value);
    }

    /// <summary>
    /// barcode's IMB bar pitch is reset to one dot in compact mode and then scaled horizontally.
    /// </summary>
    public double GetTopMargin() { return barcode.GetImbBarPitch(); }
    public void SetTopMargin(double value)
    {
        if (!(value > 0d)) throw new ArgumentException(StringTable.bad(1869667828));
        barcode.SetImbBarPitch(value);
    }

    public double GetBottomMargin() { return barcode.GetImbFullBarHeight(); }
    public void SetBottomMargin(double value)
    {
        if (!(value > 0d)) throw new ArgumentException(StringTable.bad(1869667828));
        barcode.SetImbFullBarHeight(value);
    }

    public bool IsDotted() { return barcode.GetEanInverted(); }
    public void SetDotted(bool value) { barcode.SetEanInverted(value); }
    public string GetNote() { return barcode.GetQrEncodingName(); }
    public void SetNote(string value) { barcode.SetQrEncodingName(value); }
    public EncodingMode GetSubtitle() { return barcode.GetQrEncodingMode(); }
    public void SetSubtitle(EncodingMode value) { barcode.SetQrEncodingMode(value); }
    public QrErrorCorrectionLevel GetAlignment() { return barcode.GetQrErrorCorrection(); }
    public void SetAlignment(QrErrorCorrectionLevel value) { barcode.SetQrErrorCorrection(value); }
    public QrVersion GetBorderStyle() { return barcode.GetQrVersion(); }
    public void SetBorderStyle(QrVersion value) { barcode.SetQrVersion(value); }

    /// <summary>
    /// barcode's QR module size. In compact mode ComputeLayout uses this value as the base for
    /// every square-module size.
    /// </summary>
    public double GetPaddingScale() { return barcode.GetQrModuleSize(); }
    public void SetPaddingScale(double value)
    {
        if (!(value > 0d)) throw new ArgumentException(StringTable.bad(1869667828));
        barcode.SetQrModuleSize(value);
    }

    public bool IsDoubleLine() { return barcode.GetQrEscapeEnabled(); }
    public void SetDoubleLine(bool value) { barcode.SetQrEscapeEnabled(value); }

    public double GetGap() { return barcode.GetQuietZoneWidth(); }
    public void SetGap(double value)
    {
        // Zero is allowed here. !(value >= 0d) still rejects negatives and NaN.
        if (!(value >= 0d)) throw new ArgumentException(StringTable.bad(1869668097));
        barcode.SetQuietZoneWidth(value);
    }

    /// <summary>
    /// Only stored locally; CreateBitmap reads it to rotate the canvas.
    /// </summary>
    public Orientation GetRotation() { return rotation; }
    public void SetRotation(Orientation value) { rotation = value; }

    public int GetPrecision() { return barcode.GetDataBarSegmentsPerRow(); }
    public void SetPrecision(int value) { barcode.SetDataBarSegmentsPerRow(value); }
    public BarcodeSymbology GetBarcodeType() { return barcode.GetSymbology(); }
    public void SetBarcodeType(BarcodeSymbology value) { barcode.SetSymbology(value); }
    public FrameStyle GetSymbolMode() { return barcode.GetFrameStyle(); }
    public void SetSymbolMode(FrameStyle value) { barcode.SetFrameStyle(value); }
    public string GetHeader() { return barcode.GetText(); }
    public void SetHeader(string value) { barcode.SetText(value); }
    public TextPosition GetFooter() { return barcode.GetTextPosition(); }
    public void SetFooter(TextPosition value) { barcode.SetTextPosition(value); }
    /// <summary>
    /// barcode's left margin is subtracted from TotalHeight in every compact-mode usable-height
    /// formula, not from the width.
    /// </summary>
    public double GetHeight() { return barcode.GetLeftMargin(); }
    public void SetHeight(double value) { barcode.SetLeftMargin(value); }
    public UpcENumberSystem GetCompression() { return barcode.GetUpcENumberSystem(); }
    public void SetCompression(UpcENumberSystem value) { barcode.SetUpcENumberSystem(value); }
    /// <summary>
    /// barcode's auto-size flag, which is separate from the local autoSize field. When it is set,
    /// ComputeLayout does not subtract the gap from the text wrap width.
    /// </summary>
    public bool IsInverse() { return barcode.GetAutoSize(); }
    public void SetInverse(bool value) { barcode.SetAutoSize(value); }
    public SymbolStyle GetTextMode() { return barcode.GetSymbolStyle(); }
    public void SetTextMode(SymbolStyle value) { barcode.SetSymbolStyle(value); }

    public int GetLength() { return barcode.GetSizePercent(); }
    public void SetLength(int value)
    {
        // Any positive percentage is accepted; zero and negatives throw.
        if (value <= 0) throw new ArgumentException(StringTable.bad(1869668037));
        barcode.SetSizePercent(value);
    }

    /// <summary>
    /// barcode's horizontal scale is the box width used by the compact fit and by fixed-size
    /// bitmaps.
    /// </summary>
    public double GetWidth() { return barcode.GetHorizontalScale(); }
    public void SetWidth(double value)
    {
        if (!(value > 0d)) throw new ArgumentException(StringTable.bad(1869667828));
        barcode.SetHorizontalScale(value);
    }

    public string GetPrefixText() { return barcode.GetPdf417EncodingName(); }
    public void SetPrefixText(string value) { barcode.SetPdf417EncodingName(value); }
    public string GetSuffixText() { return barcode.GetAztecEncodingName(); }
    public void SetSuffixText(string value) { barcode.SetAztecEncodingName(value); }

    public int GetGroupSize() { return barcode.GetDataMatrixSecondaryIndex(); }
    public void SetGroupSize(int value)
    {
        // Inclusive range 1 to 16.
        if (value < 1 || value > 16) throw new ArgumentException(StringTable.bad(1869667977));
        barcode.SetDataMatrixSecondaryIndex(value);
    }

    public int GetCellCount() { return barcode.GetDataMatrixPrimaryIndex(); }
    /// <summary>
    /// When GetGroupSize is positive the value may not exceed it; for example, with 4, values 0 to
    /// 4 pass and 5 throws. The range is 0 to 16. Set the group size first: later changes to it do
    /// not re-check this value.
    /// </summary>
    public void SetCellCount(int value)
    {
        if (GetGroupSize() > 0 && value > GetGroupSize()) throw new ArgumentException(StringTable.bad(1869667915));
        if (value < 0 || value > 16) throw new ArgumentException(StringTable.bad(1869666803));
        barcode.SetDataMatrixPrimaryIndex(value);
    }

    public string GetPayload() { return barcode.GetDataMatrixStructuredAppendInfo(); }
    public void SetPayload(string value)
    {
        // Validation is left entirely to DataMatrixEncoder.IsStructuredAppendValid.
        if (!DataMatrixEncoder.IsStructuredAppendValid(value)) throw new ArgumentException(StringTable.bad(1869666728));
        barcode.SetDataMatrixStructuredAppendInfo(value);
    }

    public bool IsLocked() { return barcode.GetAztecEscapeEnabled(); }
    public void SetLocked(bool value) { barcode.SetAztecEscapeEnabled(value); }
    public string GetFontName() { return barcode.GetDataMatrixEncodingName(); }
    public void SetFontName(string value) { barcode.SetDataMatrixEncodingName(value); }

    /// <summary>
    /// Reports whether barcode.Render succeeds, without letting its exception escape. The dirty
    /// flag is not cleared here.
    /// </summary>
    public bool TryFlush() { return TryRender(); }

    public bool IsPrintable() { return barcode.GetEanExtended(); }
    public void SetPrintable(bool value) { barcode.SetEanExtended(value); }

    public float GetXDimension() { return xDimension; }
    /// <summary>
    /// Negative values throw. Zero is stored, but ApplyXDimension then does nothing, so lengths
    /// scaled by an earlier positive value stay as they are.
    /// </summary>
    public void SetXDimension(float value)
    {
        if (value < 0f) throw new ArgumentException(StringTable.bad(1869666576));
        xDimension = value;
        ApplyXDimension();
    }

    /// <summary>
    /// Rewrites several lengths from fixed base sizes times xDimension, converted into the current
    /// unit. Example: millimetres, a non-8-digit type, xDimension 2. The module is 0.33, the bar
    /// height 25.91, the content height 25.91 + 5 x 0.33 = 27.56 and the gap 0.33 x 11 = 3.63. The
    /// stored values become 0.66, 51.82, 55.12 and 7.26. ComputeLayout calls this after ScaleToDpi,
    /// so these values replace the snapped ones.
    /// </summary>
    private void ApplyXDimension()
    {
        if (xDimension > 0f)
        {
            double barHeightMm = 25.91;
            // The EAN-8 family, JAN-8 and the velocity variant use a 21.3 mm base bar height
            // instead of 25.91 mm.
            if (GetBarcodeType() == BarcodeSymbology.Ean8 || GetBarcodeType() == BarcodeSymbology.Ean8CCA || GetBarcodeType() == BarcodeSymbology.Ean8CCB || GetBarcodeType() == BarcodeSymbology.Jan8 || GetBarcodeType() == BarcodeSymbology.EanVelocity)
            {
                barHeightMm = 21.3;
            }
            double module = LengthConverter.ConvertUnits(MeasureUnit.Millimeter, 0.33, GetUnit());
            double barHeight = LengthConverter.ConvertUnits(MeasureUnit.Millimeter, barHeightMm, GetUnit());
            double contentHeight = barHeight + 5d * module;
            double gap = module * 11d;
            // Frame width is xDimension / 10 inch; xDimension 2 gives 0.2 inch, or 5.08 when the
            // unit is millimetres.
            double lineWidth = LengthConverter.ConvertUnits(MeasureUnit.Inch, xDimension / 10f, GetUnit());
            SetSpacing(module * xDimension);
            SetBarWidth(barHeight * xDimension);
            SetContentHeight(contentHeight * xDimension);
            SetGap(gap * xDimension);
            // Only rewritten when a frame line is already set, so a zero line width stays zero.
            if (GetLineWidth() > 0d)
            {
                SetLineWidth(lineWidth);
            }
            if (IsCompressed())
            {
                // With code text shown, the text size becomes 8 x xDimension; 2 gives 16.
                SetTextScale(8f * xDimension);
            }
        }
    }

    public bool IsSpaced() { return barcode.GetFlipHorizontal(); }
    public void SetSpaced(bool value) { barcode.SetFlipHorizontal(value); }
    public string GetFormatName() { return barcode.GetCodeFormat(); }
    public void SetFormatName(string value) { barcode.SetCodeFormat(value); }
    public string GetSymbolName() { return barcode.GetTextFormat(); }
    public void SetSymbolName(string value) { barcode.SetTextFormat(value); }
    public bool IsScaled() { return barcode.GetPreserveAspect(); }
    public void SetScaled(bool value) { barcode.SetPreserveAspect(value); }
    public string GetImageText() { return barcode.GetEncodingName(); }
    public void SetImageText(string value) { barcode.SetEncodingName(value); }
    public HorizontalAlign GetOptions() { return barcode.GetHorizontalAlign(); }
    public void SetOptions(HorizontalAlign value) { barcode.SetHorizontalAlign(value); }
    public VerticalAlign GetMarkup() { return barcode.GetVerticalAlign(); }
    public void SetMarkup(VerticalAlign value) { barcode.SetVerticalAlign(value); }
    public TextEffect GetFlags() { return barcode.GetTextEffect(); }
    public void SetFlags(TextEffect value) { barcode.SetTextEffect(value); }

    public double GetOffset() { return barcode.GetModuleSize(); }
    public void SetOffset(double value)
    {
        if (!(value > 0d)) throw new ArgumentException(StringTable.bad(1869667828));
        barcode.SetModuleSize(value);
    }

    public bool IsAligned() { return barcode.GetFlipVertical(); }
    public void SetAligned(bool value) { barcode.SetFlipVertical(value); }
    public HriIndicator GetPixelFormat() { return barcode.GetItf14LeftIndicator(); }
    public void SetPixelFormat(HriIndicator value) { barcode.SetItf14LeftIndicator(value); }
    public HriIndicator GetFilter() { return barcode.GetItf14RightIndicator(); }
    public void SetFilter(HriIndicator value) { barcode.SetItf14RightIndicator(value); }
    public Hashtable GetExtraProperties() { return barcode.GetParameters(); }
    public bool IsBold() { return barcode.GetGs1Enabled(); }
    public void SetBold(bool value) { barcode.SetGs1Enabled(value); }

    public double GetScale() { return barcode.GetDotSize(); }
    public void SetScale(double value)
    {
        if (!(value > 0d)) throw new ArgumentException(StringTable.bad(1869667828));
        barcode.SetDotSize(value);
    }

    public bool IsTight() { return barcode.GetAutoFit(); }
    public void SetTight(bool value) { barcode.SetAutoFit(value); }

    public int GetIndent() { return barcode.GetDpiY(); }
    public void SetIndent(int value)
    {
        // 0 is allowed as a separate value; otherwise the value must be above 5, so 1 to 5 throw
        // and 6 passes. Negative values pass as well.
        if (value != 0 && value <= 5) throw new ArgumentException(StringTable.bad(1869666496));
        barcode.SetDpiY(value);
    }

    public int GetMargins() { return barcode.GetDpiX(); }
    public void SetMargins(int value)
    {
        if (value != 0 && value <= 5) throw new ArgumentException(StringTable.bad(1869666431));
        barcode.SetDpiX(value);
    }

    public string GetCaption() { return barcode.GetExtraData(); }
    public void SetCaption(string value) { barcode.SetExtraData(value); }
    public ExtraOption GetDisplayMode() { return barcode.GetExtraOption(); }
    public void SetDisplayMode(ExtraOption value) { barcode.SetExtraOption(value); }

    public bool IsCompactLayout() { return compactLayout; }
    public void SetCompactLayout(bool value)
    {
        if (compactLayout != value) compactLayout = value;
    }

    public double GetFrameWidth() { return barcode.GetExtraSpacing(); }
    public void SetFrameWidth(double value) { barcode.SetExtraSpacing(value); }
    public bool IsFramed() { return barcode.GetAllowRectangular(); }
    public void SetFramed(bool value) { barcode.SetAllowRectangular(value); }
    public string GetImagePath() { return barcode.GetLogoFileName(); }
    /// <summary>
    /// Both logo setters go through LoadImageAsBase64, so the stored value is Base64 text in either
    /// case: the file's content when the path exists, or the argument itself when it already
    /// decodes as Base64.
    /// </summary>
    public void SetImagePath(string value) { barcode.SetLogoFileName(LoadImageAsBase64(value)); }
    public string GetImageData() { return barcode.GetLogoData(); }
    public void SetImageData(string value) { barcode.SetLogoData(LoadImageAsBase64(value)); }
    public LogoPosition GetStyle() { return barcode.GetLogoPosition(); }
    public void SetStyle(LogoPosition value) { barcode.SetLogoPosition(value); }
    public int GetAnchor() { return barcode.GetLogoSizePercent(); }
    public void SetAnchor(int value) { barcode.SetLogoSizePercent(value); }

    public int GetRepeat() { return barcode.GetLogoOpacity(); }
    public void SetRepeat(int value)
    {
        // Inclusive range 1 to 100. This single-string constructor treats its argument as the
        // parameter name, not as the message.
        if (value < 1 || value > 100) throw new ArgumentOutOfRangeException(StringTable.bad(1869666363));
        barcode.SetLogoOpacity(value);
    }

    public ComparisonMode GetEdgeStyle() { return barcode.GetComparisonMode(); }
    public void SetEdgeStyle(ComparisonMode value) { barcode.SetComparisonMode(value); }
    public ScaleMode GetShadow() { return barcode.GetScaleMode(); }
    public void SetShadow(ScaleMode value) { barcode.SetScaleMode(value); }
    /// <summary>
    /// Palette colours are stored as packed uint. The explicit SKColor-to-uint cast and the
    /// SKColor(uint) constructor round-trip all four channels.
    /// </summary>
    public SkiaSharp.SKColor GetFillColor() { return new SkiaSharp.SKColor(barcode.GetPaletteColor1()); }
    public void SetFillColor(SkiaSharp.SKColor value) { barcode.SetPaletteColor1((uint)value); }
    public SkiaSharp.SKColor GetStrokeColor() { return new SkiaSharp.SKColor(barcode.GetPaletteColor2()); }
    public void SetStrokeColor(SkiaSharp.SKColor value) { barcode.SetPaletteColor2((uint)value); }
    public SkiaSharp.SKColor GetHighlightColor() { return new SkiaSharp.SKColor(barcode.GetPaletteColor3()); }
    public void SetHighlightColor(SkiaSharp.SKColor value) { barcode.SetPaletteColor3((uint)value); }
    public SkiaSharp.SKColor GetShadowColor() { return new SkiaSharp.SKColor(barcode.GetPaletteColor4()); }
    public void SetShadowColor(SkiaSharp.SKColor value) { barcode.SetPaletteColor4((uint)value); }
    public SkiaSharp.SKColor GetBorderColor() { return new SkiaSharp.SKColor(barcode.GetPaletteColor5()); }
    public void SetBorderColor(SkiaSharp.SKColor value) { barcode.SetPaletteColor5((uint)value); }
    public SkiaSharp.SKColor GetGridColor() { return new SkiaSharp.SKColor(barcode.GetPaletteColor6()); }
    public void SetGridColor(SkiaSharp.SKColor value) { barcode.SetPaletteColor6((uint)value); }
    public SkiaSharp.SKColor GetTextBackground() { return new SkiaSharp.SKColor(barcode.GetPaletteColor7()); }
    public void SetTextBackground(SkiaSharp.SKColor value) { barcode.SetPaletteColor7((uint)value); }
    public SkiaSharp.SKColor GetAccentColor() { return new SkiaSharp.SKColor(barcode.GetPaletteColor8()); }
    public void SetAccentColor(SkiaSharp.SKColor value) { barcode.SetPaletteColor8((uint)value); }

    public int GetCharacterSet() { return barcode.GetPaletteColorCount(); }
    public void SetCharacterSet(int value)
    {
        // Inclusive range 3 to 8.
        if (value < 3 || value > 8) throw new ArgumentException(StringTable.bad(1869667315));
        barcode.SetPaletteColorCount(value);
    }

    public double GetQuietWidth() { return barcode.GetPaletteModuleSize(); }
    public void SetQuietWidth(double value)
    {
        if (!(value > 0d)) throw new ArgumentException(StringTable.bad(1869667828));
        barcode.SetPaletteModuleSize(value);
    }

    public int GetMinimumWidth() { return barcode.GetPaletteEccLevel(); }
    public void SetMinimumWidth(int value) { barcode.SetPaletteEccLevel(value); }
    public int GetMaximumWidth() { return barcode.GetPaletteSymbolCount(); }
    public void SetMaximumWidth(int value) { barcode.SetPaletteSymbolCount(value); }
    public string GetEncodedText() { return barcode.GetPaletteSetting1(); }
    public void SetEncodedText(string value) { barcode.SetPaletteSetting1(value); }
    public string GetRawText() { return barcode.GetPaletteSetting2(); }
    public void SetRawText(string value) { barcode.SetPaletteSetting2(value); }
    public string GetLabelText() { return barcode.GetPaletteSetting3(); }
    public void SetLabelText(string value) { barcode.SetPaletteSetting3(value); }
    public bool IsChecked() { return barcode.GetAppendSecondCheck(); }
    public void SetChecked(bool value) { barcode.SetAppendSecondCheck(value); }
    public double GetLeftMargin() { return barcode.GetTlcNarrowWidth(); }
    public void SetLeftMargin(double value) { barcode.SetTlcNarrowWidth(value); }
    public double GetRightMargin() { return barcode.GetTlcRowHeight(); }
    public void SetRightMargin(double value) { barcode.SetTlcRowHeight(value); }
    public RenderOptions GetLayoutMode() { return barcode.GetRenderOptions(); }
    public void SetLayoutMode(RenderOptions value) { barcode.SetRenderOptions(value); }

    /// <summary>
    /// An existing file path is read in full and Base64-encoded. Any other value must decode as
    /// Base64; the decoded bytes are thrown away, because the decode only validates. A null value
    /// fails the decode and is reported as ArgumentException as well.
    /// </summary>
    private string LoadImageAsBase64(string value)
    {
        if (File.Exists(value))
        {
            return Convert.ToBase64String(File.ReadAllBytes(value));
        }
        try
        {
            Convert.FromBase64String(value);
        }
        catch
        {
            throw new ArgumentException(StringTable.bad(1869667244));
        }
        return value;
    }

    /// <summary>
    /// Pads or truncates the supplement to the width set by the encoding kind. TwoDigits turns "7"
    /// into "07" and "12345" into "12". FiveDigits turns "42" into "00042". Any other kind, or an
    /// empty input, yields an empty string.
    /// </summary>
    private string FormatSupplementData(string value)
    {
        if (value == null || value.Length == 0) return string.Empty;

        if (GetErrorLevel() == EncodingKind.TwoDigits)
        {
            if (value.Length >= 2) return value.Substring(0, 2);
            return value.PadLeft(2, '0');
        }
        if (GetErrorLevel() == EncodingKind.FiveDigits)
        {
            if (value.Length >= 5) return value.Substring(0, 5);
            return value.PadLeft(5, '0');
        }
        return string.Empty;
    }

    public SkiaSharp.SKBitmap GetImage()
    {
        // 1.0 here is a multiplier, so the bitmap is made at 96 dpi.
        return GetImage(1.0f);
    }

    /// <summary>
    /// dpi is a multiplier of 96: 2 gives 192 dpi. Zero, negative or NaN input returns null without
    /// rendering.
    /// </summary>
    public SkiaSharp.SKBitmap GetImage(float dpi)
    {
        if (!(dpi > 0f)) return null;

        return CreateBitmap(dpi * 96f, SkiaSharp.SKSize.Empty);
    }

    /// <summary>
    /// Unlike GetImage(float), the DPI is passed through unchanged. The bitmap is encoded at
    /// quality 100 and disposed once the bytes are copied out.
    /// </summary>
    public byte[] GetImage(SkiaSharp.SKEncodedImageFormat pngOrJpgFormat, float pngOrJpgDpi)
    {
        using (SkiaSharp.SKBitmap skImage = CreateBitmap(pngOrJpgDpi, SkiaSharp.SKSize.Empty))
        using (MemoryStream ms = new MemoryStream())
        using (SkiaSharp.SKManagedWStream skm = new SkiaSharp.SKManagedWStream(ms))
        {
            skImage.Encode(skm, pngOrJpgFormat, 100);
            return ms.ToArray();
        }
    }

    public byte[] GetImage(SkiaSharp.SKEncodedImageFormat pngOrJpgFormat)
    {
        return GetImage(pngOrJpgFormat, 96.0F);
    }

    /// <summary>
    /// Draws the 96-dpi bitmap at the point in canvas coordinates and disposes it right after
    /// drawing.
    /// </summary>
    public void DrawOnCanvas(SkiaSharp.SKCanvas G, SkiaSharp.SKPoint shPt)
    {
        using (SkiaSharp.SKBitmap skImage = GetImage()) G.DrawBitmap(skImage, shPt.X, shPt.Y);
    }

    public void DrawOnCanvas(SkiaSharp.SKCanvas G)
    {
        DrawOnCanvas(G, SkiaSharp.SKPoint.Empty);
    }

    public void SaveImage(string filename, SkiaSharp.SKEncodedImageFormat pngOrJpgFormat)
    {
        SaveImage(filename, pngOrJpgFormat, 96.0F);
    }

    /// <summary>
    /// File.WriteAllBytes creates the file or overwrites an existing one.
    /// </summary>
    public void SaveImage(string filename, SkiaSharp.SKEncodedImageFormat pngOrJpgFormat, float pngOrJpgDpi)
    {
        File.WriteAllBytes(filename, GetImage(pngOrJpgFormat, pngOrJpgDpi));
    }

    /// <summary>
    /// Called from CreateBitmap and DrawContent after currentDpi is set. When barcode is dirty, it
    /// snaps lengths if autoSize is on and applies xDimension. In compact fixed-box mode it then
    /// fits every size to the box. It always ends with Render and clears the dirty flag.
    /// </summary>
    internal void ComputeLayout()
    {
        // These copies happen on every call, even when the model is not dirty and nothing is
        // re-rendered.
        barcode.maxiCodeScale = currentDpi;
        barcode.noteText = sharedPrefix;
        barcode.extraNoteText = sharedSuffix;

        if (barcode.GetIsDirty())
        {
            // In auto-size mode stored lengths are snapped to whole dots at the current DPI before
            // rendering.
            if (autoSize) ScaleToDpi(currentDpi);

            if (GetXDimension() > 0f) ApplyXDimension();

            // The fitting block runs only for a fixed box in compact layout. In the plain
            // fixed-size mode the symbol keeps its own size and is centred by CreateBitmap.
            if (compactLayout && !autoSize)
            {
                if (barcode.GetSymbology() == BarcodeSymbology.Pdf417 || barcode.GetSymbology() == BarcodeSymbology.CompactPdf417 || barcode.GetSymbology() == BarcodeSymbology.MacroPdf417 || barcode.GetSymbology() == BarcodeSymbology.MicroPdf417)
                {
                    // For PDF417 types with neither rows nor columns set, rows are fixed at 3, so
                    // the later bar-ratio step has a row count to divide by.
                    if (barcode.GetPdf417Rows() == 0 && barcode.GetPdf417Columns() == 0)
                    {
                        barcode.SetPdf417Rows(3);
                    }
                }
                // The base module is one printer dot at currentDpi, converted into the symbol
                // unit. At 203 dpi with the unit in inches this is 1/203, about 0.00493.
                barcode.SetBarWidth(LengthConverter.ConvertUnits(MeasureUnit.Inch, 1d / currentDpi, barcode.GetUnit()));

                // Every module size starts from the same one-dot base, so the horizontal and
                // vertical factors computed below scale all symbologies from a common size.
                double unit = barcode.GetBarWidth();
                barcode.SetImbBarPitch(unit);
                barcode.SetQrModuleSize(unit);
                barcode.SetModuleSize(unit);
                barcode.SetDataMatrixModuleSize(unit);
                barcode.SetAztecModuleSize(unit);
                barcode.SetDotSize(unit);
                barcode.SetPaletteModuleSize(unit);

                // The wide/space ratio must be read before SetSmallModuleSize changes the space width; otherwise
                // the ratio would be computed from the new value. For example, space 0.02 and wide
                // 0.06 give ratio 3, so at 203 dpi the result is space 1/203 and wide 3/203.
                double wideRatio = barcode.GetLargeModuleSize() / barcode.GetSmallModuleSize();
                barcode.SetSmallModuleSize(barcode.GetBarWidth());
                barcode.SetLargeModuleSize(barcode.GetSmallModuleSize() * wideRatio);
                // Renders at the base sizes only so the bounds can be measured; the real render
                // comes after fitting.
                barcode.Render();

                // The real part of this size is compared with widths and the imaginary part with
                // heights below. Both are compared against ToInches results.
                Complex matrix = barcode.GetBounds().GetCombinedBounds();

                double extra = 0.0;
                // With bearer bars, their two widths are removed from the measured height. With
                // centred bearer bars, the same amount is also reserved horizontally.
                if (barcode.hasBearerBars)
                {
                    matrix.SetImaginary(matrix.GetImaginary() - LengthConverter.ToInches(barcode.GetUnit(), barcode.GetBearerBarWidth() * 2d));
                    if (GetTextAlignment() == LineStyle.Center) extra = barcode.GetBearerBarWidth() * 2d;
                }

                // Horizontal fit factor: the usable width divided by the measured width. Usable
                // width is HorizontalScale minus two quiet zones, the centred bearer allowance,
                // left and right padding, and two line widths. Example: 2 in box, 0.1 in quiet
                // zones, nothing else, measured 0.9 in: 1.8 / 0.9 = 2.0.
                double resizeFR = LengthConverter.ToInches(barcode.GetUnit(), barcode.GetHorizontalScale() - barcode.GetQuietZoneWidth() * 2d - extra - barcode.GetPadding().GetLeft() - barcode.GetPadding().GetRight() - barcode.GetAngle() * 2d) / matrix.GetReal();
                // A factor of zero or less means margins, quiet zones or frame leave no width for
                // the symbol.
                if (resizeFR <= 0d) throw new PrinterException(17000, StringTable.bad(1869667195));

                // These widths scale only horizontally.
                barcode.SetImbBarPitch(barcode.GetImbBarPitch() * resizeFR);
                barcode.SetImbFullBarHeight(barcode.GetImbFullBarHeight() * resizeFR);
                barcode.SetDefaultModuleSize(barcode.GetDefaultModuleSize() * resizeFR);
                barcode.SetSmallModuleSize(barcode.GetSmallModuleSize() * resizeFR);
                barcode.SetLargeModuleSize(barcode.GetLargeModuleSize() * resizeFR);

                // Wrap width for text measurement in inches: the box width minus one gap, with the
                // gap left in when IsInverse is set.
                float availableWidth = (float)LengthConverter.ToInches(GetUnit(), GetWidth()) - (IsInverse() ? 0f : (float)LengthConverter.ToInches(GetUnit(), GetGap()));

                double headerHeight = 0d;
                // Header height stays 0 when there is no header text.
                if (barcode.GetText() != null && barcode.GetText().Length > 0)
                {
                    SkiaSharp.SKSize headerSize = painter.MeasureTextInches(barcode.GetText(), GetLabelTypeface(), GetLabelSize(), IsHumanReadable(), availableWidth);
                    headerHeight = headerSize.Height;
                }
                // Text is measured in inches and ConvertUnits converts it into the symbol unit, so every
                // term in the height formulas shares one unit.
                headerHeight = LengthConverter.ConvertUnits(MeasureUnit.Inch, headerHeight, barcode.GetUnit());

                double textHeight = 0d;
                if (barcode.GetDisplayCode())
                {
                    string text;
                    // A caption that is not blank is measured in place of the rendered code text.
                    if (barcode.GetCaption() != null && barcode.GetCaption().Trim() != string.Empty) text = barcode.GetCaption();
                    else text = barcode.renderedText;

                    if (text != null && text.Length > 0)
                    {
                        SkiaSharp.SKSize textSize = painter.MeasureTextInches(text, GetTypeface(), GetTextScale(), IsHumanReadable(), availableWidth);
                        textHeight = textSize.Height;
                    }
                }
                textHeight = LengthConverter.ConvertUnits(MeasureUnit.Inch, textHeight, barcode.GetUnit());

                // Vertical fit factor: usable height divided by measured height. Usable height is
                // TotalHeight minus GetLeftMargin, line spacing, header, text, top and bottom padding, and
                // line width on both sides.
                double resizeFRH = LengthConverter.ToInches(barcode.GetUnit(), barcode.GetVerticalScale() - barcode.GetLeftMargin() - barcode.GetTopMargin() - headerHeight - textHeight - barcode.GetPadding().GetTop() - barcode.GetPadding().GetBottom() - barcode.GetAngle() * 2d) / matrix.GetImaginary();
                // Offset of the text margin above the bar height, kept so the text stays at the
                // same distance after bars are resized. Example: margin 0.6 and bar height 0.5
                // give 0.1; a new bar height of 1.2 later gets margin 1.3.
                double heightDelta = barcode.GetTextMargin() - barcode.GetBarHeight();
                // As with the width, no usable height left makes fitting impossible.
                if (resizeFRH <= 0d) throw new PrinterException(17000, StringTable.bad(1869667153));

                // These postal heights scale only vertically.
                barcode.SetPostalTallBarHeight(barcode.GetPostalTallBarHeight() * resizeFRH);
                barcode.SetPostalShortBarHeight(barcode.GetPostalShortBarHeight() * resizeFRH);
                barcode.SetImbTrackerWidth(barcode.GetImbTrackerWidth() * resizeFRH);

                // Square modules take the smaller factor so they fit in both directions; for
                // example, 2.0 and 1.5 give 1.5.
                double scaled = barcode.GetQrModuleSize() * (resizeFR <= resizeFRH ? resizeFR : resizeFRH);
                barcode.SetQrModuleSize(scaled);
                barcode.SetModuleSize(scaled);
                barcode.SetDataMatrixModuleSize(scaled);
                barcode.SetAztecModuleSize(scaled);
                barcode.SetDotSize(scaled);
                barcode.SetPaletteModuleSize(scaled);

                // For this symbology bar width follows the vertical factor and bar height the
                // horizontal one, the reverse of the general branch.
                if (barcode.GetSymbology() == BarcodeSymbology.UspsHorizontalBars)
                {
                    barcode.SetBarWidth(barcode.GetBarWidth() * resizeFRH);
                    barcode.SetBarHeight(barcode.GetBarHeight() * resizeFR);
                }
                else if (barcode.GetSymbology().ToString().IndexOf(StringTable.bad(1869667112)) > -1)
                {
                    barcode.SetBarWidth(barcode.GetBarWidth() * resizeFR);

                    // With a row count in the parameters, only a check is made. That many bars
                    // plus three bar widths between each pair of rows must fit the usable height.
                    // Example: 3 rows, bar height 0.2, bar width 0.01: 0.6 + 0.06 = 0.66.
                    if (barcode.GetParameters()[StringTable.bad(1869660161)] != null)
                    {
                        double DataBarRowsCount = (int)barcode.GetParameters()[StringTable.bad(1869660161)];
                        if (barcode.GetBarHeight() * DataBarRowsCount + barcode.GetBarWidth() * 3d * (DataBarRowsCount - 1d) > barcode.GetVerticalScale() - barcode.GetLeftMargin() - barcode.GetTopMargin() - headerHeight - textHeight - barcode.GetPadding().GetTop() - barcode.GetPadding().GetBottom() - barcode.GetAngle() * 2d)
                        {
                            throw new PrinterException(17000, StringTable.bad(1869667153));
                        }
                    }
                    else
                    {
                        if (barcode.GetSymbology().ToString().IndexOf(StringTable.bad(1869667102)) > -1)
                        {
                            // Bar height is half of what is left after three bar widths are
                            // removed from the usable height. Example: usable 1.0, bar width 0.01:
                            // (1.0 - 0.03) / 2 = 0.485.
                            barcode.SetBarHeight((barcode.GetVerticalScale() - barcode.GetLeftMargin() - barcode.GetTopMargin() - barcode.GetBarWidth() * 3d - headerHeight - textHeight - barcode.GetPadding().GetTop() - barcode.GetPadding().GetBottom() - barcode.GetAngle() * 2d) / 2d);

                            // Each half must be at least one bar width tall.
                            if (barcode.GetBarHeight() < barcode.GetBarWidth()) throw new PrinterException(17000, StringTable.bad(1869667153));

                            // When the name also contains the second looked-up text and a second
                            // row count is present, the height is recomputed. One more bar width
                            // and bar width x bar ratio x that row count are removed before
                            // halving.
                            if (barcode.GetSymbology().ToString().IndexOf(StringTable.bad(1869667076)) > -1 && barcode.GetParameters()[StringTable.bad(1869669773)] != null)
                            {
                                double DataBarRowsCount = (int)barcode.GetParameters()[StringTable.bad(1869669773)];
                                double DataBarColumnsCount = barcode.GetBarWidth();

                                barcode.SetBarHeight((barcode.GetVerticalScale() - barcode.GetLeftMargin() - barcode.GetTopMargin() - barcode.GetBarWidth() * 3d - DataBarColumnsCount - barcode.GetBarWidth() * barcode.GetBarRatio() * DataBarRowsCount - headerHeight - textHeight - barcode.GetPadding().GetTop() - barcode.GetPadding().GetBottom() - barcode.GetAngle() * 2d) / 2d);
                            }

                            if (barcode.GetBarHeight() <= 0d) throw new PrinterException(17000, StringTable.bad(1869667153));
                        }
                        else
                        {
                            if (barcode.GetSymbology().ToString().IndexOf(StringTable.bad(1869667076)) > -1 && barcode.GetParameters()[StringTable.bad(1869669773)] != null)
                            {
                                double DataBarRowsCount = (int)barcode.GetParameters()[StringTable.bad(1869669773)];
                                double DataBarColumnsCount = barcode.GetBarWidth();

                                // Here bar height follows the vertical factor, and the check only
                                // confirms that 14 bar widths fit in the space that is left.
                                barcode.SetBarHeight(barcode.GetBarHeight() * resizeFRH);

                                if (barcode.GetBarWidth() * 14d > barcode.GetVerticalScale() - barcode.GetLeftMargin() - barcode.GetTopMargin() - barcode.GetBarWidth() - DataBarColumnsCount - barcode.GetBarWidth() * barcode.GetBarRatio() * DataBarRowsCount - headerHeight - textHeight - barcode.GetPadding().GetTop() - barcode.GetPadding().GetBottom() - barcode.GetAngle() * 2d)
                                    throw new PrinterException(17000, StringTable.bad(1869667153));
                            }
                            else
                            {
                                barcode.SetBarHeight(barcode.GetBarHeight() * resizeFRH);

                                if (barcode.GetBarWidth() * 14d > barcode.GetVerticalScale() - barcode.GetLeftMargin() - barcode.GetTopMargin() - headerHeight - textHeight - barcode.GetPadding().GetTop() - barcode.GetPadding().GetBottom() - barcode.GetAngle() * 2d)
                                    throw new PrinterException(17000, StringTable.bad(1869667153));
                            }

                            if (barcode.GetBarHeight() <= 0d) throw new PrinterException(17000, StringTable.bad(1869667153));
                        }
                    }
                }
                else
                {
                    // General branch: bars scale by both factors, and the text margin follows the
                    // new bar height through heightDelta.
                    barcode.SetBarWidth(barcode.GetBarWidth() * resizeFR);
                    barcode.SetBarHeight(barcode.GetBarHeight() * resizeFRH);
                    // Removing the bearer bars here mirrors the trim applied to the measured
                    // height above, so bars and bearer bars still fill the box together.
                    if (barcode.hasBearerBars) barcode.SetBarHeight(barcode.GetBarHeight() - barcode.GetBearerBarWidth() * 2d);

                    barcode.SetTextMargin(barcode.GetBarHeight() + heightDelta);

                    // With a row count present, bar height becomes the usable height minus
                    // separators and bar width x bar ratio per row. It must still be at least one
                    // dot.
                    if (barcode.GetSymbology().ToString().IndexOf(StringTable.bad(1869667076)) > -1 && barcode.GetParameters()[StringTable.bad(1869669773)] != null)
                    {
                        double rowsCount = (int)barcode.GetParameters()[StringTable.bad(1869669773)];
                        double separators = 0d;
                        // Separators take six bar widths for names containing either of two
                        // looked-up texts, one bar width for a third, and none otherwise.
                        if (barcode.GetSymbology().ToString().IndexOf(StringTable.bad(1869667069)) > -1 || barcode.GetSymbology().ToString().IndexOf(StringTable.bad(1869667063)) > -1)
                        {
                            separators = barcode.GetBarWidth() * 6d;
                        }
                        else if (barcode.GetSymbology().ToString().IndexOf(StringTable.bad(1869667049)) > -1)
                        {
                            separators = barcode.GetBarWidth();
                        }

                        barcode.SetBarHeight(barcode.GetVerticalScale() - barcode.GetLeftMargin() - barcode.GetTopMargin() - separators - barcode.GetBarWidth() * barcode.GetBarRatio() * rowsCount - headerHeight - textHeight - barcode.GetPadding().GetTop() - barcode.GetPadding().GetBottom() - barcode.GetAngle() * 2d);
                        barcode.SetTextMargin(barcode.GetBarHeight() + heightDelta);
                        if (LengthConverter.ToInches(barcode.GetUnit(), barcode.GetBarHeight()) < 1d / currentDpi) throw new PrinterException(17000, StringTable.bad(1869667153));
                        if (barcode.GetBarHeight() <= 0d) throw new PrinterException(17000, StringTable.bad(1869667153));
                    }
                    else if (barcode.GetSymbology() == BarcodeSymbology.Code16k)
                    {
                        // Code 16K: bearer bars sit above, between and below the rows, so rows + 1
                        // bearer widths are removed first. Example: usable 1.0, bearer 0.02, 4
                        // rows: (1.0 - 0.1) / 4 = 0.225.
                        double rows16k = (int)barcode.GetParameters()[StringTable.bad(1869667043)];
                        barcode.SetBarHeight((barcode.GetVerticalScale() - barcode.GetLeftMargin() - barcode.GetTopMargin() - barcode.GetBearerBarWidth() * (rows16k + 1d) - headerHeight - textHeight - barcode.GetPadding().GetTop() - barcode.GetPadding().GetBottom() - barcode.GetAngle() * 2d) / rows16k);
                        if (LengthConverter.ToInches(barcode.GetUnit(), barcode.GetBarHeight()) < 1d / currentDpi) throw new PrinterException(17000, StringTable.bad(1869667153));
                        if (barcode.GetBarHeight() <= 0d) throw new PrinterException(17000, StringTable.bad(1869667153));
                    }
                }

                if (barcode.GetSymbology() == BarcodeSymbology.Pdf417 || barcode.GetSymbology() == BarcodeSymbology.CompactPdf417 || barcode.GetSymbology() == BarcodeSymbology.MacroPdf417 || barcode.GetSymbology() == BarcodeSymbology.MicroPdf417)
                {
                    double rowsCount = (int)barcode.GetParameters()[StringTable.bad(1869669773)];
                    // For PDF417 types the row height comes from the usable height: bar ratio =
                    // usable / rows / bar width. Example: 0.9 / 10 / 0.01 = 9. Ratios below 2
                    // throw.
                    barcode.SetBarRatio((barcode.GetVerticalScale() - barcode.GetLeftMargin() - barcode.GetTopMargin() - headerHeight - textHeight - barcode.GetPadding().GetTop() - barcode.GetPadding().GetBottom() - barcode.GetAngle() * 2d) / rowsCount / barcode.GetBarWidth());
                    if (barcode.GetBarRatio() < 2d) throw new PrinterException(17000, StringTable.bad(1869667021));
                }
                else if (barcode.GetSymbology() == BarcodeSymbology.MaxiCode)
                {
                    // MaxiCode is not resized. The box is only checked to be at least the measured
                    // size in both directions.
                    if (LengthConverter.ToInches(barcode.GetUnit(), barcode.GetHorizontalScale()) < matrix.GetReal() || LengthConverter.ToInches(barcode.GetUnit(), barcode.GetVerticalScale()) < matrix.GetImaginary())
                    {
                        throw new PrinterException(17000, StringTable.bad(1869666986));
                    }
                }
                else if (barcode.GetSymbology() == BarcodeSymbology.Postnet || barcode.GetSymbology() == BarcodeSymbology.Planet)
                {
                    // Postnet and Planet short bars must be at least one dot tall at currentDpi.
                    if (LengthConverter.ToInches(barcode.GetUnit(), barcode.GetPostalShortBarHeight()) < 1d / currentDpi) throw new PrinterException(17000, StringTable.bad(1869666986));
                }
                else if (barcode.GetSymbology() == BarcodeSymbology.AustraliaPost || barcode.GetSymbology() == BarcodeSymbology.JapanPost || barcode.GetSymbology() == BarcodeSymbology.RoyalMail || barcode.GetSymbology() == BarcodeSymbology.RoyalTpgPostKix || barcode.GetSymbology() == BarcodeSymbology.SingaporePost || barcode.GetSymbology() == BarcodeSymbology.UspsIntelligentMail || barcode.GetSymbology() == BarcodeSymbology.UspsOneCode4CB)
                {
                    if (LengthConverter.ToInches(barcode.GetUnit(), barcode.GetImbTrackerWidth()) < 1d / currentDpi) throw new PrinterException(17000, StringTable.bad(1869666986));
                }

                // For every symbology in this block the fitted bar width must be at least one dot.
                if (LengthConverter.ToInches(barcode.GetUnit(), barcode.GetBarWidth()) < 1d / currentDpi) throw new PrinterException(17000, StringTable.bad(1869666986));
            }
            // Render runs on every path inside GetIsDirty, and SetIsDirty(false) is reached only when Render
            // does not throw.
            barcode.Render();
            barcode.SetIsDirty(false);
        }
    }

    /// <summary>
    /// Renders the barcode into a new bitmap that the caller owns. GetImage disposes it after
    /// encoding or drawing. Both callers in this class pass SKSize.Empty for lblSize, so tplSize
    /// stays empty.
    /// </summary>
    private SkiaSharp.SKBitmap CreateBitmap(float dpi, SkiaSharp.SKSize lblSize)
    {
        // Set first so that ComputeLayout and DrawContent work at this DPI.
        currentDpi = dpi;
        ImageWidth = 0;
        ImageHeight = 0;

        // Twice the quiet zone width in inches. It is removed from a given label width only when
        // lblSize is not empty.
        float BorderWidth = (float)LengthConverter.ToInches(barcode.GetUnit(), barcode.GetQuietZoneWidth()) * 2f;

        SkiaSharp.SKSize tplSize = SkiaSharp.SKSize.Empty;
        if (lblSize != SkiaSharp.SKSize.Empty) tplSize = new SkiaSharp.SKSize(lblSize.Width - BorderWidth, lblSize.Height);

        // Frame line width in inches, rounded to an even number of dots. The frame stroke is
        // centred urok / 2 inside the edge, and an even count keeps that half on whole dots. For
        // example, at 203 dpi a width that converts to 3 dots becomes 4/203 inch.
        float urok = (float)LengthConverter.ToInches(GetUnit(), GetLineWidth());
        int unitsRoundedUp = LengthConverter.ToWholeDots(urok, dpi);
        if (unitsRoundedUp % 2 != 0) urok = (unitsRoundedUp + 1) / dpi;

        // When scaling is on, the template size, the frame width and all stored lengths are
        // snapped to this DPI. The stored lengths are rewritten in place, not just for this image.
        if (IsScaled())
        {
            tplSize = new SkiaSharp.SKSize((float)LengthConverter.SnapToDots(tplSize.Width, GetUnit(), dpi), (float)LengthConverter.SnapToDots(tplSize.Height, GetUnit(), dpi));
            urok = (float)LengthConverter.SnapToDots(urok, GetUnit(), dpi);

            ScaleToDpi(dpi);
        }
        ComputeLayout();
        // Layout is measured at scale 1 after ComputeLayout, so it reflects any fitting and the
        // latest render.
        layoutSize = painter.CalculateLayoutSize(barcode, 1f, tplSize);

        float tplW, tplH;
        // Auto size uses the measured layout plus the frame on both sides. Compact uses the exact
        // box. The plain fixed mode uses the box plus the frame. Example: layout 2.0 x 1.0 in,
        // urok 0.02, 203 dpi: 2.04 x 1.04 in before conversion to dots.
        if (autoSize)
        {
            tplW = (float)layoutSize.GetReal() + urok * 2f; //content width + padding left & right
            tplH = (float)layoutSize.GetImaginary() + urok * 2f; //content height + padding top & bottom
        }
        else if (compactLayout)
        {
            tplW = (float)LengthConverter.ToInches(GetUnit(), GetWidth());
            tplH = (float)LengthConverter.ToInches(GetUnit(), GetTotalHeight());
        }
        else
        {
            tplW = (float)LengthConverter.ToInches(GetUnit(), GetWidth()) + urok * 2f;
            tplH = (float)LengthConverter.ToInches(GetUnit(), GetTotalHeight()) + urok * 2f;
        }

        int lblFinalW = LengthConverter.ToWholeDots(tplW, dpi);
        int lblFinalH = LengthConverter.ToWholeDots(tplH, dpi);

        float rotAngle = 0f;
        int lblW = lblFinalW, lblH = lblFinalH;
        // Values other than None, UpsideDown and CounterClockwise rotate 90 degrees. Only 180
        // keeps the width and height order; 90 and 270 swap them.
        if (GetRotation() != Orientation.None)
        {
            rotAngle = 90F;
            if (GetRotation() == Orientation.UpsideDown) rotAngle = 180F;
            if (GetRotation() == Orientation.CounterClockwise) rotAngle = 270F;

            lblW = rotAngle == 180F ? lblFinalW : lblFinalH;
            lblH = rotAngle == 180F ? lblFinalH : lblFinalW;
        }

        ImageHeight = lblH;
        ImageWidth = lblW;
        SkiaSharp.SKBitmap bmp = new SkiaSharp.SKBitmap(lblW, lblH, false);
        using (SkiaSharp.SKCanvas G = new SkiaSharp.SKCanvas(bmp))
        {
            G.Clear(GetForeground());

            // Auto size places the content just inside the frame at (urok, urok). The fixed modes
            // centre it: compact uses (box - layout) / 2, and the plain mode adds the frame first.
            // Example: 3 in box, 2 in layout, urok 0.02: (3.04 - 2) / 2 = 0.52.
            SkiaSharp.SKPoint p = new SkiaSharp.SKPoint(urok, urok);
            if (!autoSize)
            {
                if (compactLayout)
                {
                    p.X = ((float)LengthConverter.ToInches(GetUnit(), GetWidth()) - (float)layoutSize.GetReal()) / 2f;
                    p.Y = ((float)LengthConverter.ToInches(GetUnit(), GetTotalHeight()) - (float)layoutSize.GetImaginary()) / 2f;
                }
                else
                {
                    p.X = ((float)LengthConverter.ToInches(GetUnit(), GetWidth()) + urok * 2f - (float)layoutSize.GetReal()) / 2f;
                    p.Y = ((float)LengthConverter.ToInches(GetUnit(), GetTotalHeight()) + urok * 2f - (float)layoutSize.GetImaginary()) / 2f;
                }
            }
            // Save and Restore limit the rotation to the content, so the frame below is drawn in
            // unrotated pixel coordinates.
            G.Save();
            if (rotAngle > 0F)
            {
                // Each translation moves the origin to the corner that the rotation turns toward
                // the top-left, so the rotated content stays inside the bitmap. For example, at 90
                // degrees the origin moves to (lblW, 0).
                if (rotAngle == 90F) G.Translate(lblW, 0f);
                else if (rotAngle == 270F) G.Translate(0f, lblH);
                else if (rotAngle == 180F) G.Translate(lblW, lblH);

                G.RotateDegrees(rotAngle);
            }

            DrawContent(G, p, tplSize, dpi);
            G.Restore();

            // The frame is drawn only when its width is positive and its colour is not
            // transparent. The corner radius is the frame width converted to dots, and the
            // rectangle is inset by half a stroke so the whole line stays inside the bitmap.
            if (GetLineWidth() > 0d && GetLineColor() != SkiaSharp.SKColors.Transparent)
            {
                float raWithDPI = LengthConverter.ToWholeDots(GetFrameWidth(), dpi);
                using (var paint = new SkiaSharp.SKPaint())
                {
                    paint.IsAntialias = IsHumanReadable();
                    paint.IsStroke = true;
                    paint.Color = GetLineColor();
                    paint.StrokeWidth = (float)LengthConverter.ToWholeDots(urok, dpi);
                    SkiaSharp.SKRect rect = new SkiaSharp.SKRect(
                        (float)LengthConverter.ToWholeDots(urok / 2f, dpi),
                        (float)LengthConverter.ToWholeDots(urok / 2f, dpi),
                        lblW - paint.StrokeWidth / 2f,
                        lblH - paint.StrokeWidth / 2f
                    );
                    G.DrawRoundRect(rect, raWithDPI, raWithDPI, paint);
                }
            }
        }

        return bmp;
    }

    /// <summary>
    /// When scaling is on, position and area pass through SnapToDots at this DPI, the same conversion
    /// ScaleToDpi applies to stored lengths, before layout and painting.
    /// </summary>
    private void DrawContent(SkiaSharp.SKCanvas canvas, SkiaSharp.SKPoint location, SkiaSharp.SKSize size, float dpi)
    {
        // Set again because the method takes its own dpi. When called from CreateBitmap, the value
        // matches what is already stored.
        currentDpi = dpi;
        SkiaSharp.SKPoint point = location;
        SkiaSharp.SKSize area = size;
        if (IsScaled())
        {
            ScaleToDpi(dpi);
            point = new SkiaSharp.SKPoint((float)LengthConverter.SnapToDots(point.X, GetUnit(), dpi),
                                     (float)LengthConverter.SnapToDots(point.Y, GetUnit(), dpi));
            area = new SkiaSharp.SKSize((float)LengthConverter.SnapToDots(area.Width, GetUnit(), dpi),
                                    (float)LengthConverter.SnapToDots(area.Height, GetUnit(), dpi));
        }
        // If the earlier ComputeLayout already cleared the dirty flag and nothing has set it
        // since, this call only refreshes the DPI and the shared texts.
        ComputeLayout();

        // The painter draws the laid-out model at the given point and area, at this DPI, on a
        // canvas that may be rotated.
        painter.DrawSymbol(barcode, canvas, point, area, dpi);
    }

    public void Dispose()
    {
        ReleaseResources();
    }

    private void ReleaseResources()
    {
    }

    /// <summary>
    /// Converts every stored length from unit a to unit b through the public setters, so each value
    /// passes the same range checks as a caller's input.
    /// </summary>
    private void ConvertUnits(MeasureUnit a, MeasureUnit b)
    {
        SetMargin(LengthConverter.ConvertUnits(a, GetMargin(), b));

        GetPadding().SetBottom(LengthConverter.ConvertUnits(a, GetPadding().GetBottom(), b));
        GetPadding().SetLeft(LengthConverter.ConvertUnits(a, GetPadding().GetLeft(), b));
        GetPadding().SetRight(LengthConverter.ConvertUnits(a, GetPadding().GetRight(), b));
        GetPadding().SetTop(LengthConverter.ConvertUnits(a, GetPadding().GetTop(), b));

        SetBarWidth(LengthConverter.ConvertUnits(a, GetBarWidth(), b));
        SetSpacing(LengthConverter.ConvertUnits(a, GetSpacing(), b));
        SetTextSize(LengthConverter.ConvertUnits(a, GetTextSize(), b));
        SetLineWidth(LengthConverter.ConvertUnits(a, GetLineWidth(), b));
        SetLineSpacing(LengthConverter.ConvertUnits(a, GetLineSpacing(), b));
        SetMinimumHeight(LengthConverter.ConvertUnits(a, GetMinimumHeight(), b));
        SetXOffset(LengthConverter.ConvertUnits(a, GetXOffset(), b));
        SetYOffset(LengthConverter.ConvertUnits(a, GetYOffset(), b));
        SetContentHeight(LengthConverter.ConvertUnits(a, GetContentHeight(), b));
        SetTotalHeight(LengthConverter.ConvertUnits(a, GetTotalHeight(), b));
        SetNarrowBarWidth(LengthConverter.ConvertUnits(a, GetNarrowBarWidth(), b));
        SetWideBarWidth(LengthConverter.ConvertUnits(a, GetWideBarWidth(), b));
        SetSpaceWidth(LengthConverter.ConvertUnits(a, GetSpaceWidth(), b));

        // Only one postal pair is converted, chosen by barcode type, because both pairs share the
        // same two fields on barcode.
        if (GetBarcodeType() == BarcodeSymbology.Planet)
        {
            SetPlanetBarWidth(LengthConverter.ConvertUnits(a, GetPlanetBarWidth(), b));
            SetPlanetSpacing(LengthConverter.ConvertUnits(a, GetPlanetSpacing(), b));
        }
        else
        {
            SetPostnetBarWidth(LengthConverter.ConvertUnits(a, GetPostnetBarWidth(), b));
            SetPostnetSpacing(LengthConverter.ConvertUnits(a, GetPostnetSpacing(), b));
        }

        SetBottomMargin(LengthConverter.ConvertUnits(a, GetBottomMargin(), b));
        SetCheckMargin(LengthConverter.ConvertUnits(a, GetCheckMargin(), b));
        SetTopMargin(LengthConverter.ConvertUnits(a, GetTopMargin(), b));
        SetPaddingScale(LengthConverter.ConvertUnits(a, GetPaddingScale(), b));
        SetGap(LengthConverter.ConvertUnits(a, GetGap(), b));
        SetHeight(LengthConverter.ConvertUnits(a, GetHeight(), b));
        SetWidth(LengthConverter.ConvertUnits(a, GetWidth(), b));
        SetOffset(LengthConverter.ConvertUnits(a, GetOffset(), b));
        SetScale(LengthConverter.ConvertUnits(a, GetScale(), b));
        SetFrameWidth(LengthConverter.ConvertUnits(a, GetFrameWidth(), b));
        SetQuietWidth(LengthConverter.ConvertUnits(a, GetQuietWidth(), b));
        SetLeftMargin(LengthConverter.ConvertUnits(a, GetLeftMargin(), b));
        SetRightMargin(LengthConverter.ConvertUnits(a, GetRightMargin(), b));
    }

    /// <summary>
    /// Each stored length is rewritten in place through SnapToDots for the given DPI, so later reads
    /// return the converted values.
    /// </summary>
    private void ScaleToDpi(double dpi)
    {
        SetMargin(LengthConverter.SnapToDots(GetMargin(), GetUnit(), dpi));

        GetPadding().SetBottom(LengthConverter.SnapToDots(GetPadding().GetBottom(), GetUnit(), dpi));
        GetPadding().SetLeft(LengthConverter.SnapToDots(GetPadding().GetLeft(), GetUnit(), dpi));
        GetPadding().SetRight(LengthConverter.SnapToDots(GetPadding().GetRight(), GetUnit(), dpi));
        GetPadding().SetTop(LengthConverter.SnapToDots(GetPadding().GetTop(), GetUnit(), dpi));

        SetBarWidth(LengthConverter.SnapToDots(GetBarWidth(), GetUnit(), dpi));
        SetSpacing(LengthConverter.SnapToDots(GetSpacing(), GetUnit(), dpi));
        SetTextSize(LengthConverter.SnapToDots(GetTextSize(), GetUnit(), dpi));
        SetLineWidth(LengthConverter.SnapToDots(GetLineWidth(), GetUnit(), dpi));
        SetLineSpacing(LengthConverter.SnapToDots(GetLineSpacing(), GetUnit(), dpi));
        SetMinimumHeight(LengthConverter.SnapToDots(GetMinimumHeight(), GetUnit(), dpi));
        SetXOffset(LengthConverter.SnapToDots(GetXOffset(), GetUnit(), dpi));
        SetYOffset(LengthConverter.SnapToDots(GetYOffset(), GetUnit(), dpi));
        SetContentHeight(LengthConverter.SnapToDots(GetContentHeight(), GetUnit(), dpi));
        SetTotalHeight(LengthConverter.SnapToDots(GetTotalHeight(), GetUnit(), dpi));
        SetNarrowBarWidth(LengthConverter.SnapToDots(GetNarrowBarWidth(), GetUnit(), dpi));
        SetWideBarWidth(LengthConverter.SnapToDots(GetWideBarWidth(), GetUnit(), dpi));
        SetSpaceWidth(LengthConverter.SnapToDots(GetSpaceWidth(), GetUnit(), dpi));

        // Same single-pair choice as in ConvertUnits, so the shared postal heights are snapped
        // only once.
        if (GetBarcodeType() == BarcodeSymbology.Planet)
        {
            SetPlanetBarWidth(LengthConverter.SnapToDots(GetPlanetBarWidth(), GetUnit(), dpi));
            SetPlanetSpacing(LengthConverter.SnapToDots(GetPlanetSpacing(), GetUnit(), dpi));
        }
        else
        {
            SetPostnetBarWidth(LengthConverter.SnapToDots(GetPostnetBarWidth(), GetUnit(), dpi));
            SetPostnetSpacing(LengthConverter.SnapToDots(GetPostnetSpacing(), GetUnit(), dpi));
        }

        SetBottomMargin(LengthConverter.SnapToDots(GetBottomMargin(), GetUnit(), dpi));
        SetCheckMargin(LengthConverter.SnapToDots(GetCheckMargin(), GetUnit(), dpi));
        SetTopMargin(LengthConverter.SnapToDots(GetTopMargin(), GetUnit(), dpi));
        SetPaddingScale(LengthConverter.SnapToDots(GetPaddingScale(), GetUnit(), dpi));
        SetGap(LengthConverter.SnapToDots(GetGap(), GetUnit(), dpi));
        SetHeight(LengthConverter.SnapToDots(GetHeight(), GetUnit(), dpi));
        SetWidth(LengthConverter.SnapToDots(GetWidth(), GetUnit(), dpi));
        SetOffset(LengthConverter.SnapToDots(GetOffset(), GetUnit(), dpi));
        SetScale(LengthConverter.SnapToDots(GetScale(), GetUnit(), dpi));
        SetFrameWidth(LengthConverter.SnapToDots(GetFrameWidth(), GetUnit(), dpi));
        SetQuietWidth(LengthConverter.SnapToDots(GetQuietWidth(), GetUnit(), dpi));
        SetLeftMargin(LengthConverter.SnapToDots(GetLeftMargin(), GetUnit(), dpi));
        SetRightMargin(LengthConverter.SnapToDots(GetRightMargin(), GetUnit(), dpi));
    }

    /// <summary>
    /// Any exception from Render is caught and reported as false. The model and its dirty flag are
    /// left as Render left them.
    /// </summary>
    private bool TryRender()
    {
        bool endCalc = true;
        try
        {
            barcode.Render();
        }
        catch
        {
            endCalc = false;
        }

        return endCalc;
    }

    internal SkiaSharp.SKDocumentPdfMetadata CreatePdfMetadata()
    {
        // Creation time is the local DateTime.Now at the moment of the call. The other fields are
        // copied from the five metadata strings.
        SkiaSharp.SKDocumentPdfMetadata retPDFInfo = new SkiaSharp.SKDocumentPdfMetadata
        {
            Author = Author,
            Creation = DateTime.Now,
            Creator = Creator,
            Producer = Producer,
            Title = Title,
            Subject = Subject
        };

        return retPDFInfo;
    }
}
