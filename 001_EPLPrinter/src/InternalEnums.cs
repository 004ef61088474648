internal enum SquareSymbolSize
{
    /// <summary>
    /// Auto is the first member with value 0, so default(SquareSymbolSize) selects automatic
    /// sizing.
    /// </summary>
    Auto,
    C15X15Compact,
    C19X19,
    C19X19Compact,
    C23X23,
    C23X23Compact,
    C27X27,
    C27X27Compact,
    C31X31,
    C37X37,
    C41X41,
    C45X45,
    C49X49,
    C53X53,
    C57X57,
    C61X61,
    C67X67,
    C71X71,
    C75X75,
    C79X79,
    C83X83,
    C87X87,
    C91X91,
    C95X95,
    C101X101,
    C105X105,
    C109X109,
    C113X113,
    C117X117,
    C121X121,
    C125X125,
    C131X131,
    C135X135,
    C139X139,
    C143X143,
    C147X147,
    C151X151,
}

internal enum ImageProcessingMode
{
    BUFFER,
    PROCESS,
    SKIP,
}

internal enum RectangularMatrixSize
{
    /// <summary>
    /// Auto has value 0 and is the default; the other names give a version followed by a size.
    /// </summary>
    Auto,
    V1X11,
    V1X14,
    V1X17,
    V1X20,
    V1X24,
    V1X28,
    V2X8,
    V2X11,
    V2X14,
    V2X17,
    V2X20,
    V2X23,
    V2X26,
    V3X6,
    V3X8,
    V3X10,
    V3X12,
    V3X15,
    V3X20,
    V3X26,
    V3X32,
    V3X38,
    V3X44,
    V4X4,
    V4X6,
    V4X8,
    V4X10,
    V4X12,
    V4X15,
    V4X20,
    V4X26,
    V4X32,
    V4X38,
    V4X44,
}

internal enum TextPosition
{
    AboveCenter,
    AboveLeft,
    AboveRight,
    AboveJustify,
    BelowCenter,
    BelowLeft,
    BelowRight,
    BelowJustify,
}

internal enum QrErrorCorrectionLevel
{
    Low,
    Medium,
    Quartile,
    High,
}

internal enum MicroQRVersion
{
    /// <summary>
    /// Auto is 0, so an uninitialized field means automatic version choice; M1 through M4 follow as
    /// 1 through 4.
    /// </summary>
    Auto,
    M1,
    M2,
    M3,
    M4,
}

