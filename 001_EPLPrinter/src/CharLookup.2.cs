abstract partial class CharLookup
{
	/// <summary>
	/// Unlike the Find methods, this has no fallback.
	/// </summary>
	public static CharEntry GetEntry(char ch)
	{
		return Entries[ch];
	}
	public static GlyphRun FindGlyphRun(char ch)
	{
		// Lookups that miss fall back to shared defaults instead of throwing.
		if (CharToLgMap.ContainsKey(ch))
			return CharToLgMap[ch];
		return GlyphRun.emz;
	}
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
	public static string FindString(char ch)
	{
		if (CharToStringMap.ContainsKey(ch))
			return CharToStringMap[ch];
		return null;
	}
	public static char FindChar(string name)
	{
		if (StringToCharMap.ContainsKey(name))
			return StringToCharMap[name];
		// A miss returns U+FFFF, a Unicode noncharacter, so callers must compare against it rather
		// than expect an exception.
		return '\uFFFF';
	}
}
