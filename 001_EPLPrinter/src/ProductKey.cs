using System;
using System.Collections;
using System.Globalization;

/// <summary>
/// Eight-digit retail symbol: a start guard, four left digits, a center guard, four right digits
/// and an end guard, with an optional supplement drawn beside it.
/// </summary>
internal sealed class ProductKey : BarcodeWriter
{
    private Hashtable _asciiIDs;
    private Hashtable _asciiIDs2;
    internal short Mode;
    private String _keyCodeStr = String.Empty;

    #region METHODS

    public ProductKey() : base()
    {
        __SetASCIILetters();
    }


    static String LICENSE_RW421_DIFFERENT_PAGES = StringTable.Get(1869676189);

    /// <summary>
    /// The job name carries the main code and, after a '|', the supplement text. Only the part
    /// before the first '|' is kept as the job name, and anything after a second '|' is dropped.
    /// Rendering runs at the end, so a successful Validate leaves the bounds filled.
    /// </summary>
    internal override void Validate()
    {
        if (__GetJobName() == null || __GetJobName().Length == 0)
        {
            throw new PrinterException(10000);
        }

        String[] jobNameParts = __GetJobName().Split('|');
        base.__SetJobName(jobNameParts[0]);

        _keyCodeStr = jobNameParts.Length > 1 ? jobNameParts[1] : String.Empty;


        if (EncoderBase.IsMatch(__GetJobName(), LICENSE_RW421_DIFFERENT_PAGES))
        {
            // Seven digits get their check digit appended during rendering; eight must already
            // carry a matching one. Any other length is rejected.
            if (__GetJobName().Length < 7 || __GetJobName().Length > 8)
            {
                throw new PrinterException(11000);
            }
            else if (__GetJobName().Length == 7)
            {
                __SetAllowDifferentJobs(true);
            }
            else
            {
                if (!IsCheckDigitValid(__GetJobName()))
                {
                    throw new PrinterException(11000);
                }
            }
        }
        else
        {
           throw new PrinterException(11000);             
        }        
		
        // An empty supplement clears Mode so no supplement is drawn. With supplement text, Mode
        // keeps whatever value it already had.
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
            Mode = 0;
        }

        base.Validate();

