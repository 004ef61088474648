/*
 * Answers character lookups from static tables. It maps a char to an entry, a glyph run, token
 * info, key info and a string name, and maps a name back to a char. Each Find method falls back to
 * a fixed default instead of throwing when the key is absent, so callers must compare results
 * against those defaults. The static tables must be filled before any lookup, or the first access
 * throws NullReferenceException.
 */
using System.Collections.Generic;

internal abstract partial class CharLookup
{
    /// <summary>
    /// Indexed directly by the char's code, so its length must exceed every char code passed to
    /// GetEntry.
    /// </summary>
    private static CharEntry[] Entries;
    private static Dictionary<char, GlyphRun> CharToLgMap;
    private static Dictionary<char, TokenInfo> CharToDtMap;
    private static Dictionary<char, KeyInfo> CharToDxMap;
    private static Dictionary<char, string> CharToStringMap;
    private static Dictionary<string, char> StringToCharMap;
    private static int[] IndexTable01;
    private static int[] IndexTable02;
    private static int[] IndexTable03;
    private static int[] IndexTable04;
    private static int[] IndexTable05;
    private static int[] IndexTable06;
    private static int[] IndexTable07;
    private static int[] IndexTable08;
    private static int[] IndexTable09;
    private static int[] IndexTable10;
    private static int[] IndexTable11;
    private static int[] IndexTable12;
    private static int[] IndexTable13;
    private static int[] IndexTable14;
    private static int[] IndexTable15;
    private static int[] IndexTable16;
    private static int[] IndexTable17;
    private static int[] IndexTable18;
    private static int[] IndexTable19;
    private static int[] IndexTable20;
    private static int[] IndexTable21;
    private static int[] IndexTable22;
    private static int[] IndexTable23;
    private static int[] IndexTable24;
    private static int[] IndexTable25;
    private static int[] IndexTable26;
    private static int[] IndexTable27;
    private static int[] IndexTable28;
    private static int[] IndexTable29;
    private static int[] IndexTable30;
    private static int[] IndexTable31;
    private static int[] IndexTable32;
    private static int[] IndexTable33;
    private static int[] IndexTable34;
    private static int[] IndexTable35;
    private static int[] IndexTable36;
    private static int[] IndexTable37;
    private static int[] IndexTable38;
    private static int[] IndexTable39;
    private static int[] IndexTable40;
    private static int[] IndexTable41;
    private static int[] IndexTable42;
    private static int[] IndexTable43;
    private static int[] IndexTable44;
    private static int[] IndexTable45;
    private static int[] IndexTable46;
    private static int[] IndexTable47;
    private static int[] IndexTable48;
    private static int[] IndexTable49;
    private static int[] IndexTable50;
    private static int[] IndexTable51;
    private static int[] IndexTable52;
    private static int[] IndexTable53;
    private static int[] IndexTable54;
    private static int[] IndexTable55;
    private static int[] IndexTable56;
    private static int[] IndexTable57;
    private static int[] IndexTable58;
    private static int[] IndexTable59;
    private static int[] IndexTable60;
    private static int[] IndexTable61;
    private static int[] IndexTable62;
    private static int[] IndexTable63;
    private static int[] IndexTable64;
    private static int[] IndexTable65;
    private static int[] IndexTable66;
    private static int[] IndexTable67;
	public static CharEntry GetEntry(char ch)
	{
		return Entries[ch];
	}
	/// <summary>
	/// Checks for the key and then reads it, so a present key is looked up twice. A missing char
	/// yields GlyphRun.emz rather than null.
	/// </summary>
	public static GlyphRun FindGlyphRun(char ch)
	{
		if (CharToLgMap.ContainsKey(ch))
			return CharToLgMap[ch];
		return GlyphRun.emz;
	}
	/// <summary>
	/// An absent char gives 0, which callers cannot tell apart from a stored value of 0.
	/// </summary>
	public static KeyInfo FindKeyInfo(char ch)
	{
		if (CharToDxMap.ContainsKey(ch))
			return CharToDxMap[ch];
		return 0;
	}
	public static TokenInfo FindTokenInfo(char ch)
	{
		if (CharToDtMap.ContainsKey(ch))
			return CharToDtMap[ch];
		return 0;
	}
	/// <summary>
	/// Returns null for an unmapped char, so callers must null-check before using the name.
	/// </summary>
	public static string FindString(char ch)
	{
		if (CharToStringMap.ContainsKey(ch))
			return CharToStringMap[ch];
		return null;
	}
	/// <summary>
	/// A null name throws ArgumentNullException from ContainsKey. An unknown name returns U+FFFF, a
	/// Unicode noncharacter, which serves as the not-found marker.
	/// </summary>
	public static char FindChar(string name)
	{
		if (StringToCharMap.ContainsKey(name))
			return StringToCharMap[name];
		return '\uFFFF';
	}
}
