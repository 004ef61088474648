/*
 * Base for barcode encoders: it keeps geometry settings and a horizontal cursor, and turns bars,
 * patterns, bit strings and four-state symbols into ModuleRect items in a BoundsCollector. A
 * subclass's Encode override calls the base Encode, which replaces the render context, and then
 * draws with the Add* helpers. Those helpers use renderContext directly, so the context must exist
 * first. Every drawing helper except AddBar places items at cursorX and advances it, and only
 * SetCursorX resets it between encodes. Static helpers compute several check-digit schemes and
 * convert text through code page 1252.
 */
using System;
using System.Text;
using SkiaSharp;
using System.Collections;
using System.Text.RegularExpressions;
using System.Globalization;


internal abstract class EncoderBase
{

    private string content;

    // Holds the bar height (AddElement draws bars this tall); the module width is unitWidth.
    private double barWidth;
    /// <summary>
    /// Narrow module width; wideRatio scales it for 'w' elements and, in AddBinaryString, for the
    /// space after each bit.
    /// </summary>
    private double unitWidth;
    private double wideRatio;
    private bool hasChecksum;
    /// <summary>
    /// Left edge of the next element. AddElement, AddPattern, AddBinaryString and AddSymbol advance
    /// it, AddBar does not, and InitializeRenderContext leaves it unchanged.
    /// </summary>
    private double cursorX;
    private double tallHeight;
    private double shortHeight;
    private bool enableGuardBars;
    private double fullHeight;
    private bool useFullHeight;
    private double guardHeight;
    private double guardWidth;
    private double gap;
    /// <summary>
    /// Stays 0 unless set. AddElement and AddBinaryString widen each bar by it, and AddElement
    /// shortens each space advance by it, so a bar followed by a space still advances by their two
    /// nominal widths together.
    /// </summary>
    private double quietZone;
    protected BoundsCollector renderContext;
    private object tag;
    private bool showLabel = true;
    private bool showGuards = true;
    private bool autoLabel = true;
    private string label = String.Empty;
    private Hashtable properties = new Hashtable();
    private bool autoTextPosition;
    private double textMargin;

    protected EncoderBase()
    {
        barWidth = 0.2;
        tallHeight = 0.2;
        shortHeight = 0.1;
        unitWidth = 1.0 / 96;
        wideRatio = 2;
        content = String.Empty;
        hasChecksum = false;
        enableGuardBars = true;
        fullHeight = 0.25;
        useFullHeight = false;
        cursorX = 0;
        gap = 0.03;
        guardHeight = 0.08;
        guardWidth = 0.02;

        // Makes code page 1252 available to Encoding.GetEncoding on .NET Core, where it is not
        // built in; EncodeCharacter, DecodeBytes and EncodeString depend on it.
        System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
    }

    public string GetLabel()
    { return this.label; }
    public void SetLabel(string v)
    { label = v; }

    public object GetTag()
    { return this.tag; }
    public void SetTag(object v)
    { tag = v; }

    public virtual string GetContent()
    { return this.content; }
    public virtual void SetContent(string v)
    { content = v; }

    public double GetBarHeight()
    { return this.barWidth; }
    public void SetBarHeight(double v)
    { barWidth = v; }

    public double GetUnitWidth()
    { return this.unitWidth; }
    public void SetUnitWidth(double v)
    { unitWidth = v; }

    public double GetWideRatio()
    { return this.wideRatio; }
    public void SetWideRatio(double v)
    { wideRatio = v; }

    public bool GetShowLabel()
    { return this.showLabel; }
    public void SetShowLabel(bool v)
    { showLabel = v; }

    public bool GetShowGuards()
    { return this.showGuards; }
    public void SetShowGuards(bool v)
    { showGuards = v; }

    public bool GetAutoLabel()
    { return this.autoLabel; }
    public void SetAutoLabel(bool v)
    { autoLabel = v; }

    public bool GetHasChecksum()
    { return this.hasChecksum; }
    public void SetHasChecksum(bool v)
    { hasChecksum = v; }

    public double GetTallHeight()
    { return this.tallHeight; }
    /// <summary>
    /// This also sets the bar height used by AddElement, so whichever of SetTallHeight and
    /// SetGuardHeight runs later decides it.
    /// </summary>
    public void SetTallHeight(double v)
    {
        tallHeight = v;
        barWidth = v;
    }

