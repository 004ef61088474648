using System;
using System.Collections;
using System.IO;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

[Serializable]
internal sealed class BarcodeRenderer2 : ISerializable, IXmlSerializable, IDisposable
{
    internal int ImageWidth;
    internal int ImageHeight;
    private Orientation rotation;
    private float xDimension;
    private bool compactLayout;
    internal BarcodeRenderer barcode = new BarcodeRenderer();
    internal SymbolRenderer painter = new SymbolRenderer();
    private bool autoSize = true;
    private Complex layoutSize = new Complex(0d, 0d);
    /// <summary>
    /// Used as the layout DPI until CreateBitmap sets it.
    /// </summary>
    private float currentDpi = 96f;
    internal string Author = StringTable.bad(1869664863);
    internal string Creator = StringTable.bad(1869664821);
    internal string Producer = StringTable.bad(1869664821);
    internal string Title = StringTable.bad(1869664774);
    internal string Subject = StringTable.bad(1869664774);

    /// <summary>
    /// Static, so the values are shared by every instance and copied into barcode at each layout
    /// pass.
    /// </summary>
    private static string sharedPrefix = string.Empty;
    private static string sharedSuffix = string.Empty;

    public BarcodeRenderer2()
    {
        SetFixedWidth(true);
    }

    /// <summary>
    /// Field initializers still run here, but the SetFixedWidth(true) call from the default
    /// constructor does not.
    /// </summary>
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

    public static string GetSharedPrefix() { return sharedPrefix; }
    public static void SetSharedPrefix(string value) { sharedPrefix = value; }
    public static string GetSharedSuffix() { return sharedSuffix; }
    public static void SetSharedSuffix(string value) { sharedSuffix = value; }

    public bool IsBarcodeValid() { return barcode.eup(); }
    public void SetHumanReadable(bool value) { barcode.euq(value); }
    public bool IsHumanReadable() { return barcode.evh(); }
    public void SetInverted(bool value) { barcode.evi(value); }

    public bool IsAutoSize() { return autoSize; }
    public void SetAutoSize(bool value)
    {
        if (autoSize != value) autoSize = value;
    }

    public int GetModuleCount() { return barcode.eyr(); }
    public void SetModuleCount(int value) { barcode.eys(value); }
    public SquareSymbolSize GetEncoding() { return barcode.eyp(); }
    public void SetEncoding(SquareSymbolSize value) { barcode.eyq(value); }

    public double GetMargin() { return barcode.ewf(); }
    public void SetMargin(double value)
    {
        // The !(value > 0) form rejects zero, negatives and NaN; the other setters written this
        // way follow the same rule.
        if (!(value > 0d)) throw new ArgumentException(StringTable.bad(1869667828));
        barcode.ewg(value);
    }

    public int GetBorderWidth() { return barcode.eyt(); }
    public void SetBorderWidth(int value) { barcode.eyu(value); }
    public SkiaSharp.SKColor GetForeground() { return barcode.etp(); }
    public void SetForeground(SkiaSharp.SKColor value) { barcode.etq(value); }
    public Margins GetPadding() { return barcode.etb(); }
    public void SetPadding(Margins value) { barcode.etc(value); }
    public MeasureUnit GetUnit() { return barcode.esz(); }

    public void SetUnit(MeasureUnit value)
    {
        ConvertUnits(barcode.esz(), value);
        barcode.eta(value);
    }

    public SkiaSharp.SKColor GetBackground() { return barcode.etr(); }
    public void SetBackground(SkiaSharp.SKColor value) { barcode.ets(value); }

    public double GetBarWidth() { return barcode.etv(); }
    public void SetBarWidth(double value)
    {
        if (!(value > 0d)) throw new ArgumentException(StringTable.bad(1869667828));
        barcode.etw(value);
    }

    public double GetBarRatio() { return barcode.etz(); }
    public void SetBarRatio(double value)
    {
        if (!(value > 0d)) throw new ArgumentException(StringTable.bad(1869667828));
        barcode.eua(value);
    }

    public double GetSpacing() { return barcode.etx(); }
    public void SetSpacing(double value)
    {
        if (!(value > 0d)) throw new ArgumentException(StringTable.bad(1869667828));
        barcode.ety(value);
    }

    public double GetQuietZone() { return barcode.etd(); }
    public void SetQuietZone(double value) { barcode.ete(value); }
    public LineStyle GetTextAlignment() { return barcode.evl(); }
    public void SetTextAlignment(LineStyle value) { barcode.evm(value); }

    public double GetTextSize() { return barcode.evn(); }
    public void SetTextSize(double value)
    {
        if (value <= 0d) throw new ArgumentException(StringTable.bad(1869667828));
        barcode.evo(value);
    }

    public SkiaSharp.SKTypeface GetTypeface() { return barcode.eub(); }
    public void SetTypeface(SkiaSharp.SKTypeface value) { barcode.euc(value); }
    public float GetTextScale() { return barcode.ett(); }
    public void SetTextScale(float value) { barcode.etu(value); }
    public SkiaSharp.SKColor GetTextColor() { return barcode.etn(); }
    public void SetTextColor(SkiaSharp.SKColor value) { barcode.eto(value); }
    public SkiaSharp.SKTypeface GetLabelTypeface() { return barcode.ezl(); }
    public void SetLabelTypeface(SkiaSharp.SKTypeface value) { barcode.ezm(value); }
    public float GetLabelSize() { return barcode.ezn(); }
    public void SetLabelSize(float value) { barcode.ezo(value); }
    public SkiaSharp.SKColor GetLabelColor() { return barcode.ezj(); }
    public void SetLabelColor(SkiaSharp.SKColor value) { barcode.ezk(value); }
    public bool IsTextBold() { return barcode.fdd(); }
    public void SetTextBold(bool value) { barcode.fde(value); }
    public bool IsTextItalic() { return barcode.fdf(); }
    public void SetTextItalic(bool value) { barcode.fdg(value); }
    public bool IsTextUnderline() { return barcode.fdh(); }
    public void SetTextUnderline(bool value) { barcode.fdi(value); }
    public bool IsLabelVisible() { return barcode.fdj(); }
    public void SetLabelVisible(bool value) { barcode.fdk(value); }
    public SkiaSharp.SKColor GetLineColor() { return barcode.eun(); }
    public void SetLineColor(SkiaSharp.SKColor value) { barcode.euo(value); }
    public double GetLineWidth() { return barcode.eul(); }
    public void SetLineWidth(double value) { barcode.eum(value); }
    public double GetLineSpacing() { return barcode.eut(); }
    public void SetLineSpacing(double value) { barcode.euu(value); }
    public Quadrant GetLogo() { return barcode.evr(); }
    public void SetLogo(Quadrant value) { barcode.evs(value); }
    public Quadrant GetWatermark() { return barcode.evt(); }
    public void SetWatermark(Quadrant value) { barcode.evu(value); }
    public string GetTitleText() { return barcode.etl(); }
    public void SetTitleText(string value) { barcode.etm(value); }
    public ImageMode GetCodeSet() { return barcode.evx(); }
    public void SetCodeSet(ImageMode value) { barcode.evy(value); }
    public fu GetOutputFormat() { return barcode.ewb(); }
    public void SetOutputFormat(fu value) { barcode.ewc(value); }
    public TextPosition GetColorScheme() { return barcode.euj(); }
    public void SetColorScheme(TextPosition value) { barcode.euk(value); }
    public CompactionMode GetResolutionProfile() { return barcode.ewp(); }
    public void SetResolutionProfile(CompactionMode value) { barcode.ewq(value); }
    public DataMatrixSize GetDataMatrixSize() { return barcode.ewn(); }
    public void SetDataMatrixSize(DataMatrixSize value) { barcode.ewo(value); }

    public double GetMinimumHeight() { return barcode.ewh(); }
    public void SetMinimumHeight(double value)
    {
        if (!(value > 0d)) throw new ArgumentException(StringTable.bad(1869667828));
        barcode.ewi(value);
    }

