/// <summary>
/// Validates a 12- or 13-digit value, with an optional supplement after a '|', and lays it out as
/// bar patterns from three digit tables. Encode splits and checks the input. EncodeBars then
/// appends a missing check digit and draws a start guard, six left digits whose odd or even table
/// comes from a parity row picked by the first digit, a centre guard, six right digits and an end
/// guard. It records the cursor x at each boundary in the render context. When encodingMode is
/// above zero, a separate encoder draws the supplement and the main bars are offset to follow it.
/// </summary>
internal sealed class PostalBarcode : BarcodeWriter
{
    /// <summary>
    /// Ten parity rows, indexed by the first digit. Characters 0 to 4 of a row choose the tables
    /// for content positions 2 to 6, and 'B' selects leftEvenPatterns.
    /// </summary>
    private string[] parityPatterns;
    private System.Collections.Hashtable leftOddPatterns;
    private System.Collections.Hashtable leftEvenPatterns;
    private System.Collections.Hashtable rightPatterns;
    /// <summary>
    /// 0 skips the add-on. 1 tries PatternGenerator and falls back to 2, SecondaryEncoder, if that
    /// throws. Encode only ever sets this to 0, so any other value comes from outside.
    /// </summary>
    internal short encodingMode;
    /// <summary>
    /// Holds the text after the first '|'; any segments after a second '|' are dropped.
    /// </summary>
    private string supplement = string.Empty;
    
    public PostalBarcode()
    {
        InitializeTables();
    }
    
    internal override void Encode()
    {
        if (GetContent() == null || GetContent().Length == 0)
        {
            throw new PrinterException(10000);
        }
        
        string[] parts = GetContent().Split(new char[]{'|'});
        base.SetContent(parts[0]);
        supplement = parts.Length > 1 ? parts[1] : string.Empty;
        
        // The content must match contentPattern and be 12 or 13 characters long, or error 11000 is
        // raised.
        if (EncoderBase.MatchesPattern(GetContent(), contentPattern))
        {
            if (GetContent().Length < 12 || GetContent().Length > 13)
            {
                throw new PrinterException(11000);
            }
            
            // A 12-character value is accepted and marked as having a checksum, and EncodeBars
            // appends the computed digit later. A 13-character value must already end in the
            // correct digit.
            if (GetContent().Length == 12)
            {
                SetHasChecksum(true);
            }
            else if (!VerifyCheckDigit(GetContent()))
            {
                throw new PrinterException(11000);
            }
        }
        else
        {
            throw new PrinterException(11000);
        }
        
        // If text is shown, the supplement is parsed with Gs1Encoder.ParseAiElements. Otherwise
        // every character must pass AllCharactersValid, or error 11001 is raised.
        if (supplement.Length > 0)
        {
            if (GetShowText())
            {
                Gs1Encoder.ParseAiElements(supplement);
            }
            else if (!Gs1Encoder.AllCharactersValid(supplement))
            {
                throw new PrinterException(11001);
            }
        }
        else
        {
            encodingMode = 0;
        }
        
        base.Encode();
        EncodeBars();
    }
    
    /// <summary>
    /// Recomputes the check digit from the first 12 characters and compares it with the 13th. Any
    /// other length throws 11000 instead of returning false.
    /// </summary>
    public bool VerifyCheckDigit(string value)
    {
        if (value.Length == 13)
        {
            // Char.Parse needs a one-character string, so the computed digit must be 0 to 9.
            return System.Char.Parse(BarcodeWriter.ComputeCheckDigit(value.Substring(0, 12)).ToString(System.Globalization.CultureInfo.InvariantCulture)) == value[12];
        }
        
        throw new PrinterException(11000);
    }
    