    public double GetShortHeight()
    { return this.shortHeight; }
    public void SetShortHeight(double v)
    { shortHeight = v; }

    public bool GetEnableGuardBars()
    { return this.enableGuardBars; }
    public void SetEnableGuardBars(bool v)
    { enableGuardBars = v; }

    public double GetFullHeight()
    { return this.fullHeight; }
    public void SetFullHeight(double v)
    { fullHeight = v; }

    public double GetCursorX()
    { return this.cursorX; }
    public void SetCursorX(double v)
    { cursorX = v; }

    public double GetGuardHeight()
    { return this.guardHeight; }
    /// <summary>
    /// Sets the bar height to three guard heights, the height of a full '0'/'F' symbol: 0.08 gives
    /// 0.24.
    /// </summary>
    public void SetGuardHeight(double v)
    {
        guardHeight = v;
        barWidth = v * 3;
    }

    public double GetGuardWidth()
    { return this.guardWidth; }
    public void SetGuardWidth(double v)
    { guardWidth = v; }

    public double GetGap()
    { return this.gap; }
    public void SetGap(double v)
    { gap = v; }

    public double GetQuietZone()
    { return this.quietZone; }
    public void SetQuietZone(double v)
    { quietZone = v; }

    public bool GetAutoTextPosition()
    { return this.autoTextPosition; }
    public void SetAutoTextPosition(bool v)
    { autoTextPosition = v; }

    public double GetTextMargin()
    { return this.textMargin; }
    public void SetTextMargin(double v)
    { textMargin = v; }

    internal void SetRenderContext(BoundsCollector v)
    { this.renderContext = v; }
    /// <summary>
    /// Creates a context on first use so this getter never returns null; the drawing helpers read
    /// the field directly and do not create one.
    /// </summary>
    internal BoundsCollector GetRenderContext()
    {
        if (this.renderContext == null)
            this.renderContext = new BoundsCollector();

        return this.renderContext;
    }

    public Hashtable GetProperties()
    { return this.properties; }

    /// <summary>
    /// The encode step: a subclass checks its content, calls this base step, then draws its
    /// modules into the fresh render context.
    /// </summary>
    internal virtual void Encode()
    {
        InitializeRenderContext();
    }

    /// <summary>
    /// Discards the items from any previous encode; cursorX is left as it is.
    /// </summary>
    internal virtual void InitializeRenderContext()
    {
        renderContext = new BoundsCollector();
    }

    /// <summary>
    /// Bars run from y = 0 down by fullHeight when useFullHeight is set, and by the bar height
    /// otherwise. With width 0.01 and quietZone 0.001, a bar is 0.011 wide and a space advances the
    /// cursor by 0.009.
    /// </summary>
    internal void AddElement(bool isBar, double width)
    {
        if (isBar)
        {
            ModuleRect rect;

            if (useFullHeight)
                rect = new ModuleRect(cursorX, 0, width + quietZone, fullHeight);
            else
                rect = new ModuleRect(cursorX, 0, width + quietZone, barWidth);

            renderContext.GetItems().Add(rect);

            cursorX += width + quietZone;
        }
        else
        {
            cursorX += (width - quietZone);
        }
    }

    /// <summary>
    /// Widens bars and narrows spaces by quietZone as the overload above does, but uses the
    /// caller's height and top y instead of the stored bar height.
    /// </summary>
    internal void AddElement(bool isBar, double w, double h, double y)
    {
        if (isBar)
        {
            renderContext.GetItems().Add(new ModuleRect(cursorX, y, w + quietZone, h));
            cursorX += w + quietZone;
        }
        else
        {
            cursorX += w - quietZone;
        }
    }

    /// <summary>
    /// 'n' means one unit, 'w' means unitWidth × wideRatio, and a character accepted by
    /// LengthConverter.IsValidCharacter means (c - '0') units. 'b' in colors draws a bar and anything else a
    /// space. Other width characters are skipped without advancing. widths must be at least as long
    /// as colors.
    /// </summary>
    internal void AddPattern(string widths, string colors)
    {
        for (int i = 0; i < colors.Length; i++)
        {
            if (widths[i] == 'n')
                AddElement(colors[i] == 'b', unitWidth);
            else if (widths[i] == 'w')
                AddElement(colors[i] == 'b', unitWidth * wideRatio);
            else if (LengthConverter.IsValidCharacter(widths[i]))
                AddElement(colors[i] == 'b', unitWidth * (widths[i] - '0'));
        }
    }