    public bool IsChecksumRequired() { return barcode.ewl(); }
    public void SetChecksumRequired(bool value) { barcode.ewm(value); }
    public bool IsExtendedMode() { return barcode.evj(); }
    public void SetExtendedMode(bool value) { barcode.evk(value); }
    public bool IsCompressed() { return barcode.euf(); }
    public void SetCompressed(bool value) { barcode.eug(value); }
    public bool IsGuarded() { return barcode.ext(); }
    public void SetGuarded(bool value) { barcode.exu(value); }
    public bool IsEmbedded() { return barcode.evv(); }
    public void SetEmbedded(bool value) { barcode.evw(value); }
    public EncodingKind GetErrorLevel() { return barcode.ewr(); }
    public void SetErrorLevel(EncodingKind value) { barcode.ews(value); }

    public string GetData() { return barcode.ewx(); }
    /// <summary>
    /// The symbol is formatted with the error level current at call time, so set that level before
    /// the data. A null or empty value is replaced by the table default. Any other value must match
    /// the pattern or this throws.
    /// </summary>
    public void SetData(string value)
    {
        if (value != null && Regex.IsMatch(value, StringTable.bad(1869676189)))
        {
            barcode.ewy(FormatSupplementData(value));
            return;
        }
        if (string.IsNullOrEmpty(value))
        {
            barcode.ewy(FormatSupplementData(StringTable.bad(1869670410)));
            return;
        }
        throw new ArgumentException(StringTable.bad(1869667783));
    }

    public double GetXOffset() { return barcode.ewv(); }
    public void SetXOffset(double value) { barcode.eww(value); }
    public double GetYOffset() { return barcode.ewt(); }
    public void SetYOffset(double value) { barcode.ewu(value); }
    public bool IsFixedWidth() { return barcode.ewd(); }
    public void SetFixedWidth(bool value) { barcode.ewe(value); }
    public bool IsWrapped() { return barcode.evd(); }
    public void SetWrapped(bool value) { barcode.eve(value); }
    public double GetContentHeight() { return barcode.evf(); }
    public void SetContentHeight(double value) { barcode.evg(value); }

    public double GetTotalHeight() { return barcode.eux(); }
    public void SetTotalHeight(double value)
    {
        if (!(value > 0d)) throw new ArgumentException(StringTable.bad(1869667828));
        barcode.euy(value);
    }

    public bool IsStretched() { return barcode.ezh(); }
    public void SetStretched(bool value) { barcode.ezi(value); }
    public string GetDisplayText() { return barcode.ezp(); }
    public void SetDisplayText(string value) { barcode.ezq(value); }
    public IdKind GetCheckDigitMode() { return barcode.ezf(); }
    public void SetCheckDigitMode(IdKind value) { barcode.ezg(value); }
    public MaxiCodeMode GetCaptionStyle() { return barcode.ezt(); }
    public void SetCaptionStyle(MaxiCodeMode value) { barcode.ezu(value); }
    public bool IsRotated() { return barcode.ezv(); }
    public void SetRotated(bool value) { barcode.ezw(value); }
    public bool IsSecure() { return barcode.fcj(); }
    public void SetSecure(bool value) { barcode.fck(value); }
    public int GetSegmentCount() { return barcode.ezx(); }
    public void SetSegmentCount(int value) { barcode.ezy(value); }
    public int GetColumns() { return barcode.ezz(); }
    public void SetColumns(int value) { barcode.faa(value); }
    public RectangularMatrixSize GetSeparatorStyle() { return barcode.ezd(); }
    public void SetSeparatorStyle(RectangularMatrixSize value) { barcode.eze(value); }
    public MicroQRVersion GetGuardStyle() { return barcode.fab(); }
    public void SetGuardStyle(MicroQRVersion value) { barcode.fac(value); }
    public CheckAlgorithm GetTextPosition() { return barcode.eth(); }
    public void SetTextPosition(CheckAlgorithm value) { barcode.eti(value); }

    public double GetModuleSpacing() { return barcode.ezb(); }
    public void SetModuleSpacing(double value)
    {
        // Both ends, 0 and 1, are allowed.
        if (value < 0d || value > 1d) throw new ArgumentException(StringTable.bad(1869667730));
        barcode.ezc(value);
    }

    public int GetVersion() { return barcode.exd(); }
    public void SetVersion(int value)
    {
        if (value > 30 || value < 0) throw new ArgumentException(StringTable.bad(1869667665));
        barcode.exe(value);
    }

    public ResourceKind GetEncodingMode() { return barcode.exh(); }
    public void SetEncodingMode(ResourceKind value) { barcode.exi(value); }
    public ErrorCorrectionLevel GetMaskPattern() { return barcode.exf(); }
    public void SetMaskPattern(ErrorCorrectionLevel value) { barcode.exg(value); }

    public string GetSecondaryData() { return barcode.eyz(); }
    public void SetSecondaryData(string value)
    {
        if (!Regex.IsMatch(value, LookupTables.ega)) throw new ArgumentException(StringTable.bad(1869667607));
        barcode.eza(value);
    }

    public int GetRowCount() { return barcode.exb(); }
    public void SetRowCount(int value)
    {
        // Zero is allowed; any other value must lie between 3 and 90.
        if (value != 0 && (value > 90 || value < 3)) throw new ArgumentException(StringTable.bad(1869667426));
        barcode.exc(value);
    }

    public int GetMaxRows() { return barcode.eyx(); }
    public void SetMaxRows(int value)
    {
        // Only the upper bound is checked here.
        if (value > 99999) throw new ArgumentException(StringTable.bad(1869668323));
        barcode.eyy(value);
    }

    public int GetStartCode() { return barcode.eyv(); }
    /// <summary>
    /// Set MaxRows first: when it is positive, the start code must be below it. The start code must
    /// also lie between 0 and 99998.
    /// </summary>
    public void SetStartCode(int value)
    {
        if (GetMaxRows() > 0 && value >= GetMaxRows()) throw new ArgumentException(StringTable.bad(1869668249));
        if (value < 0 || value > 99998) throw new ArgumentException(StringTable.bad(1869668175));
        barcode.eyw(value);
    }

    public bool IsUpperCase() { return barcode.exj(); }
    public void SetUpperCase(bool value) { barcode.exk(value); }

    public double GetNarrowBarWidth() { return barcode.eyn(); }
    public void SetNarrowBarWidth(double value)
    {
        if (!(value > 0d)) throw new ArgumentException(StringTable.bad(1869667828));
        barcode.eyo(value);
    }

    public double GetWideBarWidth() { return barcode.eyl(); }
    public void SetWideBarWidth(double value)
    {
        if (!(value > 0d)) throw new ArgumentException(StringTable.bad(1869667828));
        barcode.eym(value);
    }

    public double GetSpaceWidth() { return barcode.eyj(); }
    public void SetSpaceWidth(double value)
    {
        if (!(value > 0d)) throw new ArgumentException(StringTable.bad(1869667828));
        barcode.eyk(value);
    }

    public double GetPlanetBarWidth() { return barcode.evb(); }
    public void SetPlanetBarWidth(double value)
    {
        if (!(value > 0d)) throw new ArgumentException(StringTable.bad(1869667828));
        barcode.evc(value);
    }

    public double GetPlanetSpacing() { return barcode.euz(); }
    public void SetPlanetSpacing(double value)
    {
        if (!(value > 0d)) throw new ArgumentException(StringTable.bad(1869667828));
        barcode.eva(value);
    }

    public double GetPostnetBarWidth() { return barcode.evb(); }
    public void SetPostnetBarWidth(double value)
    {
        if (!(value > 0d)) throw new ArgumentException(StringTable.bad(1869667828));
        barcode.evc(value);
    }

    public double GetPostnetSpacing() { return barcode.euz(); }
    public void SetPostnetSpacing(double value)
    {
        if (!(value > 0d)) throw new ArgumentException(StringTable.bad(1869667828));
        barcode.eva(value);
    }

    public double GetCheckMargin() { return barcode.exl(); }
    public void SetCheckMargin(double value)
    {
        if (!(value > 0d)) throw new ArgumentException(StringTable.bad(1869667828));
        barcode.exm(value);
    }

