using System.Collections;
using System.Globalization;

/// <summary>
/// Encodes a 6, 11 or 12 digit product code into bar patterns and layout bounds, with an optional
/// add-on symbol placed ahead of the main symbol.
/// </summary>
internal sealed class ToneSequence : BarcodeWriter
{
    public ToneSequence()
    {
        this.InitializePatterns();
    }

    internal override void Encode()
    {
        if (this.GetContent() == null || this.GetContent().Length == 0)
        {
            throw new PrinterException(10000);
        }
        // Text after the first '|' is add-on data; any further '|' segments are dropped.
        string[] parts = this.GetContent().Split(new char[] { '|' });
        base.SetContent(parts[0]);
        this.addOnData = parts.Length > 1 ? parts[1] : string.Empty;
        if (EncoderBase.ContainsOnly(this.GetContent(), allowedCharacters))
        {
            // Only lengths 6, 11 and 12 pass; anything else, or any disallowed character, throws
            // 11000.
            if (this.GetContent().Length != 6)
            {
                if (this.GetContent().Length < 11 || this.GetContent().Length > 12)
                {
                    throw new PrinterException(11000);
                }
            }
            // An 11-digit code has its check digit appended later in BuildSequence, so only a
            // 12-digit code is checked here.
            if (this.GetContent().Length == 11)
            {
                this.SetHasChecksum(true);
            }
            else if (this.GetContent().Length != 6 && !this.ValidateCheckDigit(this.GetContent()))
            {
                throw new PrinterException(11000);
            }
        }
        else
        {
            throw new PrinterException(11000);
        }
        if (this.addOnData.Length > 0)
        {
            if (this.GetShowText())
            {
                Gs1Encoder.ParseAiElements(this.addOnData);
            }
            else if (!Gs1Encoder.AllCharactersValid(this.addOnData))
            {
                throw new PrinterException(11001);
            }
        }
        else
        {
            // With no add-on data the mode is forced to 0, so HasAddOn reports false and
            // BuildSequence stops before the add-on step.
            this.Mode = 0;
        }
        base.Encode();
        this.BuildSequence();
    }

    public override bool GetGS1CompliantFormat()
    {
        return this.Mode > 0;
    }

    /// <summary>
    /// Throws for any length other than 12; compares the digit computed from the first 11
    /// characters with the twelfth.
    /// </summary>
    public bool ValidateCheckDigit(string code)
    {
        if (code.Length != 12)
        {
            throw new PrinterException(11000);
        }
        return char.Parse(BarcodeWriter.ComputeCheckDigit(code.Substring(0, 11)).ToString(CultureInfo.InvariantCulture)) == code[11];
    }

