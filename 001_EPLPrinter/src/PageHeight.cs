/*
 * Holds a single float scale, 1218 by default, for the command with code Quoted. ReadFields reads
 * only the first delimited field, stores its absolute value, and keeps the current scale when that
 * field is blank.
 */
using System;
using System.Runtime.CompilerServices;

internal sealed class PageHeight : Dimensions
{
	private float scale = 1218f;

	[SpecialName]
	internal override PrinterCommandCode GetCommandCode()
	{
		return PrinterCommandCode.Quoted;
	}

	internal float GetScale()
	{
		return scale;
	}

	internal void SetScale(float value)
	{
		scale = value;
	}

	internal override void ReadFields(string text, char delimiter)
	{
		string[] array = text.Split(delimiter);
		if (array.Length != 0 && !string.IsNullOrWhiteSpace(array[0]))
		{
			SetScale(Math.Abs(NumberParser.ParseFloat(array[0], GetScale())));
		}
	}
}