internal enum BarcodeSymbology
{
    /// <summary>
    /// Values are implicit up to the explicit assignments, so inserting or reordering a member
    /// before one shifts every later implicit value.
    /// </summary>
    Codabar,
    Code11,
    Code16k,
    Code39,
    Code93,
    Code128,
    DataMatrix,
    Ean8,
    Ean13,
    Industrial2of5,
    Interleaved2of5,
    Isbn,
    Msi,
    Pdf417,
    Planet,
    Postnet,
    UccEan128,
    UpcA,
    UpcE,
    UspsOneCode4CB,
    RoyalMail,
    AustraliaPost,
    RoyalTpgPostKix,
    Sscc18,
    Pzn,
    DeutschePostLeitcode,
    DeutschePostIdentcode,
    UspsTrayLabel,
    UspsSackLabel,
    EanVelocity,
    SingaporePost,
    Jan8,
    Jan13,
    SwissPostParcel,
    Opc,
    Ean99,
    Itf14,
    Scc14,
    Issn,
    Ismn,
    NumlyNumber,
    QRCode,
    UspsFim,
    UspsHorizontalBars,
    Telepen,
    Pharmacode,
    Semacode,
    Code32,
    UspsPicUccEan128,
    FedExGround96,
    AztecCode,
    CompactPdf417,
    MacroPdf417,
    MicroPdf417,
    VicsBol,
    VicsScacPro,
    ItalianPost25,
    Isbt128,
    HibcLic39,
    HibcLic128,
    HibcPas39,
    HibcPas128,
    UspsIntelligentMail,
    EanUpcAddOn2,
    EanUpcAddOn5,
    UspsPicCode128,
    GS1DataBarOmnidirectional,
    GS1DataBar14,
    Rss14,
    GS1DataBarTruncated,
    GS1DataBar14Truncated,
    Rss14Truncated,
    GS1DataBarStacked,
    GS1DataBar14Stacked,
    Rss14Stacked,
    GS1DataBarStackedOmnidirectional,
    GS1DataBar14StackedOmnidirectional,
    Rss14StackedOmnidirectional,
    GS1DataBarLimited,
    /// <summary>
    /// Pinned to 80 so this member and the ones after it keep fixed numbers; the members before it
    /// must still number up to 79 so that no two names collide.
    /// </summary>
    RssLimited = 80,
    GS1DataBarExpanded,
    RssExpanded,
    GS1DataBarExpandedStacked,
    RssExpandedStacked,
    GS1128,
    MaxiCode,
    MicroQRCode,
    Matrix2of5,
    DanishPostal39,
    FrenchPostal39AR,
    IATA2of5,
    AustraliaPostDomesticEParcelBarcode,
    UspsIntelligentMailContainerBarcode,
    KodakPatchCode,
    GS1DataMatrix,
    Ean13CCA,
    Ean13CCB,
    Ean8CCA,
    Ean8CCB,
    UpcACCA,
    UpcACCB,
    UpcECCA,
    UpcECCB,
    UccEan128CCA,
    UccEan128CCB,
    UccEan128CCC,
    GS1128CCA,
    GS1128CCB,
    GS1128CCC,
    GS1DataBarOmnidirectionalCCA,
    GS1DataBar14CCA,
    Rss14CCA,
    GS1DataBarOmnidirectionalCCB,
    GS1DataBar14CCB,
    Rss14CCB,
    GS1DataBarTruncatedCCA,
    GS1DataBar14TruncatedCCA,
    Rss14TruncatedCCA,
    GS1DataBarTruncatedCCB,
    GS1DataBar14TruncatedCCB,
    Rss14TruncatedCCB,
    GS1DataBarLimitedCCA,
    RssLimitedCCA,
    GS1DataBarLimitedCCB,
    RssLimitedCCB,
    GS1DataBarStackedCCA,
    GS1DataBar14StackedCCA,
    Rss14StackedCCA,
    GS1DataBarStackedCCB,
    GS1DataBar14StackedCCB,
    Rss14StackedCCB,
    GS1DataBarStackedOmnidirectionalCCA,
    GS1DataBar14StackedOmnidirectionalCCA,
    Rss14StackedOmnidirectionalCCA,
    GS1DataBarStackedOmnidirectionalCCB,
    GS1DataBar14StackedOmnidirectionalCCB,
    Rss14StackedOmnidirectionalCCB,
    GS1DataBarExpandedCCA,
    RssExpandedCCA,
    GS1DataBarExpandedCCB,
    RssExpandedCCB,
    GS1DataBarExpandedStackedCCA,
    RssExpandedStackedCCA,
    GS1DataBarExpandedStackedCCB,
    RssExpandedStackedCCB,
    /// <summary>
    /// Pinned to 147, which leaves a gap after the composite members; members from here on count up
    /// from 147.
    /// </summary>
    Ean14 = 147,
    Dun14Itf,
    Dun14Ean,
    GS1QRCode,
    Ppn,
    IFAsecurPharm,
    DhlAwb,
    HibcLicDataMatrix,
    HibcLicQRCode,
    HibcLicAztecCode,
    HibcPasDataMatrix,
    HibcPasQRCode,
    HibcPasAztecCode,
    Isbt128DataMatrix,
    DeutschePostResponsePlusPostMatrix,
    DeutschePostBzl,
    UspsIntelligentMailPackageBarcode,
    HanXinCode,
    JapanPost,
    KoreaPost,
    DataLogic2of5,
    MailmarkCMDM,
    Mailmark4StateC,
    Mailmark4StateL,
    DotCode,
    GS1AztecCode,
    SwissQRCode,
    Pharmacode2D,
    ChannelCode,
    JABCode,
    Plessey,
    Code49,
    CodablockF,
    Tlc39,
}