    public double GetTopMargin() { return barcode.exn(); }
    public void SetTopMargin(double value)
    {
        if (!(value > 0d)) throw new ArgumentException(StringTable.bad(1869667828));
        barcode.exo(value);
    }

    public double GetBottomMargin() { return barcode.exp(); }
    public void SetBottomMargin(double value)
    {
        if (!(value > 0d)) throw new ArgumentException(StringTable.bad(1869667828));
        barcode.exq(value);
    }

    public bool IsDotted() { return barcode.exr(); }
    public void SetDotted(bool value) { barcode.exs(value); }
    public string GetNote() { return barcode.eyb(); }
    public void SetNote(string value) { barcode.eyc(value); }
    public EncodingMode GetSubtitle() { return barcode.exv(); }
    public void SetSubtitle(EncodingMode value) { barcode.exw(value); }
    public ErrorCorrectionLevel2 GetAlignment() { return barcode.exx(); }
    public void SetAlignment(ErrorCorrectionLevel2 value) { barcode.exy(value); }
    public de GetBorderStyle() { return barcode.exz(); }
    public void SetBorderStyle(de value) { barcode.eya(value); }

    public double GetPaddingScale() { return barcode.ewj(); }
    public void SetPaddingScale(double value)
    {
        if (!(value > 0d)) throw new ArgumentException(StringTable.bad(1869667828));
        barcode.ewk(value);
    }

    public bool IsDoubleLine() { return barcode.far(); }
    public void SetDoubleLine(bool value) { barcode.fas(value); }

    public double GetGap() { return barcode.eud(); }
    public void SetGap(double value)
    {
        // Zero is accepted; negatives and NaN are rejected.
        if (!(value >= 0d)) throw new ArgumentException(StringTable.bad(1869668097));
        barcode.eue(value);
    }

    public Orientation GetRotation() { return rotation; }
    public void SetRotation(Orientation value) { rotation = value; }

    public int GetPrecision() { return barcode.ezr(); }
    public void SetPrecision(int value) { barcode.ezs(value); }
    public BarcodeSymbology GetBarcodeType() { return barcode.evz(); }
    public void SetBarcodeType(BarcodeSymbology value) { barcode.ewa(value); }
    public mv GetSymbolMode() { return barcode.eyh(); }
    public void SetSymbolMode(mv value) { barcode.eyi(value); }
    public string GetHeader() { return barcode.etj(); }
    public void SetHeader(string value) { barcode.etk(value); }
    public TextPosition GetFooter() { return barcode.euh(); }
    public void SetFooter(TextPosition value) { barcode.eui(value); }
    public double GetHeight() { return barcode.eur(); }
    public void SetHeight(double value) { barcode.eus(value); }
    public CodeSet GetCompression() { return barcode.ewz(); }
    public void SetCompression(CodeSet value) { barcode.exa(value); }
    public bool IsInverse() { return barcode.evp(); }
    public void SetInverse(bool value) { barcode.evq(value); }
    public cu GetTextMode() { return barcode.eyd(); }
    public void SetTextMode(cu value) { barcode.eye(value); }

    public int GetLength() { return barcode.eyf(); }
    public void SetLength(int value)
    {
        if (value <= 0) throw new ArgumentException(StringTable.bad(1869668037));
        barcode.eyg(value);
    }

    public double GetWidth() { return barcode.euv(); }
    public void SetWidth(double value)
    {
        if (!(value > 0d)) throw new ArgumentException(StringTable.bad(1869667828));
        barcode.euw(value);
    }

    public string GetPrefixText() { return barcode.fad(); }
    public void SetPrefixText(string value) { barcode.fae(value); }
    public string GetSuffixText() { return barcode.etf(); }
    public void SetSuffixText(string value) { barcode.etg(value); }

    public int GetGroupSize() { return barcode.fah(); }
    public void SetGroupSize(int value)
    {
        if (value < 1 || value > 16) throw new ArgumentException(StringTable.bad(1869667977));
        barcode.fai(value);
    }

    public int GetCellCount() { return barcode.faf(); }
    /// <summary>
    /// Must not exceed a positive group size, and must lie between 0 and 16; set the group size
    /// first.
    /// </summary>
    public void SetCellCount(int value)
    {
        if (GetGroupSize() > 0 && value > GetGroupSize()) throw new ArgumentException(StringTable.bad(1869667915));
        if (value < 0 || value > 16) throw new ArgumentException(StringTable.bad(1869666803));
        barcode.fag(value);
    }

    public string GetPayload() { return barcode.faj(); }
    public void SetPayload(string value)
    {
        if (!DataMatrixEncoder.IsStructuredAppendValid(value)) throw new ArgumentException(StringTable.bad(1869666728));
        barcode.fak(value);
    }

    public bool IsLocked() { return barcode.fat(); }
    public void SetLocked(bool value) { barcode.fau(value); }
    public string GetFontName() { return barcode.fav(); }
    public void SetFontName(string value) { barcode.faw(value); }

    public bool TryFlush() { return TryRender(); }

    public bool IsPrintable() { return barcode.fax(); }
    public void SetPrintable(bool value) { barcode.fay(value); }

    public float GetXDimension() { return xDimension; }
    public void SetXDimension(float value)
    {
        // Zero is allowed and turns off the derived sizing; only negatives are rejected.
        if (value < 0f) throw new ArgumentException(StringTable.bad(1869666576));
        xDimension = value;
        ApplyXDimension();
    }

    /// <summary>
    /// Sets the symbol from fixed millimetre bases multiplied by xDimension. The bases are a 0.33
    /// mm module, a 25.91 mm bar height (21.3 mm for the EAN-8 family) plus 5 modules of content,
    /// and an 11-module gap. Example: xDimension 0.8 gives spacing 0.264 mm, bar width 20.728 mm,
    /// content height 22.048 mm and gap 2.904 mm.
    /// </summary>
    private void ApplyXDimension()
    {
        // Zero leaves every setting untouched.
        if (xDimension > 0f)
        {
            double barHeightMm = 25.91;
            if (GetBarcodeType() == BarcodeSymbology.Ean8 || GetBarcodeType() == BarcodeSymbology.Ean8CCA || GetBarcodeType() == BarcodeSymbology.Ean8CCB || GetBarcodeType() == BarcodeSymbology.Jan8 || GetBarcodeType() == BarcodeSymbology.EanVelocity)
            {
                barHeightMm = 21.3;
            }
            double module = ByteConverter2.ConvertUnits(MeasureUnit.Millimeter, 0.33, GetUnit());
            double barHeight = ByteConverter2.ConvertUnits(MeasureUnit.Millimeter, barHeightMm, GetUnit());
            double contentHeight = barHeight + 5d * module;
            double gap = module * 11d;
            // The line width is xDimension / 10 inch. It is applied only when a line is already
            // present.
            double lineWidth = ByteConverter2.ConvertUnits(MeasureUnit.Inch, xDimension / 10f, GetUnit());
            SetSpacing(module * xDimension);
            SetBarWidth(barHeight * xDimension);
            SetContentHeight(contentHeight * xDimension);
            SetGap(gap * xDimension);
            if (GetLineWidth() > 0d)
            {
                SetLineWidth(lineWidth);
            }
            if (IsCompressed())
            {
                SetTextScale(8f * xDimension);
            }
        }
    }

    public bool IsSpaced() { return barcode.fbd(); }
    public void SetSpaced(bool value) { barcode.fbe(value); }
    public string GetFormatName() { return barcode.faz(); }
    public void SetFormatName(string value) { barcode.fba(value); }
    public string GetSymbolName() { return barcode.fbb(); }
    public void SetSymbolName(string value) { barcode.fbc(value); }
    public bool IsScaled() { return barcode.fbv(); }
    public void SetScaled(bool value) { barcode.fbw(value); }
    public string GetImageText() { return barcode.fbn(); }
    public void SetImageText(string value) { barcode.fbo(value); }
    public k GetOptions() { return barcode.fbh(); }
    public void SetOptions(k value) { barcode.fbi(value); }
    public bx GetMarkup() { return barcode.fbj(); }
    public void SetMarkup(bx value) { barcode.fbk(value); }
    public ae GetFlags() { return barcode.fbl(); }
    public void SetFlags(ae value) { barcode.fbm(value); }

