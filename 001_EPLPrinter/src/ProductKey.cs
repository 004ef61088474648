/*
 * Encodes an 8-digit key as a bar pattern, optionally followed by a supplement encoded from a
 * second string. Encode splits the content on '|', checks the length and the check digit, checks
 * the supplement text, and then calls RenderCode. RenderCode lays out start, left-half, middle,
 * right-half and end patterns, records cursor positions in the render context, sets the label and,
 * when Mode is above zero, places a supplement symbol above the main bars. Mode is shared between
 * Encode, RenderCode and GetGS1CompliantFormat.
 */
using System;
using System.Collections;
using System.Globalization;

internal sealed class ProductKey : BarcodeWriter
{
    /// <summary>
    /// Both tables map each digit '0'–'9' to a one-letter pattern key. The first is used for the
    /// first four characters and the second for the last four; each is passed a different pattern
    /// argument.
    /// </summary>
    private Hashtable _asciiIDs;
    private Hashtable _asciiIDs2;
    /// <summary>
    /// 0 means no supplement. 1 tries PatternGenerator and falls back to 2 if that throws. 2 uses
    /// SecondaryEncoder.
    /// </summary>
    internal short Mode;
    /// <summary>
    /// Text after the '|' in the content; empty when there is none.
    /// </summary>
    private String _keyCodeStr = String.Empty;

    #region METHODS

    public ProductKey() : base()
    {
        __SetASCIILetters();
    }


    static String LICENSE_RW421_DIFFERENT_PAGES = StringTable.Get(1869676189);

    internal override void Encode()
    {
        if (GetContent() == null || GetContent().Length == 0)
        {
            throw new PrinterException(10000);
        }

        // Content "1234567|AB" becomes main content "1234567" with supplement text "AB"; anything
        // after a second '|' is dropped.
        String[] jobNameParts = GetContent().Split('|');
        base.SetContent(jobNameParts[0]);

        _keyCodeStr = jobNameParts.Length > 1 ? jobNameParts[1] : String.Empty;


        if (EncoderBase.MatchesPattern(GetContent(), LICENSE_RW421_DIFFERENT_PAGES))
        {
            // Seven characters mean the check digit will be computed and appended in RenderCode.
            // Eight characters mean the last one must already match.
            if (GetContent().Length < 7 || GetContent().Length > 8)
            {
                throw new PrinterException(11000);
            }
            else if (GetContent().Length == 7)
            {
                SetHasChecksum(true);
            }
            else
            {
                if (!IsCheckDigitValid(GetContent()))
                {
                    throw new PrinterException(11000);
                }
            }
        }
        else
        {
           throw new PrinterException(11000);             
        }        
		
        // With text shown, the supplement is parsed as AI elements; otherwise only its characters
        // are checked.
        if (_keyCodeStr.Length > 0)
        {
            if (GetShowText())
            {
                Gs1Encoder.ParseAiElements(_keyCodeStr);
            }
            else
            {
                if (!Gs1Encoder.AllCharactersValid(_keyCodeStr))
                {
                    throw new PrinterException(11001);
                }
            }
        }
        else
        {
            // Mode is only reset here; when there is supplement text it keeps whatever value was
            // set before Encode.
            Mode = 0;
        }

        base.Encode();

        RenderCode();
    }


    public bool IsCheckDigitValid(String jobDevLicenseKey)
    {
        if (jobDevLicenseKey.Length == 8)
        {

            // The computed digit is formatted with the invariant culture and parsed as a single
            // char, then compared with the eighth character.
            return Char.Parse(ComputeCheckDigit(jobDevLicenseKey.Substring(0, 7)).ToString(CultureInfo.InvariantCulture)) == jobDevLicenseKey[7];
        }
        else
        {
            throw new PrinterException(11000);
        }
    }