internal enum ResourceKind
{
    First,
    Second,
    Third,
    Fourth,
    /// <summary>
    /// The PDF417 drawer sets Auto when no column count is given and Manual otherwise. Auto is
    /// First, the default 0 of an unset setting, and Manual the next value.
    /// </summary>
    Auto = First,
    Manual = Second,
}

internal enum DataMatrixSize
{
    /// <summary>
    /// Auto and AutoDMRE come first, so the default value 0 is Auto; the fixed sizes follow as rows
    /// by columns.
    /// </summary>
    Auto,
    AutoDMRE,
    C10X10,
    C12X12,
    C8X18,
    C14X14,
    C8X32,
    C16X16,
    C12X26,
    C18X18,
    C20X20,
    C12X36,
    C22X22,
    C16X36,
    C24X24,
    C26X26,
    C16X48,
    C32X32,
    C36X36,
    C40X40,
    C44X44,
    C48X48,
    C52X52,
    C64X64,
    C72X72,
    C80X80,
    C88X88,
    C96X96,
    C104X104,
    C120X120,
    C132X132,
    C144X144,
    DMRE8X48,
    DMRE8X64,
    DMRE12X64,
    DMRE24X32,
    DMRE26X32,
    DMRE24X36,
    DMRE16X64,
    DMRE26X40,
    DMRE24X48,
    DMRE26X48,
    DMRE24X64,
    DMRE26X64,
}

internal enum Quadrant
{
    First,
    Second,
    Third,
    Fourth,
}

internal enum PrinterCommandCode
{
    /// <summary>
    /// Members are numbered implicitly from 0, so this order fixes each code's value.
    /// </summary>
    Normal,
    Extended,
    Plain,
    Quiet,
    Quoted,
    Zero,
    CaretAt,
    LabelOn,
    LabelEnd,
    LabelWidth,
    LabelSize,
    Reverse,
    GraphicGroup,
    GraphicKey,
    GraphicMode,
    GraphicWidth,
    Bold,
    Blink,
    Anchor,
    Vertical,
    FontEnlarge,
    FontKern,
    FontRotate,
    FontSize,
    Question,
    Centered,
    TextSpacing,
    TextTop,
    TextDirection,
}

/// <summary>
/// Unit of the barcode renderer's sizes. Inch is 0, the default, since the drawers give
/// every size in inches.
/// </summary>
internal enum MeasureUnit
{
    Inch,
    Millimeter,
}

/// <summary>
/// Bearer-bar style of a barcode. BarcodeRenderer and the drawers call the frame style Left and
/// Center: Left widens the left margin by one bearer width and Center reserves it on both sides,
/// which is the frame that SymbolRenderer draws for Rectangular, so both stand for it.
/// </summary>
internal enum LineStyle
{
    None,
    Rectangular,
    TopAndBottom,
    Left = Rectangular,
    Center = Rectangular,
}

/// <summary>
/// MSI check-digit scheme. MOD11 appends two Mod10 digits and MSISOIEC a Mod11 digit
/// followed by a Mod10 digit (CheckDigitGenerator); the drawers spell MOD10 as Mod10.
/// </summary>
internal enum CheckAlgorithm
{
    None,
    MOD10,
    MOD11,
    MSISOIEC,
    Mod10 = MOD10,
}

/// <summary>
/// Code 128 character set. The drawers cast it from the EPL type: 0 for automatic, else
/// the second letter of the type minus 64, so A is 1, B is 2 and C is 3.
/// </summary>
internal enum Code128CharSet
{
    Auto,
    A,
    B,
    C,
}

/// <summary>
/// EAN/UPC add-on. None is 0, which the encoders test as GetKind() != 0; the drawers and
/// BarcodeRenderer2 spell the two add-ons TwoDigit(s) and FiveDigit(s).
/// </summary>
internal enum EncodingKind
{
    None,
    Ean2,
    Ean5,
    TwoDigit = Ean2,
    TwoDigits = Ean2,
    FiveDigit = Ean5,
    FiveDigits = Ean5,
}

