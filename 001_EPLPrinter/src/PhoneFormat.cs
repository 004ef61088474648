/*
 * Encodes a numeric code as bar patterns: a compressed form is drawn between start and end guard
 * patterns, and the pattern table for each digit comes from a parity string chosen by the full
 * code's check digit. Encode validates the content and splits off an optional supplement after
 * '|'. Render then builds the full and compressed forms through BuildFullCode or CompressCode and
 * draws the main symbol. When checkMode is positive, Render also encodes the supplement with a
 * second encoder and merges both drawings into one render context.
 */
using System;
using System.Text;
using System.Collections;
using System.Globalization;

internal sealed class PhoneFormat : BarcodeWriter
{

    /// <summary>
    /// Ten-entry parity tables indexed by check digit; codeSet picks which one Render uses, reading
    /// one character per compressed digit.
    /// </summary>
    private string[] firstParityTable;
    private string[] secondParityTable;
    private Hashtable oddPatterns;
    private Hashtable evenPatterns;

    private string compressedCode;
    private UpcENumberSystem codeSet;
    private static readonly string validationPattern = StringTable.bad(1869676189);
    /// <summary>
    /// 0 adds no supplement, 1 tries PatternGenerator and falls back to 2 on any exception, and 2
    /// uses SecondaryEncoder. Encode resets it to 0 only when there is no supplement text.
    /// </summary>
    internal short checkMode = 0;
    private string supplementCode = string.Empty;

