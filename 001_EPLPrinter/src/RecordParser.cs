/*
 * Holds one delimited record as two floats, then two ints, plus a byte list, and reports itself as
 * an always-active GraphicWidth command.
 */
using System;
using System.Collections.Generic;

internal sealed class RecordParser : Dimensions
{
	// Fields
	private float firstValue;

	private float secondValue;

	private int thirdValue;

	private int fourthValue;

	/// <summary>
	/// It is readonly, so GetValues always returns this same list, which callers fill or read in
	/// place.
	/// </summary>
	private readonly List<byte> values = new List<byte>();

	internal float GetFirstValue()
	{
		return this.firstValue;
	}

	internal void SetFirstValue(float a)
	{
		this.firstValue = a;
	}

	internal float GetSecondValue()
	{
		return this.secondValue;
	}

	internal void SetSecondValue(float a)
	{
		this.secondValue = a;
	}

	internal int GetThirdValue()
	{
		return this.thirdValue;
	}

	internal void SetThirdValue(int a)
	{
		this.thirdValue = a;
	}

	internal int GetFourthValue()
	{
		return this.fourthValue;
	}

	internal void SetFourthValue(int a)
	{
		this.fourthValue = a;
	}

	internal List<byte> GetValues()
	{
		return this.values;
	}

	internal override PrinterCommandCode GetCommandCode()
	{
		return PrinterCommandCode.GraphicWidth;
	}

	internal override bool IsActive()
	{
		return true;
	}

	/// <summary>
	/// Reads at most the first four fields split on b. A missing or whitespace-only field leaves
	/// the current value as it is, and Math.Abs keeps each stored value non-negative. For "-2.5,,7"
	/// with b ',', a parse of -2.5 stores 2.5, the second value stays and the third becomes 7.
	/// </summary>
	internal override void ReadFields(string a, char b)
	{
		string[] array = a.Split(new char[]
		{
		b
		});
		if (array.Length != 0 && !string.IsNullOrWhiteSpace(array[0]))
		{
			this.SetFirstValue(Math.Abs(NumberParser.ParseFloat(array[0], this.GetFirstValue())));
		}
		if (array.Length > 1 && !string.IsNullOrWhiteSpace(array[1]))
		{
			this.SetSecondValue(Math.Abs(NumberParser.ParseFloat(array[1], this.GetSecondValue())));
		}
		if (array.Length > 2 && !string.IsNullOrWhiteSpace(array[2]))
		{
			this.SetThirdValue(Math.Abs(NumberParser.ParseInt(array[2], this.GetThirdValue())));
		}
		if (array.Length > 3 && !string.IsNullOrWhiteSpace(array[3]))
		{
			this.SetFourthValue(Math.Abs(NumberParser.ParseInt(array[3], this.GetFourthValue())));
		}
	}
}
