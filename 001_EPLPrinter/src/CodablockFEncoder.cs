using System;
using System.Collections.Generic;

/// <summary>
/// Codablock F (AIM Europe USS Codablock F): the content in 2 to 44 rows of Code 128 symbol
/// values, each row Start A, a code set selector (Shift, which reads the row indicator in B and
/// leaves the row in A, or Code B, or Code C), the row indicator, the same number (4 to 62) of
/// data columns, the row's mod-103 check value and the stop. The first row's indicator is the
/// row count less 2, row r's is 42 + r; the last row ends its data columns with the symbol check
/// values K1 and K2 (mod 86 over the data chars). The data is that of the Code 128 encoder
/// (ValueHolderBase, whose values, code sets and patterns are used): ASCII and chars 300 to 303
/// for FNC1 to FNC4. Rows are the bar height tall, with one-module bars above, below and
/// between them; the bars between rows leave out the start and stop chars.
/// </summary>
internal sealed class CodablockFEncoder : EncoderBase
{
    private const int MinColumns = 4;
    private const int MaxColumns = 62;
    private const int MaxRows = 44;

    // One row's values from Start A to its last data column, and its code set at that point.
    private sealed class Row
    {
        internal List<int> values = new List<int>();
        internal Code128CharSet set;
        internal int free;
    }

    internal override void Encode()
    {
        string data = GetContent();
        if (data == null || data.Length == 0)
            throw new PrinterException(10000);

        foreach (char c in data)
        {
            if (ValueHolderBase.ValueIn(Code128CharSet.A, c) < 0 && ValueHolderBase.ValueIn(Code128CharSet.B, c) < 0)
                throw new PrinterException(11000);
        }

        // About as many columns as rows of chars; more columns while the rows exceed 44.
        int columns = Math.Max(MinColumns, Math.Min(MaxColumns, (int)Math.Sqrt(data.Length)));
        List<Row> rows = Pack(data, columns);
        while (rows.Count > MaxRows)
        {
            if (++columns > MaxColumns)
                throw new PrinterException(15000);
            rows = Pack(data, columns);
        }

        base.Encode();
        Finish(rows, data);
        Draw(rows, columns);
    }

    /// <summary>
    /// Fills rows of the given data columns from the content, choosing the code sets by the rules
    /// of the Code 128 encoder, and adds an empty last row when the check values K1 and K2 do not
    /// fit in the last one (a symbol has at least two rows).
    /// </summary>
    private static List<Row> Pack(string data, int columns)
    {
        List<Row> rows = new List<Row>();
        int pos = 0;
        while (pos < data.Length)
        {
            Row row = NewRow(StartSet(data, pos), columns);
            while (row.free > 0 && pos < data.Length)
            {
                if (!Next(data, ref pos, row))
                    break;
            }
            rows.Add(row);
        }

        if (rows.Count < 2 || rows[rows.Count - 1].free < 2)
            rows.Add(NewRow(Code128CharSet.B, columns));
        return rows;
    }

    private static Row NewRow(Code128CharSet set, int columns)
    {
        Row row = new Row();
        row.set = set;
        row.free = columns;
        row.values.Add(ValueHolderBase.StartAValue);
        row.values.Add(set == Code128CharSet.A ? ValueHolderBase.ShiftValue : set == Code128CharSet.B ? ValueHolderBase.CodeBValue : ValueHolderBase.CodeCValue);
        // The row indicator, set by Finish once the row count is known.
        row.values.Add(0);
        return row;
    }

    /// <summary>
    /// C for a run of four or more digits, else A when a control char comes before any
    /// lower-case char, else B.
    /// </summary>
    private static Code128CharSet StartSet(string data, int pos)
    {
        if (ValueHolderBase.DigitRun(data, pos) >= 4)
            return Code128CharSet.C;
        return ValueHolderBase.NextSingleSet(data, pos) == Code128CharSet.A ? Code128CharSet.A : Code128CharSet.B;
    }