    /// <summary>
    /// Uses the same width rules as the overload above and draws every bar with the given height at
    /// top y; 'w' with unitWidth 1/96 and wideRatio 2 is 2/96 wide.
    /// </summary>
    internal void AddPattern(string widths, string colors, double height, double y)
    {
        for (int i = 0; i < colors.Length; i++)
        {
            if (widths[i] == 'n')
                AddElement(colors[i] == 'b', unitWidth, height, y);
            else if (widths[i] == 'w')
                AddElement(colors[i] == 'b', unitWidth * wideRatio, height, y);
            else if (LengthConverter.IsValidCharacter(widths[i]))
                AddElement(colors[i] == 'b', unitWidth * (widths[i] - '0'), height, y);
        }
    }

    /// <summary>
    /// Draws one bar per character. '0' gives a short bar aligned to the bottom of the tall height
    /// (the defaults 0.2 and 0.1 put it at y = 0.1), and any other character gives a full tall bar
    /// from y = 0. Each bit advances the cursor by unitWidth × (1 + wideRatio), which leaves a
    /// space of unitWidth × wideRatio minus quietZone.
    /// </summary>
    internal void AddBinaryString(string bits)
    {
        for (int i = 0; i < bits.Length; i++)
        {
            if (bits[i] == '0')
            {
                renderContext.GetItems().Add(new ModuleRect(cursorX, tallHeight - shortHeight, unitWidth + quietZone, shortHeight));
            }
            else
            {
                renderContext.GetItems().Add(new ModuleRect(cursorX, 0, unitWidth + quietZone, tallHeight));
            }
            cursorX += unitWidth + unitWidth * wideRatio;
        }
    }

    /// <summary>
    /// Places a square at absolute coordinates; the AddBar overloads ignore cursorX and quietZone.
    /// </summary>
    internal void AddBar(double x, double y, double size)
    {
        EncoderBase encoder = this;

        encoder.renderContext.GetItems().Add(new ModuleRect(x, y, size, size));
    }


    internal void AddBar(double x, double y, double size, uint color)
    {
        EncoderBase encoder = this;

        encoder.renderContext.GetItems().Add(new ModuleRect(x, y, size, size, color));
    }

    internal void AddBar(double x, double y, double w, double rh, bool filled)
    {
        EncoderBase encoder = this;

        encoder.renderContext.GetItems().Add(new ModuleRect(x, y, w, rh, filled));
    }

    public byte EncodeCharacter(char c)
    {
        return Encoding.GetEncoding(1252).GetBytes(c.ToString(CultureInfo.InvariantCulture))[0];
    }

    public string DecodeBytes(byte[] bytes)
    {
        return Encoding.GetEncoding(1252).GetString(bytes);
    }

    public byte[] EncodeString(string text)
    {
        return Encoding.GetEncoding(1252).GetBytes(text);
    }

    /// <summary>
    /// Returns the first index whose item compares equal by String.CompareTo, which uses the
    /// current culture, or -1 when none does.
    /// </summary>
    public static int IndexOf(string[] items, string value)
    {
        for (int i = 0; i < items.Length; i++)
        {
            if (items[i].CompareTo(value) == 0)
                return i;
        }
        return -1;
    }

    public static int IndexOf(int[] items, int value)
    {
        for (int i = 0; i < items.Length; i++)
        {
            if (items[i] == value)
                return i;
        }
        return -1;
    }

    /// <summary>
    /// Compares value only with the first element of each row.
    /// </summary>
    public static int IndexOf(string[][] items, string value)
    {
        for (int i = 0; i < items.Length; i++)
        {
            if (value.CompareTo(items[i][0]) == 0)
                return i;
        }
        return -1;
    }

    internal bool GetUseFullHeight()
    {
        return useFullHeight;
    }

    internal void SetUseFullHeight(bool value)
    {
        useFullHeight = value;
    }

