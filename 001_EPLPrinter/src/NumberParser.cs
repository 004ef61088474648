using System.Globalization;
using System.Text;

/// <summary>
/// Parses the numeric fields of EPL command parameters. A field that does not parse leaves the
/// caller's current value, which is passed in as the default. Numbers use the invariant culture,
/// so the decimal separator is always '.'.
/// </summary>
internal static class NumberParser
{
    internal static int ParseInt(string value, int defaultValue)
    {
        int result;
        return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
    }

    internal static float ParseFloat(string value, float defaultValue)
    {
        float result;
        return float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
    }

    /// <summary>
    /// The check value that follows Base64 graphic data: the CRC-16 of the encoded text's ASCII
    /// bytes (CCITT polynomial 0x1021, initial value 0), as four uppercase hex digits.
    /// </summary>
    internal static string Crc16Hex(string value)
    {
        int crc = 0;
        foreach (byte b in Encoding.ASCII.GetBytes(value))
        {
            crc ^= b << 8;
            for (int bit = 0; bit < 8; bit++)
            {
                crc = (crc & 0x8000) != 0 ? (crc << 1) ^ 0x1021 : crc << 1;
            }
            crc &= 0xFFFF;
        }
        return crc.ToString("X4", CultureInfo.InvariantCulture);
    }
}