    public double GetOffset() { return barcode.fbp(); }
    public void SetOffset(double value)
    {
        if (!(value > 0d)) throw new ArgumentException(StringTable.bad(1869667828));
        barcode.fbq(value);
    }

    public bool IsAligned() { return barcode.fbf(); }
    public void SetAligned(bool value) { barcode.fbg(value); }
    public HeaderNode GetPixelFormat() { return barcode.fbr(); }
    public void SetPixelFormat(HeaderNode value) { barcode.fbs(value); }
    public HeaderNode GetFilter() { return barcode.fbt(); }
    public void SetFilter(HeaderNode value) { barcode.fbu(value); }
    public Hashtable GetExtraProperties() { return barcode.fbx(); }
    public bool IsBold() { return barcode.fcl(); }
    public void SetBold(bool value) { barcode.fcm(value); }

    public double GetScale() { return barcode.fct(); }
    public void SetScale(double value)
    {
        if (!(value > 0d)) throw new ArgumentException(StringTable.bad(1869667828));
        barcode.fcu(value);
    }

    public bool IsTight() { return barcode.fcr(); }
    public void SetTight(bool value) { barcode.fcs(value); }

    public int GetIndent() { return barcode.fcp(); }
    public void SetIndent(int value)
    {
        // Zero is allowed; any other value must be above 5.
        if (value != 0 && value <= 5) throw new ArgumentException(StringTable.bad(1869666496));
        barcode.fcq(value);
    }

    public int GetMargins() { return barcode.fcn(); }
    public void SetMargins(int value)
    {
        // Zero is allowed; any other value must be above 5.
        if (value != 0 && value <= 5) throw new ArgumentException(StringTable.bad(1869666431));
        barcode.fco(value);
    }

    public string GetCaption() { return barcode.fcv(); }
    public void SetCaption(string value) { barcode.fcw(value); }
    public cc GetDisplayMode() { return barcode.fcx(); }
    public void SetDisplayMode(cc value) { barcode.fcy(value); }

    public bool IsCompactLayout() { return compactLayout; }
    public void SetCompactLayout(bool value)
    {
        if (compactLayout != value) compactLayout = value;
    }

    public double GetFrameWidth() { return barcode.fcz(); }
    public void SetFrameWidth(double value) { barcode.fda(value); }
    public bool IsFramed() { return barcode.fdb(); }
    public void SetFramed(bool value) { barcode.fdc(value); }
    public string GetImagePath() { return barcode.fbz(); }
    public void SetImagePath(string value) { barcode.fca(LoadImageAsBase64(value)); }
    public string GetImageData() { return barcode.fcb(); }
    public void SetImageData(string value) { barcode.fcc(LoadImageAsBase64(value)); }
    public LogoPosition GetStyle() { return barcode.fcd(); }
    public void SetStyle(LogoPosition value) { barcode.fce(value); }
    public int GetAnchor() { return barcode.fcf(); }
    public void SetAnchor(int value) { barcode.fcg(value); }

    public int GetRepeat() { return barcode.fch(); }
    public void SetRepeat(int value)
    {
        if (value < 1 || value > 100) throw new ArgumentOutOfRangeException(StringTable.bad(1869666363));
        barcode.fci(value);
    }

    public fg GetEdgeStyle() { return barcode.fdl(); }
    public void SetEdgeStyle(fg value) { barcode.fdm(value); }
    public ch GetShadow() { return barcode.fdn(); }
    public void SetShadow(ch value) { barcode.fdo(value); }
    /// <summary>
    /// Colours are stored as packed ARGB uint and rebuilt on read, so they round-trip exactly.
    /// </summary>
    public SkiaSharp.SKColor GetFillColor() { return new SkiaSharp.SKColor(barcode.fdp()); }
    public void SetFillColor(SkiaSharp.SKColor value) { barcode.fdq((uint)value); }
    public SkiaSharp.SKColor GetStrokeColor() { return new SkiaSharp.SKColor(barcode.fdr()); }
    public void SetStrokeColor(SkiaSharp.SKColor value) { barcode.fds((uint)value); }
    public SkiaSharp.SKColor GetHighlightColor() { return new SkiaSharp.SKColor(barcode.fdt()); }
    public void SetHighlightColor(SkiaSharp.SKColor value) { barcode.fdu((uint)value); }
    public SkiaSharp.SKColor GetShadowColor() { return new SkiaSharp.SKColor(barcode.fdv()); }
    public void SetShadowColor(SkiaSharp.SKColor value) { barcode.fdw((uint)value); }
    public SkiaSharp.SKColor GetBorderColor() { return new SkiaSharp.SKColor(barcode.fdx()); }
    public void SetBorderColor(SkiaSharp.SKColor value) { barcode.fdy((uint)value); }
    public SkiaSharp.SKColor GetGridColor() { return new SkiaSharp.SKColor(barcode.fdz()); }
    public void SetGridColor(SkiaSharp.SKColor value) { barcode.fea((uint)value); }
    public SkiaSharp.SKColor GetTextBackground() { return new SkiaSharp.SKColor(barcode.feb()); }
    public void SetTextBackground(SkiaSharp.SKColor value) { barcode.fec((uint)value); }
    public SkiaSharp.SKColor GetAccentColor() { return new SkiaSharp.SKColor(barcode.fed()); }
    public void SetAccentColor(SkiaSharp.SKColor value) { barcode.fee((uint)value); }

    public int GetCharacterSet() { return barcode.fef(); }
    public void SetCharacterSet(int value)
    {
        if (value < 3 || value > 8) throw new ArgumentException(StringTable.bad(1869667315));
        barcode.feg(value);
    }

    public double GetQuietWidth() { return barcode.feh(); }
    public void SetQuietWidth(double value)
    {
        if (!(value > 0d)) throw new ArgumentException(StringTable.bad(1869667828));
        barcode.fei(value);
    }

    public int GetMinimumWidth() { return barcode.fej(); }
    public void SetMinimumWidth(int value) { barcode.fek(value); }
    public int GetMaximumWidth() { return barcode.fel(); }
    public void SetMaximumWidth(int value) { barcode.fem(value); }
    public string GetEncodedText() { return barcode.fen(); }
    public void SetEncodedText(string value) { barcode.feo(value); }
    public string GetRawText() { return barcode.fep(); }
    public void SetRawText(string value) { barcode.feq(value); }
    public string GetLabelText() { return barcode.fer(); }
    public void SetLabelText(string value) { barcode.fes(value); }
    public bool IsChecked() { return barcode.fet(); }
    public void SetChecked(bool value) { barcode.feu(value); }
    public double GetLeftMargin() { return barcode.fev(); }
    public void SetLeftMargin(double value) { barcode.few(value); }
    public double GetRightMargin() { return barcode.fex(); }
    public void SetRightMargin(double value) { barcode.fey(value); }
    public ct GetLayoutMode() { return barcode.GetRenderOptions(); }
    public void SetLayoutMode(ct value) { barcode.SetRenderOptions(value); }