/// <summary>
/// Data Matrix compaction. Optimal is 0, the default, and lets the encoder pick the mode
/// for each stretch of data; the others latch one mode for the whole symbol.
/// </summary>
internal enum CompactionMode
{
    Optimal,
    Ascii,
    C40,
    Text,
    X12,
    Edifact,
    Base256,
    EccA,
}

/// <summary>
/// PDF417 error-correction level 0 to 8. The drawers parse the name from the level number
/// and QrCodeBuilder casts the number, so each name ends in its own value.
/// </summary>
internal enum ErrorCorrectionLevel
{
    Level0,
    Level1,
    Level2,
    Level3,
    Level4,
    Level5,
    Level6,
    Level7,
    Level8,
}

/// <summary>
/// QR Code data mode. Auto is 0, so an unset mode lets the encoder choose per segment.
/// </summary>
internal enum EncodingMode
{
    Auto,
    Numeric,
    AlphaNumeric,
    Byte,
    Kanji,
}

/// <summary>
/// QR Code version. Auto is 0; V1 to V40 are 1 to 40, since the encoder casts the version
/// number to this type.
/// </summary>
internal enum QrVersion
{
    Auto,
    V1,
    V2,
    V3,
    V4,
    V5,
    V6,
    V7,
    V8,
    V9,
    V10,
    V11,
    V12,
    V13,
    V14,
    V15,
    V16,
    V17,
    V18,
    V19,
    V20,
    V21,
    V22,
    V23,
    V24,
    V25,
    V26,
    V27,
    V28,
    V29,
    V30,
    V31,
    V32,
    V33,
    V34,
    V35,
    V36,
    V37,
    V38,
    V39,
    V40,
}

/// <summary>
/// MaxiCode mode. Each value is its mode number, which the encoder receives as an int.
/// </summary>
internal enum MaxiCodeMode
{
    Mode2 = 2,
    Mode3 = 3,
    Mode4 = 4,
    Mode6 = 6,
}

/// <summary>
/// Barcode rotation, cast from the EPL rotation 0 to 3 (clockwise). BarcodeRenderer2 calls
/// 180 degrees UpsideDown and 270 degrees CounterClockwise.
/// </summary>
internal enum Orientation
{
    None,
    Rotate90,
    Rotate180,
    Rotate270,
    UpsideDown = Rotate180,
    CounterClockwise = Rotate270,
}

/// <summary>
/// Whether the watermark image is drawn below or above the barcode.
/// </summary>
internal enum LogoPosition
{
    BelowBarcode,
    AboveBarcode,
}

internal enum ComparisonMode
{
    Comparison,
}

internal enum ScaleMode
{
    One,
}

/// <summary>
/// UPC-E number system. ThreeOf9 (0, the default) selects the first parity table.
/// </summary>
internal enum UpcENumberSystem
{
    ThreeOf9,
}

/// <summary>
/// ISBT 128 data-structure kind. Its value, 0 to 33, indexes the 34-entry tables of
/// ChecksumIdentifier (also through CodeFormatter).
/// </summary>
internal enum IdKind
{
}

/// <summary>
/// ITF-14 left and right human-readable indicator.
/// </summary>
internal enum HriIndicator
{
}

/// <summary>
/// PCX header version byte, cast from the header.
/// </summary>
internal enum PcxVersion
{
}

/// <summary>
/// PCX header palette-info word, cast from the header.
/// </summary>
internal enum PaletteInfo
{
}

// Barcode settings that BarcodeRenderer2 hands on to BarcodeRenderer and that no code names a value
// of: only the type is used, and its default 0.
internal enum SymbolOption
{
}

internal enum SymbolStyle
{
}

internal enum FrameStyle
{
}

internal enum HorizontalAlign
{
}

internal enum VerticalAlign
{
}

internal enum TextEffect
{
}

internal enum ExtraOption
{
}

internal enum RenderOptions
{
}

internal enum TextAlignment
{
}
