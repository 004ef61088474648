using System.Collections.Generic;

/// <summary>
/// Code 49 (ANSI/AIM BC6-2000), the encoder that Render creates for BarcodeSymbology.Code49. The
/// data becomes code characters of value 0 to 48, seven to a row with a row check character; the
/// last row ends with the symbol check characters and the row count and mode. Each row is a start
/// bar and space, four symbol characters of 16 modules (two code characters each) and a 4-module
/// stop bar, 70 modules; the rows are GetBarHeight() tall, with a one-module separator bar above,
/// between and below them.
/// </summary>
internal sealed partial class Pdf417Barcode : EncoderBase
{
    // Code character values 0 to 42. 43 and 44 are Shift 1 and Shift 2, 48 the numeric shift and
    // the pad character.
    private const string Characters = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ-. $/+%";
    private const int Shift1 = 43;
    private const int Shift2 = 44;
    private const int NumericShift = 48;

    // Table 7: the ASCII characters written as Shift 1 or Shift 2 and a second character. Control
    // characters 0 to 31 take Shift 1 and the character at their place in Shift1Controls, small
    // letters Shift 2 and the capital.
    private const string Shift1Controls = " ABCDEFGHIJKLMNOPQRSTUVWXYZ12345";
    private const string Shift1From = "!\"#&'()*,:";
    private const string Shift1To = "67890-.$/+";
    private const string Shift2From = ";<=>?@[\\]^_`{|}~\u007f";
    private const string Shift2To = "1234567890-.$/+% ";

    // Table 4: the parity of the four symbol characters of rows 1 to 7; the last row is all even.
    private static readonly string[] RowParity = { "OEEO", "EOEO", "OOEE", "EEOO", "OEOE", "EOOE", "OOOO" };

    // Table 5: the X check weights by symbol character position; the Y weights are the same
    // sequence one position on, the Z weights two positions on.
    private static readonly int[] Weights = { 1, 9, 31, 26, 2, 12, 17, 23, 37, 18, 22, 6, 27, 44, 15, 43, 39, 11, 13, 5, 41, 33, 36, 8, 4, 32, 3, 19, 40, 25, 29, 10 };

    internal override void Encode()
    {
        if (GetContent() == null || GetContent().Length == 0)
            throw new PrinterException(10000);

        List<int> codes = ToCodeCharacters(GetContent());

        // The starting mode takes the place of a leading numeric shift, Shift 1 or Shift 2.
        int mode = 0;
        if (codes[0] == NumericShift)
            mode = 2;
        else if (codes[0] == Shift1)
            mode = 4;
        else if (codes[0] == Shift2)
            mode = 5;
        if (mode != 0)
            codes.RemoveAt(0);

        if (codes.Count > 49)
            throw new PrinterException(15000);

        int[][] grid = Arrange(codes, mode);

        base.Encode();
        DrawRows(grid);

        if (GetAutoLabel())
            SetLabel(GetContent());
    }

    /// <summary>
    /// Spells the data in code characters (Table 7). A run of five or more digits goes in numeric
    /// mode: a numeric shift, each five digits as three base-48 characters, and what is left of
    /// the run as one digit (one left), three digits in two characters (three left), 100000 plus
    /// four digits in three characters (four left, or two left, then the last seven digits as four
    /// and three); a further numeric shift returns when data follows.
    /// </summary>
    private static List<int> ToCodeCharacters(string data)
    {
        List<int> codes = new List<int>();
        int i = 0;
        while (i < data.Length)
        {
            int run = 0;
            while (i + run < data.Length && data[i + run] >= '0' && data[i + run] <= '9')
                run++;

            if (run < 5)
            {
                AddCharacter(codes, data[i]);
                i++;
                continue;
            }

            codes.Add(NumericShift);
            int end = i + run;
            while (end - i >= 5 && end - i != 7)
            {
                AddBase48(codes, int.Parse(data.Substring(i, 5)), 3);
                i += 5;
            }
            if (end - i == 7)
            {
                AddBase48(codes, 100000 + int.Parse(data.Substring(i, 4)), 3);
                i += 4;
            }
            if (end - i == 4)
                AddBase48(codes, 100000 + int.Parse(data.Substring(i, 4)), 3);
            else if (end - i == 3)
                AddBase48(codes, int.Parse(data.Substring(i, 3)), 2);
            else if (end - i == 1)
                codes.Add(data[i] - '0');
            i = end;

            if (i < data.Length)
                codes.Add(NumericShift);
        }
        return codes;
    }

