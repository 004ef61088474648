/*
 * Stores four non-negative margin values, also reachable under the global alias BarcodePadding.
 * The constructor rejects a negative side with ArgumentException, while the setters clamp
 * negatives to 0. FormatValues and ParseValues convert all four values to and from text in left,
 * top, right, bottom order, using the invariant culture.
 */
global using BarcodePadding = Margins;

using System;
using System.Globalization;

internal sealed class Margins
{
    private double left;
    private double right;
    private double bottom;
    private double top;

    public Margins(double left, double top, double right, double bottom)
    {
        if (left < 0)
            throw new System.ArgumentException
              (StringTable.bad(1869650079), StringTable.bad(1869650002));

        if (top < 0)
            throw new System.ArgumentException
              (StringTable.bad(1869649989), StringTable.bad(1869650943));

        if (right < 0)
            throw new System.ArgumentException
              (StringTable.bad(1869650930), StringTable.bad(1869650854));

        if (bottom < 0)
            throw new System.ArgumentException
              (StringTable.bad(1869650841), StringTable.bad(1869650766));

        this.left = left;
        this.top = top;
        this.right = right;
        this.bottom = bottom;
    }

    /// <summary>
    /// The same value on all four sides.
    /// </summary>
    public Margins(double all)
        : this(all, all, all, all)
    {
    }



    public double GetLeft()
    {
        return left;
    }



    /// <summary>
    /// Setters clamp rather than throw: SetLeft(-2) stores 0.
    /// </summary>
    public void SetLeft(double value)
    {
        left = value < 0 ? 0 : value;
    }
    public double GetRight()
    {
        return right;
    }



    public void SetRight(double value)
    {
        right = value < 0 ? 0 : value;
    }
    public double GetTop()
    {
        return top;
    }



    public void SetTop(double value)
    {
        top = value < 0 ? 0 : value;
    }
    public double GetBottom()
    {
        return bottom;
    }



    public void SetBottom(double value)
    {
        bottom = value < 0 ? 0 : value;
    }

    internal string FormatValues()
    {
        string[] margins = new string[4]
          {
    GetLeft().ToString(CultureInfo.InvariantCulture),
    GetTop().ToString(CultureInfo.InvariantCulture),
    GetRight().ToString(CultureInfo.InvariantCulture),
    GetBottom().ToString(CultureInfo.InvariantCulture) };

        // The separator comes from StringTable, while ParseValues always splits on ','.
        string stringMargins = string.Join(
          StringTable.bad(1869657873), margins);

        return stringMargins;
    }

    /// <summary>
    /// Null or empty input changes nothing. Any failure is swallowed, but sides already set keep
    /// their new values: "1,2,x,4" sets left to 1 and top to 2, then parsing "x" throws, and right
    /// and bottom stay unchanged. Parts after the fourth are ignored, and negative numbers are
    /// clamped to 0 by the setters.
    /// </summary>
    internal void ParseValues(string margins)
    {
        try
        {
            if (!string.IsNullOrEmpty(margins))
            {
                string[] splitMargins =
                  margins.Split(',');

                SetLeft(
                  double.Parse(
                    splitMargins[0], CultureInfo.InvariantCulture));
                SetTop(
                  double.Parse(
                    splitMargins[1], CultureInfo.InvariantCulture));

                SetRight(
                  double.Parse(
                    splitMargins[2], CultureInfo.InvariantCulture));

                SetBottom(
                  double.Parse(
                    splitMargins[3], CultureInfo.InvariantCulture));
            }
        }
        catch { }
    }
}