    public PhoneFormat() : base()
    {

        InitializeTables();

        // ThreeOf9 selects firstParityTable in Render; any other value selects secondParityTable.
        codeSet = UpcENumberSystem.ThreeOf9;
    }
    public UpcENumberSystem GetSource() => codeSet;
    public void SetSource(UpcENumberSystem value)
    {
        codeSet = value;
    }
    internal override void Encode()
    {
        // Empty content fails with code 10000 before any parsing.
        if ((GetContent() == null) ||
            (GetContent() ==
            string.Empty))
        {
            throw new PrinterException(10000);
        }

        // Content is overwritten with the part before the first '|', and anything after a second
        // '|' is dropped. A second Encode therefore finds no supplement, clears supplementCode and
        // resets checkMode to 0.
        string[] data = GetContent().Split('|');
        SetContent(data[0]);
        supplementCode = (data.Length > 1) ? data[1] : string.Empty;

        if (EncoderBase.MatchesPattern(GetContent(), validationPattern))
        {
            // Only lengths 6, 11 and 12 pass. A length of 6 needs no check digit, 11 is marked so
            // Render appends the computed one, and 12 must already carry a correct one. Any other
            // length, including 7 and 8, fails with 11000.
            if (GetContent().Length != 6)
            {
                if (GetContent().
                    Length < 11 ||
                    GetContent().
                    Length > 12)
                    throw new PrinterException(11000);
            }

            if (GetContent().
                Length == 11)
            {
                SetHasChecksum(true);
            }
            else if (GetContent().Length != 6)
            {
                if (!IsValidCheckDigit(GetContent()))
                    throw new PrinterException(11000);
            }
        }
        else throw new PrinterException(11000);

        // When text is shown, the supplement goes to Gs1Encoder.ParseAiElements; otherwise it must
        // pass AllCharactersValid, or the call fails with 11001.
        if (supplementCode.Length > 0)
        {
            if (GetShowText()) Gs1Encoder.ParseAiElements(supplementCode);
            else if (!(Gs1Encoder.AllCharactersValid(supplementCode)))
                throw new PrinterException(11001);
        }
        else
            checkMode = 0;
        base.Encode();
        Render();
    }
    /// <summary>
    /// Only a 12-character code is checked: the check digit computed over the first 11 characters
    /// is printed and compared with the twelfth. Any other length throws 11000 rather than
    /// returning false.
    /// </summary>
    public bool IsValidCheckDigit(string code)
    {
        if (code.Length == 12)
        {
            return (char.Parse(BarcodeWriter.ComputeCheckDigit(code.Substring(0, 11)).ToString(CultureInfo.InvariantCulture)) == code[11]);
        }

        throw new PrinterException(11000);
    }
    protected void Render()
    {

        // width is one thirteenth of the unit width and is the step by which the quiet zone is
        // nudged for some digits in extended mode; free keeps the starting quiet zone so it can be
        // restored after each digit.
        double width = GetUnitWidth() / 13.0;
        double free = GetQuietZone();

        string fullCode = null;
        int controlDigit = 0;

        // 11 digits get the computed check digit appended, 6 to 8 characters are expanded by
        // BuildFullCode, and anything else is used as given; in every branch controlDigit is the
        // digit at index 11 of fullCode.
        if (GetContent().Length == 11)
        {
            controlDigit = BarcodeWriter.ComputeCheckDigit(GetContent());
            fullCode = GetContent() + controlDigit.ToString(CultureInfo.InvariantCulture);
        }
        else if (GetContent().Length >= 6 && GetContent().Length <= 8)
        {
            fullCode = BuildFullCode(GetContent());
            controlDigit = int.Parse(fullCode[11].ToString());
        }
        else
        {
            fullCode = GetContent();
            controlDigit = int.Parse(fullCode[11].ToString());
        }


        // The compressed form is the content itself for 6 characters, the content minus its
        // leading character for 7 or 8, and is derived from the full code otherwise.
        if (GetContent().Length == 6)
        {
            compressedCode = GetContent();
        }
        else if (GetContent().Length == 7 || GetContent().Length == 8)
        {
            compressedCode = GetContent().Substring(1, 6);
        }

        else
        {
            compressedCode = CompressCode(fullCode);
        }

        // The label is the full code's first character, then the compressed digits, then the check
        // character; full code "012000003455" with compressed "123450" gives "01234505".
        SetLabel(fullCode[0].ToString() + compressedCode + fullCode[11].ToString());

        // With guard bars on, the start pattern is drawn at full height, and the cursor X after it
        // becomes the render context's Right.
        if (GetEnableGuardBars())
        {
            SetUseFullHeight(true);
            AddPattern(StringTable.bad(1869676172), StringTable.bad(1869676369));
            SetUseFullHeight(false);
            GetRenderContext().SetRight(GetCursorX());
        }
        else
            AddPattern(StringTable.bad(1869676172), StringTable.bad(1869676369));

        StringBuilder pattern = new StringBuilder();

        // The parity string is indexed by the check digit, so controlDigit must be 0 to 9.
        if (codeSet == UpcENumberSystem.ThreeOf9)
            pattern.Append(firstParityTable[controlDigit]);
        else
            pattern.Append(secondParityTable[controlDigit]);

        string currentCharacter = string.Empty;

        for (int i = 0; i < compressedCode.Length; i++)
        {
            // Parity 'E' draws from oddPatterns and any other character from evenPatterns. In
            // extended mode, first-group digits raise the quiet zone by width under 'E' and lower
            // it otherwise, and second-group digits do the reverse. free is restored after each
            // digit, so the shifts never add up.
            if (pattern[i] == 'E')
            {
                if (BarcodeWriter.IsFirstGroupChar(compressedCode[i]) && (GetExtended()))
                    SetQuietZone(free + width);
                else if (BarcodeWriter.IsSecondGroupChar(compressedCode[i]) && (GetExtended()))
                    SetQuietZone(free - width);

                currentCharacter = (string)oddPatterns[compressedCode[i]];
            }
            else
            {
                if (BarcodeWriter.IsFirstGroupChar(compressedCode[i]) && (GetExtended()))
                    SetQuietZone(free - width);
                else if (BarcodeWriter.IsSecondGroupChar(compressedCode[i]) && (GetExtended()))
                    SetQuietZone(free + width);

                currentCharacter = (string)evenPatterns[compressedCode[i]];
            }

            AddPattern(currentCharacter, StringTable.bad(1869676166));
            SetQuietZone(free);
        }

        if (GetEnableGuardBars())
        {
            // The cursor X before the end pattern is stored as OffsetY; after the pattern, Scale
            // records the end position, which the supplement placement below subtracts.
            GetRenderContext().SetOffsetY(GetCursorX());
            SetUseFullHeight(true);
            AddPattern(StringTable.bad(1869646031), StringTable.bad(1869646012));
            SetUseFullHeight(false);
        }
        else
            AddPattern(StringTable.bad(1869646031), StringTable.bad(1869646012));

        GetRenderContext().SetScale(GetCursorX());

        // A nonzero kind also encodes the caption through the other Encode overload.
        if (GetKind() != 0) Encode(GetCaption());

        if (checkMode > (short)0)
        {
            EncoderBase barcode = null;

            if (checkMode == (short)1)
            {
                try
                {
                    barcode =
                      new PatternGenerator();
                    ((PatternGenerator)barcode).channels = 2;
                    barcode.SetContent(supplementCode);
                    barcode.SetUnitWidth(GetUnitWidth());
                    barcode.SetWideRatio(GetWideRatio());
                    barcode.Encode();

                    if (barcode.GetProperties().
                      Count > 0)
                    {
                        // The helper encoder's properties are copied into this encoder's
                        // properties under the same keys.
                        foreach (object key in barcode.GetProperties().Keys)
                            GetProperties().Add
                              (key,
                              barcode.GetProperties()[key]);
                    }
                }
                catch
                {
                    // Any exception in the PatternGenerator path switches to mode 2, so the
                    // SecondaryEncoder path below runs in the same call; exceptions from that path
                    // are not caught.
                    checkMode = 2;
                }
            }
            if (checkMode == (short)2)
            {
                barcode = new SecondaryEncoder();
                ((SecondaryEncoder)barcode).mode = 2;

                barcode.SetContent(supplementCode);
                barcode.SetUnitWidth(GetUnitWidth());
                barcode.SetWideRatio(GetWideRatio());
                barcode.Encode();

                if (barcode.GetProperties().
                  Count > 0)
                {
                    foreach (object key in barcode.GetProperties().Keys)
                        GetProperties().Add
                          (key,
                          barcode.GetProperties()[key]);
                }
            }

            // The merge happens only when the supplement drew something; otherwise the main
            // drawing stays where it is.
            if (barcode.GetRenderContext().GetItems().Count > 0)
            {
                // Main items are moved into qr and cleared, so the supplement's items and then six
                // marker rectangles come first in the list; the moved items are shifted and
                // appended last.
                var qr = new BoundsCollector();
                qr.GetItems().AddRange(GetRenderContext().GetItems());
                GetRenderContext().GetItems().Clear();

                ModuleRect newMark;

                Complex origStart = barcode.GetRenderContext().GetCombinedBounds();

                // newWidth is the horizontal shift for the main drawing: the real part of the
                // supplement's combined bounds, minus the main symbol's end (Scale), minus one
                // unit. With unit 1, real part 50 and Scale 30, newWidth is 19.
                double newWidth =
                  origStart.GetReal()
                  -
                  GetRenderContext().GetScale()
                  -
                  GetUnitWidth();

                double newHeight =
                  origStart.GetImaginary();

                GetRenderContext().GetItems().AddRange(barcode.GetRenderContext().GetItems());
                // The six rectangles form three rows, each 2 units below the last, pairing a
                // position near newWidth with one near the bounds' real part. In the example
                // above, with imaginary part 20, the first two arguments are (19, 20) and (48,
                // 20), then (18, 22) and (49, 22), then (19, 24) and (48, 24).
                GetRenderContext().GetItems().Add
                  (new ModuleRect
                  (
                  newWidth,
                  newHeight,
                  GetUnitWidth(),
                  2 * GetUnitWidth(),
                  true
                  ));
                GetRenderContext().GetItems().Add
                  (new ModuleRect
                  (
                  origStart.GetReal()
                  -
                  GetUnitWidth() * 2,
                  newHeight,
                  GetUnitWidth(),
                  2 * GetUnitWidth(),
                  true
                  ));

                newHeight +=
                  GetUnitWidth() * 2;

                GetRenderContext().GetItems().Add
                  (new ModuleRect
                  (
                  newWidth - GetUnitWidth(),
                  newHeight,
                  GetUnitWidth(),
                  2 * GetUnitWidth(),
                  true
                  ));
                GetRenderContext().GetItems().Add
                  (new ModuleRect
                  (
                  origStart.GetReal()
                  -
                  GetUnitWidth(),
                  newHeight,
                  GetUnitWidth(),
                  2 * GetUnitWidth(),
                  true
                  ));

                newHeight +=
                  GetUnitWidth() * 2;

                GetRenderContext().GetItems().Add
                  (new ModuleRect
                  (
                  newWidth,
                  newHeight,
                  GetUnitWidth(),
                  2 * GetUnitWidth(),
                  true
                  ));
                GetRenderContext().GetItems().Add
                  (new ModuleRect
                  (
                  origStart.GetReal()
                  -
                  GetUnitWidth() * 2,
                  newHeight,
                  GetUnitWidth(),
                  2 * GetUnitWidth(),
                  true
                  ));

                // After three rows the main items are moved down 6 units from the imaginary part,
                // to 26 in the example.
                newHeight +=
                  GetUnitWidth() * 2;

                for (int i = 0; i < qr.GetItems().Count; i++)
                {
                    newMark = qr.GetItems()[i];
                    newMark.SetX(newMark.GetX() + newWidth);
                    newMark.SetY(newMark.GetY() + newHeight);
                    qr.GetItems()[i] = newMark;
                }

                GetRenderContext().GetItems().AddRange(qr.GetItems());

                // Each of the seven render-context extents is increased by newWidth.
                GetRenderContext().SetOffsetX
                  (GetRenderContext().GetOffsetX() + newWidth);

                GetRenderContext().SetBottom
                  (GetRenderContext().GetBottom() + newWidth);

                GetRenderContext().SetRight
                  (GetRenderContext().GetRight() + newWidth);

                GetRenderContext().SetScale
                  (GetRenderContext().GetScale() + newWidth);

                GetRenderContext().SetOffsetY
                  (GetRenderContext().GetOffsetY() + newWidth);

                GetRenderContext().SetTop
                  (GetRenderContext().GetTop() + newWidth);

                GetRenderContext().SetLeft
                  (GetRenderContext().GetLeft() + newWidth);


            }
        }
    }
    /// <summary>
    /// Runs in the constructor, so the parity tables and digit maps exist before any Encode.
    /// </summary>
    private void InitializeTables()
    {
        firstParityTable
          = new string[10] { StringTable.bad(1869646001), StringTable.bad(1869645990), StringTable.bad(1869645979), StringTable.bad(1869645960), StringTable.bad(1869645949), StringTable.bad(1869645938), StringTable.bad(1869645927), StringTable.bad(1869645908), StringTable.bad(1869645897), StringTable.bad(1869645886) };
        secondParityTable
          = new string[10] { StringTable.bad(1869645875), StringTable.bad(1869645856), StringTable.bad(1869645845), StringTable.bad(1869645834), StringTable.bad(1869646847), StringTable.bad(1869646828), StringTable.bad(1869646817), StringTable.bad(1869646806), StringTable.bad(1869646795), StringTable.bad(1869646776) };

        oddPatterns =
          new Hashtable();
        oddPatterns.Add('0', StringTable.bad(1869674879));
        oddPatterns.Add('1', StringTable.bad(1869674866));
        oddPatterns.Add('2', StringTable.bad(1869674853));
        oddPatterns.Add('3', StringTable.bad(1869674840));
        oddPatterns.Add('4', StringTable.bad(1869674835));
        oddPatterns.Add('5', StringTable.bad(1869674822));
        oddPatterns.Add('6', StringTable.bad(1869674809));
        oddPatterns.Add('7', StringTable.bad(1869674796));
        oddPatterns.Add('8', StringTable.bad(1869674791));
        oddPatterns.Add('9', StringTable.bad(1869674778));

        evenPatterns
          = new Hashtable();
        evenPatterns.Add('0', StringTable.bad(1869674985));
        evenPatterns.Add('1', StringTable.bad(1869674972));
        evenPatterns.Add('2', StringTable.bad(1869674967));
        evenPatterns.Add('3', StringTable.bad(1869674954));
        evenPatterns.Add('4', StringTable.bad(1869674941));
        evenPatterns.Add('5', StringTable.bad(1869674928));
        evenPatterns.Add('6', StringTable.bad(1869674923));
        evenPatterns.Add('7', StringTable.bad(1869674910));
        evenPatterns.Add('8', StringTable.bad(1869674897));
        evenPatterns.Add('9', StringTable.bad(1869674884));
    }
    /// <summary>
    /// Expands a 6-character code, or a 7- or 8-character code whose first character is '0', into
    /// the full code; anything else, including null or a code the pattern rejects, throws 11000.
    /// The sixth digit decides where the StringTable text goes: after the first two digits for 0 to
    /// 2, after three for 3, after four for 4, and after all five, as a separate suffix per value,
    /// for 5 to 9. The check digit of the built string is appended.
    /// </summary>
    internal static string BuildFullCode(string code)
    {
        string digits
          = null;

        if (code != null)
        {
            if
              (System.Text.RegularExpressions.Regex.
              IsMatch(code, validationPattern))
            {
                if (code.Length == 6)
                    digits
                      = code;
                else if (code.Length == 7)
                {
                    if (code[0] != '0')
                        throw new PrinterException(11000);
                    else
                        digits
                          =
                          code.Substring(1, 6);
                }
                else if (code.Length == 8)
                {
                    if (code[0] != '0')
                        throw new PrinterException(11000);
                    else
                        digits
                        =
                          code.Substring(1, 6);
                }
            }
        }

        // digits stays null for every rejected input, so this one throw covers them all.
        if (digits == null)
            throw new PrinterException(11000);

        char s001, s002, s003, s004, s005, s000;
        s001 = digits[0];
        s002 = digits[1];
        s003 = digits[2];
        s004 = digits[3];
        s005 = digits[4];
        s000 = digits[5];

        var returnValue
          =
          StringTable.bad(1869670410);

        if (s000 == '0')
        {
            returnValue
              += s001.ToString() + s002.ToString() + StringTable.bad(1869669822) + s003.ToString() + s004.ToString() + s005.ToString();
        }
        else if (s000 == '1')
        {
            returnValue
              += s001.ToString() + s002.ToString() + StringTable.bad(1869646765) + s003.ToString() + s004.ToString() + s005.ToString();
        }
        else if (s000 == '2')
        {
            returnValue
              += s001.ToString() + s002.ToString() + StringTable.bad(1869646753) + s003.ToString() + s004.ToString() + s005.ToString();
        }
        else if (s000 == '3')
        {
            returnValue
              += s001.ToString() + s002.ToString() + s003.ToString() + StringTable.bad(1869669822) + s004.ToString() + s005.ToString();
        }
        else if (s000 == '4')
        {
            returnValue
              += s001.ToString() + s002.ToString() + s003.ToString() + s004.ToString() + StringTable.bad(1869669822) + s005.ToString();
        }
        else if (s000 == '5')
        {
            returnValue
              += s001.ToString() + s002.ToString() + s003.ToString() + s004.ToString() + s005.ToString() + StringTable.bad(1869646741);
        }
        else if (s000 == '6')
        {
            returnValue
              += s001.ToString() + s002.ToString() + s003.ToString() + s004.ToString() + s005.ToString() + StringTable.bad(1869646729);
        }
        else if (s000 == '7')
        {
            returnValue
              += s001.ToString() + s002.ToString() + s003.ToString() + s004.ToString() + s005.ToString() + StringTable.bad(1869646717);
        }
        else if (s000 == '8')
        {
            returnValue
              += s001.ToString() + s002.ToString() + s003.ToString() + s004.ToString() + s005.ToString() + StringTable.bad(1869646705);
        }
        else
        {
            // Covers '9' and any character not matched above.
            returnValue
              += s001.ToString() + s002.ToString() + s003.ToString() + s004.ToString() + s005.ToString() + StringTable.bad(1869646693);
        }

        // The check digit is computed over everything built so far, including the prefix.
        string control
          =
          BarcodeWriter.ComputeCheckDigit(returnValue).ToString();

        // An 8-character input must end with that check digit, or 11000 is thrown with its own
        // message.
        if (code.Length == 8)
        {
            if (control[0] != code[7])
                throw new PrinterException(11000,
                  StringTable.bad(1869646681));
        }

        return returnValue + control;
    }