        RenderCode();
    }


    /// <summary>
    /// Only eight-character input is accepted; any other length throws rather than returning false.
    /// The computed digit must render as a single character, since Char.Parse rejects longer
    /// strings.
    /// </summary>
    public bool IsCheckDigitValid(String jobDevLicenseKey)
    {
        if (jobDevLicenseKey.Length == 8)
        {

            return Char.Parse(ComputeCheckDigit(jobDevLicenseKey.Substring(0, 7)).ToString(CultureInfo.InvariantCulture)) == jobDevLicenseKey[7];
        }
        else
        {
            throw new PrinterException(11000);
        }
    }

    protected void RenderCode()
    {
        // Height offset for the digits that differ in extended mode; a resolution of 26 gives 26 /
        // 13 = 2.
        double previewResolutionFactor = __GetPreviewResolution() / 13.00;
		double curY = __GetLabelHeight();

        // Appending here guarantees eight characters for the loop below.
        if (__GetJobName().Length == 7)
        {
            __SetJobName(__GetJobName() + ComputeCheckDigit(__GetJobName()).ToString(CultureInfo.InvariantCulture));
        }

        if (__AutoRotatePage())
        {
            __NormalizeParameters(true);

			__DrawPattern(StringTable.Get(1869676172), StringTable.Get(1869676369));
            __NormalizeParameters(false);
        }
        else
		{
			__DrawPattern(StringTable.Get(1869676172), StringTable.Get(1869676369));
        }

        // The bound markers record the X position after each part: Right after the start guard,
        // Bottom after the left half, OffsetX after the center guard, OffsetY after the right half
        // and Scale after the end guard. The supplement layout below reads Scale.
        __GetBounds().SetRight(__GetCurrentX());

        String key = String.Empty;

        for (int i = 0; i < 8; i++)
        {

            // The left and right halves shift the label height in opposite directions for the same
            // digit group. Each digit must be a key in its table, or the lookup yields null.
            if (i < 4)
            {
                if (IsFirstGroupChar(__GetJobName()[i]) && GetExtended())
                {
                    __SetLabelHeight(curY - previewResolutionFactor);
                }
                else if (IsSecondGroupChar(__GetJobName()[i]) && GetExtended())
                {
                    __SetLabelHeight(curY + previewResolutionFactor);
                }

                key = (String)_asciiIDs[__GetJobName()[i]];
                __DrawPattern(key, StringTable.Get(1869676166));
            }
            else
            {
                if (IsFirstGroupChar(__GetJobName()[i]) && GetExtended())
                {
                    __SetLabelHeight(curY + previewResolutionFactor);
                }
                else if (IsSecondGroupChar(__GetJobName()[i]) && GetExtended())
                {
                    __SetLabelHeight(curY - previewResolutionFactor);
                }

                key = (String)_asciiIDs2[__GetJobName()[i]];
                __DrawPattern(key, StringTable.Get(1869676396));
            }

            // Restore the saved height so one digit's adjustment never carries into the next.
            __SetLabelHeight(curY);

            if (i == 3)
            {
                __GetBounds().SetBottom(__GetCurrentX());

                if (__AutoRotatePage())
                {
                    __NormalizeParameters(true);
					
					__DrawPattern(StringTable.Get(1869676153), StringTable.Get(1869676141));

					__NormalizeParameters(false);
                }
				else
				{
					__DrawPattern(StringTable.Get(1869676153), StringTable.Get(1869676141));
				}


                __GetBounds().SetOffsetX(__GetCurrentX());
            }
        }

        __GetBounds().SetOffsetY(__GetCurrentX());

        if (__AutoRotatePage())
        {
            __NormalizeParameters(true);
			
			__DrawPattern(StringTable.Get(1869676172), StringTable.Get(1869676369));

			__NormalizeParameters(false);
        }
		else
		{
			__DrawPattern(StringTable.Get(1869676172), StringTable.Get(1869676369));
		}

        __GetBounds().SetScale(__GetCurrentX());

        if (GetKind() != EncodingKind.None)
        {
            Encode(GetCaption());
        }

        if (__ShowText())
        {
            if (__HasTextSuffix() && __IsTextSuffixVisible())
            {
                __SetDisplayText(__GetTextSuffix() != null ? __GetJobName() + __GetTextSuffix().ToString() : __GetJobName());
            }
            else
            {
                __SetDisplayText(__GetJobName());
            }
        }

        if (Mode > 0)
        {
            EncoderBase supplement = null;

            // Any exception from the first supplement encoder falls through to the second one;
            // errors from the second propagate.
            if (Mode == 1)
            {
                try
                {
                    supplement = new PatternGenerator { channels = 3 };
                    supplement.__SetJobName(_keyCodeStr);
                    supplement.__SetPreviewResolution(__GetPreviewResolution());
                    supplement.__SetLabelWidth(__GetLabelWidth());
                    supplement.Validate();

                    if (supplement.__GetProperties().Count > 0)
                    {
                        foreach (object property in supplement.__GetProperties().Keys)
                        {
                            __GetProperties().Add(property, supplement.__GetProperties()[property]);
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
                supplement = new SecondaryEncoder { channels = 3 };
                supplement.__SetJobName(_keyCodeStr);
                supplement.__SetPreviewResolution(__GetPreviewResolution());
                supplement.__SetLabelWidth(__GetLabelWidth());
                supplement.Validate();

                if (supplement.__GetProperties().Count > 0)
                {
                    foreach (object property in supplement.__GetProperties().Keys)
                    {
                        __GetProperties().Add(property, supplement.__GetProperties()[property]);
                    }
                }
            }

            // The supplement items go first, then three rows of two edge modules, each row two
            // modules high. The main symbol is then shifted right by left and down by the
            // supplement's top plus six module heights. For a combined-bounds real part of 100,
            // Scale 60 and resolution 2, left is 100 - 60 - 2 = 38 and the extra downward shift is
            // 12.
            if (supplement.__GetBounds().GetItems().Count > 0)
            {
                BoundsCollector mainBounds = new BoundsCollector();
                mainBounds.GetItems().AddRange(__GetBounds().GetItems());
                __GetBounds().GetItems().Clear();

                Complex extent = supplement.__GetBounds().GetCombinedBounds();
                double left = extent.GetReal() - __GetBounds().GetScale() - __GetPreviewResolution();
                double top = extent.GetImaginary();

                __GetBounds().GetItems().AddRange(supplement.__GetBounds().GetItems());

                __GetBounds().GetItems().Add(new ModuleRect(left, top, __GetPreviewResolution(), 2d * __GetPreviewResolution(), true));
                __GetBounds().GetItems().Add(new ModuleRect(extent.GetReal() - __GetPreviewResolution() * 2d, top, __GetPreviewResolution(), 2d * __GetPreviewResolution(), true));
                top += __GetPreviewResolution() * 2d;

                __GetBounds().GetItems().Add(new ModuleRect(left - __GetPreviewResolution(), top, __GetPreviewResolution(), 2d * __GetPreviewResolution(), true));
                __GetBounds().GetItems().Add(new ModuleRect(extent.GetReal() - __GetPreviewResolution(), top, __GetPreviewResolution(), 2d * __GetPreviewResolution(), true));
                top += __GetPreviewResolution() * 2d;

                __GetBounds().GetItems().Add(new ModuleRect(left, top, __GetPreviewResolution(), 2d * __GetPreviewResolution(), true));
                __GetBounds().GetItems().Add(new ModuleRect(extent.GetReal() - __GetPreviewResolution() * 2d, top, __GetPreviewResolution(), 2d * __GetPreviewResolution(), true));
                top += __GetPreviewResolution() * 2d;

                for (int n = 0; n < mainBounds.GetItems().Count; n++)
                {
                    ModuleRect rect = mainBounds.GetItems()[n];
                    rect.SetX(rect.GetX() + left);
                    rect.SetY(rect.GetY() + top);
                    mainBounds.GetItems()[n] = rect;
                }

                __GetBounds().GetItems().AddRange(mainBounds.GetItems());

                // Each stored marker is moved by left, the same horizontal offset applied to the
                // items.
                __GetBounds().SetOffsetX(__GetBounds().GetOffsetX() + left);
                __GetBounds().SetBottom(__GetBounds().GetBottom() + left);
                __GetBounds().SetRight(__GetBounds().GetRight() + left);
                __GetBounds().SetScale(__GetBounds().GetScale() + left);
                __GetBounds().SetOffsetY(__GetBounds().GetOffsetY() + left);
                __GetBounds().SetTop(__GetBounds().GetTop() + left);
                __GetBounds().SetLeft(__GetBounds().GetLeft() + left);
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

    public override bool HasSupplement
    {
        get
        {
            return Mode > 0;
        }
    }

    #endregion  END METHODS
}