    protected void BuildSequence()
    {
        // In extended mode the bars of some digits grow or shrink by one thirteenth of the module
        // width; for a module width of 0.26 that is 0.02. The growth is EncoderBase's, which
        // BarcodeWriter's add-on quiet zone hides under the same name.
        double shift = this.GetUnitWidth() / 13.0;
        double baseline = ((EncoderBase)this).GetQuietZone();
        // After this step the code is 12 characters long, which the twelve-step loop below relies
        // on.
        if (this.GetContent().Length == 11)
        {
            this.SetContent(this.GetContent() + BarcodeWriter.ComputeCheckDigit(this.GetContent()).ToString(CultureInfo.InvariantCulture));
        }
        else if (this.GetContent().Length == 6)
        {
            this.SetContent(PhoneFormat.BuildFullCode(this.GetContent()));
        }
        if (this.GetEnableGuardBars())
        {
            this.SetUseFullHeight(true);
            this.AddPattern(StringTable.Get(1869676172), StringTable.Get(1869676369));
        }
        else
        {
            this.AddPattern(StringTable.Get(1869676172), StringTable.Get(1869676369));
        }
        string pattern = string.Empty;
        for (int i = 0; i < 12; i++)
        {
            // Positions 0 to 5 use the left patterns and 6 to 11 the right ones, and the shift
            // direction is mirrored between the halves.
            if (i <= 5)
            {
                if (BarcodeWriter.IsFirstGroupChar(this.GetContent()[i]) && this.GetExtended())
                {
                    ((EncoderBase)this).SetQuietZone(baseline - shift);
                }
                else if (BarcodeWriter.IsSecondGroupChar(this.GetContent()[i]) && this.GetExtended())
                {
                    ((EncoderBase)this).SetQuietZone(baseline + shift);
                }
                pattern = (string)this.leftPatterns[this.GetContent()[i]];
                this.AddPattern(pattern, StringTable.Get(1869676166));
                // With long guards, guard drawing stays on through the first digit and its end
                // position is recorded as the right bound.
                if (i == 0 && this.GetEnableGuardBars())
                {
                    this.SetUseFullHeight(false);
                    this.GetRenderContext().SetRight(this.GetCursorX());
                }
            }
            else
            {
                if (BarcodeWriter.IsFirstGroupChar(this.GetContent()[i]) && this.GetExtended())
                {
                    ((EncoderBase)this).SetQuietZone(baseline + shift);
                }
                else if (BarcodeWriter.IsSecondGroupChar(this.GetContent()[i]) && this.GetExtended())
                {
                    ((EncoderBase)this).SetQuietZone(baseline - shift);
                }
                pattern = (string)this.rightPatterns[this.GetContent()[i]];
                if (i == 11 && this.GetEnableGuardBars())
                {
                    this.GetRenderContext().SetOffsetY(this.GetCursorX());
                    this.SetUseFullHeight(true);
                }
                this.AddPattern(pattern, StringTable.Get(1869676396));
            }
            // The offset is restored after every digit so a shift never carries over to the next
            // one.
            ((EncoderBase)this).SetQuietZone(baseline);
            // The centre pattern follows the sixth digit; with long guards its start and end
            // positions are recorded as bounds.
            if (i == 5)
            {
                if (this.GetEnableGuardBars())
                {
                    this.GetRenderContext().SetBottom(this.GetCursorX());
                    this.SetUseFullHeight(true);
                    this.AddPattern(StringTable.Get(1869676153), StringTable.Get(1869676141));
                    this.SetUseFullHeight(false);
                    this.GetRenderContext().SetOffsetX(this.GetCursorX());
                }
                else
                {
                    this.AddPattern(StringTable.Get(1869676153), StringTable.Get(1869676141));
                }
            }
        }
        if (this.GetEnableGuardBars())
        {
            this.AddPattern(StringTable.Get(1869676172), StringTable.Get(1869676369));
            this.SetUseFullHeight(false);
        }
        else
        {
            this.AddPattern(StringTable.Get(1869676172), StringTable.Get(1869676369));
        }
        // The scale bound stores the end position of the main symbol, used below to place it after
        // the add-on.
        this.GetRenderContext().SetScale(this.GetCursorX());
        if (this.GetKind() != 0)
        {
            this.Encode(this.GetCaption());
        }
        if (this.GetAutoLabel())
        {
            if (this.GetShowGuards() && this.GetHasChecksum())
            {
                this.SetLabel(this.GetTag() != null ? this.GetContent() + this.GetTag().ToString() : this.GetContent());
            }
            else
            {
                this.SetLabel(this.GetContent());
            }
        }
        if (this.Mode <= 0)
        {
            return;
        }
        EncoderBase addOn = null;
        // Mode 1 tries the first add-on encoder; if it fails for any reason the second encoder is
        // used instead.
        if (this.Mode == 1)
        {
            try
            {
                addOn = new PatternGenerator();
                ((PatternGenerator)addOn).channels = 4;
                addOn.SetContent(this.addOnData);
                addOn.SetUnitWidth(this.GetUnitWidth());
                addOn.SetBarHeight(this.GetBarHeight());
                addOn.Encode();
                if (addOn.GetProperties().Count > 0)
                {
                    foreach (object key in addOn.GetProperties().Keys)
                    {
                        // Adding a key already present in the text items throws.
                        this.GetProperties().Add(key, addOn.GetProperties()[key]);
                    }
                }
            }
            catch
            {
                this.Mode = 2;
            }
        }
        if (this.Mode == 2)
        {
            addOn = new SecondaryEncoder();
            ((SecondaryEncoder)addOn).channels = 4;
            addOn.SetContent(this.addOnData);
            addOn.SetUnitWidth(this.GetUnitWidth());
            addOn.SetBarHeight(this.GetBarHeight());
            addOn.Encode();
            if (addOn.GetProperties().Count > 0)
            {
                foreach (object key2 in addOn.GetProperties().Keys)
                {
                    this.GetProperties().Add(key2, addOn.GetProperties()[key2]);
                }
            }
        }
        // When the add-on produced no items, the main symbol keeps its original positions.
        if (addOn.GetRenderContext().GetItems().Count <= 0)
        {
            return;
        }
        BoundsCollector mainItems = new BoundsCollector();
        mainItems.GetItems().AddRange(this.GetRenderContext().GetItems());
        this.GetRenderContext().GetItems().Clear();
        Complex origin = addOn.GetRenderContext().GetCombinedBounds();
        // Left is the add-on's combined real extent minus the main symbol's width and one module
        // width; the main items and all recorded bounds are then shifted by it.
        double left = origin.GetReal() - this.GetRenderContext().GetScale() - this.GetUnitWidth();
        double top = origin.GetImaginary();
        this.GetRenderContext().GetItems().AddRange(addOn.GetRenderContext().GetItems());
        // Six module rectangles, each one module wide and two high, are stacked in three rows
        // between the add-on and the main symbol; top grows by two module widths per row.
        this.GetRenderContext().GetItems().Add(new ModuleRect(left, top, this.GetUnitWidth(), 2.0 * this.GetUnitWidth(), true));
        this.GetRenderContext().GetItems().Add(new ModuleRect(origin.GetReal() - this.GetUnitWidth() * 2.0, top, this.GetUnitWidth(), 2.0 * this.GetUnitWidth(), true));
        top += this.GetUnitWidth() * 2.0;
        this.GetRenderContext().GetItems().Add(new ModuleRect(left - this.GetUnitWidth(), top, this.GetUnitWidth(), 2.0 * this.GetUnitWidth(), true));
        this.GetRenderContext().GetItems().Add(new ModuleRect(origin.GetReal() - this.GetUnitWidth(), top, this.GetUnitWidth(), 2.0 * this.GetUnitWidth(), true));
        top += this.GetUnitWidth() * 2.0;
        this.GetRenderContext().GetItems().Add(new ModuleRect(left, top, this.GetUnitWidth(), 2.0 * this.GetUnitWidth(), true));
        this.GetRenderContext().GetItems().Add(new ModuleRect(origin.GetReal() - this.GetUnitWidth() * 2.0, top, this.GetUnitWidth(), 2.0 * this.GetUnitWidth(), true));
        top += this.GetUnitWidth() * 2.0;
        for (int j = 0; j < mainItems.GetItems().Count; j++)
        {
            ModuleRect rect = mainItems.GetItems()[j];
            rect.SetX(rect.GetX() + left);
            // Main items also move down by the total height of the three rows.
            rect.SetY(rect.GetY() + top);
            mainItems.GetItems()[j] = rect;
        }
        this.GetRenderContext().GetItems().AddRange(mainItems.GetItems());
        BoundsCollector bounds = this.GetRenderContext();
        bounds.SetOffsetX(bounds.GetOffsetX() + left);
        bounds = this.GetRenderContext();
        // Every recorded position is shifted by the same left offset, so the bounds stay
        // consistent with the moved items.
        bounds.SetBottom(bounds.GetBottom() + left);
        bounds = this.GetRenderContext();
        bounds.SetRight(bounds.GetRight() + left);
        bounds = this.GetRenderContext();
        bounds.SetScale(bounds.GetScale() + left);
        bounds = this.GetRenderContext();
        bounds.SetOffsetY(bounds.GetOffsetY() + left);
        bounds = this.GetRenderContext();
        bounds.SetTop(bounds.GetTop() + left);
        bounds = this.GetRenderContext();
        bounds.SetLeft(bounds.GetLeft() + left);
    }