    protected void EncodeBars()
    {
        if (GetContent().Length == 12)
        {
            SetContent(GetContent() + BarcodeWriter.ComputeCheckDigit(GetContent()).ToString(System.Globalization.CultureInfo.InvariantCulture));
        }
        
        // step is how far extended output shifts the quiet zone for one digit. For example, a unit
        // width of 26 gives a step of 2, so a quiet zone of 10 becomes 8 or 12 for that digit.
        double step = GetUnitWidth() / 13;
        double quietZone = GetQuietZone();
        
        if (GetEnableGuardBars())
        {
            SetUseFullHeight(true);
            AddPattern(StringTable.bad(1869676172), StringTable.bad(1869676369));
            SetUseFullHeight(false);
        }
        else
        {
            AddPattern(StringTable.bad(1869676172), StringTable.bad(1869676369));
        }
        
        // The cursor x after the start guard is stored as Right. Later boundaries go to Bottom,
        // OffsetX, OffsetY and Scale, in that order along the symbol.
        GetRenderContext().SetRight(GetCursorX());
        char firstDigit = GetContent()[0];
        // The first digit draws no bars; it only picks the parity row.
        string parityRow = parityPatterns[int.Parse(firstDigit.ToString(System.Globalization.CultureInfo.InvariantCulture), System.Globalization.CultureInfo.InvariantCulture)];
        string parity = parityRow;
        
        // The second digit always uses the odd table. In extended mode the quiet zone drops for
        // first-group characters and rises for second-group ones.
        if (BarcodeWriter.IsFirstGroupChar(GetContent()[1]) && GetExtended())
        {
            SetQuietZone(quietZone - step);
        }
        else if (BarcodeWriter.IsSecondGroupChar(GetContent()[1]) && GetExtended())
        {
            SetQuietZone(quietZone + step);
        }
        
        string pattern;
        pattern = (string)leftOddPatterns[GetContent()[1]];
        AddPattern(pattern, StringTable.bad(1869676166));
        SetQuietZone(quietZone);
        int position;
        
        // Positions 2 to 6 complete the six left digits. Positions 7 to 11, plus 12 after the
        // loop, make the six right digits.
        for (position = 2; position < 12; position++)
        {
            if (position <= 6)
            {
                // Even-table digits and right-hand digits shift the quiet zone the opposite way to
                // odd-table digits.
                if (parity[position - 2] == 'B')
                {
                    if (BarcodeWriter.IsFirstGroupChar(GetContent()[position]) && GetExtended())
                    {
                        SetQuietZone(quietZone + step);
                    }
                    else if (BarcodeWriter.IsSecondGroupChar(GetContent()[position]) && GetExtended())
                    {
                        SetQuietZone(quietZone - step);
                    }
                    
                    pattern = (string)leftEvenPatterns[GetContent()[position]];
                }
                else
                {
                    if (BarcodeWriter.IsFirstGroupChar(GetContent()[position]) && GetExtended())
                    {
                        SetQuietZone(quietZone - step);
                    }
                    else if (BarcodeWriter.IsSecondGroupChar(GetContent()[position]) && GetExtended())
                    {
                        SetQuietZone(quietZone + step);
                    }
                    
                    pattern = (string)leftOddPatterns[GetContent()[position]];
                }
                
                AddPattern(pattern, StringTable.bad(1869676166));
            }
            else
            {
                if (BarcodeWriter.IsFirstGroupChar(GetContent()[position]) && GetExtended())
                {
                    SetQuietZone(quietZone + step);
                }
                else if (BarcodeWriter.IsSecondGroupChar(GetContent()[position]) && GetExtended())
                {
                    SetQuietZone(quietZone - step);
                }
                
                pattern = (string)rightPatterns[GetContent()[position]];
                AddPattern(pattern, StringTable.bad(1869676396));
            }
            
            // Restores the base quiet zone so each shift affects one digit only.
            SetQuietZone(quietZone);
            
            // After the sixth left digit, the centre guard is drawn between the boundaries stored
            // as Bottom and OffsetX.
            if (position == 6)
            {
                GetRenderContext().SetBottom(GetCursorX());
                
                if (GetEnableGuardBars())
                {
                    SetUseFullHeight(true);
                    AddPattern(StringTable.bad(1869676153), StringTable.bad(1869676141));
                    SetUseFullHeight(false);
                }
                else
                {
                    AddPattern(StringTable.bad(1869676153), StringTable.bad(1869676141));
                }
                
                GetRenderContext().SetOffsetX(GetCursorX());
            }
        }
        
        if (BarcodeWriter.IsFirstGroupChar(GetContent()[12]) && GetExtended())
        {
            SetQuietZone(quietZone + step);
        }
        else if (BarcodeWriter.IsSecondGroupChar(GetContent()[12]) && GetExtended())
        {
            SetQuietZone(quietZone - step);
        }
        
        // The check digit at position 12 closes the right half, and its end is stored as OffsetY
        // before the end guard.
        pattern = (string)rightPatterns[GetContent()[12]];
        AddPattern(pattern, StringTable.bad(1869676396));
        SetQuietZone(quietZone);
        GetRenderContext().SetOffsetY(GetCursorX());
        
        if (GetEnableGuardBars())
        {
            SetUseFullHeight(true);
            AddPattern(StringTable.bad(1869676172), StringTable.bad(1869676369));
            SetUseFullHeight(false);
        }
        else
        {
            AddPattern(StringTable.bad(1869676172), StringTable.bad(1869676369));
        }
        
        // Scale keeps the cursor x after the end guard, and the add-on layout below subtracts it.
        GetRenderContext().SetScale(GetCursorX());
        
        if (GetKind() != 0)
        {
            Encode(GetCaption());
        }
        
        if (GetAutoLabel())
        {
            // The tag is appended only when a checksum was set, guards are shown and a tag exists.
            SetLabel(GetHasChecksum() && GetShowGuards() ? (GetTag() != null ? GetContent() + GetTag().ToString() : GetContent()) : GetContent());
        }
        
        if (encodingMode > 0)
        {
            EncoderBase addOn = null;
            
            if (encodingMode == 1)
            {
                // Any exception from PatternGenerator switches to mode 2. This includes a
                // duplicate key in the Hashtable.Add property merge.
                try
                {
                    addOn = new PatternGenerator();
                    ((PatternGenerator)addOn).channels = 4;
                    addOn.SetContent(supplement);
                    addOn.SetUnitWidth(GetUnitWidth());
                    addOn.SetWideRatio(GetWideRatio());
                    addOn.Encode();
                    
                    if (addOn.GetProperties().Count > 0)
                    {
                        foreach (object key in addOn.GetProperties().Keys)
                        {
                            GetProperties().Add(key, addOn.GetProperties()[key]);
                        }
                    }
                }
                catch
                {
                    encodingMode = 2;
                }
            }
            
            if (encodingMode == 2)
            {
                addOn = new SecondaryEncoder();
                ((SecondaryEncoder)addOn).mode = 4;
                addOn.SetContent(supplement);
                addOn.SetUnitWidth(GetUnitWidth());
                addOn.SetWideRatio(GetWideRatio());
                addOn.Encode();
                
                if (addOn.GetProperties().Count > 0)
                {
                    foreach (object key in addOn.GetProperties().Keys)
                    {
                        // Hashtable.Add throws on a key that is already present, so a clash here
                        // escapes Encode.
                        GetProperties().Add(key, addOn.GetProperties()[key]);
                    }
                }
            }
            
            // The layout is rebuilt only when the add-on produced bars. The main items are set
            // aside and the add-on bars go in first. Six marker rectangles follow, one unit wide
            // and two high, in three rows. On one side the rows sit at shiftX, shiftX minus a
            // unit, then shiftX; on the other at the bounds' real part minus two units, minus one,
            // then minus two.
            if (addOn.GetRenderContext().GetItems().Count > 0)
            {
                BoundsCollector mainBars = new BoundsCollector();
                mainBars.GetItems().AddRange(GetRenderContext().GetItems());
                GetRenderContext().GetItems().Clear();
                Complex bounds = addOn.GetRenderContext().GetCombinedBounds();
                double shiftX, top;
                // shiftX is the add-on bounds' real part minus Scale and one unit width. For
                // example, 120, 95 and 1 give 24. top starts at the imaginary part and ends six
                // unit widths further on, after the marker rows.
                shiftX = bounds.GetReal() - GetRenderContext().GetScale() - GetUnitWidth();
                top = bounds.GetImaginary();
                ModuleRect rect;
                GetRenderContext().GetItems().AddRange(addOn.GetRenderContext().GetItems());
                GetRenderContext().GetItems().Add(new ModuleRect(shiftX, top, GetUnitWidth(), 2 * GetUnitWidth(), true));
                GetRenderContext().GetItems().Add(new ModuleRect(bounds.GetReal() - GetUnitWidth() * 2, top, GetUnitWidth(), 2 * GetUnitWidth(), true));
                top += GetUnitWidth() * 2;
                GetRenderContext().GetItems().Add(new ModuleRect(shiftX - GetUnitWidth(), top, GetUnitWidth(), 2 * GetUnitWidth(), true));
                GetRenderContext().GetItems().Add(new ModuleRect(bounds.GetReal() - GetUnitWidth(), top, GetUnitWidth(), 2 * GetUnitWidth(), true));
                top += GetUnitWidth() * 2;
                GetRenderContext().GetItems().Add(new ModuleRect(shiftX, top, GetUnitWidth(), 2 * GetUnitWidth(), true));
                GetRenderContext().GetItems().Add(new ModuleRect(bounds.GetReal() - GetUnitWidth() * 2, top, GetUnitWidth(), 2 * GetUnitWidth(), true));
                top += GetUnitWidth() * 2;
                int index;
                
                // Each saved main bar moves by shiftX in x and by the final top in y before it is
                // added back.
                for (index = 0; index < mainBars.GetItems().Count; index++)
                {
                    rect = mainBars.GetItems()[index];
                    rect.SetX(rect.GetX() + shiftX);
                    rect.SetY(rect.GetY() + top);
                    mainBars.GetItems()[index] = rect;
                }
                
                GetRenderContext().GetItems().AddRange(mainBars.GetItems());
                BoundsCollector offsetXContext = GetRenderContext();
                // Every stored boundary, Top and Left included, moves by the same shiftX.
                offsetXContext.SetOffsetX(offsetXContext.GetOffsetX() + shiftX);
                BoundsCollector bottomContext = GetRenderContext();
                bottomContext.SetBottom(bottomContext.GetBottom() + shiftX);
                BoundsCollector rightContext = GetRenderContext();
                rightContext.SetRight(rightContext.GetRight() + shiftX);
                BoundsCollector scaleContext = GetRenderContext();
                scaleContext.SetScale(scaleContext.GetScale() + shiftX);
                BoundsCollector offsetYContext = GetRenderContext();
                offsetYContext.SetOffsetY(offsetYContext.GetOffsetY() + shiftX);
                BoundsCollector topContext = GetRenderContext();
                topContext.SetTop(topContext.GetTop() + shiftX);
                BoundsCollector leftContext = GetRenderContext();
                leftContext.SetLeft(leftContext.GetLeft() + shiftX);
            }
        }
    }

