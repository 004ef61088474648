using System;

sealed class OriginSetting : Dimensions
{
	internal override void ReadFields(string value, char separator)
	{
		string[] parts = value.Split(new char[]
		{
			separator
		});
		// An empty or whitespace part leaves its stored value untouched, and parts after the
		// second are ignored.
		if (parts.Length >= 1 && !string.IsNullOrWhiteSpace(parts[0]))
		{
			// Stored as a magnitude, so "-3.5" becomes 3.5.
			WriteFirst(Math.Abs(NumberParser.ParseFloat(parts[0], ReadFirst())));
		}
		if (parts.Length >= 2 && !string.IsNullOrWhiteSpace(parts[1]))
		{
			WriteSecond(Math.Abs(NumberParser.ParseFloat(parts[1], ReadSecond())));
		}
	}

	private float first;

	private float second;

	internal override PrinterCommandCode GetCommandCode() => PrinterCommandCode.Reverse;

	internal float ReadFirst() => first;

	internal void WriteFirst(float value)
	{
		first = value;
	}

	internal float ReadSecond() => second;

	internal void WriteSecond(float value)
	{
		second = value;
	}
}
