/*
 * Stores a large set of barcode settings and, when Render is called, turns the chosen symbology
 * and code into an encoded symbol. Render picks one encoder in a single switch on the symbology,
 * converts each length setting to inches with LengthConverter.ToInches, copies onto the encoder
 * the settings that symbology reads, runs Encode, and keeps the encoder's bounds, label and
 * property table on this object. Most setters that feed an encoder set isDirty only when the value
 * actually changes; others, such as the color, font, margin and scale setters, store the value
 * without touching it, and nothing in this class sets isDirty back to false except a caller's
 * SetIsDirty(false). Static helpers compute check digits and validate or reshape EAN, UPC, ISBN,
 * ISSN and ISMN input, and several of them run inside Render before content reaches an encoder.
 * All settings must be in place before Render, and GetBounds and renderedText reflect the last
 * Render that finished.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using System.Globalization;
using SkiaSharp;

/// <summary>
/// Mutable settings holder with no locking: every setter writes a field directly, so one instance
/// is configured and rendered from one thread at a time. The internal fields (hasAltText,
/// hasBearerBars, secondaryBarWidth, renderedText, enableRendering, maxiCodeScale) are what Render
/// shares with other code in the same assembly without going through accessors.
/// </summary>
internal sealed class BarcodeRenderer
{
    /// <summary>
    /// Human-readable text. After a Render with a non-empty textFormat it holds the formatted
    /// result, so GetText can return a different string from the one last passed to SetText.
    /// </summary>
    string text;
    /// <summary>
    /// The value every encoder branch reads through GetCode. Render replaces it with the formatted
    /// sourceCode when codeFormat is non-empty, so it can differ from what SetCode received.
    /// </summary>
    string code;
    /// <summary>
    /// Raw text from SetText. Render always formats this rather than text; formatting text itself
    /// would nest the format on each call, e.g. a format of "[{0}]" applied to "x" would give "[x]"
    /// on the first render and "[[x]]" on the second.
    /// </summary>
    string sourceText = string.Empty;
    /// <summary>
    /// Raw value from the last SetCode. Render formats from it, and SetCode compares new values
    /// against it rather than against the possibly formatted code.
    /// </summary>
    string sourceCode;
    /// <summary>
    /// The constructor sets back to white and fore and bar to black through their setters, none of
    /// which touch isDirty.
    /// </summary>
    SKColor backColor;
    SKColor foreColor;
    SKColor barColor;
    /// <summary>
    /// Default 8, the same as captionFontSize.
    /// </summary>
    float fontSize;
    /// <summary>
    /// barHeight, barWidth and barRatio are stored in the current unit; Render converts height and
    /// width to inches but passes barRatio unchanged to SetWideRatio, since a ratio has no unit.
    /// </summary>
    double barHeight;
    double barWidth;
    double barRatio;
    /// <summary>
    /// Resolved once at construction from a family name in the string table; captionFont uses the
    /// same table key, so both start from the same family name.
    /// </summary>
    SKTypeface font = SKTypeface.FromFamilyName(StringTable.Get(1869665981));
    TextAlignment textAlignment;

    /// <summary>
    /// Sizes here are in the units that LengthConverter.ConvertUnit converts from. Render converts
    /// every length through GetUnit() before handing it to an encoder.
    /// </summary>
    public BarcodeRenderer()
    {
        // text and sourceText both start empty, so a textFormat set before any SetText is
        // formatted with an empty argument, e.g. "x{0}" yields "x".
        text = "";
        SetForeColor(SKColors.Black);
        SetBarColor(SKColors.Black);
        // These defaults are in the current unit, which is default(MeasureUnit) until SetUnit is
        // called; changing the unit later changes what 0.20 or 0.10 means instead of converting
        // the stored numbers.
        fontSize = 8;
        barHeight = 0.20;
        postalTallBarHeight = 0.20;
        postalShortBarHeight = 0.10;
        // 0.010416666666666666 is 1/96 of a unit; tlcNarrowWidth starts with the same value.
        barWidth = 0.010416666666666666;
        barRatio = 2;
        textAlignment = default(TextAlignment);
        // code comes from the string table and sourceCode is set to the same string, so a later
        // SetCode with exactly that string does not mark the renderer dirty.
        code = StringTable.Get(1869665969);
        sourceCode = code;
        quietZoneWidth = 0.10;
        displayCode = true;
        // The text and the code start on opposite sides; SetTextPosition and SetCodePosition keep
        // them from landing on the same position.
        textPosition = TextPosition.AboveCenter;
        codePosition = TextPosition.BelowCenter;
        angle = 0;
        SetTextColor(SKColors.Black);
        // Most one-dimensional branches in Render hand this to SetHasChecksum, but the interleaved
        // group overrides it for some symbologies and several branches never call SetHasChecksum
        // at all.
        addChecksum = true;
        leftMargin = 0;
        topMargin = 0;
        horizontalScale = 1;
        verticalScale = 1;
        SetBackColor(SKColors.White);
        // Assigned to the field directly, so the side effect in SetAutoTextPosition that forces
        // codePosition to BelowCenter does not run here; codePosition is already BelowCenter from
        // the line above.
        autoTextPosition = true;
        textMargin = 0.25;
        autoSize = false;
        // Render hands this to SetShowLabel on the encoder after the symbology switch.
        displayStartStop = true;

        // These three values reach ProductKeyValidator in the Intelligent Mail branch as SetGap,
        // SetGuardHeight and SetGuardWidth, each converted to inches.
        imbBarPitch = 0.0313;
        imbFullBarHeight = 0.08;
        imbTrackerWidth = 0.0208;
        // With LineStyle.None no branch adds bearer height or sets hasBearerBars, whatever
        // bearerBarWidth holds.
        bearerBarStyle = LineStyle.None;
        bearerBarWidth = 0.05;
    }

    /// <summary>
    /// SetAntiAliasing marks the renderer dirty when this changes.
    /// </summary>
    bool antiAliasing = true;
    /// <summary>
    /// Creates an empty collector on first use, so before any Render the caller gets an empty
    /// BoundsCollector rather than null; after Render it returns the encoder's render context.
    /// </summary>
    internal BoundsCollector GetBounds()
    {
        if (bounds == null)
            bounds = new BoundsCollector();
        return bounds;
    }

    /// <summary>
    /// Render stores the encoder's render context here. Passing null makes the next GetBounds call
    /// create a fresh empty collector.
    /// </summary>
    internal void SetBounds(BoundsCollector value)
    {
        bounds = value;
    }

    /// <summary>
    /// Feeds only secondaryBarWidth in Render; the quiet zone handed to the encoder comes from
    /// barWidthAdjustment instead.
    /// </summary>
    double quietZoneWidth;

    bool displayCode;
    TextPosition textPosition;
    TextPosition codePosition;
    double angle;
    SKColor textColor;
    bool addChecksum;
    double leftMargin;
    double topMargin;
    double horizontalScale;
    double verticalScale;
    /// <summary>
    /// postalTallBarHeight and postalShortBarHeight are read only by the Planet and Postnet branch,
    /// which sets tall and short heights instead of calling SetBarHeight.
    /// </summary>
    double postalTallBarHeight;
    double postalShortBarHeight;
    bool autoTextPosition;
    double textMargin;
    bool autoSize;
    bool displayStartStop;
    double imbFullBarHeight;
    double imbTrackerWidth;
    double imbBarPitch;
    LineStyle bearerBarStyle;
    double bearerBarWidth;
    /// <summary>
    /// Unit of every stored length; Render passes it to LengthConverter.ToInches alongside each
    /// length.
    /// </summary>
    MeasureUnit unit;
    /// <summary>
    /// Render passes this, converted to inches, to the encoder's SetQuietZone after the symbology
    /// switch.
    /// </summary>
    double barWidthAdjustment;

    BoundsCollector bounds;

    /// <summary>
    /// Starts true, so a new renderer reports that it needs rendering before any setter runs.
    /// </summary>
    bool isDirty = true;

    /// <summary>
    /// Replaced only through SetPadding.
    /// </summary>
    BarcodePadding padding = new BarcodePadding(0d);

    public bool GetIsDirty()
    {
        return isDirty;
    }

    public void SetIsDirty(bool value)
    {
        isDirty = value;
    }

    public MeasureUnit GetUnit()
    {
        return unit;
    }

    public void SetUnit(MeasureUnit value)
    {
        unit = value;
    }

    public BarcodePadding GetPadding()
    {
        return padding;
    }

    /// <summary>
    /// Marks dirty on every call, even when the same padding is assigned again, unlike the
    /// compare-first setters.
    /// </summary>
    public void SetPadding(BarcodePadding value)
    {
        padding = value;

        SetIsDirty(true);
    }

    public double GetBarWidthAdjustment()
    {
        return barWidthAdjustment;
    }

    public void SetBarWidthAdjustment(double value)
    {
        // Typical setter shape: store and mark dirty only when the value differs, so assigning the
        // current value again leaves isDirty as it was.
        if ((barWidthAdjustment != value))
        {
            barWidthAdjustment = value;

            SetIsDirty(true);
        }
    }

    public string GetAztecEncodingName()
    {
        return aztecEncodingName;
    }

    /// <summary>
    /// String != compares contents, so assigning an equal string does not mark dirty. Read by the
    /// AztecCode and GS1AztecCode branches.
    /// </summary>
    public void SetAztecEncodingName(string value)
    {
        if ((aztecEncodingName != value))
        {
            aztecEncodingName = value;

            SetIsDirty(true);
        }
    }

    public CheckAlgorithm GetMsiCheckAlgorithm()
    {
        return msiCheckAlgorithm;
    }

    /// <summary>
    /// The Msi branch passes this to SetCheckMode after SetContent has already been called on the
    /// encoder.
    /// </summary>
    public void SetMsiCheckAlgorithm(CheckAlgorithm value)
    {
        if ((msiCheckAlgorithm != value))
        {
            msiCheckAlgorithm = value;

            SetIsDirty(true);
        }
    }

    public string GetText()
    {
        return text;
    }

    /// <summary>
    /// Writes both text and sourceText, so a later Render with a non-empty textFormat derives text
    /// from this value. It does not set isDirty.
    /// </summary>
    public void SetText(string value)
    {
        text = value;
        sourceText = value;
    }

    public string GetCode()
    {
        return code;
    }

    /// <summary>
    /// Compares against sourceCode, not code. Example: with codeFormat "({0})", SetCode("12") then
    /// Render leaves code as "(12)"; calling SetCode("12") again finds sourceCode equal and changes
    /// nothing, so code stays "(12)".
    /// </summary>
    public void SetCode(string value)
    {
        if ((sourceCode != value))
        {
            sourceCode = value;
            code = value;
            SetIsDirty(true);
        }
    }

    public SKColor GetForeColor()
    {
        return foreColor;
    }

    public void SetForeColor(SKColor value)
    {
        foreColor = value;
    }

    public SKColor GetBackColor()
    {
        return backColor;
    }

    public void SetBackColor(SKColor value)
    {
        backColor = value;
    }

    public SKColor GetBarColor()
    {
        return barColor;
    }

    public void SetBarColor(SKColor value)
    {
        barColor = value;
    }

    public float GetFontSize()
    {
        return fontSize;
    }

    public void SetFontSize(float value)
    {
        fontSize = value;
    }

    public double GetBarHeight()
    {
        return barHeight;
    }

    /// <summary>
    /// Read by most linear branches; where bearer bars are active Render passes this height plus
    /// twice the bearer width.
    /// </summary>
    public void SetBarHeight(double value)
    {
        if ((barHeight != value))
        {
            barHeight = value;
            SetIsDirty(true);
        }
    }

    public double GetBarWidth()
    {
        return barWidth;
    }

    /// <summary>
    /// Reaches each encoder through SetUnitWidth after conversion to inches.
    /// </summary>
    public void SetBarWidth(double value)
    {
        if ((barWidth != value))
        {
            barWidth = value;
            SetIsDirty(true);
        }
    }

    public double GetBarRatio()
    {
        return barRatio;
    }

    public void SetBarRatio(double value)
    {
        if ((barRatio != value))
        {
            barRatio = value;
            SetIsDirty(true);
        }
    }

    public SKTypeface GetFont()
    {
        return font;
    }

    public void SetFont(SKTypeface value)
    {
        font = value;
    }

    public double GetQuietZoneWidth()
    {
        return quietZoneWidth;
    }

    /// <summary>
    /// Marks dirty on every call, even for an unchanged value.
    /// </summary>
    public void SetQuietZoneWidth(double value)
    {
        quietZoneWidth = value;

        SetIsDirty(true);
    }

    public bool GetDisplayCode()
    {
        return displayCode;
    }

    public void SetDisplayCode(bool value)
    {
        displayCode = value;
    }

    public TextPosition GetTextPosition()
    {
        return textPosition;
    }

    /// <summary>
    /// If the new position equals codePosition, SwapTextPositions moves the code to the opposite
    /// side first. Example: text AboveCenter, code BelowCenter; SetTextPosition(BelowCenter) makes
    /// codePosition AboveCenter and textPosition BelowCenter.
    /// </summary>
    public void SetTextPosition(TextPosition value)
    {
        if (value.Equals(codePosition))
            SwapTextPositions(value, StringTable.Get(1869665954));
        textPosition = value;
    }

    public TextPosition GetCodePosition()
    {
        return codePosition;
    }

    /// <summary>
    /// Mirror of SetTextPosition: if the new position equals textPosition, SwapTextPositions is
    /// called with a different table key, which normally sends the text to the opposite side before
    /// codePosition is stored.
    /// </summary>
    public void SetCodePosition(TextPosition value)
    {
        if (value.Equals(textPosition))
            SwapTextPositions(value, StringTable.Get(1869665941));
        codePosition = value;
    }

    public double GetAngle()
    {
        return angle;
    }

    public void SetAngle(double value)
    {
        angle = value;
    }

    public SKColor GetTextColor()
    {
        return textColor;
    }

    public void SetTextColor(SKColor value)
    {
        textColor = value;
    }

    public bool GetAddChecksum()
    {
        return addChecksum;
    }

    /// <summary>
    /// Changes reach the encoder only through branches that call SetHasChecksum with this value.
    /// </summary>
    public void SetAddChecksum(bool value)
    {
        if ((addChecksum != value))
        {
            addChecksum = value;
            SetIsDirty(true);
        }
    }

    public double GetLeftMargin()
    {
        return leftMargin;
    }

    public void SetLeftMargin(double value)
    {
        leftMargin = value;
    }

    public double GetTopMargin()
    {
        return topMargin;
    }

    public void SetTopMargin(double value)
    {
        topMargin = value;
    }

    public double GetHorizontalScale()
    {
        return horizontalScale;
    }

    public void SetHorizontalScale(double value)
    {
        horizontalScale = value;
    }

    public double GetVerticalScale()
    {
        return verticalScale;
    }

    public void SetVerticalScale(double value)
    {
        verticalScale = value;
    }

    public double GetPostalTallBarHeight()
    {
        return postalTallBarHeight;
    }

    /// <summary>
    /// Converted to inches and passed to SetTallHeight in the Planet and Postnet branch.
    /// </summary>
    public void SetPostalTallBarHeight(double value)
    {
        if ((postalTallBarHeight != value))
        {
            postalTallBarHeight = value;
            SetIsDirty(true);
        }
    }

    public double GetPostalShortBarHeight()
    {
        return postalShortBarHeight;
    }

    /// <summary>
    /// Converted to inches and passed to SetShortHeight in the Planet and Postnet branch.
    /// </summary>
    public void SetPostalShortBarHeight(double value)
    {
        if ((postalShortBarHeight != value))
        {
            postalShortBarHeight = value;
            SetIsDirty(true);
        }
    }

    public bool GetAutoTextPosition()
    {
        return autoTextPosition;
    }

    /// <summary>
    /// Turning it on also forces codePosition to BelowCenter through SetCodePosition, which can
    /// push the text above. Example: text BelowCenter and code AboveCenter; enabling makes code
    /// BelowCenter and text AboveCenter. Turning it off leaves both positions as they are.
    /// </summary>
    public void SetAutoTextPosition(bool value)
    {
        if ((autoTextPosition != value))
        {
            autoTextPosition = value;
            if ((autoTextPosition == true))
            {
                SetCodePosition(TextPosition.BelowCenter);
            }

            SetIsDirty(true);
        }
    }

    public double GetTextMargin()
    {
        return textMargin;
    }

    /// <summary>
    /// Render converts this to inches and passes it to every encoder through SetTextMargin.
    /// </summary>
    public void SetTextMargin(double value)
    {
        if ((textMargin != value))
        {
            textMargin = value;
            SetIsDirty(true);
        }
    }

    public bool GetAutoSize()
    {
        return autoSize;
    }

    public void SetAutoSize(bool value)
    {
        autoSize = value;
    }

    public bool GetDisplayStartStop()
    {
        return displayStartStop;
    }

    /// <summary>
    /// Reaches the encoder as SetShowLabel after the symbology switch.
    /// </summary>
    public void SetDisplayStartStop(bool value)
    {
        if ((displayStartStop != value))
        {
            displayStartStop = value;
            SetIsDirty(true);
        }
    }

    public LineStyle GetBearerBarStyle()
    {
        return bearerBarStyle;
    }

    /// <summary>
    /// Any style other than None, with a positive width, makes the linear branches add bearer
    /// height; Left additionally widens secondaryBarWidth by the bearer width.
    /// </summary>
    public void SetBearerBarStyle(LineStyle value)
    {
        if ((bearerBarStyle != value))
        {
            bearerBarStyle = value;
            SetIsDirty(true);
        }
    }

    public double GetBearerBarWidth()
    {
        return bearerBarWidth;
    }

    /// <summary>
    /// The GS1-128 composite branches in Render write 0 through this setter, so after rendering one
    /// of them bearer bars stay off for later renders until a new width is set.
    /// </summary>
    public void SetBearerBarWidth(double value)
    {
        if ((bearerBarWidth != value))
        {
            bearerBarWidth = value;
            SetIsDirty(true);
        }
    }

    public bool GetAntiAliasing()
    {
        return antiAliasing;
    }

    public void SetAntiAliasing(bool value)
    {
        if ((antiAliasing != value))
        {
            antiAliasing = value;
            SetIsDirty(true);
        }
    }

    bool eanInverted;

    public bool GetEanInverted()
    {
        return eanInverted;
    }

    /// <summary>
    /// Compares before storing but never marks dirty, so inverting alone leaves isDirty unchanged.
    /// </summary>
    public void SetEanInverted(bool value)
    {
        if ((eanInverted != value))
        {
            eanInverted = value;
        }
    }

    public double GetImbTrackerWidth()
    {
        return imbTrackerWidth;
    }

    /// <summary>
    /// Converted to inches and passed as SetGuardWidth in the Intelligent Mail branch.
    /// </summary>
    public void SetImbTrackerWidth(double value)
    {
        if ((imbTrackerWidth != value))
        {
            imbTrackerWidth = value;
            SetIsDirty(true);
        }
    }

    public double GetImbBarPitch()
    {
        return imbBarPitch;
    }

    /// <summary>
    /// Converted to inches and passed as SetGap in the Intelligent Mail branch.
    /// </summary>
    public void SetImbBarPitch(double value)
    {
        if ((imbBarPitch != value))
        {
            imbBarPitch = value;
            SetIsDirty(true);
        }
    }

    public double GetImbFullBarHeight()
    {
        return imbFullBarHeight;
    }

    /// <summary>
    /// Converted to inches and passed as SetGuardHeight in the Intelligent Mail branch.
    /// </summary>
    public void SetImbFullBarHeight(double value)
    {
        if ((imbFullBarHeight != value))
        {
            imbFullBarHeight = value;
            SetIsDirty(true);
        }
    }

    double pdf417AspectRatio;
    RectangularMatrixSize microPdf417Size;
    IdKind isbtIdKind;
    bool autoValidate = true;
    bool designMode;
    bool dataMatrixEscapeEnabled;
    CheckAlgorithm msiCheckAlgorithm;
    double textOffset;

    /// <summary>
    /// Both flags are reset to false at the start of every Render and set again only by the
    /// branches that need them.
    /// </summary>
    internal bool hasAltText;
    internal bool hasBearerBars;

    /// <summary>
    /// primaryQuadrant and secondaryQuadrant are read only by the Codabar branch, as
    /// SetPrimaryGroup and SetSecondaryGroup.
    /// </summary>
    Quadrant primaryQuadrant;
    Quadrant secondaryQuadrant;

    public bool GetDesignMode()
    {
        return designMode;
    }

    public void SetDesignMode(bool value)
    {
        designMode = value;
    }

    public Quadrant GetPrimaryQuadrant()
    {
        return primaryQuadrant;
    }

    public void SetPrimaryQuadrant(Quadrant value)
    {
        if ((primaryQuadrant != value))
        {
            primaryQuadrant = value;
            SetIsDirty(true);
        }
    }

    public Quadrant GetSecondaryQuadrant()
    {
        return secondaryQuadrant;
    }

    public void SetSecondaryQuadrant(Quadrant value)
    {
        if ((secondaryQuadrant != value))
        {
            secondaryQuadrant = value;
            SetIsDirty(true);
        }
    }

    bool displayChecksum = true;

    public bool GetDisplayChecksum()
    {
        return displayChecksum;
    }

    /// <summary>
    /// Reaches the encoder as SetShowGuards after the symbology switch.
    /// </summary>
    public void SetDisplayChecksum(bool value)
    {
        if ((displayChecksum != value))
        {
            displayChecksum = value;
            SetIsDirty(true);
        }
    }

    Code128CharSet code128CharSet;

    public Code128CharSet GetCode128CharSet()
    {
        return code128CharSet;
    }

    /// <summary>
    /// Read by the Code128 and Isbt128 branches; UspsPicCode128 gets a TextNode encoder that never
    /// receives a character set.
    /// </summary>
    public void SetCode128CharSet(Code128CharSet value)
    {
        if ((code128CharSet != value))
        {
            code128CharSet = value;
            SetIsDirty(true);
        }
    }

    BarcodeSymbology symbology = BarcodeSymbology.Code39;

    public BarcodeSymbology GetSymbology()
    {
        return symbology;
    }

    /// <summary>
    /// Selects which case of the switch in Render builds the encoder; the default is Code39.
    /// </summary>
    public void SetSymbology(BarcodeSymbology value)
    {
        if ((symbology != value))
        {
            symbology = value;
            SetIsDirty(true);
        }
    }

    bool extendedMode = true;
    SymbolOption symbolOption;


    public SymbolOption GetSymbolOption()
    {
        return symbolOption;
    }

    public void SetSymbolOption(SymbolOption value)
    {
        if ((symbolOption != value))
        {
            symbolOption = value;
            SetIsDirty(true);
        }
    }

    public bool GetExtendedMode()
    {
        return extendedMode;
    }

    /// <summary>
    /// Code39 branches pass this to SetExtendedMode, while Code93 passes it to SetUseShortForm.
    /// </summary>
    public void SetExtendedMode(bool value)
    {
        if ((extendedMode != value))
        {
            extendedMode = value;
            SetIsDirty(true);
        }
    }

    double aztecModuleSize = 0.0417;

    public double GetAztecModuleSize()
    {
        return aztecModuleSize;
    }

    /// <summary>
    /// Converted to inches for the AztecCode and GS1AztecCode branches.
    /// </summary>
    public void SetAztecModuleSize(double value)
    {
        if ((aztecModuleSize != value))
        {
            aztecModuleSize = value;
            SetIsDirty(true);
        }
    }

    double dataMatrixModuleSize = 0.0417;

    public double GetDataMatrixModuleSize()
    {
        return dataMatrixModuleSize;
    }
    bool maxiCodeUseScale = true;

    /// <summary>
    /// Converted to inches for the DataMatrix, Semacode, GS1DataMatrix and Isbt128DataMatrix
    /// branches.
    /// </summary>
    public void SetDataMatrixModuleSize(double value)
    {
        if ((dataMatrixModuleSize != value))
        {
            dataMatrixModuleSize = value;
            SetIsDirty(true);
        }
    }

    double qrModuleSize = 0.0417;

    public double GetQrModuleSize()
    {
        return qrModuleSize;
    }

    /// <summary>
    /// Converted to inches; the QRCode and GS1QRCode branches pass it to SetErrorRate, and
    /// MicroQRCode passes it to SetModuleSize.
    /// </summary>
    public void SetQrModuleSize(double value)
    {
        if ((qrModuleSize != value))
        {
            qrModuleSize = value;
            SetIsDirty(true);
        }
    }

    public bool GetDataMatrixEscapeEnabled()
    {
        return dataMatrixEscapeEnabled;
    }

    /// <summary>
    /// Read by the DataMatrix, Semacode and Isbt128DataMatrix branches; GS1DataMatrix never
    /// receives it.
    /// </summary>
    public void SetDataMatrixEscapeEnabled(bool value)
    {
        if ((dataMatrixEscapeEnabled != value))
        {
            dataMatrixEscapeEnabled = value;
            SetIsDirty(true);
        }
    }

    DataMatrixSize dataMatrixSize;

    public DataMatrixSize GetDataMatrixSize()
    {
        return dataMatrixSize;
    }

    /// <summary>
    /// Passed to SetShape in every Data Matrix branch.
    /// </summary>
    public void SetDataMatrixSize(DataMatrixSize value)
    {
        if ((dataMatrixSize != value))
        {
            dataMatrixSize = value;
            SetIsDirty(true);
        }
    }

    CompactionMode dataMatrixCompaction;

    public CompactionMode GetDataMatrixCompaction()
    {
        return dataMatrixCompaction;
    }

    /// <summary>
    /// Semacode ignores this and always uses CompactionMode.EccA; the other Data Matrix branches
    /// pass it through.
    /// </summary>
    public void SetDataMatrixCompaction(CompactionMode value)
    {
        if ((dataMatrixCompaction != value))
        {
            dataMatrixCompaction = value;
            SetIsDirty(true);
        }
    }

    EncodingKind eanEncodingKind;


    public EncodingKind GetEanEncodingKind()
    {
        return eanEncodingKind;
    }

    /// <summary>
    /// Passed to SetKind in the EAN-13, EAN-8, UPC-A and UPC-E branches.
    /// </summary>
    public void SetEanEncodingKind(EncodingKind value)
    {
        if ((eanEncodingKind != value))
        {
            eanEncodingKind = value;
            SetIsDirty(true);
        }
    }

    double eanQuietZone = 0.15;

    public double GetEanQuietZone()
    {
        return eanQuietZone;
    }

    /// <summary>
    /// Converted to inches and passed to SetQuietZone inside the EAN and UPC branches; the common
    /// SetQuietZone call after the switch then sets it again from barWidthAdjustment.
    /// </summary>
    public void SetEanQuietZone(double value)
    {
        if ((eanQuietZone != value))
        {
            eanQuietZone = value;
            SetIsDirty(true);
        }
    }

    double eanGapWidth = 0.15;

    public double GetEanGapWidth()
    {
        return eanGapWidth;
    }

    /// <summary>
    /// Converted to inches and passed to SetGapWidth in the EAN and UPC branches.
    /// </summary>
    public void SetEanGapWidth(double value)
    {
        if ((eanGapWidth != value))
        {
            eanGapWidth = value;
            SetIsDirty(true);
        }
    }

    /// <summary>
    /// Defaults to a table string; PadEanVelocity prefixes with the same table key.
    /// </summary>
    string eanCaption = StringTable.Get(1869670410);

    public string GetEanCaption()
    {
        return eanCaption;
    }

    public void SetEanCaption(string value)
    {
        if ((eanCaption != value))
        {
            eanCaption = value;
            SetIsDirty(true);
        }
    }

    UpcENumberSystem upcENumberSystem;

    public UpcENumberSystem GetUpcENumberSystem()
    {
        return upcENumberSystem;
    }

    /// <summary>
    /// Passed to SetSource in the UPC-E branches only.
    /// </summary>
    public void SetUpcENumberSystem(UpcENumberSystem value)
    {
        if ((upcENumberSystem != value))
        {
            upcENumberSystem = value;
            SetIsDirty(true);
        }
    }

    int pdf417Columns;

    public int GetPdf417Columns()
    {
        return pdf417Columns;
    }

    /// <summary>
    /// Used by the PDF417, CompactPdf417 and MacroPdf417 branches; MicroPdf417 takes its size from
    /// microPdf417Size instead.
    /// </summary>
    public void SetPdf417Columns(int value)
    {
        if ((pdf417Columns != value))
        {
            pdf417Columns = value;
            SetIsDirty(true);
        }
    }

    int pdf417Rows;

    public int GetPdf417Rows()
    {
        return pdf417Rows;
    }

    public void SetPdf417Rows(int value)
    {
        if ((pdf417Rows != value))
        {
            pdf417Rows = value;
            SetIsDirty(true);
        }
    }

    ErrorCorrectionLevel pdf417ErrorCorrection = ErrorCorrectionLevel.Level2;

    public ErrorCorrectionLevel GetPdf417ErrorCorrection()
    {
        return pdf417ErrorCorrection;
    }

    /// <summary>
    /// Default Level2; only the PDF417 group reads it.
    /// </summary>
    public void SetPdf417ErrorCorrection(ErrorCorrectionLevel value)
    {
        if ((pdf417ErrorCorrection != value))
        {
            pdf417ErrorCorrection = value;
            SetIsDirty(true);
        }
    }

    ResourceKind pdf417ResourceKind;

    public ResourceKind GetPdf417ResourceKind()
    {
        return pdf417ResourceKind;
    }

    /// <summary>
    /// Read by both the PDF417 group and the MicroPdf417 branch.
    /// </summary>
    public void SetPdf417ResourceKind(ResourceKind value)
    {
        if ((pdf417ResourceKind != value))
        {
            pdf417ResourceKind = value;
            SetIsDirty(true);
        }
    }

    bool pdf417Truncated;

    public bool GetPdf417Truncated()
    {
        return pdf417Truncated;
    }

    /// <summary>
    /// CompactPdf417 forces truncation on regardless of this value; PDF417 and MacroPdf417 use it
    /// as stored.
    /// </summary>
    public void SetPdf417Truncated(bool value)
    {
        if ((pdf417Truncated != value))
        {
            pdf417Truncated = value;
            SetIsDirty(true);
        }
    }

    EncodingMode qrEncodingMode;

    public EncodingMode GetQrEncodingMode()
    {
        return qrEncodingMode;
    }

    /// <summary>
    /// QRCode and GS1QRCode pass this to SetErrorLog, while MicroQRCode passes it to
    /// SetEncodingMode.
    /// </summary>
    public void SetQrEncodingMode(EncodingMode value)
    {
        if ((qrEncodingMode != value))
        {
            qrEncodingMode = value;
            SetIsDirty(true);
        }
    }

    QrErrorCorrectionLevel qrErrorCorrection = QrErrorCorrectionLevel.Medium;

    public QrErrorCorrectionLevel GetQrErrorCorrection()
    {
        return qrErrorCorrection;
    }

    /// <summary>
    /// Default Medium; shared by QRCode, GS1QRCode and MicroQRCode.
    /// </summary>
    public void SetQrErrorCorrection(QrErrorCorrectionLevel value)
    {
        if ((qrErrorCorrection != value))
        {
            qrErrorCorrection = value;
            SetIsDirty(true);
        }
    }

    QrVersion qrVersion;

    public QrVersion GetQrVersion()
    {
        return qrVersion;
    }

    /// <summary>
    /// Used by QRCode and GS1QRCode; MicroQRCode reads microQrVersion instead.
    /// </summary>
    public void SetQrVersion(QrVersion value)
    {
        if ((qrVersion != value))
        {
            qrVersion = value;
            SetIsDirty(true);
        }
    }

    /// <summary>
    /// qrEncodingName, pdf417EncodingName, aztecEncodingName, dataMatrixEncodingName and
    /// encodingName all default to the same table string but are set independently.
    /// </summary>
    string qrEncodingName = StringTable.Get(1869669880);

    public string GetQrEncodingName()
    {
        return qrEncodingName;
    }

    public void SetQrEncodingName(string value)
    {
        if ((qrEncodingName != value))
        {
            qrEncodingName = value;
            SetIsDirty(true);
        }
    }

    SymbolStyle symbolStyle;

    public SymbolStyle GetSymbolStyle()
    {
        return symbolStyle;
    }

    public void SetSymbolStyle(SymbolStyle value)
    {
        if ((symbolStyle != value))
        {
            symbolStyle = value;
            SetIsDirty(true);
        }
    }

    int sizePercent = 10;

    public int GetSizePercent()
    {
        return sizePercent;
    }

    public void SetSizePercent(int value)
    {
        if ((sizePercent != value))
        {
            sizePercent = value;
            SetIsDirty(true);
        }
    }

    FrameStyle frameStyle;

    public FrameStyle GetFrameStyle()
    {
        return frameStyle;
    }

    public void SetFrameStyle(FrameStyle value)
    {
        if ((frameStyle != value))
        {
            frameStyle = value;
            SetIsDirty(true);
        }
    }

    public double GetSmallModuleSize()
    {
        return smallModuleSize;
    }

    public void SetSmallModuleSize(double value)
    {
        if ((smallModuleSize != value))
        {
            smallModuleSize = value;
            SetIsDirty(true);
        }
    }

    double largeModuleSize = 0.0625;

    public double GetLargeModuleSize()
    {
        return largeModuleSize;
    }

    public void SetLargeModuleSize(double value)
    {
        if ((largeModuleSize != value))
        {
            largeModuleSize = value;
            SetIsDirty(true);
        }
    }

    double defaultModuleSize = 0.0417;

    public double GetDefaultModuleSize()
    {
        return defaultModuleSize;
    }

    public void SetDefaultModuleSize(double value)
    {
        if ((defaultModuleSize != value))
        {
            defaultModuleSize = value;
            SetIsDirty(true);
        }
    }

    double smallModuleSize = 0.0208;
    SquareSymbolSize aztecSymbolSize;

    public SquareSymbolSize GetAztecSymbolSize()
    {
        return aztecSymbolSize;
    }

    public void SetAztecSymbolSize(SquareSymbolSize value)
    {
        if ((aztecSymbolSize != value))
        {
            aztecSymbolSize = value;
            SetIsDirty(true);
        }
    }

    int aztecEccPercent = 23;

    public int GetAztecEccPercent()
    {
        return aztecEccPercent;
    }

    /// <summary>
    /// Passed to SetEccPercent by AztecCode and GS1AztecCode.
    /// </summary>
    public void SetAztecEccPercent(int value)
    {
        if ((aztecEccPercent != value))
        {
            aztecEccPercent = value;
            SetIsDirty(true);
        }
    }

    int aztecMaskPattern = -1;

    public int GetAztecMaskPattern()
    {
        return aztecMaskPattern;
    }

    /// <summary>
    /// Only the AztecCode branch passes this on; GS1AztecCode never sets a mask pattern.
    /// </summary>
    public void SetAztecMaskPattern(int value)
    {
        if ((aztecMaskPattern != value))
        {
            aztecMaskPattern = value;
            SetIsDirty(true);
        }
    }

    int macroPdfSegmentCount;

    public int GetMacroPdfSegmentCount()
    {
        return macroPdfSegmentCount;
    }

    /// <summary>
    /// MacroPdf417 reads the segment count, index and file id only when it is the chosen symbology,
    /// while MicroPdf417 passes all three every time.
    /// </summary>
    public void SetMacroPdfSegmentCount(int value)
    {
        if ((macroPdfSegmentCount != value))
        {
            macroPdfSegmentCount = value;
            SetIsDirty(true);
        }
    }

    int macroPdfSegmentIndex;

    public int GetMacroPdfSegmentIndex()
    {
        return macroPdfSegmentIndex;
    }

    public void SetMacroPdfSegmentIndex(int value)
    {
        if ((macroPdfSegmentIndex != value))
        {
            macroPdfSegmentIndex = value;
            SetIsDirty(true);
        }
    }

    string macroPdfFileId = StringTable.Get(1869674642);

    public string GetMacroPdfFileId()
    {
        return macroPdfFileId;
    }

    public void SetMacroPdfFileId(string value)
    {
        if ((macroPdfFileId != value))
        {
            macroPdfFileId = value;
            SetIsDirty(true);
        }
    }

    public double GetPdf417AspectRatio()
    {
        return pdf417AspectRatio;
    }

    /// <summary>
    /// Passed to SetAspectRatio in the PDF417 group.
    /// </summary>
    public void SetPdf417AspectRatio(double value)
    {
        if ((pdf417AspectRatio != value))
        {
            pdf417AspectRatio = value;
            SetIsDirty(true);
        }
    }

    public RectangularMatrixSize GetMicroPdf417Size()
    {
        return microPdf417Size;
    }

    /// <summary>
    /// Passed to SetSize in the MicroPdf417 branch.
    /// </summary>
    public void SetMicroPdf417Size(RectangularMatrixSize value)
    {
        if ((microPdf417Size != value))
        {
            microPdf417Size = value;
            SetIsDirty(true);
        }
    }

    public IdKind GetIsbtIdKind()
    {
        return isbtIdKind;
    }

    /// <summary>
    /// Isbt128 passes this to SetKind and Isbt128DataMatrix passes it to SetMode.
    /// </summary>
    public void SetIsbtIdKind(IdKind value)
    {
        if ((isbtIdKind != value))
        {
            isbtIdKind = value;
            SetIsDirty(true);
        }
    }

    public bool GetAutoValidate()
    {
        return autoValidate;
    }

    public void SetAutoValidate(bool value)
    {
        if ((autoValidate != value))
        {
            autoValidate = value;
            SetIsDirty(true);
        }
    }

    SKColor borderColor = SKColors.Black;

    public SKColor GetBorderColor()
    {
        return borderColor;
    }

    public void SetBorderColor(SKColor value)
    {
        borderColor = value;
    }

    SKTypeface captionFont = SKTypeface.FromFamilyName(StringTable.Get(1869665981));

    public SKTypeface GetCaptionFont()
    {
        return captionFont;
    }

    public void SetCaptionFont(SKTypeface value)
    {
        captionFont = value;
    }

    float captionFontSize = 8;

    public float GetCaptionFontSize()
    {
        return captionFontSize;
    }

    public void SetCaptionFontSize(float value)
    {
        captionFontSize = value;
    }

    string caption = string.Empty;

    public string GetCaption()
    {
        return caption;
    }
    int dataBarSegmentsPerRow = 4;

    public void SetCaption(string value)
    {
        caption = value;
    }

    public int GetDataBarSegmentsPerRow()
    {
        return dataBarSegmentsPerRow;
    }

    /// <summary>
    /// Accepts only even values from 2 to 22; anything else stores 4. Example: 6 stores 6, 7 or 24
    /// store 4. Because the check follows the inequality test, passing 7 while 4 is stored still
    /// marks dirty although the stored value stays 4.
    /// </summary>
    public void SetDataBarSegmentsPerRow(int value)
    {
        if ((dataBarSegmentsPerRow != value))
        {
            if (((value >= 2)
                        && ((value <= 22) && ((value % 2) == 0))))
            {
                dataBarSegmentsPerRow = value;
            }

            else
            {
                dataBarSegmentsPerRow = 4;
            }

            SetIsDirty(true);
        }
    }

    MaxiCodeMode maxiCodeMode = MaxiCodeMode.Mode4;
    public MaxiCodeMode GetMaxiCodeMode()
    {
        return maxiCodeMode;
    }

    /// <summary>
    /// Render casts the enum to int and hands it to the MaxiCodeEncoder constructor.
    /// </summary>
    public void SetMaxiCodeMode(MaxiCodeMode value)
    {
        if ((maxiCodeMode != value))
        {
            maxiCodeMode = value;

            SetIsDirty(true);
        }
    }
    bool maxiCodeProcessTilde;
    internal double secondaryBarWidth;

    public bool GetMaxiCodeProcessTilde()
    {
        return maxiCodeProcessTilde;
    }

    /// <summary>
    /// Passed to SetProcessTilde in the MaxiCode branch.
    /// </summary>
    public void SetMaxiCodeProcessTilde(bool value)
    {
        if ((maxiCodeProcessTilde != value))
        {
            maxiCodeProcessTilde = value;
            SetIsDirty(true);
        }
    }

    int maxiCodeSymbolIndex = 1;

    public int GetMaxiCodeSymbolIndex()
    {
        return maxiCodeSymbolIndex;
    }
    int maxiCodeSymbolCount = 1;

    /// <summary>
    /// maxiCodeSymbolIndex and maxiCodeSymbolCount both start at 1 and go to SetSymbolIndex and
    /// SetSymbolCount in the MaxiCode branch.
    /// </summary>
    public void SetMaxiCodeSymbolIndex(int value)
    {
        if ((maxiCodeSymbolIndex != value))
        {
            maxiCodeSymbolIndex = value;
            SetIsDirty(true);
        }
    }

    public int GetMaxiCodeSymbolCount()
    {
        return maxiCodeSymbolCount;
    }

    public void SetMaxiCodeSymbolCount(int value)
    {
        if ((maxiCodeSymbolCount != value))
        {
            maxiCodeSymbolCount = value;
            SetIsDirty(true);
        }
    }

    MicroQRVersion microQrVersion;

    public MicroQRVersion GetMicroQrVersion()
    {
        return microQrVersion;
    }

    /// <summary>
    /// Read only by the MicroQRCode branch.
    /// </summary>
    public void SetMicroQrVersion(MicroQRVersion value)
    {
        if ((microQrVersion != value))
        {
            microQrVersion = value;
            SetIsDirty(true);
        }
    }

    string pdf417EncodingName = StringTable.Get(1869669880);

    public string GetPdf417EncodingName()
    {
        return pdf417EncodingName;
    }

    /// <summary>
    /// Shared by the PDF417 group and MicroPdf417.
    /// </summary>
    public void SetPdf417EncodingName(string value)
    {
        if ((pdf417EncodingName != value))
        {
            pdf417EncodingName = value;
            SetIsDirty(true);
        }
    }
    string aztecEncodingName = StringTable.Get(1869669880);
    int dataMatrixPrimaryIndex = 1;
    int dataMatrixSecondaryIndex = 1;

    public int GetDataMatrixPrimaryIndex()
    {
        return dataMatrixPrimaryIndex;
    }

    /// <summary>
    /// dataMatrixPrimaryIndex and dataMatrixSecondaryIndex start at 1 and are passed by every Data
    /// Matrix branch.
    /// </summary>
    public void SetDataMatrixPrimaryIndex(int value)
    {
        if ((dataMatrixPrimaryIndex != value))
        {
            dataMatrixPrimaryIndex = value;
            SetIsDirty(true);
        }
    }

    public int GetDataMatrixSecondaryIndex()
    {
        return dataMatrixSecondaryIndex;
    }

    public void SetDataMatrixSecondaryIndex(int value)
    {
        if ((dataMatrixSecondaryIndex != value))
        {
            dataMatrixSecondaryIndex = value;
            SetIsDirty(true);
        }
    }
    string dataMatrixStructuredAppendInfo = StringTable.Get(1869676363);

    public string GetDataMatrixStructuredAppendInfo()
    {
        return dataMatrixStructuredAppendInfo;
    }

    /// <summary>
    /// Passed to SetStructuredAppendInfo by every Data Matrix branch.
    /// </summary>
    public void SetDataMatrixStructuredAppendInfo(string value)
    {
        if ((dataMatrixStructuredAppendInfo != value))
        {
            dataMatrixStructuredAppendInfo = value;
            SetIsDirty(true);
        }
    }
    string extraText = string.Empty;

    public string GetExtraText()
    {
        return extraText;
    }

    public void SetExtraText(string value)
    {
        if ((extraText != value))
        {
            extraText = value;
            SetIsDirty(true);
        }
    }

    public double GetTextOffset()
    {
        return textOffset;
    }

    public void SetTextOffset(double value)
    {
        if ((textOffset != value))
        {
            textOffset = value;
            SetIsDirty(true);
        }
    }

    string additionalData = string.Empty;

    public string GetAdditionalData()
    {
        return additionalData;
    }

    public void SetAdditionalData(string value)
    {
        if ((additionalData != value))
        {
            additionalData = value;
            SetIsDirty(true);
        }
    }

    public bool GetQrEscapeEnabled()
    {
        return qrEscapeEnabled;
    }

    /// <summary>
    /// Read by QRCode and MicroQRCode; GS1QRCode does not receive it.
    /// </summary>
    public void SetQrEscapeEnabled(bool value)
    {
        if ((qrEscapeEnabled != value))
        {
            qrEscapeEnabled = value;
            SetIsDirty(true);
        }
    }
    bool aztecEscapeEnabled;

    public bool GetAztecEscapeEnabled()
    {
        return aztecEscapeEnabled;
    }
    bool qrEscapeEnabled;
    bool eanExtended;

    internal string renderedText = string.Empty;

    /// <summary>
    /// Read only by the AztecCode branch.
    /// </summary>
    public void SetAztecEscapeEnabled(bool value)
    {
        if ((aztecEscapeEnabled != value))
        {
            aztecEscapeEnabled = value;
            SetIsDirty(true);
        }
    }

    internal string noteText = string.Empty;

    public string GetDataMatrixEncodingName()
    {
        return dataMatrixEncodingName;
    }

    /// <summary>
    /// Passed to SetEncodingName by every Data Matrix branch.
    /// </summary>
    public void SetDataMatrixEncodingName(string value)
    {
        if ((dataMatrixEncodingName != value))
        {
            dataMatrixEncodingName = value;
            SetIsDirty(true);
        }
    }

    string dataMatrixEncodingName = StringTable.Get(1869669880);

    public bool GetEanExtended()
    {
        return eanExtended;
    }

    /// <summary>
    /// Does not mark dirty. Read by the EAN-13, EAN-8, UPC-A, UPC-E and add-on branches.
    /// </summary>
    public void SetEanExtended(bool value)
    {
        eanExtended = value;
    }

    string codeFormat = string.Empty;

    public string GetCodeFormat()
    {
        return codeFormat;
    }
    internal string extraNoteText = string.Empty;

    /// <summary>
    /// Does not mark dirty; the format is applied at the next Render with sourceCode as argument
    /// {0}, and a malformed format makes Render throw FormatException from string.Format.
    /// </summary>
    public void SetCodeFormat(string value)
    {
        codeFormat = value;
    }

    string textFormat = string.Empty;

    public string GetTextFormat()
    {
        return textFormat;
    }

    /// <summary>
    /// Like SetCodeFormat but for text: applied at the next Render to sourceText, without marking
    /// dirty.
    /// </summary>
    public void SetTextFormat(string value)
    {
        textFormat = value;
    }

    string encodingName = StringTable.Get(1869669880);
    bool flipHorizontal;
    bool flipVertical;
    double moduleSize = 0.0417;

    public bool GetFlipHorizontal()
    {
        return flipHorizontal;
    }

    public void SetFlipHorizontal(bool value)
    {
        if ((flipHorizontal != value))
        {
            flipHorizontal = value;
            SetIsDirty(true);
        }
    }

    System.Collections.Hashtable parameters = new System.Collections.Hashtable();

    public bool GetFlipVertical()
    {
        return flipVertical;
    }

    public void SetFlipVertical(bool value)
    {
        if ((flipVertical != value))
        {
            flipVertical = value;
            SetIsDirty(true);
        }
    }

    HorizontalAlign horizontalAlign;

    public HorizontalAlign GetHorizontalAlign()
    {
        return horizontalAlign;
    }

    public void SetHorizontalAlign(HorizontalAlign value)
    {
        if ((horizontalAlign != value))
        {
            horizontalAlign = value;
            SetIsDirty(true);
        }
    }

    VerticalAlign verticalAlign;

    public VerticalAlign GetVerticalAlign()
    {
        return verticalAlign;
    }

    public void SetVerticalAlign(VerticalAlign value)
    {
        if ((verticalAlign != value))
        {
            verticalAlign = value;
            SetIsDirty(true);
        }
    }

    TextEffect textEffect;

    public TextEffect GetTextEffect()
    {
        return textEffect;
    }

    public void SetTextEffect(TextEffect value)
    {
        if ((textEffect != value))
        {
            textEffect = value;
            SetIsDirty(true);
        }
    }

    public string GetEncodingName()
    {
        return encodingName;
    }

    /// <summary>
    /// Render sets this to false through ResetRenderingFlag on each call.
    /// </summary>
    internal bool enableRendering = true;

    public void SetEncodingName(string value)
    {
        if ((encodingName != value))
        {
            encodingName = value;
            SetIsDirty(true);
        }
    }

    public double GetModuleSize()
    {
        return moduleSize;
    }

    public void SetModuleSize(double value)
    {
        if ((moduleSize != value))
        {
            moduleSize = value;
            SetIsDirty(true);
        }
    }

    HriIndicator itf14LeftIndicator;

    public HriIndicator GetItf14LeftIndicator()
    {
        return itf14LeftIndicator;
    }

    public void SetItf14LeftIndicator(HriIndicator value)
    {
        if ((itf14LeftIndicator != value))
        {
            itf14LeftIndicator = value;
            SetIsDirty(true);
        }
    }

    HriIndicator itf14RightIndicator;

    public HriIndicator GetItf14RightIndicator()
    {
        return itf14RightIndicator;
    }

    public void SetItf14RightIndicator(HriIndicator value)
    {
        if ((itf14RightIndicator != value))
        {
            itf14RightIndicator = value;
            SetIsDirty(true);
        }
    }

    bool preserveAspect;

    public bool GetPreserveAspect()
    {
        return preserveAspect;
    }

    public void SetPreserveAspect(bool value)
    {
        preserveAspect = value;
    }

    /// <summary>
    /// Returns the stored Hashtable reference itself, so changes a caller makes show up here.
    /// Render sets it to null first and assigns the encoder's property table only after Encode
    /// succeeds, so it stays null after a failed Render.
    /// </summary>
    public System.Collections.Hashtable GetParameters()
    {
        return parameters;
    }

    /// <summary>
    /// Render overwrites whatever is assigned here, first with null and then with the encoder's
    /// properties.
    /// </summary>
    public void SetParameters(System.Collections.Hashtable value)
    {
        parameters = value;
    }

    string logoFileName = string.Empty;

    public string GetLogoFileName()
    {
        return logoFileName;
    }

    public void SetLogoFileName(string value)
    {
        logoFileName = value;
    }

    string logoData = string.Empty;

    public string GetLogoData()
    {
        return logoData;
    }

    public void SetLogoData(string value)
    {
        logoData = value;
    }

    LogoPosition logoPosition;

    public LogoPosition GetLogoPosition()
    {
        return logoPosition;
    }

    public void SetLogoPosition(LogoPosition value)
    {
        logoPosition = value;
    }

    int logoSizePercent = 20;

    public int GetLogoSizePercent()
    {
        return logoSizePercent;
    }

    public void SetLogoSizePercent(int value)
    {
        logoSizePercent = value;
    }

    int logoOpacity = 100;

    public int GetLogoOpacity()
    {
        return logoOpacity;
    }

    public void SetLogoOpacity(int value)
    {
        logoOpacity = value;
    }

    public bool GetMaxiCodeUseScale()
    {
        return maxiCodeUseScale;
    }

    /// <summary>
    /// Applied to MaxiCodeEncoder.Scale only while maxiCodeUseScale is true; it is the float
    /// default 0 until other code assigns it.
    /// </summary>
    internal float maxiCodeScale;

    public void SetMaxiCodeUseScale(bool value)
    {
        if ((maxiCodeUseScale != value))
        {
            maxiCodeUseScale = value;
            SetIsDirty(true);
        }
    }

    double dotSize = 0.0417;

    public bool GetGs1Enabled()
    {
        return gs1Enabled;
    }

    /// <summary>
    /// One flag read by many branches under different method names: SetShowText for EAN and UPC,
    /// SetEnabled for GS1-128 and GS1 Data Matrix, SetAlternate for DataBar, SetGs1Enabled for GS1
    /// QR and SetPrintEnabled for GS1 Aztec.
    /// </summary>
    public void SetGs1Enabled(bool value)
    {
        if ((gs1Enabled != value))
        {
            gs1Enabled = value;
            SetIsDirty(true);
        }
    }

    bool gs1Enabled;

    int dpiX;

    public int GetDpiX()
    {
        return dpiX;
    }

    public void SetDpiX(int value)
    {
        if ((dpiX != value))
        {
            dpiX = value;
            SetIsDirty(true);
        }
    }

    int dpiY;

    public int GetDpiY()
    {
        return dpiY;
    }

    public void SetDpiY(int value)
    {
        if ((dpiY != value))
        {
            dpiY = value;
            SetIsDirty(true);
        }
    }

    bool autoFit;

    bool allowRectangular;

    bool customFlag1;

    bool customFlag2;

    bool customFlag3;

    bool customFlag4;

    public bool GetAutoFit()
    {
        return autoFit;
    }

    public void SetAutoFit(bool value)
    {
        if ((autoFit != value))
        {
            autoFit = value;
            SetIsDirty(true);
        }
    }

    ExtraOption extraOption;

    public double GetDotSize()
    {
        return dotSize;
    }

    public void SetDotSize(double value)
    {
        if ((dotSize != value))
        {
            dotSize = value;
            SetIsDirty(true);
        }
    }

    string extraData = string.Empty;

    public string GetExtraData()
    {
        return extraData;
    }

    public void SetExtraData(string value)
    {
        if ((extraData != value))
        {
            extraData = value;
            SetIsDirty(true);
        }
    }

    public ExtraOption GetExtraOption()
    {
        return extraOption;
    }

    public void SetExtraOption(ExtraOption value)
    {
        if ((extraOption != value))
        {
            extraOption = value;
            SetIsDirty(true);
        }
    }
    double extraSpacing;

    public double GetExtraSpacing()
    {
        return extraSpacing;
    }

    public void SetExtraSpacing(double value)
    {
        if ((extraSpacing != value))
        {
            extraSpacing = value;
            SetIsDirty(true);
        }
    }

    public bool GetAllowRectangular()
    {
        return allowRectangular;
    }

    public void SetAllowRectangular(bool value)
    {
        if ((allowRectangular != value))
        {
            allowRectangular = value;
            SetIsDirty(true);
        }
    }

    public bool GetCustomFlag1()
    {
        return customFlag1;
    }

    public void SetCustomFlag1(bool value)
    {
        customFlag1 = value;
    }

    public bool GetCustomFlag2()
    {
        return customFlag2;
    }

    public void SetCustomFlag2(bool value)
    {
        customFlag2 = value;
    }

    public bool GetCustomFlag3()
    {
        return customFlag3;
    }

    public void SetCustomFlag3(bool value)
    {
        customFlag3 = value;
    }

    public bool GetCustomFlag4()
    {
        return customFlag4;
    }

    public void SetCustomFlag4(bool value)
    {
        customFlag4 = value;
    }

    ComparisonMode comparisonMode = ComparisonMode.Comparison;

    public ComparisonMode GetComparisonMode()
    {
        return comparisonMode;
    }

    public void SetComparisonMode(ComparisonMode value)
    {
        if ((comparisonMode != value))
        {
            comparisonMode = value;
            SetIsDirty(true);
        }
    }

    ScaleMode scaleMode = ScaleMode.One;

    public ScaleMode GetScaleMode()
    {
        return scaleMode;
    }

    public void SetScaleMode(ScaleMode value)
    {
        if ((scaleMode != value))
        {
            scaleMode = value;
            SetIsDirty(true);
        }
    }

    /// <summary>
    /// Palette colors are raw uint values compared by value; eight fixed slots plus
    /// paletteColorCount.
    /// </summary>
    uint paletteColor1 = 4284390462u;

    public uint GetPaletteColor1()
    {
        return paletteColor1;
    }

    public void SetPaletteColor1(uint value)
    {
        if ((paletteColor1 != value))
        {
            paletteColor1 = value;
            SetIsDirty(true);
        }
    }

    uint paletteColor2 = 4290265127u;

    public uint GetPaletteColor2()
    {
        return paletteColor2;
    }

    public void SetPaletteColor2(uint value)
    {
        if ((paletteColor2 != value))
        {
            paletteColor2 = value;
            SetIsDirty(true);
        }
    }

    uint paletteColor3 = 4283005635u;

    public uint GetPaletteColor3()
    {
        return paletteColor3;
    }

    public void SetPaletteColor3(uint value)
    {
        if ((paletteColor3 != value))
        {
            paletteColor3 = value;
            SetIsDirty(true);
        }
    }

    uint paletteColor4 = 4293978884u;

    public uint GetPaletteColor4()
    {
        return paletteColor4;
    }

    public void SetPaletteColor4(uint value)
    {
        if ((paletteColor4 != value))
        {
            paletteColor4 = value;
            SetIsDirty(true);
        }
    }

    uint paletteColor5 = 4280820596u;

    public uint GetPaletteColor5()
    {
        return paletteColor5;
    }

    public void SetPaletteColor5(uint value)
    {
        if ((paletteColor5 != value))
        {
            paletteColor5 = value;
            SetIsDirty(true);
        }
    }

    uint paletteColor6 = 4288201377u;

    public uint GetPaletteColor6()
    {
        return paletteColor6;
    }

    public void SetPaletteColor6(uint value)
    {
        if ((paletteColor6 != value))
        {
            paletteColor6 = value;
            SetIsDirty(true);
        }
    }

    uint paletteColor7 = 4291526684u;

    public uint GetPaletteColor7()
    {
        return paletteColor7;
    }

    public void SetPaletteColor7(uint value)
    {
        if ((paletteColor7 != value))
        {
            paletteColor7 = value;
            SetIsDirty(true);
        }
    }

    uint paletteColor8 = 4286197368u;

    public uint GetPaletteColor8()
    {
        return paletteColor8;
    }

    public void SetPaletteColor8(uint value)
    {
        if ((paletteColor8 != value))
        {
            paletteColor8 = value;
            SetIsDirty(true);
        }
    }

    int paletteColorCount = 8;

    public int GetPaletteColorCount()
    {
        return paletteColorCount;
    }

    public void SetPaletteColorCount(int value)
    {
        if ((paletteColorCount != value))
        {
            paletteColorCount = value;
            SetIsDirty(true);
        }
    }

    double paletteModuleSize = 0.0417;

    public double GetPaletteModuleSize()
    {
        return paletteModuleSize;
    }

    public void SetPaletteModuleSize(double value)
    {
        if ((paletteModuleSize != value))
        {
            paletteModuleSize = value;
            SetIsDirty(true);
        }
    }

    int paletteEccLevel = 8;

    public int GetPaletteEccLevel()
    {
        return paletteEccLevel;
    }

    public void SetPaletteEccLevel(int value)
    {
        if ((paletteEccLevel != value))
        {
            paletteEccLevel = value;
            SetIsDirty(true);
        }
    }

    int paletteSymbolCount = 1;

    public int GetPaletteSymbolCount()
    {
        return paletteSymbolCount;
    }

    public void SetPaletteSymbolCount(int value)
    {
        if ((paletteSymbolCount != value))
        {
            paletteSymbolCount = value;
            SetIsDirty(true);
        }
    }

    string paletteSetting1 = string.Empty;

    public string GetPaletteSetting1()
    {
        return paletteSetting1;
    }

    public void SetPaletteSetting1(string value)
    {
        if ((paletteSetting1 != value))
        {
            paletteSetting1 = value;
            SetIsDirty(true);
        }
    }

    string paletteSetting2 = string.Empty;

    public string GetPaletteSetting2()
    {
        return paletteSetting2;
    }

    public void SetPaletteSetting2(string value)
    {
        if ((paletteSetting2 != value))
        {
            paletteSetting2 = value;
            SetIsDirty(true);
        }
    }

    string paletteSetting3 = string.Empty;

    public string GetPaletteSetting3()
    {
        return paletteSetting3;
    }

    public void SetPaletteSetting3(string value)
    {
        if ((paletteSetting3 != value))
        {
            paletteSetting3 = value;
            SetIsDirty(true);
        }
    }

    /// <summary>
    /// Read by SymbolRenderer for DotCode: 0 draws round dots, any other value squares. Nothing
    /// sets it, so the dots stay round.
    /// </summary>
    int dotCodeModuleShape;

    public int GetDotCodeModuleShape()
    {
        return dotCodeModuleShape;
    }

    bool appendSecondCheck;

    public bool GetAppendSecondCheck()
    {
        return appendSecondCheck;
    }

    /// <summary>
    /// Read only by the Code11 branch; changing it does not mark dirty.
    /// </summary>
    public void SetAppendSecondCheck(bool value)
    {
        appendSecondCheck = value;
    }

    double tlcNarrowWidth = 0.010416666666666666;

    public double GetTlcNarrowWidth()
    {
        return tlcNarrowWidth;
    }

    /// <summary>
    /// Marks dirty on every call. Converted to inches and passed to SetMicroPdfModuleWidth in the
    /// Tlc39 branch.
    /// </summary>
    public void SetTlcNarrowWidth(double value)
    {
        tlcNarrowWidth = value;

        SetIsDirty(true);
    }

    double tlcRowHeight = 0.03125;

    public double GetTlcRowHeight()
    {
        return tlcRowHeight;
    }

    /// <summary>
    /// Marks dirty on every call. Converted to inches and passed to SetMicroPdfRowHeight in the
    /// Tlc39 branch.
    /// </summary>
    public void SetTlcRowHeight(double value)
    {
        tlcRowHeight = value;

        SetIsDirty(true);
    }

    RenderOptions renderOptions;

    public RenderOptions GetRenderOptions()
    {
        return renderOptions;
    }

    /// <summary>
    /// Passed on only in the QRCode and SwissQRCode branch.
    /// </summary>
    public void SetRenderOptions(RenderOptions value)
    {
        if ((renderOptions != value))
        {
            renderOptions = value;
            SetIsDirty(true);
        }
    }

    /// <summary>
    /// Puts one element at position and the other at its vertical mirror, keeping left, right,
    /// center or justify. target decides which one moves: the key string from SetTextPosition moves
    /// the code, any other string moves the text.
    /// </summary>
    private void SwapTextPositions(TextPosition position, string target)
    {
        // Fallback for a position not listed below: the other element goes to AboveCenter.
        TextPosition opposite = TextPosition.AboveCenter;

        switch (position)
        {
            case TextPosition.AboveCenter:
                {
                    opposite = TextPosition.BelowCenter;
                    break;
                }

            case TextPosition.AboveLeft:
                {
                    opposite = TextPosition.BelowLeft;
                    break;
                }

            case TextPosition.AboveRight:
                {
                    opposite = TextPosition.BelowRight;

                    break;
                }

            case TextPosition.AboveJustify:
                {
                    opposite = TextPosition.BelowJustify;
                    break;
                }

            case TextPosition.BelowCenter:
                {
                    opposite = TextPosition.AboveCenter;
                    break;
                }

            case TextPosition.BelowLeft:
                {
                    opposite = TextPosition.AboveLeft;
                    break;
                }

            case TextPosition.BelowRight:
                {
                    opposite = TextPosition.AboveRight;
                    break;
                }

            case TextPosition.BelowJustify:
                {
                    opposite = TextPosition.AboveJustify;
                    break;
                }
        }

        // Both fields are written here, but the calling setter then writes its own field again
        // with the same position.
        if ((target == StringTable.Get(1869665954)))
        {
            codePosition = opposite;
            textPosition = position;
        }

        else
        {
            textPosition = opposite;
            codePosition = position;
        }
    }

    #region "functions"

    /// <summary>
    /// Weighted mod-10 check digit read from the right: the rightmost digit and every second one
    /// leftward weigh 3, the rest weigh 1. Example "123": 3 and 1 give oddSum 4, 2 gives evenSum 2;
    /// 4*3+2 = 14, 14 mod 10 = 4, so the result is 6. Render appends this digit for Sscc18 and the
    /// 14-digit GS1 forms.
    /// </summary>
    public static int ComputeMod10Checksum(string input)
    {
        if (((input != null)
                    && (input.Length > 0)))
        {
            int i;
            int evenSum = 0;

            int oddSum = 0;

            bool isEven = true;

            // Walking from the right makes the weights line up with the last digit no matter how
            // long the input is.
            for (i = (input.Length - 1); (i >= 0); i += -1)
            {
                if (isEven)
                {
                    // int.Parse throws FormatException for any non-digit character, so input must
                    // be digits only.
                    oddSum += int.Parse(input[i].ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                }

                else
                {
                    evenSum += int.Parse(input[i].ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                }

                isEven = !isEven;
            }

            int checkDig = (((oddSum * 3) + evenSum) % 10);

            // A remainder of 0 stays 0; otherwise the digit is 10 minus the remainder, keeping the
            // result in 0..9.
            if ((checkDig != 0))
            {
                checkDig = (10 - checkDig);
            }

            return checkDig;
        }

        // Null or empty input throws a plain System.Exception instead of returning a digit.
        throw new System.Exception();
    }

    /// <summary>
    /// Mod-10 check digit read from the left with weights 4, 9, 4, 9 starting at index 0. Example
    /// "12": 1*4 + 2*9 = 22, 22 mod 10 = 2, so the result is 8.
    /// </summary>
    public static int ComputeWeightedChecksum(string input)
    {
        if (((input != null)
                    && (input.Length > 0)))
        {
            int i;
            int evenSum = 0;

            int oddSum = 0;

            bool isOdd = false;

            for (i = 0; (i < input.Length); i += 1)
            {
                if (isOdd)
                {
                    oddSum += int.Parse(input[i].ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                }

                else
                {
                    evenSum += int.Parse(input[i].ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                }

                isOdd = !isOdd;
            }

            int checkDig = (((oddSum * 9) + (evenSum * 4)) % 10);

            if ((checkDig != 0))
            {
                checkDig = (10 - checkDig);
            }

            return checkDig;
        }

        throw new System.Exception();
    }

    /// <summary>
    /// Doubling check digit read from the left: characters at index 0, 2, 4 are doubled and a
    /// two-digit product has its digits added, characters at odd index are added plainly. Example
    /// "79": 7*2 = 14 gives 1+4 = 5, plus 9 is 14, 14 mod 10 = 4, so the result is 6.
    /// </summary>
    public static int ComputeLuhnChecksum(string input)
    {
        if (((input != null)
                    && (input.Length > 0)))
        {
            int digSum = 0;
            int i;
            int oddSum = 0;

            bool isOdd = false;
            int iSum = 0;

            for (i = 0; (i < input.Length); i += 1)
            {
                if (isOdd)
                {
                    oddSum += int.Parse(input[i].ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                }

                else
                {
                    iSum = (int.Parse(input[i].ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture) * 2);

                    if ((iSum > 9))
                    {
                        // A doubled digit is at most 18, so the product always has exactly two
                        // digits here and both substrings exist.
                        digSum += (int.Parse(iSum.ToString().Substring(0, 1)) + int.Parse(iSum.ToString().Substring(1, 1)));
                    }

                    else
                    {
                        digSum += iSum;
                    }
                }

                isOdd = !isOdd;
            }

            int checkDig = ((oddSum + digSum) % 10);

            if ((checkDig != 0))
            {
                checkDig = (10 - checkDig);
            }

            return checkDig;
        }

        throw new System.Exception();
    }

    /// <summary>
    /// Mod-10 read from the left with weights 1 at index 0 and 3 at index 1, alternating. Example
    /// "12": 1 + 2*3 = 7, so the result is 3.
    /// </summary>
    public static int ComputeMod10Alternate(string input)
    {
        if (((input != null)
                    && (input.Length > 0)))
        {
            int i;
            int evenSum = 0;
            int oddSum = 0;

            bool isOdd = false;

            for (i = 0; (i < input.Length); i += 1)
            {
                if (isOdd)
                {
                    oddSum += int.Parse(input[i].ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                }

                else
                {
                    evenSum += int.Parse(input[i].ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                }

                isOdd = !isOdd;
            }

            int checkDig = (((oddSum * 3) + evenSum) % 10);

            if ((checkDig != 0))
            {
                checkDig = (10 - checkDig);
            }

            return checkDig;
        }

        throw new System.Exception();
    }

    /// <summary>
    /// Weights index 0, 2, 4 by 1 and index 1, 3, 5 by 11, then returns the sum of the decimal
    /// digits of that total, mod 10. Example "12": 2*11 + 1 = 23, digits 2+3 = 5, result 5.
    /// </summary>
    public static int ComputeMod11Checksum(string input)
    {
        if (((input != null)
                    && (input.Length > 0)))
        {
            int i;
            int evenSum = 0;

            int oddSum = 0;

            bool isOdd = false;

            int iSum = 0;

            for (i = 0; (i < input.Length); i += 1)
            {
                if (isOdd)
                {
                    oddSum += int.Parse(input[i].ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                }

                else
                {
                    evenSum += int.Parse(input[i].ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                }

                isOdd = !isOdd;
            }

            iSum = ((oddSum * 11) + evenSum);

            string sChkSum = iSum.ToString();
            int cDigSum = 0;

            // iSum is a non-negative sum of digit products, so its string holds only digits and
            // each one-character substring parses.
            for (i = 0; (i < sChkSum.Length); i += 1)
            {
                cDigSum += int.Parse(sChkSum.Substring(i, 1));
            }

            return (cDigSum % 10);
        }

        throw new System.Exception();
    }

    /// <summary>
    /// Thin wrapper over Regex.IsMatch; a null input or pattern throws ArgumentNullException from
    /// Regex rather than returning false.
    /// </summary>
    public static bool MatchesPattern(string input, string pattern)
    {
        return System.Text.RegularExpressions.Regex.IsMatch(input, pattern);
    }

    /// <summary>
    /// Accepts input whose first two characters equal either of two table strings. Null or input
    /// shorter than two characters makes Substring throw, and the catch turns that into false.
    /// Render uses this to reject Jan13 and Jan8 codes.
    /// </summary>
    public static bool IsValidUpcA(string input)
    {
        try
        {
            string firstTwoDigits = input.Substring(0, 2);

            if (((firstTwoDigits == StringTable.Get(1869665928))
                        || (firstTwoDigits == StringTable.Get(1869665921))))
            {
                return true;
            }

            return false;
        }

        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Same shape as IsValidUpcA with one table prefix; Render uses it to reject Ean99 codes that
    /// lack it.
    /// </summary>
    public static bool IsValidEan99(string input)
    {
        try
        {
            string firstTwoDigits = input.Substring(0, 2);

            if ((firstTwoDigits == StringTable.Get(1869665914)))
            {
                return true;
            }

            return false;
        }

        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Null or empty returns a fixed table string; six or more characters become the caption table
    /// string plus the first six, so "1234567" keeps "123456"; shorter input is left-padded with
    /// '0' to seven, so "123" becomes "0000123".
    /// </summary>
    public static string PadEanVelocity(string input)
    {
        if (((input == null)
                    || (input.Length == 0)))
        {
            return StringTable.Get(1869665907);
        }

        if ((input.Length >= 6))
        {
            return (StringTable.Get(1869670410) + input.Substring(0, 6));
        }

        return input.PadLeft(7, '0');
    }

    /// <summary>
    /// Removes two table strings from the input, then a ten-character result becomes a table prefix
    /// plus its first nine characters, dropping the tenth; e.g. "0123456789" keeps "012345678". Any
    /// other length is returned as stripped, and null or empty returns an empty string.
    /// </summary>
    public static string FormatIsbn(string input)
    {
        if (((input == null)
                    || (input.Length == 0)))
        {
            return string.Empty;
        }

        string sTmp = input.Replace(StringTable.Get(1869668927), string.Empty).Replace(StringTable.Get(1869669865), string.Empty);

        if ((sTmp.Length == 10))
        {
            return (StringTable.Get(1869665889) + sTmp.Substring(0, 9));
        }

        return sTmp;
    }
    /// <summary>
    /// Same stripping as FormatIsbn; an eight-character result becomes a table prefix, its first
    /// seven characters and a table suffix, and other lengths come back as stripped.
    /// </summary>
    public static string FormatIssn(string input)
    {
        if (((input == null)
                    || (input.Length == 0)))
        {
            return string.Empty;
        }

        string sTmp = input.Replace(StringTable.Get(1869668927), string.Empty).Replace(StringTable.Get(1869669865), string.Empty);

        if ((sTmp.Length == 8))
        {
            return (StringTable.Get(1869665883) + sTmp.Substring(0, 7) + StringTable.Get(1869661901));
        }

        return sTmp;

    }

    /// <summary>
    /// Same stripping; a ten-character result keeps only characters 1 to 8 behind a table prefix,
    /// so "0123456789" keeps "12345678" and loses both its first and last character.
    /// </summary>
    public static string FormatIsmn(string input)
    {
        if (((input == null)
                    || (input.Length == 0)))
        {
            return string.Empty;
        }

        string sTmp = input.Replace(StringTable.Get(1869668927), string.Empty).Replace(StringTable.Get(1869669865), string.Empty);

        if ((sTmp.Length == 10))
        {
            return (StringTable.Get(1869665869) + sTmp.Substring(1, 8));
        }

        return sTmp;
    }

    /// <summary>
    /// Strips the same two table strings, checks the result against a table regex, then compares
    /// the last character with a recomputed check: ten characters use ComputeEan13CheckDigit on the
    /// first nine, any other length delegates to BarcodeWriter.ComputeCheckDigit on the first
    /// twelve and compares character 12.
    /// </summary>
    public static bool IsValidEan13(string input)
    {

        if (((input == null)
                    || (input.Length == 0)))
        {
            return false;
        }

        string sTmp = input.Replace(StringTable.Get(1869668927), string.Empty).Replace(StringTable.Get(1869669865), string.Empty);
        bool isOk = System.Text.RegularExpressions.Regex.IsMatch(sTmp, StringTable.Get(1869665856));

        if (isOk)
        {
            if ((sTmp.Length == 10))
            {
                isOk = char.Parse(ComputeEan13CheckDigit(sTmp.Substring(0, 9)).ToString(CultureInfo.InvariantCulture)) == sTmp[9];
            }

            else

            {
                isOk = char.Parse(BarcodeWriter.ComputeCheckDigit(sTmp.Substring(0, 12)).ToString(CultureInfo.InvariantCulture)) == sTmp[12];
            }
        }

        return isOk;
    }

    /// <summary>
    /// Mod-11 check over exactly nine characters with weights 10 down to 2. Example "030640615":
    /// 0+27+0+42+24+0+24+3+10 = 130, 130 mod 11 = 9, 11-9 = 2, so '2'. Remainder 0 returns '0' and
    /// remainder 1 returns 'X'.
    /// </summary>
    public static char ComputeEan13CheckDigit(string input)
    {
        if (((input != null)
                    && (input.Length == 9)))
        {
            int iVal = 0;

            int iChk;
            int iPos = 0;

            foreach (char c in input)
            {
                iVal += (int.Parse(c.ToString(CultureInfo.InvariantCulture)) * (10 - iPos));
                iPos += 1;
            }

            iChk = (iVal % 11);

            if ((iChk == 0))
            {
                return '0';
            }

            else if ((iChk == 1))
            {
                return 'X';
            }

            else
            {
                iChk = (11 - iChk);
                return char.Parse(iChk.ToString(CultureInfo.InvariantCulture));
            }
        }

        // Any input that is not exactly nine characters, null or not, throws
        // ArgumentNullException.
        throw new ArgumentNullException();
    }

    /// <summary>
    /// Strips the same two table strings, matches a table regex, then compares character 7 with
    /// ComputeEan8CheckDigit of the first seven characters.
    /// </summary>
    public static bool IsValidEan8(string input)
    {
        if (((input == null)
                    || (input.Length == 0)))
        {
            return false;
        }

        string sTmp = input.Replace(StringTable.Get(1869668927), string.Empty).Replace(StringTable.Get(1869669865), string.Empty);
        bool isOk = System.Text.RegularExpressions.Regex.IsMatch(sTmp, StringTable.Get(1869665820));

        if (isOk)
        {
            isOk = char.Parse(ComputeEan8CheckDigit(sTmp.Substring(0, 7)).ToString(CultureInfo.InvariantCulture)) == sTmp[7];
        }

        return isOk;
    }

    /// <summary>
    /// Mod-11 check over exactly seven characters with weights 8 down to 2. Example "1234567":
    /// 8+14+18+20+20+18+14 = 112, 112 mod 11 = 2, 11-2 = 9, so '9'. Remainder 0 gives '0',
    /// remainder 1 gives 'X', and any other length throws ArgumentNullException.
    /// </summary>
    public static char ComputeEan8CheckDigit(string input)
    {
        if (((input != null)
                    && (input.Length == 7)))
        {
            int iVal = 0;

            int iChk;
            int iPos = 0;

            foreach (char c in input)
            {
                iVal += (int.Parse(c.ToString(CultureInfo.InvariantCulture)) * (8 - iPos));
                iPos += 1;
            }

            iChk = (iVal % 11);

            if ((iChk == 0))
            {
                return '0';
            }

            else if ((iChk == 1))
            {
                return 'X';
            }

            else
            {
                iChk = (11 - iChk);
                return char.Parse(iChk.ToString(CultureInfo.InvariantCulture));
            }
        }

        throw new ArgumentNullException();
    }

    /// <summary>
    /// Strips the same two table strings, matches a table regex, then runs ComputeMod10Checksum on
    /// a table prefix followed by characters 1 to 8 and compares the digit with character 9.
    /// </summary>
    public static bool IsValidUpcE(string input)
    {
        if (((input == null)
                    || (input.Length == 0)))
        {
            return false;
        }

        string sTmp = input.Replace(StringTable.Get(1869668927), string.Empty).Replace(StringTable.Get(1869669865), string.Empty);
        bool isOk = System.Text.RegularExpressions.Regex.IsMatch(sTmp, StringTable.Get(1869665800));

        if (isOk)
        {
            isOk = (char.Parse(ComputeMod10Checksum(StringTable.Get(1869671418) + sTmp.Substring(1, 8)).ToString(CultureInfo.InvariantCulture)) == sTmp[9]);
        }

        return isOk;
    }

    #endregion
    #region "Messages"

    /// <summary>
    /// Builds and runs one encoder from the current settings. Order matters: transient results are
    /// reset, the code and text formats are applied, the switch creates and configures the encoder,
    /// shared label and spacing options follow, and only after Encode succeeds are bounds,
    /// renderedText and parameters replaced. It does not check or clear isDirty, so each call
    /// encodes again.
    /// </summary>
    public void Render()
    {
        try
        {
            // Clearing the property table first means a Render that throws leaves parameters null,
            // while bounds and renderedText keep the values of the previous successful Render.
            SetParameters(default(System.Collections.Hashtable));
            EncoderBase encoder;

            bool renderingFlag;
            renderingFlag = false;

            // The out argument receives false, so enableRendering is false after every Render that
            // reaches this line.
            this.ResetRenderingFlag(renderingFlag, out enableRendering);

            // Placeholder encoder: a symbology with no case below keeps this Code39Encoder with no
            // settings or content applied, and it still goes through the shared calls and Encode
            // after the switch.
            encoder = new Code39Encoder();

            // Base value of secondaryBarWidth is the quiet zone in inches; branches with left
            // bearer bars add the bearer width, e.g. a converted quiet zone of 0.10 and bearer
            // width of 0.05 give 0.15.
            this.secondaryBarWidth = LengthConverter.ToInches(this.GetUnit(), this.GetQuietZoneWidth());

            // Reset on each Render so flags from the previous symbology do not carry over; the EAN
            // and UPC branches set hasAltText and the bearer-capable branches set hasBearerBars.
            this.hasAltText = false;

            this.hasBearerBars = false;

            // string.Format throws FormatException for a malformed codeFormat, and the exception
            // leaves Render before any encoder is built.
            if ((!string.IsNullOrEmpty(this.codeFormat)))
            {
                // Overwrites the stored code with the last value passed to SetCode, formatted, so
                // GetCode returns the formatted value.
                this.code = string.Format(this.codeFormat, this.sourceCode);
            }

            // textFormat is applied to sourceText with the same rules; the result only updates
            // this.text, which no encoder below receives.
            if ((!string.IsNullOrEmpty(this.textFormat)))
            {
                this.text = string.Format(this.textFormat, this.sourceText);
            }

            BarcodeSymbology symbology = this.GetSymbology();

            switch (symbology)
            {
                // Codabar passes its quadrant groups as well as checksum, height, ratio and width,
                // and has no bearer-bar handling.
                case BarcodeSymbology.Codabar:
                    encoder = new CheckedCode();
                    ((CheckedCode)(encoder)).SetPrimaryGroup(this.GetPrimaryQuadrant());
                    ((CheckedCode)(encoder)).SetSecondaryGroup(this.GetSecondaryQuadrant());

                    encoder.SetHasChecksum(this.GetAddChecksum());
                    encoder.SetBarHeight(LengthConverter.ToInches(this.GetUnit(), this.GetBarHeight()));
                    encoder.SetWideRatio(this.GetBarRatio());
                    encoder.SetUnitWidth(LengthConverter.ToInches(this.GetUnit(), this.GetBarWidth()));
                    encoder.SetContent(this.GetCode());
                    break;

                // Code11 is the only branch that reads appendSecondCheck.
                case BarcodeSymbology.Code11:
                    encoder = new CheckDigitCalculator();

                    encoder.SetHasChecksum(this.GetAddChecksum());

                    ((CheckDigitCalculator)(encoder)).AppendSecondCheck = this.GetAppendSecondCheck();
                    encoder.SetBarHeight(LengthConverter.ToInches(this.GetUnit(), this.GetBarHeight()));
                    encoder.SetWideRatio(this.GetBarRatio());
                    encoder.SetUnitWidth(LengthConverter.ToInches(this.GetUnit(), this.GetBarWidth()));
                    encoder.SetContent(this.GetCode());
                    break;

                // Every symbology in this group is encoded on a Code128 base, with three encoder
                // variants chosen below and shared bearer-bar handling.
                case BarcodeSymbology.Code128:
                case BarcodeSymbology.SwissPostParcel:
                case BarcodeSymbology.Isbt128:
                case BarcodeSymbology.HibcLic128:
                case BarcodeSymbology.HibcPas128:
                case BarcodeSymbology.UspsPicCode128:
                case BarcodeSymbology.AustraliaPostDomesticEParcelBarcode:
                case BarcodeSymbology.DeutschePostBzl:

                    // Replaced for UspsPicCode128 and Isbt128; only the remaining symbologies keep
                    // this encoder with checksum and character set applied.
                    encoder = new ValueHolderBase();
                    if ((this.GetSymbology() == BarcodeSymbology.UspsPicCode128))
                    {
                        encoder = new TextNode();
                    }

                    else if ((this.GetSymbology() == BarcodeSymbology.Isbt128))
                    {
                        encoder = new ChecksumIdentifier();
                        ((ChecksumIdentifier)(encoder)).SetKind(this.GetIsbtIdKind());
                        encoder.SetHasChecksum(this.GetAddChecksum());

                        ((ChecksumIdentifier)(encoder)).SetCharSet(this.GetCode128CharSet());
                    }

                    else
                    {
                        encoder.SetHasChecksum(this.GetAddChecksum());
                        ((ValueHolderBase)(encoder)).SetCharSet(this.GetCode128CharSet());
                    }
                    // Bearer bars need both a style other than None and a positive width. The bar
                    // height then grows by twice the bearer width, e.g. 0.20 and 0.05 in inches
                    // give 0.30.
                    if (((this.GetBearerBarStyle() != LineStyle.None)
                                && (this.GetBearerBarWidth() > 0)))
                    {
                        this.hasBearerBars = true;
                        encoder.SetBarHeight((LengthConverter.ToInches(this.GetUnit(), this.GetBarHeight()) + LengthConverter.ToInches(this.GetUnit(), (2 * this.GetBearerBarWidth()))));
                    }

                    else
                    {
                        encoder.SetBarHeight(LengthConverter.ToInches(this.GetUnit(), this.GetBarHeight()));
                    }

                    encoder.SetWideRatio(this.GetBarRatio());
                    encoder.SetUnitWidth(LengthConverter.ToInches(this.GetUnit(), this.GetBarWidth()));
                    // Only the Left style widens secondaryBarWidth; other bearer styles keep the
                    // plain quiet zone value set at the start of Render.
                    if (((this.GetBearerBarStyle() == LineStyle.Left)
                                && (this.GetBearerBarWidth() > 0)))
                    {
                        this.secondaryBarWidth = (LengthConverter.ToInches(this.GetUnit(), this.GetQuietZoneWidth()) + LengthConverter.ToInches(this.GetUnit(), this.GetBearerBarWidth()));
                    }

                    encoder.SetContent(this.GetCode());
                    break;

                // Code39 and its postal and HIBC variants share one encoder; extendedMode goes to
                // SetExtendedMode here.
                case BarcodeSymbology.Code39:

                case BarcodeSymbology.HibcLic39:
                case BarcodeSymbology.HibcPas39:
                case BarcodeSymbology.DanishPostal39:
                case BarcodeSymbology.FrenchPostal39AR:
                    encoder = new Code39Encoder();
                    encoder.SetHasChecksum(this.GetAddChecksum());
                    ((Code39Encoder)(encoder)).SetExtendedMode(this.GetExtendedMode());

                    if (((this.GetBearerBarStyle() != LineStyle.None)
                                && (this.GetBearerBarWidth() > 0)))
                    {
                        this.hasBearerBars = true;
                        encoder.SetBarHeight((LengthConverter.ToInches(this.GetUnit(), this.GetBarHeight()) + LengthConverter.ToInches(this.GetUnit(), (2 * this.GetBearerBarWidth()))));
                    }

                    else
                    {
                        encoder.SetBarHeight(LengthConverter.ToInches(this.GetUnit(), this.GetBarHeight()));
                    }

                    encoder.SetWideRatio(this.GetBarRatio());
                    encoder.SetUnitWidth(LengthConverter.ToInches(this.GetUnit(), this.GetBarWidth()));
                    encoder.SetContent(this.GetCode());

                    if (((this.GetBearerBarStyle() == LineStyle.Left)
                                && (this.GetBearerBarWidth() > 0)))
                    {
                        this.secondaryBarWidth = (LengthConverter.ToInches(this.GetUnit(), this.GetQuietZoneWidth()) + LengthConverter.ToInches(this.GetUnit(), this.GetBearerBarWidth()));
                    }

                    break;

                // Code93 reuses extendedMode but passes it to SetUseShortForm.
                case BarcodeSymbology.Code93:
                    encoder = new ChecksumEncoder();
                    encoder.SetHasChecksum(this.GetAddChecksum());
                    ((ChecksumEncoder)(encoder)).SetUseShortForm(this.GetExtendedMode());
                    if (((this.GetBearerBarStyle() != LineStyle.None)
                                && (this.GetBearerBarWidth() > 0)))
                    {
                        this.hasBearerBars = true;
                        encoder.SetBarHeight((LengthConverter.ToInches(this.GetUnit(), this.GetBarHeight()) + LengthConverter.ToInches(this.GetUnit(), (2 * this.GetBearerBarWidth()))));
                    }

                    else
                    {
                        encoder.SetBarHeight(LengthConverter.ToInches(this.GetUnit(), this.GetBarHeight()));
                    }

                    encoder.SetWideRatio(this.GetBarRatio());
                    encoder.SetUnitWidth(LengthConverter.ToInches(this.GetUnit(), this.GetBarWidth()));
                    encoder.SetContent(this.GetCode());
                    if (((this.GetBearerBarStyle() == LineStyle.Left)
                                && (this.GetBearerBarWidth() > 0)))
                    {
                        this.secondaryBarWidth = (LengthConverter.ToInches(this.GetUnit(), this.GetQuietZoneWidth()) + LengthConverter.ToInches(this.GetUnit(), this.GetBearerBarWidth()));
                    }

                    break;

                // Semacode is Data Matrix with compaction fixed at CompactionMode.EccA; every
                // other Data Matrix setting is copied the same way for both.
                case BarcodeSymbology.DataMatrix:

                case BarcodeSymbology.Semacode:
                    encoder = new DataMatrixEncoder();

                    ((DataMatrixEncoder)(encoder)).SetCompaction(this.GetSymbology() == BarcodeSymbology.Semacode ? CompactionMode.EccA : this.GetDataMatrixCompaction());

                    ((DataMatrixEncoder)(encoder)).SetShape(this.GetDataMatrixSize());

                    ((DataMatrixEncoder)(encoder)).SetModuleSize(LengthConverter.ToInches(this.GetUnit(), this.GetDataMatrixModuleSize()));

                    ((DataMatrixEncoder)(encoder)).SetEscapeEnabled(this.GetDataMatrixEscapeEnabled());

                    ((DataMatrixEncoder)(encoder)).SetSecondaryIndex(this.GetDataMatrixSecondaryIndex());

                    ((DataMatrixEncoder)(encoder)).SetPrimaryIndex(this.GetDataMatrixPrimaryIndex());

                    ((DataMatrixEncoder)(encoder)).SetStructuredAppendInfo(this.GetDataMatrixStructuredAppendInfo());

                    ((DataMatrixEncoder)(encoder)).SetEncodingName(this.GetDataMatrixEncodingName());

                    ((DataMatrixEncoder)(encoder)).AllowRectangular = this.GetAllowRectangular();
                    encoder.SetContent(this.GetCode());
                    break;

                // The EAN-13 family shares one encoder; ISBN, ISSN and ISMN input is reshaped by
                // the Format helpers before it becomes content, and two members are validated
                // first.
                case BarcodeSymbology.Ean13:

                case BarcodeSymbology.Isbn:

                case BarcodeSymbology.Jan13:

                case BarcodeSymbology.Ean99:

                case BarcodeSymbology.Issn:

                case BarcodeSymbology.Ismn:

                case BarcodeSymbology.Ean13CCA:

                case BarcodeSymbology.Ean13CCB:
                    encoder = new PostalBarcode();

                    encoder.SetHasChecksum(this.GetAddChecksum());

                    ((PostalBarcode)(encoder)).SetKind(this.GetEanEncodingKind());

                    ((PostalBarcode)(encoder)).SetGapWidth(LengthConverter.ToInches(this.GetUnit(), this.GetEanGapWidth()));

                    ((PostalBarcode)(encoder)).SetQuietZone(LengthConverter.ToInches(this.GetUnit(), this.GetEanQuietZone()));

                    ((PostalBarcode)(encoder)).SetCaption(this.GetEanCaption());

                    ((PostalBarcode)(encoder)).SetExtended(this.GetEanExtended());

                    ((PostalBarcode)(encoder)).SetShowText(this.GetGs1Enabled());

                    encoder.SetBarHeight(LengthConverter.ToInches(this.GetUnit(), this.GetBarHeight()));

                    encoder.SetWideRatio(this.GetBarRatio());

                    encoder.SetUnitWidth(LengthConverter.ToInches(this.GetUnit(), this.GetBarWidth()));

                    // The code is checked after the encoder is configured but before SetContent,
                    // so a rejected code throws PrinterException and leaves bounds and
                    // renderedText from the previous Render.
                    if (((this.GetSymbology() == BarcodeSymbology.Jan13)
                                && !IsValidUpcA(this.GetCode())))
                    {
                        throw new PrinterException(11000);
                    }

                    if (((this.GetSymbology() == BarcodeSymbology.Ean99)
                                && !IsValidEan99(this.GetCode())))
                    {
                        throw new PrinterException(11000);
                    }

                    // ISBN, ISSN and ISMN content goes through FormatIsbn, FormatIssn and
                    // FormatIsmn; all other members pass the code unchanged.
                    if ((this.GetSymbology() == BarcodeSymbology.Isbn))
                    {
                        encoder.SetContent(FormatIsbn(this.GetCode()));
                    }

                    else if ((this.GetSymbology() == BarcodeSymbology.Issn))
                    {
                        encoder.SetContent(FormatIssn(this.GetCode()));
                    }

                    else if ((this.GetSymbology() == BarcodeSymbology.Ismn))
                    {
                        encoder.SetContent(FormatIsmn(this.GetCode()));
                    }

                    else
                    {
                        encoder.SetContent(this.GetCode());
                    }

                    ((PostalBarcode)(encoder)).SetInverted(this.GetEanInverted());

                    // Composite variants are marked through encodingMode: 1 for the CCA symbology,
                    // 2 for CCB, and the field is left untouched for plain EAN-13.
                    if ((this.GetSymbology() == BarcodeSymbology.Ean13CCA))
                    {
                        ((PostalBarcode)(encoder)).encodingMode = 1;
                    }

                    else if ((this.GetSymbology() == BarcodeSymbology.Ean13CCB))
                    {
                        ((PostalBarcode)(encoder)).encodingMode = 2;
                    }

                    // Set for every member of the EAN-13 family, as in the EAN-8, UPC-A and UPC-E
                    // branches.
                    hasAltText = true;

                    break;

                // The EAN-8 family mirrors the EAN-13 branch with ProductKey as encoder; Jan8
                // reuses the IsValidUpcA prefix check and EanVelocity is padded by PadEanVelocity.
                case BarcodeSymbology.Ean8:

                case BarcodeSymbology.EanVelocity:

                case BarcodeSymbology.Jan8:

                case BarcodeSymbology.Ean8CCA:

                case BarcodeSymbology.Ean8CCB:
                    encoder = new ProductKey();

                    encoder.SetHasChecksum(this.GetAddChecksum());

                    ((ProductKey)(encoder)).SetKind(this.GetEanEncodingKind());

                    ((ProductKey)(encoder)).SetGapWidth(LengthConverter.ToInches(this.GetUnit(), this.GetEanGapWidth()));

                    ((ProductKey)(encoder)).SetQuietZone(LengthConverter.ToInches(this.GetUnit(), this.GetEanQuietZone()));

                    ((ProductKey)(encoder)).SetCaption(this.GetEanCaption());

                    ((ProductKey)(encoder)).SetExtended(this.GetEanExtended());

                    ((ProductKey)(encoder)).SetShowText(this.GetGs1Enabled());

                    encoder.SetBarHeight(LengthConverter.ToInches(this.GetUnit(), this.GetBarHeight()));

                    encoder.SetWideRatio(this.GetBarRatio());

                    encoder.SetUnitWidth(LengthConverter.ToInches(this.GetUnit(), this.GetBarWidth()));

                    if (((this.GetSymbology() == BarcodeSymbology.Jan8)
                                && !IsValidUpcA(this.GetCode())))
                    {
                        throw new PrinterException(11000);
                    }

                    if ((this.GetSymbology() == BarcodeSymbology.EanVelocity))
                    {
                        encoder.SetContent(PadEanVelocity(this.GetCode()));
                    }

                    else
                    {
                        encoder.SetContent(this.GetCode());
                    }

                    ((ProductKey)(encoder)).SetInverted(this.GetEanInverted());

                    if ((this.GetSymbology() == BarcodeSymbology.Ean8CCA))
                    {
                        ((ProductKey)(encoder)).Mode = 1;
                    }

                    else if ((this.GetSymbology() == BarcodeSymbology.Ean8CCB))
                    {
                        ((ProductKey)(encoder)).Mode = 2;
                    }

                    hasAltText = true;

                    break;

                // Industrial 2 of 5 uses the same bearer-bar handling as the Code39 and Code128
                // branches.
                case BarcodeSymbology.Industrial2of5:
                    encoder = new LuhnCheckDigit();

                    encoder.SetHasChecksum(this.GetAddChecksum());

                    if (((this.GetBearerBarStyle() != LineStyle.None)
                                && (this.GetBearerBarWidth() > 0)))
                    {
                        this.hasBearerBars = true;
                        encoder.SetBarHeight((LengthConverter.ToInches(this.GetUnit(), this.GetBarHeight()) + LengthConverter.ToInches(this.GetUnit(), (2 * this.GetBearerBarWidth()))));
                    }

                    else
                    {
                        encoder.SetBarHeight(LengthConverter.ToInches(this.GetUnit(), this.GetBarHeight()));
                    }

                    encoder.SetWideRatio(this.GetBarRatio());
                    encoder.SetUnitWidth(LengthConverter.ToInches(this.GetUnit(), this.GetBarWidth()));
                    if (((this.GetBearerBarStyle() == LineStyle.Left)
                                && (this.GetBearerBarWidth() > 0)))
                    {
                        this.secondaryBarWidth = (LengthConverter.ToInches(this.GetUnit(), this.GetQuietZoneWidth()) + LengthConverter.ToInches(this.GetUnit(), this.GetBearerBarWidth()));
                    }

                    encoder.SetContent(this.GetCode());
                    break;

                case BarcodeSymbology.Matrix2of5:
                    encoder = new KeyGenerator();

                    encoder.SetHasChecksum(this.GetAddChecksum());

                    if (((this.GetBearerBarStyle() != LineStyle.None)
                                && (this.GetBearerBarWidth() > 0)))
                    {
                        this.hasBearerBars = true;
                        encoder.SetBarHeight((LengthConverter.ToInches(this.GetUnit(), this.GetBarHeight()) + LengthConverter.ToInches(this.GetUnit(), (2 * this.GetBearerBarWidth()))));
                    }

                    else
                    {
                        encoder.SetBarHeight(LengthConverter.ToInches(this.GetUnit(), this.GetBarHeight()));
                    }

                    encoder.SetWideRatio(this.GetBarRatio());
                    encoder.SetUnitWidth(LengthConverter.ToInches(this.GetUnit(), this.GetBarWidth()));
                    if (((this.GetBearerBarStyle() == LineStyle.Left)
                                && (this.GetBearerBarWidth() > 0)))
                    {
                        this.secondaryBarWidth = (LengthConverter.ToInches(this.GetUnit(), this.GetQuietZoneWidth()) + LengthConverter.ToInches(this.GetUnit(), this.GetBearerBarWidth()));
                    }

                    encoder.SetContent(this.GetCode());
                    break;

                // The interleaved group shares one encoder type except Itf14 and Dun14Itf, which
                // switch to PrimaryHeaderNode with the left and right indicator settings.
                case BarcodeSymbology.Interleaved2of5:
                case BarcodeSymbology.DeutschePostLeitcode:
                case BarcodeSymbology.DeutschePostIdentcode:
                case BarcodeSymbology.UspsTrayLabel:
                case BarcodeSymbology.UspsSackLabel:
                case BarcodeSymbology.Opc:
                case BarcodeSymbology.Itf14:
                case BarcodeSymbology.ItalianPost25:
                case BarcodeSymbology.Dun14Itf:
                    encoder = new PairedKeyGenerator();

                    if (((this.GetSymbology() == BarcodeSymbology.Itf14)
                                || (this.GetSymbology() == BarcodeSymbology.Dun14Itf)))
                    {
                        encoder = new PrimaryHeaderNode();
                        ((PrimaryHeaderNode)(encoder)).SetPrimaryHeader(this.GetItf14LeftIndicator());
                        ((PrimaryHeaderNode)(encoder)).SetSecondaryHeader(this.GetItf14RightIndicator());
                    }

                    // The checksum choice overrides addChecksum: always off for USPS sack and tray
                    // labels, always on for the two Deutsche Post codes and Itf14, and taken from
                    // addChecksum for the rest, including Dun14Itf.
                    if (((this.GetSymbology() == BarcodeSymbology.UspsSackLabel)
                                || (this.GetSymbology() == BarcodeSymbology.UspsTrayLabel)))
                    {
                        encoder.SetHasChecksum(false);
                    }

                    else if ((((this.GetSymbology() == BarcodeSymbology.DeutschePostIdentcode)
                                || (this.GetSymbology() == BarcodeSymbology.DeutschePostLeitcode))
                                || (this.GetSymbology() == BarcodeSymbology.Itf14)))
                    {
                        encoder.SetHasChecksum(true);
                    }

                    else
                    {
                        encoder.SetHasChecksum(this.GetAddChecksum());
                    }

                    if (((this.GetBearerBarStyle() != LineStyle.None)
                                && (this.GetBearerBarWidth() > 0)))
                    {
                        this.hasBearerBars = true;
                        encoder.SetBarHeight((LengthConverter.ToInches(this.GetUnit(), this.GetBarHeight()) + LengthConverter.ToInches(this.GetUnit(), (2 * this.GetBearerBarWidth()))));
                    }

                    else
                    {
                        encoder.SetBarHeight(LengthConverter.ToInches(this.GetUnit(), this.GetBarHeight()));
                    }

                    encoder.SetWideRatio(this.GetBarRatio());
                    encoder.SetUnitWidth(LengthConverter.ToInches(this.GetUnit(), this.GetBarWidth()));

                    if (((this.GetBearerBarStyle() == LineStyle.Left)
                                && (this.GetBearerBarWidth() > 0)))
                    {
                        this.secondaryBarWidth = (LengthConverter.ToInches(this.GetUnit(), this.GetQuietZoneWidth()) + LengthConverter.ToInches(this.GetUnit(), this.GetBearerBarWidth()));
                    }

                    // Sack and tray label codes must match their table patterns, otherwise Render
                    // throws PrinterException before any content is set.
                    if (((this.GetSymbology() == BarcodeSymbology.UspsSackLabel)
                                && !MatchesPattern(this.GetCode(), StringTable.Get(1869664767))))
                    {
                        throw new PrinterException(11000);
                    }

                    if (((this.GetSymbology() == BarcodeSymbology.UspsTrayLabel)
                                && !MatchesPattern(this.GetCode(), StringTable.Get(1869662940))))
                    {
                        throw new PrinterException(11000);
                    }

                    encoder.SetContent(this.GetCode());
                    break;

                // MSI applies the check algorithm after SetContent; the order differs from the
                // other branches.
                case BarcodeSymbology.Msi:
                    encoder = new CheckDigitGenerator();
                    encoder.SetHasChecksum(this.GetAddChecksum());
                    encoder.SetBarHeight(LengthConverter.ToInches(this.GetUnit(), this.GetBarHeight()));
                    encoder.SetWideRatio(this.GetBarRatio());
                    encoder.SetUnitWidth(LengthConverter.ToInches(this.GetUnit(), this.GetBarWidth()));
                    encoder.SetContent(this.GetCode());
                    ((CheckDigitGenerator)(encoder)).SetCheckMode(this.GetMsiCheckAlgorithm());
                    break;

                // The three PDF417 forms share LookupTables; the symbology only forces truncation
                // for CompactPdf417 and adds segment data for MacroPdf417.
                case BarcodeSymbology.Pdf417:

                case BarcodeSymbology.CompactPdf417:

                case BarcodeSymbology.MacroPdf417:
                    encoder = new LookupTables();
                    ((LookupTables)(encoder)).SetResourceKind(this.GetPdf417ResourceKind());
                    ((LookupTables)(encoder)).SetErrorCorrectionLevel(this.GetPdf417ErrorCorrection());
                    ((LookupTables)(encoder)).SetColumns(this.GetPdf417Columns());
                    ((LookupTables)(encoder)).SetRows(this.GetPdf417Rows());
                    ((LookupTables)(encoder)).SetTruncated(this.GetPdf417Truncated());
                    // The earlier SetTruncated call uses the stored flag; this second call
                    // overrides it for CompactPdf417.
                    if ((this.GetSymbology() == BarcodeSymbology.CompactPdf417))
                    {
                        ((LookupTables)(encoder)).SetTruncated(true);
                    }

                    if ((this.GetSymbology() == BarcodeSymbology.MacroPdf417))
                    {
                        ((LookupTables)(encoder)).SetSegmentIndex(this.GetMacroPdfSegmentIndex());
                        ((LookupTables)(encoder)).SetSegmentCount(this.GetMacroPdfSegmentCount());
                        ((LookupTables)(encoder)).SetFileId(this.GetMacroPdfFileId());
                    }

                    ((LookupTables)(encoder)).SetAspectRatio(this.GetPdf417AspectRatio());
                    ((LookupTables)(encoder)).SetEncodingName(this.GetPdf417EncodingName());
                    encoder.SetBarHeight(LengthConverter.ToInches(this.GetUnit(), this.GetBarHeight()));
                    encoder.SetWideRatio(this.GetBarRatio());
                    encoder.SetUnitWidth(LengthConverter.ToInches(this.GetUnit(), this.GetBarWidth()));
                    encoder.SetContent(this.GetCode());
                    break;

                // MicroPdf417 always sends segment index, count and file id, without the symbology
                // check the MacroPdf417 path uses.
                case BarcodeSymbology.MicroPdf417:
                    encoder = new Barcode();
                    ((Barcode)(encoder)).SetSize(this.GetMicroPdf417Size());
                    ((Barcode)(encoder)).SetResourceKind(this.GetPdf417ResourceKind());
                    ((Barcode)(encoder)).SetSegmentIndex(this.GetMacroPdfSegmentIndex());
                    ((Barcode)(encoder)).SetSegmentCount(this.GetMacroPdfSegmentCount());
                    ((Barcode)(encoder)).SetFileId(this.GetMacroPdfFileId());
                    ((Barcode)(encoder)).SetEncodingName(this.GetPdf417EncodingName());
                    encoder.SetBarHeight(LengthConverter.ToInches(this.GetUnit(), this.GetBarHeight()));
                    encoder.SetWideRatio(this.GetBarRatio());
                    encoder.SetUnitWidth(LengthConverter.ToInches(this.GetUnit(), this.GetBarWidth()));
                    encoder.SetContent(this.GetCode());
                    break;

                // Postnet starts with PostnetEncoder and Planet swaps in PlanetEncoder; both use
                // tall and short heights instead of SetBarHeight.
                case BarcodeSymbology.Planet:

                case BarcodeSymbology.Postnet:
                    encoder = new PostnetEncoder();
                    if ((this.GetSymbology() == BarcodeSymbology.Planet))
                    {
                        encoder = new PlanetEncoder();
                    }

                    encoder.SetHasChecksum(this.GetAddChecksum());

                    ((PostnetEncoder)(encoder)).SetTallHeight(LengthConverter.ToInches(this.GetUnit(), this.GetPostalTallBarHeight()));

                    ((PostnetEncoder)(encoder)).SetShortHeight(LengthConverter.ToInches(this.GetUnit(), this.GetPostalShortBarHeight()));
                    encoder.SetUnitWidth(LengthConverter.ToInches(this.GetUnit(), this.GetBarWidth()));
                    encoder.SetWideRatio(this.GetBarRatio());
                    encoder.SetContent(this.GetCode());
                    break;

                // UPC-A follows the EAN pattern without any input check, marking composites
                // through Mode 1 or 2.
                case BarcodeSymbology.UpcA:
                case BarcodeSymbology.UpcACCA:
                case BarcodeSymbology.UpcACCB:

                    encoder = new ToneSequence();
                    encoder.SetHasChecksum(this.GetAddChecksum());

                    ((ToneSequence)(encoder)).SetKind(this.GetEanEncodingKind());

                    ((ToneSequence)(encoder)).SetGapWidth(LengthConverter.ToInches(this.GetUnit(), this.GetEanGapWidth()));

                    ((ToneSequence)(encoder)).SetQuietZone(LengthConverter.ToInches(this.GetUnit(), this.GetEanQuietZone()));

                    ((ToneSequence)(encoder)).SetCaption(this.GetEanCaption());

                    ((ToneSequence)(encoder)).SetExtended(this.GetEanExtended());

                    ((ToneSequence)(encoder)).SetShowText(this.GetGs1Enabled());

                    encoder.SetBarHeight(LengthConverter.ToInches(this.GetUnit(), this.GetBarHeight()));

                    encoder.SetWideRatio(this.GetBarRatio());

                    encoder.SetUnitWidth(LengthConverter.ToInches(this.GetUnit(), this.GetBarWidth()));

                    encoder.SetContent(this.GetCode());

                    ((ToneSequence)(encoder)).SetInverted(this.GetEanInverted());

                    if ((this.GetSymbology() == BarcodeSymbology.UpcACCA))
                    {
                        ((ToneSequence)(encoder)).Mode = 1;
                    }

                    else if ((this.GetSymbology() == BarcodeSymbology.UpcACCB))
                    {
                        ((ToneSequence)(encoder)).Mode = 2;
                    }

                    hasAltText = true;
                    break;

                // UPC-E adds the number-system setting through SetSource and marks composites
                // through checkMode 1 or 2.
                case BarcodeSymbology.UpcE:

                case BarcodeSymbology.UpcECCA:

                case BarcodeSymbology.UpcECCB:
                    encoder = new PhoneFormat();

                    encoder.SetHasChecksum(this.GetAddChecksum());

                    ((PhoneFormat)(encoder)).SetKind(this.GetEanEncodingKind());

                    ((PhoneFormat)(encoder)).SetGapWidth(LengthConverter.ToInches(this.GetUnit(), this.GetEanGapWidth()));

                    ((PhoneFormat)(encoder)).SetQuietZone(LengthConverter.ToInches(this.GetUnit(), this.GetEanQuietZone()));

                    ((PhoneFormat)(encoder)).SetCaption(this.GetEanCaption());

                    ((PhoneFormat)(encoder)).SetSource(this.GetUpcENumberSystem());

                    ((PhoneFormat)(encoder)).SetExtended(this.GetEanExtended());

                    ((PhoneFormat)(encoder)).SetShowText(this.GetGs1Enabled());

                    encoder.SetBarHeight(LengthConverter.ToInches(this.GetUnit(), this.GetBarHeight()));

                    encoder.SetWideRatio(this.GetBarRatio());

                    encoder.SetUnitWidth(LengthConverter.ToInches(this.GetUnit(), this.GetBarWidth()));

                    encoder.SetContent(this.GetCode());

                    ((PhoneFormat)(encoder)).SetInverted(this.GetEanInverted());

                    if ((this.GetSymbology() == BarcodeSymbology.UpcECCA))
                    {
                        ((PhoneFormat)(encoder)).checkMode = 1;
                    }

                    else if ((this.GetSymbology() == BarcodeSymbology.UpcECCB))
                    {
                        ((PhoneFormat)(encoder)).checkMode = 2;
                    }

                    hasAltText = true;
                    break;

                // The GS1-128 family runs on Gs1Encoder except the USPS package forms, which use
                // IdFormatter, and the USPS container barcode, which uses PrefixedText.
                case BarcodeSymbology.UccEan128:

                case BarcodeSymbology.Sscc18:

                case BarcodeSymbology.Scc14:

                case BarcodeSymbology.UspsPicUccEan128:

                case BarcodeSymbology.FedExGround96:

                case BarcodeSymbology.VicsBol:

                case BarcodeSymbology.VicsScacPro:

                case BarcodeSymbology.GS1128:

                case BarcodeSymbology.UspsIntelligentMailContainerBarcode:

                case BarcodeSymbology.UccEan128CCA:

                case BarcodeSymbology.UccEan128CCB:

                case BarcodeSymbology.UccEan128CCC:

                case BarcodeSymbology.GS1128CCA:

                case BarcodeSymbology.GS1128CCB:

                case BarcodeSymbology.GS1128CCC:

                case BarcodeSymbology.Ean14:

                case BarcodeSymbology.Dun14Ean:

                case BarcodeSymbology.UspsIntelligentMailPackageBarcode:

                    encoder = new Gs1Encoder();

                    if (((this.GetSymbology() == BarcodeSymbology.UspsPicUccEan128)
                                || (this.GetSymbology() == BarcodeSymbology.UspsIntelligentMailPackageBarcode)))
                    {
                        encoder = new IdFormatter();
                    }

                    else if ((this.GetSymbology() == BarcodeSymbology.UspsIntelligentMailContainerBarcode))
                    {
                        encoder = new PrefixedText();
                    }

                    encoder.SetHasChecksum(this.GetAddChecksum());

                    // Composite GS1-128 forms zero the stored bearer width through its setter,
                    // which also marks dirty, so the bearer check below turns false and the change
                    // stays for later renders.
                    if ((this.GetSymbology() == BarcodeSymbology.UccEan128CCA)
                                || (this.GetSymbology() == BarcodeSymbology.UccEan128CCB)
                                || (this.GetSymbology() == BarcodeSymbology.UccEan128CCC)
                                || (this.GetSymbology() == BarcodeSymbology.GS1128CCA)
                                || (this.GetSymbology() == BarcodeSymbology.GS1128CCB)
                                || (this.GetSymbology() == BarcodeSymbology.GS1128CCC))
                    {
                        this.SetBearerBarWidth(0.0);
                    }

                    if (((this.GetBearerBarStyle() != LineStyle.None)
                                && (this.GetBearerBarWidth() > 0)))
                    {
                        this.hasBearerBars = true;
                        encoder.SetBarHeight((LengthConverter.ToInches(this.GetUnit(), this.GetBarHeight()) + LengthConverter.ToInches(this.GetUnit(), (2 * this.GetBearerBarWidth()))));
                    }

                    else
                    {
                        encoder.SetBarHeight(LengthConverter.ToInches(this.GetUnit(), this.GetBarHeight()));
                    }

                    encoder.SetWideRatio(this.GetBarRatio());
                    encoder.SetUnitWidth(LengthConverter.ToInches(this.GetUnit(), this.GetBarWidth()));

                    if (((this.GetBearerBarStyle() == LineStyle.Left)
                                && (this.GetBearerBarWidth() > 0)))
                    {
                        this.secondaryBarWidth = (LengthConverter.ToInches(this.GetUnit(), this.GetQuietZoneWidth()) + LengthConverter.ToInches(this.GetUnit(), this.GetBearerBarWidth()));
                    }

                    // Sscc18 must match a table pattern; the content is the code with
                    // ComputeMod10Checksum of the whole code appended as one digit.
                    if ((this.GetSymbology() == BarcodeSymbology.Sscc18))
                    {
                        if (!MatchesPattern(this.GetCode(), StringTable.Get(1869664749)))
                        {
                            throw new PrinterException(11000);
                        }

                        encoder.SetContent((this.GetCode() + ComputeMod10Checksum(this.GetCode()).ToString()));
                    }

                    else if (((this.GetSymbology() == BarcodeSymbology.Scc14)
                                || ((this.GetSymbology() == BarcodeSymbology.Ean14)
                                || (this.GetSymbology() == BarcodeSymbology.Dun14Ean))))
                    {
                        if (!MatchesPattern(this.GetCode(), StringTable.Get(1869664734)))
                        {
                            throw new PrinterException(11000);
                        }

                        // For Scc14, Ean14 and Dun14Ean the appended check digit covers the code
                        // from its third character on; the pattern check above runs first.
                        encoder.SetContent((this.GetCode() + ComputeMod10Checksum(this.GetCode().Substring(2)).ToString()));
                    }

                    else
                    {
                        encoder.SetContent(this.GetCode());
                    }

                    // Composite modes: 1 for CCA, 2 for CCB, 3 for CCC, in both the UCC/EAN-128
                    // and GS1-128 spellings.
                    if (((this.GetSymbology() == BarcodeSymbology.UccEan128CCA)
                                || (this.GetSymbology() == BarcodeSymbology.GS1128CCA)))
                    {
                        ((Gs1Encoder)(encoder)).EncodingMode = 1;
                    }

                    else if (((this.GetSymbology() == BarcodeSymbology.UccEan128CCB)
                                || (this.GetSymbology() == BarcodeSymbology.GS1128CCB)))
                    {
                        ((Gs1Encoder)(encoder)).EncodingMode = 2;
                    }

                    else if (((this.GetSymbology() == BarcodeSymbology.UccEan128CCC)
                                || (this.GetSymbology() == BarcodeSymbology.GS1128CCC)))
                    {
                        ((Gs1Encoder)(encoder)).EncodingMode = 3;
                    }

                    ((Gs1Encoder)(encoder)).SetEnabled(this.GetGs1Enabled());
                    break;

                // Intelligent Mail takes no checksum, bar height, width or ratio here; only pitch,
                // full height and tracker width, converted to inches.
                case BarcodeSymbology.UspsOneCode4CB:

                case BarcodeSymbology.UspsIntelligentMail:

                    encoder = new ProductKeyValidator();

                    ((ProductKeyValidator)(encoder)).SetGap(LengthConverter.ToInches(this.GetUnit(), this.GetImbBarPitch()));

                    ((ProductKeyValidator)(encoder)).SetGuardHeight(LengthConverter.ToInches(this.GetUnit(), this.GetImbFullBarHeight()));

                    ((ProductKeyValidator)(encoder)).SetGuardWidth(LengthConverter.ToInches(this.GetUnit(), this.GetImbTrackerWidth()));

                    encoder.SetContent(this.GetCode());
                    break;

                // QRCode and SwissQRCode share one encoder and receive the QR module size, in
                // inches, through SetErrorRate.
                case BarcodeSymbology.QRCode:

                case BarcodeSymbology.SwissQRCode:
                    encoder = new QrCodeEncoder();

                    ((QrCodeEncoder)(encoder)).SetErrorLog(this.GetQrEncodingMode());

                    ((QrCodeEncoder)(encoder)).SetVersion(this.GetQrVersion());

                    ((QrCodeEncoder)(encoder)).SetErrorCorrection(this.GetQrErrorCorrection());

                    ((QrCodeEncoder)(encoder)).SetErrorRate(LengthConverter.ToInches(this.GetUnit(), this.GetQrModuleSize()));

                    ((QrCodeEncoder)(encoder)).SetEncodingName(this.GetQrEncodingName());

                    ((QrCodeEncoder)(encoder)).SetEscapesEnabled(this.GetQrEscapeEnabled());

                    ((QrCodeEncoder)(encoder)).SetRenderOptions(this.GetRenderOptions());

                    encoder.SetContent(this.GetCode());
                    break;

                // AztecCode is the only branch that passes the mask pattern and the Aztec escape
                // flag.
                case BarcodeSymbology.AztecCode:
                    encoder = new QrCodeWriter();

                    ((QrCodeWriter)(encoder)).SetVersion(this.GetAztecSymbolSize());

                    ((QrCodeWriter)(encoder)).SetEccPercent(this.GetAztecEccPercent());

                    ((QrCodeWriter)(encoder)).SetMaskPattern(this.GetAztecMaskPattern());

                    ((QrCodeWriter)(encoder)).SetModuleSize(LengthConverter.ToInches(this.GetUnit(), this.GetAztecModuleSize()));

                    ((QrCodeWriter)(encoder)).SetEncodingName(this.GetAztecEncodingName());

                    ((QrCodeWriter)(encoder)).SetEscapeEnabled(this.GetAztecEscapeEnabled());

                    encoder.SetContent(this.GetCode());
                    break;

                // The constructor receives 2 for EanUpcAddOn2 and 5 for EanUpcAddOn5.
                case BarcodeSymbology.EanUpcAddOn2:
                case BarcodeSymbology.EanUpcAddOn5:
                    encoder = new EanUpcAddOnEncoder(this.GetSymbology() == BarcodeSymbology.EanUpcAddOn2 ? 2 : 5);
                    ((EanUpcAddOnEncoder)(encoder)).SetExtended(this.GetEanExtended());
                    encoder.SetBarHeight(LengthConverter.ToInches(this.GetUnit(), this.GetBarHeight()));
                    encoder.SetWideRatio(this.GetBarRatio());
                    encoder.SetUnitWidth(LengthConverter.ToInches(this.GetUnit(), this.GetBarWidth()));

                    encoder.SetContent(this.GetCode());
                    break;

                // DataBar omnidirectional and truncated forms share DataBarEncoder; the encoding
                // mode is 1 for CCA names, 2 for CCB names and untouched otherwise.
                case BarcodeSymbology.GS1DataBarOmnidirectional:

                case BarcodeSymbology.GS1DataBar14:

                case BarcodeSymbology.Rss14:

                case BarcodeSymbology.GS1DataBarTruncated:

                case BarcodeSymbology.GS1DataBar14Truncated:

                case BarcodeSymbology.Rss14Truncated:

                case BarcodeSymbology.GS1DataBarOmnidirectionalCCA:

                case BarcodeSymbology.GS1DataBar14CCA:

                case BarcodeSymbology.Rss14CCA:

                case BarcodeSymbology.GS1DataBarOmnidirectionalCCB:

                case BarcodeSymbology.GS1DataBar14CCB:

                case BarcodeSymbology.Rss14CCB:

                case BarcodeSymbology.GS1DataBarTruncatedCCA:

                case BarcodeSymbology.GS1DataBar14TruncatedCCA:

                case BarcodeSymbology.Rss14TruncatedCCA:

                case BarcodeSymbology.GS1DataBarTruncatedCCB:

                case BarcodeSymbology.GS1DataBar14TruncatedCCB:

                case BarcodeSymbology.Rss14TruncatedCCB:
                    encoder = new DataBarEncoder();

                    encoder.SetBarHeight(LengthConverter.ToInches(this.GetUnit(), this.GetBarHeight()));

                    encoder.SetUnitWidth(LengthConverter.ToInches(this.GetUnit(), this.GetBarWidth()));

                    encoder.SetWideRatio(this.GetBarRatio());

                    encoder.SetContent(this.GetCode());

                    if ((this.GetSymbology() == BarcodeSymbology.GS1DataBar14CCA)
                                || (this.GetSymbology() == BarcodeSymbology.GS1DataBarOmnidirectionalCCA)
                                || (this.GetSymbology() == BarcodeSymbology.Rss14CCA)
                                || (this.GetSymbology() == BarcodeSymbology.GS1DataBarTruncatedCCA)
                                || (this.GetSymbology() == BarcodeSymbology.GS1DataBar14TruncatedCCA)
                                || (this.GetSymbology() == BarcodeSymbology.Rss14TruncatedCCA))
                    {
                        ((DataBarEncoder)(encoder)).encodingMode = 1;
                    }

                    else if ((this.GetSymbology() == BarcodeSymbology.GS1DataBar14CCB)
                                || (this.GetSymbology() == BarcodeSymbology.GS1DataBarOmnidirectionalCCB)
                                || (this.GetSymbology() == BarcodeSymbology.Rss14CCB)
                                || (this.GetSymbology() == BarcodeSymbology.GS1DataBarTruncatedCCB)
                                || (this.GetSymbology() == BarcodeSymbology.GS1DataBar14TruncatedCCB)
                                || (this.GetSymbology() == BarcodeSymbology.Rss14TruncatedCCB))
                    {
                        ((DataBarEncoder)(encoder)).encodingMode = 2;
                    }

                    ((DataBarEncoder)(encoder)).SetAlternate(this.GetGs1Enabled());
                    break;

                // The stacked DataBar form sets width and ratio but no bar height.
                case BarcodeSymbology.GS1DataBarStacked:

                case BarcodeSymbology.GS1DataBar14Stacked:

                case BarcodeSymbology.Rss14Stacked:

                case BarcodeSymbology.GS1DataBarStackedCCA:

                case BarcodeSymbology.GS1DataBar14StackedCCA:

                case BarcodeSymbology.Rss14StackedCCA:

                case BarcodeSymbology.GS1DataBarStackedCCB:

                case BarcodeSymbology.GS1DataBar14StackedCCB:

                case BarcodeSymbology.Rss14StackedCCB:
                    encoder = new DataBarStackedEncoder();

                    encoder.SetUnitWidth(LengthConverter.ToInches(this.GetUnit(), this.GetBarWidth()));

                    encoder.SetWideRatio(this.GetBarRatio());

                    encoder.SetContent(this.GetCode());

                    if ((((this.GetSymbology() == BarcodeSymbology.GS1DataBarStackedCCA)
                                || (this.GetSymbology() == BarcodeSymbology.GS1DataBar14StackedCCA))
                                || (this.GetSymbology() == BarcodeSymbology.Rss14StackedCCA)))
                    {
                        ((DataBarStackedEncoder)(encoder)).encodingMode = 1;
                    }

                    else if ((((this.GetSymbology() == BarcodeSymbology.GS1DataBarStackedCCB)
                                || (this.GetSymbology() == BarcodeSymbology.GS1DataBar14StackedCCB))
                                || (this.GetSymbology() == BarcodeSymbology.Rss14StackedCCB)))
                    {
                        ((DataBarStackedEncoder)(encoder)).encodingMode = 2;
                    }

                    ((DataBarStackedEncoder)(encoder)).SetAlternate(this.GetGs1Enabled());
                    break;

                // The stacked omnidirectional form, unlike plain stacked, does set bar height.
                case BarcodeSymbology.GS1DataBarStackedOmnidirectional:

                case BarcodeSymbology.GS1DataBar14StackedOmnidirectional:

                case BarcodeSymbology.Rss14StackedOmnidirectional:

                case BarcodeSymbology.GS1DataBarStackedOmnidirectionalCCA:

                case BarcodeSymbology.GS1DataBar14StackedOmnidirectionalCCA:

                case BarcodeSymbology.Rss14StackedOmnidirectionalCCA:

                case BarcodeSymbology.GS1DataBarStackedOmnidirectionalCCB:

                case BarcodeSymbology.GS1DataBar14StackedOmnidirectionalCCB:

                case BarcodeSymbology.Rss14StackedOmnidirectionalCCB:
                    encoder = new DataBarStackedOmniEncoder();

                    encoder.SetBarHeight(LengthConverter.ToInches(this.GetUnit(), this.GetBarHeight()));

                    encoder.SetUnitWidth(LengthConverter.ToInches(this.GetUnit(), this.GetBarWidth()));

                    encoder.SetWideRatio(this.GetBarRatio());

                    encoder.SetContent(this.GetCode());

                    if ((((this.GetSymbology() == BarcodeSymbology.GS1DataBarStackedOmnidirectionalCCA)
                                || (this.GetSymbology() == BarcodeSymbology.GS1DataBar14StackedOmnidirectionalCCA))
                                || (this.GetSymbology() == BarcodeSymbology.Rss14StackedOmnidirectionalCCA)))
                    {
                        ((DataBarStackedOmniEncoder)(encoder)).encodingMode = 1;
                    }

                    else if ((((this.GetSymbology() == BarcodeSymbology.GS1DataBarStackedOmnidirectionalCCB)
                                || (this.GetSymbology() == BarcodeSymbology.GS1DataBar14StackedOmnidirectionalCCB))
                                || (this.GetSymbology() == BarcodeSymbology.Rss14StackedOmnidirectionalCCB)))
                    {
                        ((DataBarStackedOmniEncoder)(encoder)).encodingMode = 2;
                    }

                    ((DataBarStackedOmniEncoder)(encoder)).SetAlternate(this.GetGs1Enabled());
                    break;

                case BarcodeSymbology.GS1DataBarLimited:

                case BarcodeSymbology.RssLimited:

                case BarcodeSymbology.GS1DataBarLimitedCCA:

                case BarcodeSymbology.RssLimitedCCA:

                case BarcodeSymbology.GS1DataBarLimitedCCB:

                case BarcodeSymbology.RssLimitedCCB:
                    encoder = new DataBarLimitedEncoder();

                    encoder.SetBarHeight(LengthConverter.ToInches(this.GetUnit(), this.GetBarHeight()));

                    encoder.SetUnitWidth(LengthConverter.ToInches(this.GetUnit(), this.GetBarWidth()));

                    encoder.SetWideRatio(this.GetBarRatio());

                    encoder.SetContent(this.GetCode());

                    if (((this.GetSymbology() == BarcodeSymbology.GS1DataBarLimitedCCA)
                                || (this.GetSymbology() == BarcodeSymbology.RssLimitedCCA)))
                    {
                        ((DataBarLimitedEncoder)(encoder)).encodingMode = 1;
                    }

                    else if (((this.GetSymbology() == BarcodeSymbology.GS1DataBarLimitedCCB)
                                || (this.GetSymbology() == BarcodeSymbology.RssLimitedCCB)))
                    {
                        ((DataBarLimitedEncoder)(encoder)).encodingMode = 2;
                    }

                    ((DataBarLimitedEncoder)(encoder)).SetAlternate(this.GetGs1Enabled());
                    break;

                case BarcodeSymbology.GS1DataBarExpanded:

                case BarcodeSymbology.RssExpanded:

                case BarcodeSymbology.GS1DataBarExpandedCCA:

                case BarcodeSymbology.RssExpandedCCA:

                case BarcodeSymbology.GS1DataBarExpandedCCB:

                case BarcodeSymbology.RssExpandedCCB:
                    encoder = new DataBarExpandedEncoder();

                    encoder.SetBarHeight(LengthConverter.ToInches(this.GetUnit(), this.GetBarHeight()));

                    encoder.SetUnitWidth(LengthConverter.ToInches(this.GetUnit(), this.GetBarWidth()));

                    encoder.SetWideRatio(this.GetBarRatio());

                    encoder.SetContent(this.GetCode());

                    if (((this.GetSymbology() == BarcodeSymbology.GS1DataBarExpandedCCA)
                                || (this.GetSymbology() == BarcodeSymbology.RssExpandedCCA)))
                    {
                        ((DataBarExpandedEncoder)(encoder)).encodingMode = 1;
                    }

                    else if (((this.GetSymbology() == BarcodeSymbology.GS1DataBarExpandedCCB)
                                || (this.GetSymbology() == BarcodeSymbology.RssExpandedCCB)))
                    {
                        ((DataBarExpandedEncoder)(encoder)).encodingMode = 2;
                    }

                    ((DataBarExpandedEncoder)(encoder)).SetAlternate(this.GetGs1Enabled());
                    break;

                case BarcodeSymbology.GS1DataBarExpandedStacked:

                case BarcodeSymbology.RssExpandedStacked:

                case BarcodeSymbology.GS1DataBarExpandedStackedCCA:

                case BarcodeSymbology.RssExpandedStackedCCA:

                case BarcodeSymbology.GS1DataBarExpandedStackedCCB:

                case BarcodeSymbology.RssExpandedStackedCCB:
                    // Expanded stacked is the only branch that reads dataBarSegmentsPerRow,
                    // already limited by its setter to even values from 2 to 22.
                    encoder = new DataBarExpandedStackedEncoder();

                    encoder.SetBarHeight(LengthConverter.ToInches(this.GetUnit(), this.GetBarHeight()));

                    encoder.SetUnitWidth(LengthConverter.ToInches(this.GetUnit(), this.GetBarWidth()));

                    encoder.SetWideRatio(this.GetBarRatio());

                    encoder.SetContent(this.GetCode());

                    ((DataBarExpandedStackedEncoder)(encoder)).SetSegmentsPerRow(this.GetDataBarSegmentsPerRow());
                    if (((this.GetSymbology() == BarcodeSymbology.GS1DataBarExpandedStackedCCA)
                                || (this.GetSymbology() == BarcodeSymbology.RssExpandedStackedCCA)))
                    {
                        ((DataBarExpandedStackedEncoder)(encoder)).encodingMode = 1;
                    }

                    else if (((this.GetSymbology() == BarcodeSymbology.GS1DataBarExpandedStackedCCB)
                                || (this.GetSymbology() == BarcodeSymbology.RssExpandedStackedCCB)))
                    {
                        ((DataBarExpandedStackedEncoder)(encoder)).encodingMode = 2;
                    }

                    ((DataBarExpandedStackedEncoder)(encoder)).SetAlternate(this.GetGs1Enabled());
                    break;

                // MaxiCode takes its mode in the constructor and ignores bar sizes; Scale is
                // assigned only while maxiCodeUseScale is true.
                case BarcodeSymbology.MaxiCode:

                    encoder = new MaxiCodeEncoder((int)this.maxiCodeMode);

                    encoder.SetContent(this.GetCode());

                    ((MaxiCodeEncoder)(encoder)).SetProcessTilde(this.GetMaxiCodeProcessTilde());

                    ((MaxiCodeEncoder)(encoder)).SetSymbolCount(this.GetMaxiCodeSymbolCount());

                    ((MaxiCodeEncoder)(encoder)).SetSymbolIndex(this.GetMaxiCodeSymbolIndex());

                    if (this.GetMaxiCodeUseScale())
                    {
                        ((MaxiCodeEncoder)(encoder)).Scale = this.maxiCodeScale;
                    }

                    break;

                // MicroQRCode reuses the QR encoding mode, error correction, module size, encoding
                // name and escape flag, with its own version setting.
                case BarcodeSymbology.MicroQRCode:
                    encoder = new MicroQrCodeEncoder();

                    ((MicroQrCodeEncoder)(encoder)).SetEncodingMode(this.GetQrEncodingMode());

                    ((MicroQrCodeEncoder)(encoder)).SetMicroVersion(this.GetMicroQrVersion());

                    ((MicroQrCodeEncoder)(encoder)).SetErrorCorrectionLevel(this.GetQrErrorCorrection());

                    ((MicroQrCodeEncoder)(encoder)).SetModuleSize(LengthConverter.ToInches(this.GetUnit(), this.GetQrModuleSize()));

                    ((MicroQrCodeEncoder)(encoder)).SetEncodingName(this.GetQrEncodingName());

                    ((MicroQrCodeEncoder)(encoder)).SetEscapeEnabled(this.GetQrEscapeEnabled());

                    encoder.SetContent(this.GetCode());
                    break;

                // IATA 2 of 5 uses the same bearer-bar handling as the other linear branches.
                case BarcodeSymbology.IATA2of5:
                    encoder = new QrMatrixRenderer();

                    encoder.SetHasChecksum(this.GetAddChecksum());

                    if (((this.GetBearerBarStyle() != LineStyle.None)
                                && (this.GetBearerBarWidth() > 0)))
                    {
                        this.hasBearerBars = true;
                        encoder.SetBarHeight((LengthConverter.ToInches(this.GetUnit(), this.GetBarHeight()) + LengthConverter.ToInches(this.GetUnit(), (2 * this.GetBearerBarWidth()))));
                    }

                    else
                    {
                        encoder.SetBarHeight(LengthConverter.ToInches(this.GetUnit(), this.GetBarHeight()));
                    }

                    encoder.SetWideRatio(this.GetBarRatio());
                    encoder.SetUnitWidth(LengthConverter.ToInches(this.GetUnit(), this.GetBarWidth()));
                    if (((this.GetBearerBarStyle() == LineStyle.Left)
                                && (this.GetBearerBarWidth() > 0)))
                    {
                        this.secondaryBarWidth = (LengthConverter.ToInches(this.GetUnit(), this.GetQuietZoneWidth()) + LengthConverter.ToInches(this.GetUnit(), this.GetBearerBarWidth()));
                    }

                    encoder.SetContent(this.GetCode());
                    break;

                // GS1DataMatrix copies the Data Matrix settings except the escape flag, and adds
                // the GS1 flag through SetEnabled.
                case BarcodeSymbology.GS1DataMatrix:
                    encoder = new ConditionalCodeWriter();

                    ((ConditionalCodeWriter)(encoder)).SetCompaction(this.GetDataMatrixCompaction());

                    ((ConditionalCodeWriter)(encoder)).SetShape(this.GetDataMatrixSize());

                    ((ConditionalCodeWriter)(encoder)).SetModuleSize(LengthConverter.ToInches(this.GetUnit(), this.GetDataMatrixModuleSize()));

                    ((ConditionalCodeWriter)(encoder)).SetSecondaryIndex(this.GetDataMatrixSecondaryIndex());

                    ((ConditionalCodeWriter)(encoder)).SetPrimaryIndex(this.GetDataMatrixPrimaryIndex());

                    ((ConditionalCodeWriter)(encoder)).SetStructuredAppendInfo(this.GetDataMatrixStructuredAppendInfo());

                    ((ConditionalCodeWriter)(encoder)).SetEncodingName(this.GetDataMatrixEncodingName());

                    ((ConditionalCodeWriter)(encoder)).SetEnabled(this.GetGs1Enabled());
                    ((ConditionalCodeWriter)(encoder)).AllowRectangular = this.GetAllowRectangular();
                    encoder.SetContent(this.GetCode());
                    break;

                // GS1QRCode has no escape flag and no render options, unlike the plain QR branch.
                case BarcodeSymbology.GS1QRCode:

                    encoder = new Gs1QrCodeEncoder();
                    ((Gs1QrCodeEncoder)(encoder)).SetErrorLog(this.GetQrEncodingMode());
                    ((Gs1QrCodeEncoder)(encoder)).SetVersion(this.GetQrVersion());

                    ((Gs1QrCodeEncoder)(encoder)).SetErrorCorrection(this.GetQrErrorCorrection());

                    ((Gs1QrCodeEncoder)(encoder)).SetErrorRate(LengthConverter.ToInches(this.GetUnit(), this.GetQrModuleSize()));

                    ((Gs1QrCodeEncoder)(encoder)).SetEncodingName(this.GetQrEncodingName());

                    ((Gs1QrCodeEncoder)(encoder)).SetGs1Enabled(this.GetGs1Enabled());

                    encoder.SetContent(this.GetCode());
                    break;

                // Isbt128DataMatrix copies every Data Matrix setting and adds isbtIdKind through
                // SetMode.
                case BarcodeSymbology.Isbt128DataMatrix:
                    encoder = new CodeFormatter();

                    ((CodeFormatter)(encoder)).SetCompaction(this.GetDataMatrixCompaction());

                    ((CodeFormatter)(encoder)).SetShape(this.GetDataMatrixSize());

                    ((CodeFormatter)(encoder)).SetModuleSize(LengthConverter.ToInches(this.GetUnit(), this.GetDataMatrixModuleSize()));

                    ((CodeFormatter)(encoder)).SetSecondaryIndex(this.GetDataMatrixSecondaryIndex());

                    ((CodeFormatter)(encoder)).SetPrimaryIndex(this.GetDataMatrixPrimaryIndex());

                    ((CodeFormatter)(encoder)).SetStructuredAppendInfo(this.GetDataMatrixStructuredAppendInfo());

                    ((CodeFormatter)(encoder)).SetEncodingName(this.GetDataMatrixEncodingName());

                    ((CodeFormatter)(encoder)).SetEscapeEnabled(this.GetDataMatrixEscapeEnabled());

                    ((CodeFormatter)(encoder)).SetMode(this.GetIsbtIdKind());
                    ((CodeFormatter)(encoder)).AllowRectangular = this.GetAllowRectangular();
                    encoder.SetContent(this.GetCode());
                    break;

                // DataLogic 2 of 5 has bearer handling but never calls SetHasChecksum.
                case BarcodeSymbology.DataLogic2of5:
                    encoder = new DataLogic2of5Encoder();

                    if (((this.GetBearerBarStyle() != LineStyle.None)
                                && (this.GetBearerBarWidth() > 0)))
                    {
                        this.hasBearerBars = true;
                        encoder.SetBarHeight((LengthConverter.ToInches(this.GetUnit(), this.GetBarHeight()) + LengthConverter.ToInches(this.GetUnit(), (2 * this.GetBearerBarWidth()))));
                    }

                    else
                    {
                        encoder.SetBarHeight(LengthConverter.ToInches(this.GetUnit(), this.GetBarHeight()));
                    }

                    encoder.SetWideRatio(this.GetBarRatio());
                    encoder.SetUnitWidth(LengthConverter.ToInches(this.GetUnit(), this.GetBarWidth()));

                    if (((this.GetBearerBarStyle() == LineStyle.Left)
                                && (this.GetBearerBarWidth() > 0)))
                    {
                        this.secondaryBarWidth = (LengthConverter.ToInches(this.GetUnit(), this.GetQuietZoneWidth()) + LengthConverter.ToInches(this.GetUnit(), this.GetBearerBarWidth()));
                    }

                    encoder.SetContent(this.GetCode());
                    break;

                // GS1AztecCode passes size, ECC percent, module size and encoding name, and
                // carries the GS1 flag through SetPrintEnabled.
                case BarcodeSymbology.GS1AztecCode:
                    encoder = new LabelRenderer();

                    ((LabelRenderer)(encoder)).SetVersion(this.GetAztecSymbolSize());

                    ((LabelRenderer)(encoder)).SetEccPercent(this.GetAztecEccPercent());

                    ((LabelRenderer)(encoder)).SetModuleSize(LengthConverter.ToInches(this.GetUnit(), this.GetAztecModuleSize()));

                    ((LabelRenderer)(encoder)).SetEncodingName(this.GetAztecEncodingName());

                    ((LabelRenderer)(encoder)).SetPrintEnabled(this.GetGs1Enabled());

                    encoder.SetContent(this.GetCode());
                    break;

                case BarcodeSymbology.Plessey:
                    encoder = new PlesseyEncoder();

                    encoder.SetHasChecksum(this.GetAddChecksum());

                    encoder.SetBarHeight(LengthConverter.ToInches(this.GetUnit(), this.GetBarHeight()));

                    encoder.SetWideRatio(this.GetBarRatio());

                    encoder.SetUnitWidth(LengthConverter.ToInches(this.GetUnit(), this.GetBarWidth()));

                    encoder.SetContent(this.GetCode());
                    break;

                // Code49, CodablockF and Plessey below receive only height, ratio, width and
                // content, and Plessey adds the checksum flag.
                case BarcodeSymbology.Code49:
                    encoder = new Pdf417Barcode();

                    encoder.SetBarHeight(LengthConverter.ToInches(this.GetUnit(), this.GetBarHeight()));

                    encoder.SetWideRatio(this.GetBarRatio());

                    encoder.SetUnitWidth(LengthConverter.ToInches(this.GetUnit(), this.GetBarWidth()));

                    encoder.SetContent(this.GetCode());
                    break;

                case BarcodeSymbology.CodablockF:
                    encoder = new CodablockFEncoder();

                    encoder.SetBarHeight(LengthConverter.ToInches(this.GetUnit(), this.GetBarHeight()));

                    encoder.SetWideRatio(this.GetBarRatio());

                    encoder.SetUnitWidth(LengthConverter.ToInches(this.GetUnit(), this.GetBarWidth()));

                    encoder.SetContent(this.GetCode());
                    break;

                // Tlc39 adds the MicroPDF module width and row height, both converted to inches.
                case BarcodeSymbology.Tlc39:
                    encoder = new Tlc39Encoder();

                    ((Tlc39Encoder)(encoder)).SetMicroPdfModuleWidth(LengthConverter.ToInches(this.GetUnit(), this.GetTlcNarrowWidth()));

                    ((Tlc39Encoder)(encoder)).SetMicroPdfRowHeight(LengthConverter.ToInches(this.GetUnit(), this.GetTlcRowHeight()));

                    encoder.SetBarHeight(LengthConverter.ToInches(this.GetUnit(), this.GetBarHeight()));

                    encoder.SetWideRatio(this.GetBarRatio());

                    encoder.SetUnitWidth(LengthConverter.ToInches(this.GetUnit(), this.GetBarWidth()));

                    encoder.SetContent(this.GetCode());
                    break;

                // Leaves the placeholder Code39Encoder created before the switch.
                default:
                    break;
            }

            // These shared calls run for every encoder, including the placeholder from the default
            // case.
            encoder.SetAutoLabel(this.GetDisplayCode());

            encoder.SetShowLabel(this.GetDisplayStartStop());

            encoder.SetShowGuards(this.GetDisplayChecksum());

            encoder.SetAutoTextPosition(this.GetAutoTextPosition());

            encoder.SetTextMargin(LengthConverter.ToInches(this.GetUnit(), this.GetTextMargin()));

            // The encoder's quiet zone comes from barWidthAdjustment, not from quietZoneWidth, and
            // this call runs after the EAN and UPC branches have already set their own quiet zone.
            encoder.SetQuietZone(LengthConverter.ToInches(this.GetUnit(), this.GetBarWidthAdjustment()));

            // Any exception from Encode propagates out of Render, and the three assignments below
            // are skipped.
            encoder.Encode();

            this.SetBounds(encoder.GetRenderContext());

            // renderedText holds the encoder's label, which can differ from both code and text.
            this.renderedText = encoder.GetLabel();

            this.SetParameters(encoder.GetProperties());
        }

        catch (System.Exception ex)
        {
            throw ex;
        }
    }

    /// <summary>
    /// Writes false to result; Render passes enableRendering as the out argument.
    /// </summary>
    internal void ResetRenderingFlag(bool value, out bool result)
    {
        result = false;
    }
    #endregion
}
