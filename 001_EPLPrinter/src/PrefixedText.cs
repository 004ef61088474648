/*
 * Accepts content only if it matches Signature and throws PrinterException otherwise. When the
 * symbol is built, the checksum is turned on and the 'Ó' character is put in front of the saved
 * text.
 */
using System.Runtime.CompilerServices;

internal sealed class PrefixedText : Gs1Encoder
{
	internal static string Signature = StringTable.Get(1869646572);

	private string text = string.Empty;

	[SpecialName]
	public override string GetContent()
	{
		return base.GetContent();
	}

	[SpecialName]
	public override void SetContent(string value)
	{
		if (!EncoderBase.MatchesPattern(value, Signature))
		{
			throw new PrinterException(11000);
		}
		text = value;
		base.SetContent(value);
	}

	protected override void BuildSymbol()
	{
		SetHasChecksum(true);
		char c = 'Ó';
		// The base content gets the prefixed form, while the text field keeps the value without
		// the prefix, so the auto label shows the unprefixed text.
		base.SetContent(c + text);
		base.BuildSymbol();
		if (GetAutoLabel())
		{
			SetLabel(text);
		}
	}
}