    /// <summary>
    /// Reduces a full code to its compressed form according to where its run of zeros lies, reading
    /// positions 1 to 10 and ignoring positions 0 and 11. The rules are tried in order and the
    /// first match wins. A code matching none throws 11000 with a message, while null or input the
    /// pattern rejects throws plain 11000. The examples below assume the pattern accepts the code.
    /// </summary>
    internal static string CompressCode(string code)
    {
        if
          (code != null)
        {
            if
              (System.Text.RegularExpressions.Regex.IsMatch(code, StringTable.bad(1869646655)))
            {
                char s001, s002,
                  s003,
                  s004, s005, s006,
                  s007, s008,
                  s009,
                  s010;

                s002
                  =
                  code[1];
                s003
                  =
                  code[2];

                s004
                  =
                  code[3];

                s005
                  =
                  code[4];

                s006
                  =
                  code[5];

                s007
                  =
                  code[6];

                s008
                  =
                  code[7];

                s009
                  =
                  code[8];

                s010
                  =
                  code[9];

                s001
                  =
                  code[10];

                // Rule 1: position 10 is 5 to 9, positions 6 to 9 are zero and position 5 is
                // nonzero; the result keeps positions 1 to 5 plus position 10, so "012345000056"
                // gives "123455".
                if (s001 == '5' || s001 == '6' || s001 == '7' || s001 == '8' || s001 == '9')
                {
                    if (s007 == '0' && s008 == '0' && s009 == '0' && s010 == '0' && s006 != '0')
                    {
                        return
                          s002.ToString()
                          +
                          s003.ToString()
                          +
                          s004.ToString()
                          +
                          s005.ToString()
                          +
                          s006.ToString()
                          +
                          s001.ToString();
                    }
                }

                // Rule 2: positions 5 to 9 are zero and position 4 is nonzero; the result keeps
                // positions 1 to 4 and position 10, then adds a fixed StringTable suffix.
                if (s006 == '0' && s007 == '0' && s008 == '0' && s009 == '0' && s010 == '0' && s005 != '0')
                {
                    return s002.ToString() + s003.ToString() + s004.ToString() + s005.ToString() + s001.ToString() + StringTable.bad(1869671410);
                }

                // Rule 3: position 3 is 0 to 2 and positions 4 to 7 are zero; the result keeps
                // positions 1, 2, 8, 9 and 10 and ends with position 3, so "012000003455" gives
                // "123450".
                if (s004 == '0' || s004 == '1' || s004 == '2')
                {
                    if
                      (
                      s005
                      ==
                      '0'
                      &&
                      s006
                      ==
                      '0'
                      &&
                      s007
                      ==
                      '0'
                      &&
                      s008
                      ==
                      '0'
                      )
                    {
                        return
                          s002.ToString()
                          +
                          s003.ToString()
                          +
                          s009.ToString()
                          +
                          s010.ToString()
                          +
                          s001.ToString()
                          +
                          s004.ToString();
                    }
                }

                // Rule 4: position 3 is 3 to 9 and positions 4 to 8 are zero; the result keeps
                // positions 1 to 3, 9 and 10, plus a different fixed suffix.
                if (s004 == '3' || s004 == '4' || s004 == '5' || s004 == '6' || s004 == '7' || s004 == '8' || s004 == '9')
                {
                    if
                      (
                      s005
                      ==
                      '0'
                      &&
                      s006
                      ==
                      '0'
                      &&
                      s007
                      ==
                      '0'
                      &&
                      s008
                      ==
                      '0'
                      &&
                      s009
                      ==
                      '0'
                      )
                    {
                        return
                          s002.ToString()
                          +
                          s003.ToString()
                          +
                          s004.ToString()
                          +
                          s010.ToString()
                          +
                          s001.ToString()
                          +
                          StringTable.bad(1869671418);
                    }
                }

                throw new PrinterException(11000, StringTable.bad(1869646639));
            }
        }

        throw new PrinterException(11000);
    }

    [System.Runtime.CompilerServices.
      SpecialName]
    public override bool GetGS1CompliantFormat()
    {
        // True whenever checkMode enables a supplement encoder.
        return
        checkMode
        >
        0;
    }
}
