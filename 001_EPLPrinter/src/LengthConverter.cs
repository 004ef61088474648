using System;
using System.Collections.Generic;

/// <summary>
/// Length conversions for the barcode renderers, and two small character and byte helpers. The
/// symbol geometry is laid out in inches; a length in another MeasureUnit is converted on its way
/// in, and inches become pixels or whole printer dots at a given dpi.
/// </summary>
internal static class LengthConverter
{
    private static double UnitsPerInch(MeasureUnit unit)
    {
        return unit == MeasureUnit.Millimeter ? 25.4 : 1d;
    }

    internal static double ToInches(MeasureUnit unit, double value)
    {
        return value / UnitsPerInch(unit);
    }

    internal static double ConvertUnits(MeasureUnit from, double value, MeasureUnit to)
    {
        if (from == to)
        {
            return value;
        }
        return value / UnitsPerInch(from) * UnitsPerInch(to);
    }

    internal static float ToPixels(double inches, float dpi)
    {
        return (float)(inches * dpi);
    }

    /// <summary>
    /// Rounds a length given in unit to the nearest whole number of dots at dpi, and returns it in
    /// the same unit.
    /// </summary>
    internal static double SnapToDots(double value, MeasureUnit unit, double dpi)
    {
        double dots = Math.Round(ToInches(unit, value) * dpi, MidpointRounding.AwayFromZero);
        return dots / dpi * UnitsPerInch(unit);
    }

    /// <summary>
    /// The number of whole dots that covers a length in inches at dpi, rounded up. The product is
    /// first rounded to a thousandth of a dot, so that 3/203 in at 203 dpi gives 3, not 4.
    /// </summary>
    internal static int ToWholeDots(double inches, double dpi)
    {
        return (int)Math.Ceiling(Math.Round(inches * dpi, 3));
    }

    /// <summary>
    /// True for the decimal digits '0' to '9'.
    /// </summary>
    internal static bool IsValidCharacter(char c)
    {
        return c >= '0' && c <= '9';
    }

    internal static IEnumerable<int> ToIntArray(byte[] bytes)
    {
        return Array.ConvertAll(bytes, b => (int)b);
    }
}
