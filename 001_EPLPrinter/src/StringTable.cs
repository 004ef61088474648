using System.Globalization;

/// <summary>
/// Stand-in for the library's hidden string table. The code keeps its strings out of sight behind
/// numeric ids; this class holds no text and decodes nothing. Each member answers a neutral
/// placeholder made from the id alone (its decimal digits), so callers that key dictionaries or
/// compare by these strings still get distinct values, and nothing chosen by a hidden string can be
/// chosen at run time.
/// </summary>
internal static class StringTable
{
    internal static string Get(int id)
    {
        return id.ToString(CultureInfo.InvariantCulture);
    }

    internal static string bad(int id)
    {
        return id.ToString(CultureInfo.InvariantCulture);
    }
}