    /// <summary>
    /// Adds the next char (a digit pair in C) to the row with any code set change it needs, or
    /// returns false when that does not fit in the row's free columns.
    /// </summary>
    private static bool Next(string data, ref int pos, Row row)
    {
        char c = data[pos];
        if (row.set == Code128CharSet.C)
        {
            if (c == ValueHolderBase.Fnc1)
            {
                Add(row, ValueHolderBase.Fnc1Value);
                pos++;
            }
            else if (ValueHolderBase.DigitRun(data, pos) >= 2)
            {
                Add(row, (c - '0') * 10 + data[pos + 1] - '0');
                pos += 2;
            }
            else
            {
                if (row.free < 2)
                    return false;
                row.set = ValueHolderBase.NextSingleSet(data, pos) == Code128CharSet.A ? Code128CharSet.A : Code128CharSet.B;
                Add(row, row.set == Code128CharSet.A ? ValueHolderBase.CodeAValue : ValueHolderBase.CodeBValue);
            }
            return true;
        }

        // An even run of four or more digits goes to C when at least two pairs fit; an odd run
        // first gives its first digit in A or B.
        int run = ValueHolderBase.DigitRun(data, pos);
        if (run >= 4 && run % 2 == 0 && row.free >= 3)
        {
            row.set = Code128CharSet.C;
            Add(row, ValueHolderBase.CodeCValue);
            return true;
        }

        int value = ValueHolderBase.ValueIn(row.set, c);
        if (value < 0)
        {
            if (row.free < 2)
                return false;
            Code128CharSet other = row.set == Code128CharSet.A ? Code128CharSet.B : Code128CharSet.A;
            value = ValueHolderBase.ValueIn(other, c);
            // Shift one char when the current set is needed again before the other one.
            if (ValueHolderBase.NextSingleSet(data, pos + 1) == row.set)
            {
                Add(row, ValueHolderBase.ShiftValue);
            }
            else
            {
                row.set = other;
                Add(row, other == Code128CharSet.A ? ValueHolderBase.CodeAValue : ValueHolderBase.CodeBValue);
            }
        }
        Add(row, value);
        pos++;
        return true;
    }

    private static void Add(Row row, int value)
    {
        row.values.Add(value);
        row.free--;
    }

    /// <summary>
    /// Sets the row indicators, fills each row's free columns with code set changes (Code C in A
    /// or B, Code B in C), ends the last row with K1 and K2, and appends each row's check value
    /// and the stop.
    /// </summary>
    private static void Finish(List<Row> rows, string data)
    {
        int k1 = 0;
        int k2 = 0;
        int i = 0;
        foreach (char c in data)
        {
            // Function chars are not data.
            if (c >= ValueHolderBase.Fnc1 && c <= ValueHolderBase.Fnc4)
                continue;
            k1 = (k1 + (i + 1) * c) % 86;
            k2 = (k2 + i * c) % 86;
            i++;
        }

        for (int r = 0; r < rows.Count; r++)
        {
            Row row = rows[r];
            bool last = r == rows.Count - 1;
            row.values[2] = IndicatorValue(r == 0 ? rows.Count - 2 : 42 + r, row.values[1] == ValueHolderBase.CodeCValue);

            while (row.free > (last ? 2 : 0))
            {
                bool inC = row.set == Code128CharSet.C;
                Add(row, inC ? ValueHolderBase.CodeBValue : ValueHolderBase.CodeCValue);
                row.set = inC ? Code128CharSet.B : Code128CharSet.C;
            }
            if (last)
            {
                Add(row, IndicatorValue(k1, row.set == Code128CharSet.C));
                Add(row, IndicatorValue(k2, row.set == Code128CharSet.C));
            }

            int checksum = row.values[0];
            for (int p = 1; p < row.values.Count; p++)
                checksum += p * row.values[p];
            row.values.Add(checksum % 103);
            row.values.Add(ValueHolderBase.StopValue);
        }
    }

    /// <summary>
    /// The value that carries a row indicator or check value n (0 to 85): the pair n in C; in A
    /// and B the value of the char n + 96 for n up to 31, of n up to 47, else of n + 10, as
    /// read in B.
    /// </summary>
    private static int IndicatorValue(int n, bool inC)
    {
        if (inC)
            return n;
        if (n <= 31)
            return n + 64;
        if (n <= 47)
            return n - 32;
        return n - 22;
    }

    private void Draw(List<Row> rows, int columns)
    {
        double unit = GetUnitWidth();
        double height = GetBarHeight();
        // Start, selector, indicator, the data columns and the check value, then the stop.
        int width = 11 * (columns + 4) + 13;

        Bar(0, width, 0.0);
        double y = unit;
        for (int r = 0; r < rows.Count; r++)
        {
            if (r > 0)
            {
                Bar(11, width - 24, y);
                y += unit;
            }
            SetCursorX(0.0);
            foreach (int value in rows[r].values)
                AddPattern(ValueHolderBase.patterns[value], value == ValueHolderBase.StopValue ? "bsbsbsb" : "bsbsbs", height, y);
            y += height;
        }
        Bar(0, width, y);
    }

    // A bar one module high from module start, length modules long.
    private void Bar(int start, int length, double y)
    {
        SetCursorX(start * GetUnitWidth());
        AddElement(true, length * GetUnitWidth(), GetUnitWidth(), y);
    }
}