    /// <summary>
    /// Draws a four-state symbol in three guardHeight bands: '0'/'F' spans all three from the top,
    /// '1'/'A' the top two, '3'/'T' only the middle one and '2'/'D' the bottom two. With
    /// guardHeight 0.08, the middle band runs from y = 0.08 to 0.16.
    /// </summary>
    internal void AddSymbol(char symbol)
    {
        switch (symbol)
        {
            case '0':
            case 'F':
                renderContext.GetItems().Add(new ModuleRect(cursorX, 0,
                    guardWidth + quietZone, guardHeight * 3));
                break;

            case '1':
            case 'A':
                renderContext.GetItems().Add(new ModuleRect(cursorX, 0,
                    guardWidth + quietZone, guardHeight * 2));
                break;

            case '3':
            case 'T':
                renderContext.GetItems().Add(new ModuleRect(cursorX, guardHeight,
                    guardWidth + quietZone, guardHeight));
                break;

            case '2':
            case 'D':
                renderContext.GetItems().Add(new ModuleRect(cursorX, guardHeight,
                    guardWidth + quietZone, guardHeight * 2));
                break;
        }

        // The cursor advances even for a character outside the switch, so such a character leaves
        // a blank position.
        cursorX += guardWidth + gap;

    }


    /// <summary>
    /// Weights the digits 3, 1, 3, … starting at the rightmost and returns the amount that brings
    /// the sum up to a multiple of 10. For "123", 3 and 1 get weight 3 and 2 gets weight 1, so the
    /// sum is 12 + 2 = 14 and the result is 6. Null or empty data throws PrinterException(13000),
    /// and a non-digit makes int.Parse throw.
    /// </summary>
    public static int CalculateEanChecksum(string data)
    {

        if (data != null && data.Length > 0)
        {

            int i;

            int c1 = 0;
            int c2 = 0;
            bool oddCharPos = true;

            for (i = data.Length - 1; i >= 0; i--)
            {
                if (oddCharPos)
                    c2 += int.Parse(data[i].ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                else
                    c1 += int.Parse(data[i].ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);

                oddCharPos = !oddCharPos;
            }

            int checkDigit = (c2 * 3 + c1) % 10;
            if (checkDigit != 0) checkDigit = 10 - checkDigit;

            return checkDigit;

        }
        else
        {
            throw new PrinterException(13000);
        }
    }



    /// <summary>
    /// Weights the digits 4, 9, 4, … from the left and returns the complement to the next multiple
    /// of 10: "12" gives 1×4 + 2×9 = 22, so the result is 8.
    /// </summary>
    public static int CalculateWeightNineFourChecksum(string data)
    {

        if (data != null && data.Length > 0)
        {
            int i;

            int evenSum = 0;
            int oddSum = 0;
            bool odd = false;

            for (i = 0; i < data.Length; i++)
            {

                if (odd)
                    oddSum += int.Parse(data[i].ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                else
                    evenSum += int.Parse(data[i].ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);

                odd = !odd;

            }

            int checkDigit = (oddSum * 9 + evenSum * 4) % 10;
            if (checkDigit != 0) checkDigit = 10 - checkDigit;

            return checkDigit;

        }
        else
        {
            throw new PrinterException(13000);
        }
    }

    /// <summary>
    /// A Luhn-style sum counted from the left. Digits at indices 0, 2, … are doubled and, when
    /// above 9, replaced by their digit sum; the others are added unchanged. For "79", 7 doubles to
    /// 14, which becomes 5; adding 9 gives 14, so the result is 6.
    /// </summary>
    public static int CalculateLuhnChecksum(string data)
    {

        if (data != null && data.Length > 0)
        {

            int c2 = 0;
            int i;

            int sum = 0;
            bool odd = false;
            int doubled = 0;

            for (i = 0; i < data.Length; i++)
            {
                if (odd)
                    sum += int.Parse(data[i].ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                else
                {
                    doubled = int.Parse(data[i].ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture) * 2;
                    if (doubled > 9)
                        c2 += int.Parse(doubled.ToString().Substring(0, 1)) + int.Parse(doubled.ToString().Substring(1, 1));
                    else
                        c2 += doubled;
                }
                odd = !odd;
            }

            sum = (sum + c2) % 10;

            if (sum != 0) sum = 10 - sum;

            return sum;

        }
        else
        {
            throw new PrinterException(13000);
        }
    }


    /// <summary>
    /// Weights the digits 1, 3, 1, … from the left and returns the complement to a multiple of 10:
    /// "12" gives 1 + 6 = 7, so the result is 3.
    /// </summary>
    public static int CalculateEanChecksumFromLeft(string data)
    {

        if (data != null && data.Length > 0)
        {

            int c1 = 0;
            int i;

            int oddSum = 0;
            bool odd = false;

            for (i = 0; i < data.Length; i++)
            {
                if (odd)
                {
                    oddSum += int.Parse(data[i].ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                }
                else
                    c1 += int.Parse(data[i].ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);

                odd = !odd;
            }

            int checkDigit = (oddSum * 3 + c1) % 10;
            if (checkDigit != 0) checkDigit = 10 - checkDigit;

            return checkDigit;
        }
        else
        {
            throw new PrinterException(13000);

        }
    }

    /// <summary>
    /// Sums the even-index and odd-index digits separately and multiplies the odd-index sum by 11.
    /// It then returns the digit sum of that total modulo 10, with no complement: "12" gives 2×11 +
    /// 1 = 23, digit sum 5, result 5.
    /// </summary>
    public static int CalculateAlternatingSumChecksum(string data)
    {
        if (data != null && data.Length > 0)
        {

            int j;
            int v1 = 0;
            int v2 = 0;
            bool odd = false;
            int mult = 0;

            j = 0;

            for (int i = 0; i < data.Length; i++)
            {
                if (odd)
                {
                    v2 = v2 + int.Parse(data[i].ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                }
                else
                {
                    v1 = v1 + int.Parse(data[i].ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                }

                odd = !odd;
            }

            j = (v2 * 11) + v1;

            string digits = j.ToString();
            j = 0;

            for (int i = 0; i < digits.Length; i++)
                j += int.Parse(digits.Substring(i, 1));

            mult = j % 10;

            return mult;

        }
        else
        {
            throw new PrinterException(13000);
        }
    }

    /// <summary>
    /// Multiplies each character's code, cut to its low byte, by its index plus 2 and returns the
    /// total modulo 97: "A" gives 65 × 2 = 130, so the result is 33.
    /// </summary>
    public static int CalculateModulo97Checksum(string data)
    {

        if (data != null && data.Length > 0)
        {
            int i;
            int v1 = 0;

            for (i = 0; i < data.Length; ++i)
                v1 = v1 + ((byte)data[i]) * (i + 2);

            v1 = v1 % 97;
            return v1;

        }
        else
        {
            throw new PrinterException(13000);
        }
    }

    /// <summary>
    /// Parses the whole string as an Int32, so non-numeric text or a value above Int32.MaxValue
    /// throws; "10" gives 3.
    /// </summary>
    public static int CalculateModulo7Checksum(string data)
    {

        if (data != null && data.Length > 0)
        {
            return int.Parse(data) % 7;
        }
        else
        {
            throw new PrinterException(13000);
        }
    }

    /// <summary>
    /// Accepts exactly eight characters, each weighted by the matching digit of the weight string
    /// from StringTable. A remainder of 0 gives 0 and any other remainder gives 11 minus it, so a
    /// weighted sum of 25 leaves remainder 3 and gives 8. Remainder 1 would give 10, which is not
    /// one digit, so it throws PrinterException(13000), as does any other input length.
    /// </summary>
    public static int CalculateModulo11Checksum(string data)
    {

        if (data != null && data.Length == 8)
        {
            string weights = StringTable.bad(1869669810);
            int j = 0;
            for (int i = 0; i < data.Length; i++)
                j += ((byte)data[i] - '0') * (weights[i] - '0');

            int remainder = j % 11;
            if (remainder == 1)
                throw new PrinterException(13000);

            if (remainder == 0)
                remainder = 0;

            else
                remainder = 11 - remainder;

            return remainder;
        }
        else
        {
            throw new PrinterException(13000);
        }

    }

    /// <summary>
    /// Regex.IsMatch succeeds on a match anywhere in text unless the pattern is anchored.
    /// </summary>
    public static bool MatchesPattern(string text, string pattern)
    {
        return Regex.IsMatch(text, pattern);
    }

    /// <summary>
    /// True when every character of text is one of chars.
    /// </summary>
    public static bool ContainsOnly(string text, string chars)
    {
        // An empty text has no characters to reject, so it returns true.
        foreach (char c in text)
        {
            if (chars.IndexOf(c) < 0)
                return false;
        }
        return true;
    }

    /// <summary>
    /// Defaults for subclasses to override; the base reports false for both.
    /// </summary>
    public virtual bool GetGS1CompliantFormat()
    { return false; }

    public virtual bool IsWidthProportionalToModuleWidth => false;
}