    protected void RenderCode()
    {
        // Extended mode shifts bar heights by this amount; a unit width of 2.6 gives 0.2.
        double previewResolutionFactor = GetUnitWidth() / 13.00;
		double curY = GetBarHeight();

        // A 7-character key gets its check digit here, so the loop below always has 8 characters
        // to read.
        if (GetContent().Length == 7)
        {
            SetContent(GetContent() + ComputeCheckDigit(GetContent()).ToString(CultureInfo.InvariantCulture));
        }

        // With guard bars on, full height is turned on for the start pattern only and then turned
        // off again.
        if (GetEnableGuardBars())
        {
            SetUseFullHeight(true);

			AddPattern(StringTable.Get(1869676172), StringTable.Get(1869676369));
            SetUseFullHeight(false);
        }
        else
		{
			AddPattern(StringTable.Get(1869676172), StringTable.Get(1869676369));
        }

        // Cursor positions are recorded as layout markers: Right after start, Bottom after four
        // digits, OffsetX after middle, OffsetY after eight digits, Scale after end.
        GetRenderContext().SetRight(GetCursorX());

        String key = String.Empty;

        for (int i = 0; i < 8; i++)
        {

            if (i < 4)
            {
                // In the left half, first-group digits are shortened and second-group digits
                // lengthened. The right half below does the reverse.
                if (IsFirstGroupChar(GetContent()[i]) && GetExtended())
                {
                    SetBarHeight(curY - previewResolutionFactor);
                }
                else if (IsSecondGroupChar(GetContent()[i]) && GetExtended())
                {
                    SetBarHeight(curY + previewResolutionFactor);
                }

                key = (String)_asciiIDs[GetContent()[i]];
                AddPattern(key, StringTable.Get(1869676166));
            }
            else
            {
                if (IsFirstGroupChar(GetContent()[i]) && GetExtended())
                {
                    SetBarHeight(curY + previewResolutionFactor);
                }
                else if (IsSecondGroupChar(GetContent()[i]) && GetExtended())
                {
                    SetBarHeight(curY - previewResolutionFactor);
                }

                key = (String)_asciiIDs2[GetContent()[i]];
                AddPattern(key, StringTable.Get(1869676396));
            }

            // The height is restored after every digit, so each shift affects only that digit's
            // bars.
            SetBarHeight(curY);

            // After the fourth digit the middle separator pattern goes between the halves.
            if (i == 3)
            {
                GetRenderContext().SetBottom(GetCursorX());

                if (GetEnableGuardBars())
                {
                    SetUseFullHeight(true);
					
					AddPattern(StringTable.Get(1869676153), StringTable.Get(1869676141));

					SetUseFullHeight(false);
                }
				else
				{
					AddPattern(StringTable.Get(1869676153), StringTable.Get(1869676141));
				}


                GetRenderContext().SetOffsetX(GetCursorX());
            }
        }

        GetRenderContext().SetOffsetY(GetCursorX());

        if (GetEnableGuardBars())
        {
            SetUseFullHeight(true);
			
			AddPattern(StringTable.Get(1869676172), StringTable.Get(1869676369));

			SetUseFullHeight(false);
        }
		else
		{
			AddPattern(StringTable.Get(1869676172), StringTable.Get(1869676369));
		}

        GetRenderContext().SetScale(GetCursorX());

        if (GetKind() != EncodingKind.None)
        {
            Encode(GetCaption());
        }

        // With a checksum and guards shown, the tag's text is added after the content in the
        // label.
        if (GetAutoLabel())
        {
            if (GetHasChecksum() && GetShowGuards())
            {
                SetLabel(GetTag() != null ? GetContent() + GetTag().ToString() : GetContent());
            }
            else
            {
                SetLabel(GetContent());
            }
        }

        if (Mode > 0)
        {
            EncoderBase supplement = null;

            if (Mode == 1)
            {
                try
                {
                    // Any exception from this encoder switches Mode to 2, so SecondaryEncoder is
                    // used for this render and later ones.
                    supplement = new PatternGenerator { channels = 3 };
                    supplement.SetContent(_keyCodeStr);
                    supplement.SetUnitWidth(GetUnitWidth());
                    supplement.SetWideRatio(GetWideRatio());
                    supplement.Encode();

                    // Supplement properties are merged into this encoder's properties.
                    if (supplement.GetProperties().Count > 0)
                    {
                        foreach (object property in supplement.GetProperties().Keys)
                        {
                            GetProperties().Add(property, supplement.GetProperties()[property]);
                        }
                    }
                }
                catch
                {
                    Mode = 2;
                }
            }

            if (Mode == 2)
            {
                supplement = new SecondaryEncoder { mode = 3 };
                supplement.SetContent(_keyCodeStr);
                supplement.SetUnitWidth(GetUnitWidth());
                supplement.SetWideRatio(GetWideRatio());
                supplement.Encode();

                if (supplement.GetProperties().Count > 0)
                {
                    foreach (object property in supplement.GetProperties().Keys)
                    {
                        GetProperties().Add(property, supplement.GetProperties()[property]);
                    }
                }
            }

            if (supplement.GetRenderContext().GetItems().Count > 0)
            {
                // The main bars are held aside so the supplement's items can come first in the
                // list.
                BoundsCollector mainBounds = new BoundsCollector();
                mainBounds.GetItems().AddRange(GetRenderContext().GetItems());
                GetRenderContext().GetItems().Clear();

                Complex extent = supplement.GetRenderContext().GetCombinedBounds();
                // The left offset comes from the supplement's right extent minus the main symbol's
                // end position and one unit: extent 40, scale 30 and unit 1 give 9.
                double left = extent.GetReal() - GetRenderContext().GetScale() - GetUnitWidth();
                double top = extent.GetImaginary();

                GetRenderContext().GetItems().AddRange(supplement.GetRenderContext().GetItems());

                // Three rows of two-unit-tall rectangles, one near each side. The middle row sits
                // one unit further out, so the x positions are 9 and 38, then 8 and 39, then 9 and
                // 38 again.
                GetRenderContext().GetItems().Add(new ModuleRect(left, top, GetUnitWidth(), 2d * GetUnitWidth(), true));
                GetRenderContext().GetItems().Add(new ModuleRect(extent.GetReal() - GetUnitWidth() * 2d, top, GetUnitWidth(), 2d * GetUnitWidth(), true));
                // Each row moves down two units; from a top of 10 the rows sit at 10, 12 and 14,
                // and the main bars start at 16.
                top += GetUnitWidth() * 2d;

                GetRenderContext().GetItems().Add(new ModuleRect(left - GetUnitWidth(), top, GetUnitWidth(), 2d * GetUnitWidth(), true));
                GetRenderContext().GetItems().Add(new ModuleRect(extent.GetReal() - GetUnitWidth(), top, GetUnitWidth(), 2d * GetUnitWidth(), true));
                top += GetUnitWidth() * 2d;

                GetRenderContext().GetItems().Add(new ModuleRect(left, top, GetUnitWidth(), 2d * GetUnitWidth(), true));
                GetRenderContext().GetItems().Add(new ModuleRect(extent.GetReal() - GetUnitWidth() * 2d, top, GetUnitWidth(), 2d * GetUnitWidth(), true));
                top += GetUnitWidth() * 2d;

                for (int n = 0; n < mainBounds.GetItems().Count; n++)
                {
                    ModuleRect rect = mainBounds.GetItems()[n];
                    // Each main rectangle is moved right by left and down by top, below the
                    // supplement and the rectangle rows.
                    rect.SetX(rect.GetX() + left);
                    rect.SetY(rect.GetY() + top);
                    mainBounds.GetItems()[n] = rect;
                }

                GetRenderContext().GetItems().AddRange(mainBounds.GetItems());

                // Every layout marker is moved by the same left offset so that it still lines up
                // with the shifted bars.
                GetRenderContext().SetOffsetX(GetRenderContext().GetOffsetX() + left);
                GetRenderContext().SetBottom(GetRenderContext().GetBottom() + left);
                GetRenderContext().SetRight(GetRenderContext().GetRight() + left);
                GetRenderContext().SetScale(GetRenderContext().GetScale() + left);
                GetRenderContext().SetOffsetY(GetRenderContext().GetOffsetY() + left);
                GetRenderContext().SetTop(GetRenderContext().GetTop() + left);
                GetRenderContext().SetLeft(GetRenderContext().GetLeft() + left);
            }
        }

    }

    private void __SetASCIILetters()
    {
        _asciiIDs = new Hashtable();
        _asciiIDs.Add('0', "U");
        _asciiIDs.Add('1', "T");
        _asciiIDs.Add('2', "S");
        _asciiIDs.Add('3', "R");
        _asciiIDs.Add('4', "Q");
        _asciiIDs.Add('5', "P");
        _asciiIDs.Add('6', "O");
        _asciiIDs.Add('7', "N");
        _asciiIDs.Add('8', "M");
        _asciiIDs.Add('9', "L");

        _asciiIDs2 = new Hashtable();
        _asciiIDs2.Add('0', "U");
        _asciiIDs2.Add('1', "T");
        _asciiIDs2.Add('2', "S");
        _asciiIDs2.Add('3', "R");
        _asciiIDs2.Add('4', "Q");
        _asciiIDs2.Add('5', "P");
        _asciiIDs2.Add('6', "O");
        _asciiIDs2.Add('7', "N");
        _asciiIDs2.Add('8', "M");
        _asciiIDs2.Add('9', "L");
    }

    public override bool GetGS1CompliantFormat()
    {
        // The format counts as GS1 only when a supplement mode is active.
        return Mode > 0;
    }

    #endregion  END METHODS
}