    /// <summary>
    /// Lookups use char keys '0' to '9'. A Hashtable returns null for any other key, so a non-digit
    /// gives a null pattern. rightPatterns uses the same entries as leftOddPatterns.
    /// </summary>
    private void InitializeTables()
    {
        parityPatterns = new string[]
        {
            StringTable.bad(1869676129), StringTable.bad(1869676117), StringTable.bad(1869676105), StringTable.bad(1869676093), StringTable.bad(1869676081),
            StringTable.bad(1869676069), StringTable.bad(1869676057), StringTable.bad(1869676045), StringTable.bad(1869676033), StringTable.bad(1869674997)
        };
        leftOddPatterns = new System.Collections.Hashtable();
        leftOddPatterns.Add('0', StringTable.bad(1869674985));
        leftOddPatterns.Add('1', StringTable.bad(1869674972));
        leftOddPatterns.Add('2', StringTable.bad(1869674967));
        leftOddPatterns.Add('3', StringTable.bad(1869674954));
        leftOddPatterns.Add('4', StringTable.bad(1869674941));
        leftOddPatterns.Add('5', StringTable.bad(1869674928));
        leftOddPatterns.Add('6', StringTable.bad(1869674923));
        leftOddPatterns.Add('7', StringTable.bad(1869674910));
        leftOddPatterns.Add('8', StringTable.bad(1869674897));
        leftOddPatterns.Add('9', StringTable.bad(1869674884));
        leftEvenPatterns = new System.Collections.Hashtable();
        leftEvenPatterns.Add('0', StringTable.bad(1869674879));
        leftEvenPatterns.Add('1', StringTable.bad(1869674866));
        leftEvenPatterns.Add('2', StringTable.bad(1869674853));
        leftEvenPatterns.Add('3', StringTable.bad(1869674840));
        leftEvenPatterns.Add('4', StringTable.bad(1869674835));
        leftEvenPatterns.Add('5', StringTable.bad(1869674822));
        leftEvenPatterns.Add('6', StringTable.bad(1869674809));
        leftEvenPatterns.Add('7', StringTable.bad(1869674796));
        leftEvenPatterns.Add('8', StringTable.bad(1869674791));
        leftEvenPatterns.Add('9', StringTable.bad(1869674778));
        rightPatterns = new System.Collections.Hashtable();
        rightPatterns.Add('0', StringTable.bad(1869674985));
        rightPatterns.Add('1', StringTable.bad(1869674972));
        rightPatterns.Add('2', StringTable.bad(1869674967));
        rightPatterns.Add('3', StringTable.bad(1869674954));
        rightPatterns.Add('4', StringTable.bad(1869674941));
        rightPatterns.Add('5', StringTable.bad(1869674928));
        rightPatterns.Add('6', StringTable.bad(1869674923));
        rightPatterns.Add('7', StringTable.bad(1869674910));
        rightPatterns.Add('8', StringTable.bad(1869674897));
        rightPatterns.Add('9', StringTable.bad(1869674884));
    }
    
    public override bool GetGS1CompliantFormat()
    {
        return encodingMode > 0;
    }

    private static string contentPattern = StringTable.bad(1869676189);
}
