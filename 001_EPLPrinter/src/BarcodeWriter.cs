/// <summary>
/// Draws two- or five-digit add-on barcodes, with digit patterns chosen by odd or even parity.
/// </summary>
internal class BarcodeWriter : EncoderBase
{
    private EncodingKind kind;
    private double quietZone;
    private double gapWidth;
    private string caption;
    protected System.Collections.Hashtable oddCodes;
    protected System.Collections.Hashtable evenCodes;
    protected string[] parityPatterns;
    private bool inverted;
    private bool extended;
    private bool showText;
    public BarcodeWriter()
    {
        kind = EncodingKind.Ean5;
        quietZone = 0.1;
        gapWidth = 0.15;
        caption = string.Empty;
        inverted = false;
        InitializeTables();
    }
    public EncodingKind GetKind()
    {
        return kind;
    }
    public void SetKind(EncodingKind value)
    {
        kind = value;
    }
    public double GetQuietZone()
    {
        return quietZone;
    }
    public void SetQuietZone(double value)
    {
        quietZone = value;
    }
    public double GetGapWidth()
    {
        return gapWidth;
    }
    public void SetGapWidth(double value)
    {
        gapWidth = value;
    }
    public string GetCaption()
    {
        return caption;
    }
    public void SetCaption(string value)
    {
        caption = value;
    }
    public bool GetInverted()
    {
        return inverted;
    }
    public void SetInverted(bool value)
    {
        inverted = value;
    }
    public virtual bool GetExtended()
    {
        return extended;
    }
    public virtual void SetExtended(bool value)
    {
        extended = value;
    }
    /// <summary>
    /// With Extended on, these digits are drawn one shift higher or lower than the base top, in
    /// opposite directions for the two parity sets.
    /// </summary>
    internal static bool IsFirstGroupChar(char c)
    {
        return c == '1' || c == '2';
    }
    internal static bool IsSecondGroupChar(char c)
    {
        return c == '7' || c == '8';
    }
    public bool GetShowText()
    {
        return showText;
    }
    public void SetShowText(bool value)
    {
        showText = value;
    }
    /// <summary>
    /// Weights digits 3 and 1 alternately from the rightmost digit. For example, "123" gives 3 * (3
    /// + 1) + 2 = 14, so the check digit is 10 - 4 = 6. A sum ending in 0 gives 0, not 10. Any
    /// non-digit makes int.Parse throw.
    /// </summary>
    public static int ComputeCheckDigit(string data)
    {
        int i, checkDigit;
        int evenSum = 0;
        int oddSum = 0;
        bool odd = true;
        for (i = data.Length - 1; i >= 0; i--)
        {
            if (odd)
            {
                oddSum += int.Parse(data[i].ToString(System.Globalization.CultureInfo.InvariantCulture), System.Globalization.CultureInfo.InvariantCulture);
            }
            else
            {
                evenSum += int.Parse(data[i].ToString(System.Globalization.CultureInfo.InvariantCulture), System.Globalization.CultureInfo.InvariantCulture);
            }
            odd = !odd;
        }
        checkDigit = (oddSum * 3 + evenSum) % 10;
        if (checkDigit != 0)
        {
            checkDigit = 10 - checkDigit;
        }
        return checkDigit;
    }
    public void Encode(string data)
    {
        int number = default;
        // Null or empty input draws nothing and leaves position and bounds unchanged.
        if (data == null || data.Length == 0 || data == string.Empty)
        {
            return;
        }
        double top;
        // The extended shift is one thirteenth of the bar height.
        double shift = GetBarHeight() / 13d;
        top = GetTop();
        // The gap is added before the start is recorded, so the bounds leave out the gap.
        SetX(GetX() + gapWidth);
        int i;
        double margin;
        string pattern, parity;
        int j;
        bool odd;
        int oddSum, evenSum;
        string sum;
        double start = GetX();
        GetBounds().SetStart(start);
        // The height is saved here and restored at the end, because the margin is subtracted only
        // for this draw.
        double savedHeight = GetCurrentHeight();
        margin = GetQuietZone() > 0d ? GetQuietZone() : 0d;
        if (HasFixedHeight())
        {
            SetCurrentHeight(GetCurrentHeight() - margin);
        }
        else
        {
            SetCurrentHeight(GetHeight() - margin);
        }
        pattern = string.Empty;
        if (kind == EncodingKind.Ean2)
        {
            // Text that does not parse is treated as 0 and takes the first parity entry, but
            // data[0] and data[1] are still looked up. A one-character input throws
            // IndexOutOfRangeException.
            try
            {
                number = int.Parse(data, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch
            {
                number = 0;
            }
            parity = StringTable.Get(1869674553);
            // For two digits, the value mod 4 picks the parity of the pair.
            if (number % 4 == 1)
            {
                parity = StringTable.Get(1869674546);
            }
            if (number % 4 == 2)
            {
                parity = StringTable.Get(1869674539);
            }
            if (number % 4 == 3)
            {
                parity = StringTable.Get(1869674524);
            }
            DrawPattern(StringTable.Get(1869674517), StringTable.Get(1869676369), GetCurrentHeight(), margin);
            if (parity[0] == 'E')
            {
                if (IsFirstGroupChar(data[0]) && GetExtended())
                {
                    SetTop(top + shift);
                }
                else if (IsSecondGroupChar(data[0]) && GetExtended())
                {
                    SetTop(top - shift);
                }
                // A character outside 0 to 9 gets a null pattern from the table.
                pattern = (string)oddCodes[data[0]];
            }
            else
            {
                if (IsFirstGroupChar(data[0]) && GetExtended())
                {
                    SetTop(top - shift);
                }
                else if (IsSecondGroupChar(data[0]) && GetExtended())
                {
                    SetTop(top + shift);
                }
                pattern = (string)evenCodes[data[0]];
            }
            DrawPattern(pattern, StringTable.Get(1869676166), GetCurrentHeight(), margin);
            // Top is reset after every digit so the shifts never add up.
            SetTop(top);
            DrawPattern(StringTable.Get(1869674765), StringTable.Get(1869674511), GetCurrentHeight(), margin);
            if (parity[1] == 'E')
            {
                if (IsFirstGroupChar(data[1]) && GetExtended())
                {
                    SetTop(top + shift);
                }
                else if (IsSecondGroupChar(data[1]) && GetExtended())
                {
                    SetTop(top - shift);
                }
                pattern = (string)oddCodes[data[1]];
            }
            else
            {
                if (IsFirstGroupChar(data[1]) && GetExtended())
                {
                    SetTop(top - shift);
                }
                else if (IsSecondGroupChar(data[1]) && GetExtended())
                {
                    SetTop(top + shift);
                }
                pattern = (string)evenCodes[data[1]];
            }
            DrawPattern(pattern, StringTable.Get(1869676166), GetCurrentHeight(), margin);
            SetTop(top);
        }
        else
        {
            // The five-digit parity comes from the last digit of 3 * (odd-position sum) + 9 *
            // (even-position sum), counted from the right. For example, "12345" gives 3 * 9 + 9 *
            // 6 = 81, so the index is 1.
            odd = true;
            oddSum = 0;
            evenSum = 0;
            for (j = data.Length - 1; j >= 0; j--)
            {
                if (odd)
                {
                    oddSum += int.Parse(data[j].ToString(System.Globalization.CultureInfo.InvariantCulture), System.Globalization.CultureInfo.InvariantCulture);
                }
                else
                {
                    evenSum += int.Parse(data[j].ToString(System.Globalization.CultureInfo.InvariantCulture), System.Globalization.CultureInfo.InvariantCulture);
                }
                odd = !odd;
            }
            sum = (oddSum * 3 + evenSum * 9).ToString(System.Globalization.CultureInfo.InvariantCulture);
            string parityPattern = parityPatterns[int.Parse(sum.Substring(sum.Length - 1, 1), System.Globalization.CultureInfo.InvariantCulture)];
            DrawPattern(StringTable.Get(1869674517), StringTable.Get(1869676369), GetCurrentHeight(), margin);
            // The loop reads exactly five characters. A shorter input throws and extra characters
            // are ignored.
            for (i = 0; i < 5; i++)
            {
                if (parityPattern[i] == 'E')
                {
                    if (IsFirstGroupChar(data[i]) && GetExtended())
                    {
                        SetTop(top + shift);
                    }
                    else if (IsSecondGroupChar(data[i]) && GetExtended())
                    {
                        SetTop(top - shift);
                    }
                    pattern = (string)oddCodes[data[i]];
                }
                else
                {
                    if (IsFirstGroupChar(data[i]) && GetExtended())
                    {
                        SetTop(top - shift);
                    }
                    else if (IsSecondGroupChar(data[i]) && GetExtended())
                    {
                        SetTop(top + shift);
                    }
                    pattern = (string)evenCodes[data[i]];
                }
                DrawPattern(pattern, StringTable.Get(1869676166), GetCurrentHeight(), margin);
                SetTop(top);
                // The separator goes only between digits, never after the last one.
                if (i < 4)
                {
                    DrawPattern(StringTable.Get(1869674765), StringTable.Get(1869674511), GetCurrentHeight(), margin);
                }
            }
        }
        // The end is taken from the current X after drawing, so DrawPattern is expected to advance
        // X.
        GetBounds().SetEnd(GetX());
        SetCurrentHeight(savedHeight);
    }
    private void InitializeTables()
    {
        oddCodes = new System.Collections.Hashtable();
        oddCodes.Add('0', StringTable.Get(1869674879));
        oddCodes.Add('1', StringTable.Get(1869674866));
        oddCodes.Add('2', StringTable.Get(1869674853));
        oddCodes.Add('3', StringTable.Get(1869674840));
        oddCodes.Add('4', StringTable.Get(1869674835));
        oddCodes.Add('5', StringTable.Get(1869674822));
        oddCodes.Add('6', StringTable.Get(1869674809));
        oddCodes.Add('7', StringTable.Get(1869674796));
        oddCodes.Add('8', StringTable.Get(1869674791));
        oddCodes.Add('9', StringTable.Get(1869674778));
        evenCodes = new System.Collections.Hashtable();
        evenCodes.Add('0', StringTable.Get(1869674985));
        evenCodes.Add('1', StringTable.Get(1869674972));
        evenCodes.Add('2', StringTable.Get(1869674967));
        evenCodes.Add('3', StringTable.Get(1869674954));
        evenCodes.Add('4', StringTable.Get(1869674941));
        evenCodes.Add('5', StringTable.Get(1869674928));
        evenCodes.Add('6', StringTable.Get(1869674923));
        evenCodes.Add('7', StringTable.Get(1869674910));
        evenCodes.Add('8', StringTable.Get(1869674897));
        evenCodes.Add('9', StringTable.Get(1869674884));
        parityPatterns = new string[]{StringTable.Get(1869674496), StringTable.Get(1869675508), StringTable.Get(1869675496), StringTable.Get(1869675484), StringTable.Get(1869675472), StringTable.Get(1869675460), StringTable.Get(1869675448), StringTable.Get(1869675436), StringTable.Get(1869675424), StringTable.Get(1869675412)};
    }
}