    private void InitializePatterns()
    {
        this.leftPatterns = new Hashtable();
        this.leftPatterns.Add('0', StringTable.Get(1869674985));
        this.leftPatterns.Add('1', StringTable.Get(1869674972));
        this.leftPatterns.Add('2', StringTable.Get(1869674967));
        this.leftPatterns.Add('3', StringTable.Get(1869674954));
        this.leftPatterns.Add('4', StringTable.Get(1869674941));
        this.leftPatterns.Add('5', StringTable.Get(1869674928));
        this.leftPatterns.Add('6', StringTable.Get(1869674923));
        this.leftPatterns.Add('7', StringTable.Get(1869674910));
        this.leftPatterns.Add('8', StringTable.Get(1869674897));
        this.leftPatterns.Add('9', StringTable.Get(1869674884));
        this.rightPatterns = new Hashtable();
        this.rightPatterns.Add('0', StringTable.Get(1869674985));
        this.rightPatterns.Add('1', StringTable.Get(1869674972));
        this.rightPatterns.Add('2', StringTable.Get(1869674967));
        this.rightPatterns.Add('3', StringTable.Get(1869674954));
        this.rightPatterns.Add('4', StringTable.Get(1869674941));
        this.rightPatterns.Add('5', StringTable.Get(1869674928));
        this.rightPatterns.Add('6', StringTable.Get(1869674923));
        this.rightPatterns.Add('7', StringTable.Get(1869674910));
        this.rightPatterns.Add('8', StringTable.Get(1869674897));
        this.rightPatterns.Add('9', StringTable.Get(1869674884));
    }

    private static string allowedCharacters = StringTable.Get(1869676189);

    private Hashtable leftPatterns;

    private Hashtable rightPatterns;

    /// <summary>
    /// 0 means no add-on; 1 and 2 choose which add-on encoder is used.
    /// </summary>
    internal short Mode;

    private string addOnData = string.Empty;
}
