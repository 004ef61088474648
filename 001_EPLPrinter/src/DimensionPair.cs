using System;

internal sealed class DimensionPair : Dimensions
{
    private int height;
    private int width = 1;
    public DimensionPair() {}
    internal override PrinterCommandCode __nc14dfaee306d096badf87d2f()
    {
        return PrinterCommandCode.Plain;
    }

    internal int GetWidth()
    {
        return width;
    }

    internal void SetWidth(int a)
    {
        width = a;
    }

    internal int GetHeight()
    {
        return height;
    }

    internal void SetHeight(int a)
    {
        height = a;
    }

    /// <summary>
    /// Fields that are missing or blank keep their current value. A parsed number is stored as its
    /// absolute value, so "-5" sets 5. NumberParser.ParseInt receives the current value as its second
    /// argument.
    /// </summary>
    internal override void ParseDimensions(string a, char b)
    {
        string[] array = a.Split(b);

        if (array != null && array.Length > 0)
        {
            if (!string.IsNullOrWhiteSpace(array[0]))
                SetWidth(Math.Abs(NumberParser.ParseInt(array[0], GetWidth())));
        }
        if (array.Length > 1 && !string.IsNullOrWhiteSpace(array[1]))
            SetHeight(Math.Abs(NumberParser.ParseInt(array[1], GetHeight())));
        
    }
}