    private static void AddCharacter(List<int> codes, char c)
    {
        int index;
        if (c < 32)
        {
            codes.Add(Shift1);
            codes.Add(Characters.IndexOf(Shift1Controls[c]));
        }
        else if (c >= 'a' && c <= 'z')
        {
            codes.Add(Shift2);
            codes.Add(Characters.IndexOf(char.ToUpperInvariant(c)));
        }
        else if ((index = Shift1From.IndexOf(c)) >= 0)
        {
            codes.Add(Shift1);
            codes.Add(Characters.IndexOf(Shift1To[index]));
        }
        else if ((index = Shift2From.IndexOf(c)) >= 0)
        {
            codes.Add(Shift2);
            codes.Add(Characters.IndexOf(Shift2To[index]));
        }
        else if ((index = Characters.IndexOf(c)) >= 0)
        {
            codes.Add(index);
        }
        else
        {
            throw new PrinterException(11000);
        }
    }

    private static void AddBase48(List<int> codes, int value, int count)
    {
        for (int n = count - 1; n >= 0; n--)
            codes.Add(value / (int)System.Math.Pow(48, n) % 48);
    }

    /// <summary>
    /// Lays the code characters out in rows of eight: seven data characters, padded with 48, and
    /// a row check character, their sum modulo 49. The data shares the last row (its first two
    /// characters) when it leaves no more than two there in a symbol of two to six rows; else a
    /// last row is added. The last row holds the Z check (seven and eight rows), the Y and X checks
    /// and the row count and mode 7 × (rows - 2) + mode. Each check is a weighted sum of the
    /// symbol character values before it, plus its weight of the row count and mode, modulo 2401.
    /// </summary>
    private static int[][] Arrange(List<int> codes, int mode)
    {
        int dataRows = System.Math.Max(1, (codes.Count + 6) / 7);
        int inLast = codes.Count - 7 * (dataRows - 1);
        int rows = dataRows >= 2 && dataRows <= 6 && inLast <= 2 ? dataRows : dataRows + 1;

        int[][] grid = new int[rows][];
        for (int r = 0; r < rows; r++)
        {
            grid[r] = new int[8];
            for (int c = 0; c < 7; c++)
                grid[r][c] = 7 * r + c < codes.Count ? codes[7 * r + c] : NumericShift;
        }

        int[] last = grid[rows - 1];
        int rowsAndMode = 7 * (rows - 2) + mode;
        last[6] = rowsAndMode;

        int x = 20 * rowsAndMode;
        int y = 16 * rowsAndMode;
        int z = 38 * rowsAndMode;
        int position = 0;
        for (int r = 0; r < rows - 1; r++)
        {
            grid[r][7] = RowCheck(grid[r]);
            for (int w = 0; w < 4; w++, position++)
            {
                int value = grid[r][2 * w] * 49 + grid[r][2 * w + 1];
                x += Weights[position] * value;
                y += Weights[position + 1] * value;
                z += Weights[position + 2] * value;
            }
        }

        if (rows > 6)
            SetPair(last, 0, z);
        int first = last[0] * 49 + last[1];
        x += Weights[position] * first;
        y += Weights[position + 1] * first;
        SetPair(last, 2, y);
        x += Weights[position + 1] * (last[2] * 49 + last[3]);
        SetPair(last, 4, x);
        last[7] = RowCheck(last);
        return grid;
    }

    private static void SetPair(int[] row, int at, int check)
    {
        row[at] = check % 2401 / 49;
        row[at + 1] = check % 2401 % 49;
    }

    private static int RowCheck(int[] row)
    {
        int sum = 0;
        for (int c = 0; c < 7; c++)
            sum += row[c];
        return sum % 49;
    }

    private void DrawRows(int[][] grid)
    {
        double unit = GetUnitWidth();
        double height = GetBarHeight();
        double y = 0.0;

        for (int r = 0; r < grid.Length; r++)
        {
            DrawSeparator(y);
            y += unit;

            string parity = r == grid.Length - 1 ? "EEEE" : RowParity[r];
            SetCursorX(0.0);
            LookupTables.AddModules(this, 11, height, y);
            for (int w = 0; w < 4; w++)
            {
                int value = grid[r][2 * w] * 49 + grid[r][2 * w + 1];
                LookupTables.AddModules(this, parity[w] == 'E' ? EvenPatterns[value] : OddPatterns[value], height, y);
            }
            LookupTables.AddModules(this, 4, height, y);
            y += height;
        }
        DrawSeparator(y);
    }

    private void DrawSeparator(double y)
    {
        SetCursorX(0.0);
        AddElement(true, 70 * GetUnitWidth(), GetUnitWidth(), y);
    }
}