    /// <summary>
    /// An existing file path is read and encoded. Any other value must already parse as Base64 and
    /// is returned unchanged. Null is not an existing file and fails the parse, so it ends as
    /// ArgumentException.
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
    /// TwoDigits and FiveDigits keep the first 2 or 5 characters, or left-pad shorter input with
    /// zeros. For example, "7" becomes "07", "123" becomes "12", and "42" becomes "00042". Every
    /// other level, and empty input, yields "".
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
        return GetImage(1.0f);
    }

    /// <summary>
    /// Returns null for zero, negative or NaN input. The argument is a multiple of 96 dpi: 1.0
    /// gives 96, 2.0 gives 192. The caller owns the returned bitmap.
    /// </summary>
    public SkiaSharp.SKBitmap GetImage(float dpi)
    {
        if (!(dpi > 0f)) return null;

        return CreateBitmap(dpi * 96f, SkiaSharp.SKSize.Empty);
    }

    /// <summary>
    /// Here the DPI is used as given, not multiplied by 96. Quality 100 applies to JPEG.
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
        byte[] bytes = GetImage(pngOrJpgFormat, 96.0F);
        return bytes;
    }

    public void DrawOnCanvas(SkiaSharp.SKCanvas G, SkiaSharp.SKPoint shPt)
    {
        // Draws at 96 dpi at the given point, and disposes the temporary bitmap afterwards.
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

    public void SaveImage(string filename, SkiaSharp.SKEncodedImageFormat pngOrJpgFormat, float pngOrJpgDpi)
    {
        File.WriteAllBytes(filename, GetImage(pngOrJpgFormat, pngOrJpgDpi));
    }

    internal void ComputeLayout()
    {
        // The render DPI and the static prefix and suffix are pushed into barcode on every pass.
        // This means a change to the shared values reaches every instance at its next layout.
        barcode.ess = currentDpi;
        barcode.eqn = sharedPrefix;
        barcode.eqo = sharedSuffix;

        if (barcode.esx())
        {
            if (autoSize) ScaleToDpi(currentDpi);

            if (GetXDimension() > 0f) ApplyXDimension();

            // With compact layout and auto-size off, the symbol is refitted to the fixed Width ×
            // TotalHeight box. The steps below depend on their order: reset to one dot, render
            // once to measure, then scale by the measured factors.
            if (compactLayout && !autoSize)
            {
                if (barcode.evz() == BarcodeSymbology.Pdf417 || barcode.evz() == BarcodeSymbology.CompactPdf417 || barcode.evz() == BarcodeSymbology.MacroPdf417 || barcode.evz() == BarcodeSymbology.MicroPdf417)
                {
                    // When neither a version nor a row count is set for the PDF417 family, version
                    // 3 is forced so the measuring render below has a defined shape.
                    if (barcode.exd() == 0 && barcode.exb() == 0)
                    {
                        barcode.exe(3);
                    }
                }
                // Spacing is set to exactly one printer dot, 1/currentDpi inch, in the symbol
                // unit. At 203 dpi that is about 0.00493 in, or 0.125 mm.
                barcode.ety(ByteConverter2.ConvertUnits(MeasureUnit.Inch, 1d / currentDpi, barcode.esz()));

                // These seven lengths start from one dot. They are rescaled later by the smaller
                // of the two fit factors.
                double unit = barcode.etx();
                barcode.exo(unit);
                barcode.ewk(unit);
                barcode.fbq(unit);
                barcode.ewi(unit);
                barcode.ewg(unit);
                barcode.fcu(unit);
                barcode.fei(unit);

                // The wide/space ratio must be read before eyk changes the space width; otherwise
                // the ratio would be computed from the new value. For example, space 0.02 and wide
                // 0.06 give ratio 3, so at 203 dpi the result is space 1/203 and wide 3/203.
                double wideRatio = barcode.eyl() / barcode.eyj();
                barcode.eyk(barcode.etx());
                barcode.eym(barcode.eyj() * wideRatio);
                barcode.Render();

                // The real part of this size is compared with widths and the imaginary part with
                // heights below. Both are compared against ToInches results.
                Complex matrix = barcode.esv().dyz();

                double extra = 0.0;
                // When eqm is set, text height (twice the text size) is removed from the measured
                // height. With centred text, the same amount is also reserved horizontally.
                if (barcode.eqm)
                {
                    matrix.SetImaginary(matrix.GetImaginary() - ByteConverter2.ToInches(barcode.esz(), barcode.evn() * 2d));
                    if (GetTextAlignment() == LineStyle.Center) extra = barcode.evn() * 2d;
                }

                // Horizontal fit factor: usable width divided by measured width. Usable width is
                // Width minus gap on both sides, the centred-text reserve, left and right padding,
                // and line width on both sides. Example: width 2, gap 0.1, no padding or line,
                // measured 0.9 gives (2 - 0.2) / 0.9 = 2.
                double resizeFR = ByteConverter2.ToInches(barcode.esz(), barcode.euv() - barcode.eud() * 2d - extra - barcode.etb().GetLeft() - barcode.etb().GetRight() - barcode.eul() * 2d) / matrix.GetReal();
                // A zero or negative factor means the fixed parts alone exceed the width. This
                // throws PrinterException 17000 before any value has been scaled.
                if (resizeFR <= 0d) throw new PrinterException(17000, StringTable.bad(1869667195));

                // Top and bottom margins and the narrow, wide and space widths follow the
                // horizontal factor.
                barcode.exo(barcode.exn() * resizeFR);
                barcode.exq(barcode.exp() * resizeFR);
                barcode.eyo(barcode.eyn() * resizeFR);
                barcode.eyk(barcode.eyj() * resizeFR);
                barcode.eym(barcode.eyl() * resizeFR);

                // The wrap width for text measurement leaves out the gap unless IsInverse is set.
                float availableWidth = (float)GetWidth() - (IsInverse() ? 0f : (float)ByteConverter2.ToInches(GetUnit(), GetGap()));

                double headerHeight = 0d;
                // The header is measured only when it is non-empty; otherwise it takes no height.
                if (barcode.etj() != null && barcode.etj().Length > 0)
                {
                    SkiaSharp.SKSize headerSize = painter.MeasureTextInches(barcode.etj(), GetLabelTypeface(), GetLabelSize(), IsHumanReadable(), availableWidth);
                    headerHeight = headerSize.Height;
                }
                // Text is measured in inches and ConvertUnits converts it into the symbol unit, so every
                // term in the height formulas shares one unit.
                headerHeight = ByteConverter2.ConvertUnits(MeasureUnit.Inch, headerHeight, barcode.esz());

                double textHeight = 0d;
                if (barcode.euf())
                {
                    string text;
                    // A blank or whitespace-only display text falls back to renderedText from the
                    // last Render.
                    if (barcode.ezp() != null && barcode.ezp().Trim() != string.Empty) text = barcode.ezp();
                    else text = barcode.renderedText;

                    if (text != null && text.Length > 0)
                    {
                        SkiaSharp.SKSize textSize = painter.MeasureTextInches(text, GetTypeface(), GetTextScale(), IsHumanReadable(), availableWidth);
                        textHeight = textSize.Height;
                    }
                }
                textHeight = ByteConverter2.ConvertUnits(MeasureUnit.Inch, textHeight, barcode.esz());

                // Vertical fit factor: usable height divided by measured height. Usable height is
                // TotalHeight minus eur, line spacing, header, text, top and bottom padding, and
                // line width on both sides.
                double resizeFRH = ByteConverter2.ToInches(barcode.esz(), barcode.eux() - barcode.eur() - barcode.eut() - headerHeight - textHeight - barcode.etb().GetTop() - barcode.etb().GetBottom() - barcode.eul() * 2d) / matrix.GetImaginary();
                // The content-height-to-bar-width difference is captured before any bar width
                // changes, so content height can later be rebuilt with the same offset.
                double heightDelta = barcode.evf() - barcode.etv();
                if (resizeFRH <= 0d) throw new PrinterException(17000, StringTable.bad(1869667153));

                barcode.eva(barcode.euz() * resizeFRH);
                barcode.evc(barcode.evb() * resizeFRH);
                barcode.exm(barcode.exl() * resizeFRH);

                // The one-dot lengths set earlier are scaled by the smaller factor, so they never
                // grow past either fit. Example: factors 2 and 3 at 203 dpi give 2/203 in.
                double scaled = barcode.ewj() * (resizeFR <= resizeFRH ? resizeFR : resizeFRH);
                barcode.ewk(scaled);
                barcode.fbq(scaled);
                barcode.ewi(scaled);
                barcode.ewg(scaled);
                barcode.fcu(scaled);
                barcode.fei(scaled);

                // For this symbology the axes are swapped relative to the general case: spacing
                // follows the vertical factor and bar width the horizontal one.
                if (barcode.evz() == BarcodeSymbology.UspsHorizontalBars)
                {
                    barcode.ety(barcode.etx() * resizeFRH);
                    barcode.etw(barcode.etv() * resizeFR);
                }
                else if (barcode.evz().ToString().IndexOf(StringTable.bad(1869667112)) > -1)
                {
                    barcode.ety(barcode.etx() * resizeFR);

                    if (barcode.fbx()[StringTable.bad(1869660161)] != null)
                    {
                        // The row-count entry must be a boxed int. The stacked rows plus three
                        // spacings between each pair of rows must fit the usable height. Example:
                        // 3 rows need 3 bar widths plus 6 spacings.
                        double DataBarRowsCount = (int)barcode.fbx()[StringTable.bad(1869660161)];
                        if (barcode.etv() * DataBarRowsCount + barcode.etx() * 3d * (DataBarRowsCount - 1d) > barcode.eux() - barcode.eur() - barcode.eut() - headerHeight - textHeight - barcode.etb().GetTop() - barcode.etb().GetBottom() - barcode.eul() * 2d)
                        {
                            throw new PrinterException(17000, StringTable.bad(1869667153));
                        }
                    }
                    else
                    {
                        if (barcode.evz().ToString().IndexOf(StringTable.bad(1869667102)) > -1)
                        {
                            // Two rows share a separator three spacings tall, so each row receives
                            // half of what is left. A row shorter than one spacing throws.
                            barcode.etw((barcode.eux() - barcode.eur() - barcode.eut() - barcode.etx() * 3d - headerHeight - textHeight - barcode.etb().GetTop() - barcode.etb().GetBottom() - barcode.eul() * 2d) / 2d);

                            if (barcode.etv() < barcode.etx()) throw new PrinterException(17000, StringTable.bad(1869667153));

                            if (barcode.evz().ToString().IndexOf(StringTable.bad(1869667076)) > -1 && barcode.fbx()[StringTable.bad(1869669773)] != null)
                            {
                                double DataBarRowsCount = (int)barcode.fbx()[StringTable.bad(1869669773)];
                                double DataBarColumnsCount = barcode.etx();

                                // With a row-count entry, the bar width is recomputed with the
                                // composite rows removed: rows × spacing × bar ratio, plus one
                                // more spacing.
                                barcode.etw((barcode.eux() - barcode.eur() - barcode.eut() - barcode.etx() * 3d - DataBarColumnsCount - barcode.etx() * barcode.etz() * DataBarRowsCount - headerHeight - textHeight - barcode.etb().GetTop() - barcode.etb().GetBottom() - barcode.eul() * 2d) / 2d);
                            }

                            if (barcode.etv() <= 0d) throw new PrinterException(17000, StringTable.bad(1869667153));
                        }
                        else
                        {
                            if (barcode.evz().ToString().IndexOf(StringTable.bad(1869667076)) > -1 && barcode.fbx()[StringTable.bad(1869669773)] != null)
                            {
                                double DataBarRowsCount = (int)barcode.fbx()[StringTable.bad(1869669773)];
                                double DataBarColumnsCount = barcode.etx();

                                barcode.etw(barcode.etv() * resizeFRH);

                                // At least fourteen spacings of height must remain after the
                                // composite rows, or the label is too small.
                                if (barcode.etx() * 14d > barcode.eux() - barcode.eur() - barcode.eut() - barcode.etx() - DataBarColumnsCount - barcode.etx() * barcode.etz() * DataBarRowsCount - headerHeight - textHeight - barcode.etb().GetTop() - barcode.etb().GetBottom() - barcode.eul() * 2d)
                                    throw new PrinterException(17000, StringTable.bad(1869667153));
                            }
                            else
                            {
                                barcode.etw(barcode.etv() * resizeFRH);

                                if (barcode.etx() * 14d > barcode.eux() - barcode.eur() - barcode.eut() - headerHeight - textHeight - barcode.etb().GetTop() - barcode.etb().GetBottom() - barcode.eul() * 2d)
                                    throw new PrinterException(17000, StringTable.bad(1869667153));
                            }

                            if (barcode.etv() <= 0d) throw new PrinterException(17000, StringTable.bad(1869667153));
                        }
                    }
                }
                else
                {
                    barcode.ety(barcode.etx() * resizeFR);
                    barcode.etw(barcode.etv() * resizeFRH);
                    // Removing the text height here mirrors the trim applied to the measured
                    // height above, so bars and text still fill the box together.
                    if (barcode.eqm) barcode.etw(barcode.etv() - barcode.evn() * 2d);

                    // Content height keeps its earlier offset from bar width. Example: content 1.2
                    // and bar 1.0 give delta 0.2; a new bar of 1.5 gives content 1.7.
                    barcode.evg(barcode.etv() + heightDelta);

                    if (barcode.evz().ToString().IndexOf(StringTable.bad(1869667076)) > -1 && barcode.fbx()[StringTable.bad(1869669773)] != null)
                    {
                        // The entry must be a boxed int. Separator height is six spacings or one
                        // spacing depending on the name markers, and zero when neither matches.
                        double rowsCount = (int)barcode.fbx()[StringTable.bad(1869669773)];
                        double separators = 0d;
                        if (barcode.evz().ToString().IndexOf(StringTable.bad(1869667069)) > -1 || barcode.evz().ToString().IndexOf(StringTable.bad(1869667063)) > -1)
                        {
                            separators = barcode.etx() * 6d;
                        }
                        else if (barcode.evz().ToString().IndexOf(StringTable.bad(1869667049)) > -1)
                        {
                            separators = barcode.etx();
                        }

                        barcode.etw(barcode.eux() - barcode.eur() - barcode.eut() - separators - barcode.etx() * barcode.etz() * rowsCount - headerHeight - textHeight - barcode.etb().GetTop() - barcode.etb().GetBottom() - barcode.eul() * 2d);
                        barcode.evg(barcode.etv() + heightDelta);
                        // Bars thinner than one printer dot cannot be printed, so they throw even
                        // when positive.
                        if (ByteConverter2.ToInches(barcode.esz(), barcode.etv()) < 1d / currentDpi) throw new PrinterException(17000, StringTable.bad(1869667153));
                        if (barcode.etv() <= 0d) throw new PrinterException(17000, StringTable.bad(1869667153));
                    }
                    else if (barcode.evz() == BarcodeSymbology.Code16k)
                    {
                        // The row entry must be present and a boxed int; unboxing a missing entry
                        // throws. Rows are separated by rows + 1 lines of text-size height.
                        // Example: 4 rows, usable 2.0, text 0.05 gives (2 - 0.25) / 4 = 0.4375 per
                        // row.
                        double rows16k = (int)barcode.fbx()[StringTable.bad(1869667043)];
                        barcode.etw((barcode.eux() - barcode.eur() - barcode.eut() - barcode.evn() * (rows16k + 1d) - headerHeight - textHeight - barcode.etb().GetTop() - barcode.etb().GetBottom() - barcode.eul() * 2d) / rows16k);
                        if (ByteConverter2.ToInches(barcode.esz(), barcode.etv()) < 1d / currentDpi) throw new PrinterException(17000, StringTable.bad(1869667153));
                        if (barcode.etv() <= 0d) throw new PrinterException(17000, StringTable.bad(1869667153));
                    }
                }

                if (barcode.evz() == BarcodeSymbology.Pdf417 || barcode.evz() == BarcodeSymbology.CompactPdf417 || barcode.evz() == BarcodeSymbology.MacroPdf417 || barcode.evz() == BarcodeSymbology.MicroPdf417)
                {
                    double rowsCount = (int)barcode.fbx()[StringTable.bad(1869669773)];
                    // The bar ratio is set so that the rows fill the usable height. Example:
                    // usable 1.0, 10 rows, spacing 0.02 gives 1.0 / 10 / 0.02 = 5. Below 2, the
                    // label is too short and this throws.
                    barcode.eua((barcode.eux() - barcode.eur() - barcode.eut() - headerHeight - textHeight - barcode.etb().GetTop() - barcode.etb().GetBottom() - barcode.eul() * 2d) / rowsCount / barcode.etx());
                    if (barcode.etz() < 2d) throw new PrinterException(17000, StringTable.bad(1869667021));
                }
                else if (barcode.evz() == BarcodeSymbology.MaxiCode)
                {
                    // MaxiCode is not rescaled; the box must be at least its measured size in both
                    // directions.
                    if (ByteConverter2.ToInches(barcode.esz(), barcode.euv()) < matrix.GetReal() || ByteConverter2.ToInches(barcode.esz(), barcode.eux()) < matrix.GetImaginary())
                    {
                        throw new PrinterException(17000, StringTable.bad(1869666986));
                    }
                }
                else if (barcode.evz() == BarcodeSymbology.Postnet || barcode.evz() == BarcodeSymbology.Planet)
                {
                    if (ByteConverter2.ToInches(barcode.esz(), barcode.evb()) < 1d / currentDpi) throw new PrinterException(17000, StringTable.bad(1869666986));
                }
                else if (barcode.evz() == BarcodeSymbology.AustraliaPost || barcode.evz() == BarcodeSymbology.JapanPost || barcode.evz() == BarcodeSymbology.RoyalMail || barcode.evz() == BarcodeSymbology.RoyalTpgPostKix || barcode.evz() == BarcodeSymbology.SingaporePost || barcode.evz() == BarcodeSymbology.UspsIntelligentMail || barcode.evz() == BarcodeSymbology.UspsOneCode4CB)
                {
                    if (ByteConverter2.ToInches(barcode.esz(), barcode.exl()) < 1d / currentDpi) throw new PrinterException(17000, StringTable.bad(1869666986));
                }

                // Whatever the symbology, the final spacing must be at least one printer dot.
                if (ByteConverter2.ToInches(barcode.esz(), barcode.etx()) < 1d / currentDpi) throw new PrinterException(17000, StringTable.bad(1869666986));
            }
            // Render runs on every path inside esx, and esy(false) is reached only when Render
            // does not throw.
            barcode.Render();
            barcode.esy(false);
        }
    }

    private SkiaSharp.SKBitmap CreateBitmap(float dpi, SkiaSharp.SKSize lblSize)
    {
        // currentDpi must be set before ComputeLayout, which reads it for all one-dot limits.
        // ImageWidth and ImageHeight stay 0 if layout throws.
        currentDpi = dpi;
        ImageWidth = 0;
        ImageHeight = 0;

        // The gap is counted on both sides. It is subtracted only when a label size is given.
        float BorderWidth = (float)ByteConverter2.ToInches(barcode.esz(), barcode.eud()) * 2f;

        SkiaSharp.SKSize tplSize = SkiaSharp.SKSize.Empty;
        if (lblSize != SkiaSharp.SKSize.Empty) tplSize = new SkiaSharp.SKSize(lblSize.Width - BorderWidth, lblSize.Height);

        // The frame line width is rounded to an even dot count, so half of it falls on whole dots
        // on each side. Example: 3 dots at 203 dpi become 4/203 in.
        float urok = (float)ByteConverter2.ToInches(GetUnit(), GetLineWidth());
        int unitsRoundedUp = ByteConverter2.edr(urok, dpi);
        if (unitsRoundedUp % 2 != 0) urok = (unitsRoundedUp + 1) / dpi;

        if (IsScaled())
        {
            tplSize = new SkiaSharp.SKSize((float)ByteConverter2.SnapToDots(tplSize.Width, GetUnit(), dpi), (float)ByteConverter2.SnapToDots(tplSize.Height, GetUnit(), dpi));
            urok = (float)ByteConverter2.SnapToDots(urok, GetUnit(), dpi);

            ScaleToDpi(dpi);
        }
        ComputeLayout();
        layoutSize = painter.CalculateLayoutSize(barcode, 1f, tplSize);

        float tplW, tplH;
        // Auto-size wraps the measured layout plus the frame on each side. Compact layout uses
        // exactly Width × TotalHeight. The remaining case adds the frame around the fixed box.
        if (autoSize)
        {
            tplW = (float)layoutSize.GetReal() + urok * 2f; //content width + padding left & right
            tplH = (float)layoutSize.GetImaginary() + urok * 2f; //content height + padding top & bottom
        }
        else if (compactLayout)
        {
            tplW = (float)ByteConverter2.ToInches(GetUnit(), GetWidth());
            tplH = (float)ByteConverter2.ToInches(GetUnit(), GetTotalHeight());
        }
        else
        {
            tplW = (float)ByteConverter2.ToInches(GetUnit(), GetWidth()) + urok * 2f;
            tplH = (float)ByteConverter2.ToInches(GetUnit(), GetTotalHeight()) + urok * 2f;
        }

        int lblFinalW = ByteConverter2.edr(tplW, dpi);
        int lblFinalH = ByteConverter2.edr(tplH, dpi);

        float rotAngle = 0f;
        int lblW = lblFinalW, lblH = lblFinalH;
        // Any orientation other than UpsideDown or CounterClockwise is drawn at 90°. For 90° and
        // 270° the bitmap width and height are swapped; 180° keeps them.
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

            SkiaSharp.SKPoint p = new SkiaSharp.SKPoint(urok, urok);
            // Outside auto-size, the layout is centred in the box. Example: width 2 in and layout
            // 1.6 in give X = 0.2 in; in the framed case the frame is added to the box first.
            if (!autoSize)
            {
                if (compactLayout)
                {
                    p.X = ((float)ByteConverter2.ToInches(GetUnit(), GetWidth()) - (float)layoutSize.GetReal()) / 2f;
                    p.Y = ((float)ByteConverter2.ToInches(GetUnit(), GetTotalHeight()) - (float)layoutSize.GetImaginary()) / 2f;
                }
                else
                {
                    p.X = ((float)ByteConverter2.ToInches(GetUnit(), GetWidth()) + urok * 2f - (float)layoutSize.GetReal()) / 2f;
                    p.Y = ((float)ByteConverter2.ToInches(GetUnit(), GetTotalHeight()) + urok * 2f - (float)layoutSize.GetImaginary()) / 2f;
                }
            }
            G.Save();
            if (rotAngle > 0F)
            {
                // The translation is applied before the rotation so the rotated content lands back
                // inside the bitmap. At 90°, point (x, y) ends up at (lblW - y, x).
                if (rotAngle == 90F) G.Translate(lblW, 0f);
                else if (rotAngle == 270F) G.Translate(0f, lblH);
                else if (rotAngle == 180F) G.Translate(lblW, lblH);

                G.RotateDegrees(rotAngle);
            }

            DrawContent(G, p, tplSize, dpi);
            // The frame is drawn after Restore, so it always follows the final, unrotated bitmap
            // edges.
            G.Restore();

            // The frame is drawn only when the line width is positive and the colour is not
            // transparent.
            if (GetLineWidth() > 0d && GetLineColor() != SkiaSharp.SKColors.Transparent)
            {
                float raWithDPI = ByteConverter2.edr(GetFrameWidth(), dpi);
                using (var paint = new SkiaSharp.SKPaint())
                {
                    paint.IsAntialias = IsHumanReadable();
                    paint.IsStroke = true;
                    paint.Color = GetLineColor();
                    paint.StrokeWidth = (float)ByteConverter2.edr(urok, dpi);
                    // The stroke is centred on the rectangle edge, so the rectangle is inset by
                    // half the stroke to keep the whole line inside the bitmap.
                    SkiaSharp.SKRect rect = new SkiaSharp.SKRect(
                        (float)ByteConverter2.edr(urok / 2f, dpi),
                        (float)ByteConverter2.edr(urok / 2f, dpi),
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
        currentDpi = dpi;
        SkiaSharp.SKPoint point = location;
        SkiaSharp.SKSize area = size;
        if (IsScaled())
        {
            ScaleToDpi(dpi);
            point = new SkiaSharp.SKPoint((float)ByteConverter2.SnapToDots(point.X, GetUnit(), dpi),
                                     (float)ByteConverter2.SnapToDots(point.Y, GetUnit(), dpi));
            area = new SkiaSharp.SKSize((float)ByteConverter2.SnapToDots(area.Width, GetUnit(), dpi),
                                    (float)ByteConverter2.SnapToDots(area.Height, GetUnit(), dpi));
        }
        ComputeLayout();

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
    /// This must run while barcode still holds the old unit a, because each value is converted from
    /// a to b. If a validating setter throws, the fields before it are already converted while the
    /// unit stays a.
    /// </summary>
    private void ConvertUnits(MeasureUnit a, MeasureUnit b)
    {
        SetMargin(ByteConverter2.ConvertUnits(a, GetMargin(), b));

        GetPadding().SetBottom(ByteConverter2.ConvertUnits(a, GetPadding().GetBottom(), b));
        GetPadding().SetLeft(ByteConverter2.ConvertUnits(a, GetPadding().GetLeft(), b));
        GetPadding().SetRight(ByteConverter2.ConvertUnits(a, GetPadding().GetRight(), b));
        GetPadding().SetTop(ByteConverter2.ConvertUnits(a, GetPadding().GetTop(), b));

        SetBarWidth(ByteConverter2.ConvertUnits(a, GetBarWidth(), b));
        SetSpacing(ByteConverter2.ConvertUnits(a, GetSpacing(), b));
        SetTextSize(ByteConverter2.ConvertUnits(a, GetTextSize(), b));
        SetLineWidth(ByteConverter2.ConvertUnits(a, GetLineWidth(), b));
        SetLineSpacing(ByteConverter2.ConvertUnits(a, GetLineSpacing(), b));
        SetMinimumHeight(ByteConverter2.ConvertUnits(a, GetMinimumHeight(), b));
        SetXOffset(ByteConverter2.ConvertUnits(a, GetXOffset(), b));
        SetYOffset(ByteConverter2.ConvertUnits(a, GetYOffset(), b));
        SetContentHeight(ByteConverter2.ConvertUnits(a, GetContentHeight(), b));
        SetTotalHeight(ByteConverter2.ConvertUnits(a, GetTotalHeight(), b));
        SetNarrowBarWidth(ByteConverter2.ConvertUnits(a, GetNarrowBarWidth(), b));
        SetWideBarWidth(ByteConverter2.ConvertUnits(a, GetWideBarWidth(), b));
        SetSpaceWidth(ByteConverter2.ConvertUnits(a, GetSpaceWidth(), b));

        if (GetBarcodeType() == BarcodeSymbology.Planet)
        {
            SetPlanetBarWidth(ByteConverter2.ConvertUnits(a, GetPlanetBarWidth(), b));
            SetPlanetSpacing(ByteConverter2.ConvertUnits(a, GetPlanetSpacing(), b));
        }
        else
        {
            SetPostnetBarWidth(ByteConverter2.ConvertUnits(a, GetPostnetBarWidth(), b));
            SetPostnetSpacing(ByteConverter2.ConvertUnits(a, GetPostnetSpacing(), b));
        }

        SetBottomMargin(ByteConverter2.ConvertUnits(a, GetBottomMargin(), b));
        SetCheckMargin(ByteConverter2.ConvertUnits(a, GetCheckMargin(), b));
        SetTopMargin(ByteConverter2.ConvertUnits(a, GetTopMargin(), b));
        SetPaddingScale(ByteConverter2.ConvertUnits(a, GetPaddingScale(), b));
        SetGap(ByteConverter2.ConvertUnits(a, GetGap(), b));
        SetHeight(ByteConverter2.ConvertUnits(a, GetHeight(), b));
        SetWidth(ByteConverter2.ConvertUnits(a, GetWidth(), b));
        SetOffset(ByteConverter2.ConvertUnits(a, GetOffset(), b));
        SetScale(ByteConverter2.ConvertUnits(a, GetScale(), b));
        SetFrameWidth(ByteConverter2.ConvertUnits(a, GetFrameWidth(), b));
        SetQuietWidth(ByteConverter2.ConvertUnits(a, GetQuietWidth(), b));
        SetLeftMargin(ByteConverter2.ConvertUnits(a, GetLeftMargin(), b));
        SetRightMargin(ByteConverter2.ConvertUnits(a, GetRightMargin(), b));
    }

    /// <summary>
    /// Each stored length is rewritten in place through SnapToDots for the given DPI, so later reads
    /// return the converted values.
    /// </summary>
    private void ScaleToDpi(double dpi)
    {
        SetMargin(ByteConverter2.SnapToDots(GetMargin(), GetUnit(), dpi));

        GetPadding().SetBottom(ByteConverter2.SnapToDots(GetPadding().GetBottom(), GetUnit(), dpi));
        GetPadding().SetLeft(ByteConverter2.SnapToDots(GetPadding().GetLeft(), GetUnit(), dpi));
        GetPadding().SetRight(ByteConverter2.SnapToDots(GetPadding().GetRight(), GetUnit(), dpi));
        GetPadding().SetTop(ByteConverter2.SnapToDots(GetPadding().GetTop(), GetUnit(), dpi));

        SetBarWidth(ByteConverter2.SnapToDots(GetBarWidth(), GetUnit(), dpi));
        SetSpacing(ByteConverter2.SnapToDots(GetSpacing(), GetUnit(), dpi));
        SetTextSize(ByteConverter2.SnapToDots(GetTextSize(), GetUnit(), dpi));
        SetLineWidth(ByteConverter2.SnapToDots(GetLineWidth(), GetUnit(), dpi));
        SetLineSpacing(ByteConverter2.SnapToDots(GetLineSpacing(), GetUnit(), dpi));
        SetMinimumHeight(ByteConverter2.SnapToDots(GetMinimumHeight(), GetUnit(), dpi));
        SetXOffset(ByteConverter2.SnapToDots(GetXOffset(), GetUnit(), dpi));
        SetYOffset(ByteConverter2.SnapToDots(GetYOffset(), GetUnit(), dpi));
        SetContentHeight(ByteConverter2.SnapToDots(GetContentHeight(), GetUnit(), dpi));
        SetTotalHeight(ByteConverter2.SnapToDots(GetTotalHeight(), GetUnit(), dpi));
        SetNarrowBarWidth(ByteConverter2.SnapToDots(GetNarrowBarWidth(), GetUnit(), dpi));
        SetWideBarWidth(ByteConverter2.SnapToDots(GetWideBarWidth(), GetUnit(), dpi));
        SetSpaceWidth(ByteConverter2.SnapToDots(GetSpaceWidth(), GetUnit(), dpi));

        if (GetBarcodeType() == BarcodeSymbology.Planet)
        {
            SetPlanetBarWidth(ByteConverter2.SnapToDots(GetPlanetBarWidth(), GetUnit(), dpi));
            SetPlanetSpacing(ByteConverter2.SnapToDots(GetPlanetSpacing(), GetUnit(), dpi));
        }
        else
        {
            SetPostnetBarWidth(ByteConverter2.SnapToDots(GetPostnetBarWidth(), GetUnit(), dpi));
            SetPostnetSpacing(ByteConverter2.SnapToDots(GetPostnetSpacing(), GetUnit(), dpi));
        }

        SetBottomMargin(ByteConverter2.SnapToDots(GetBottomMargin(), GetUnit(), dpi));
        SetCheckMargin(ByteConverter2.SnapToDots(GetCheckMargin(), GetUnit(), dpi));
        SetTopMargin(ByteConverter2.SnapToDots(GetTopMargin(), GetUnit(), dpi));
        SetPaddingScale(ByteConverter2.SnapToDots(GetPaddingScale(), GetUnit(), dpi));
        SetGap(ByteConverter2.SnapToDots(GetGap(), GetUnit(), dpi));
        SetHeight(ByteConverter2.SnapToDots(GetHeight(), GetUnit(), dpi));
        SetWidth(ByteConverter2.SnapToDots(GetWidth(), GetUnit(), dpi));
        SetOffset(ByteConverter2.SnapToDots(GetOffset(), GetUnit(), dpi));
        SetScale(ByteConverter2.SnapToDots(GetScale(), GetUnit(), dpi));
        SetFrameWidth(ByteConverter2.SnapToDots(GetFrameWidth(), GetUnit(), dpi));
        SetQuietWidth(ByteConverter2.SnapToDots(GetQuietWidth(), GetUnit(), dpi));
        SetLeftMargin(ByteConverter2.SnapToDots(GetLeftMargin(), GetUnit(), dpi));
        SetRightMargin(ByteConverter2.SnapToDots(GetRightMargin(), GetUnit(), dpi));
    }

    /// <summary>
    /// Any exception from Render is swallowed and reported as false.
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
        // The creation time is the local time at each call.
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
