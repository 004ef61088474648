/// <summary>
/// Per-character property values of CharLookup. Nothing fills its tables, so only the defaults
/// that its lookups return on a miss are named.
/// </summary>
internal enum GlyphRun
{
    emz,
}

internal enum KeyInfo
{
}

internal enum TokenInfo
{
}

internal sealed class CharEntry
{
}
