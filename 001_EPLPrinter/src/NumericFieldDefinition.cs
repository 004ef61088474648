/*
 * Stores the fields of the command with code Centered: two non-negative numbers, a separator
 * character that defaults to 'N', a fourth number and a label. ReadFields splits the text on the
 * delimiter and fills these fields by position. A missing or blank position keeps the current
 * value.
 */
using System;
using System.Runtime.CompilerServices;

internal sealed class NumericFieldDefinition : Dimensions
{
	private int firstNumber;

	private int secondNumber;

	private int fourthNumber;

	private char separator = 'N';

	private string label = string.Empty;

	[SpecialName]
	internal override PrinterCommandCode GetCommandCode()
	{
		return PrinterCommandCode.Centered;
	}

	internal int GetFirstNumber()
	{
		return firstNumber;
	}

	internal void SetFirstNumber(int value)
	{
		firstNumber = value;
	}

	internal int GetSecondNumber()
	{
		return secondNumber;
	}

	internal void SetSecondNumber(int value)
	{
		secondNumber = value;
	}

	internal char GetSeparator()
	{
		return separator;
	}

	internal void SetSeparator(char value)
	{
		separator = value;
	}

	internal int GetFourthNumber()
	{
		return fourthNumber;
	}

	internal void SetFourthNumber(int value)
	{
		fourthNumber = value;
	}

	internal string GetLabel()
	{
		return label;
	}

	internal void SetLabel(string value)
	{
		label = value;
	}

	internal override void ReadFields(string text, char delimiter)
	{
		string[] array = text.Split(delimiter);
		if (array.Length != 0 && !string.IsNullOrWhiteSpace(array[0]))
		{
			// A negative parsed value is stored as its absolute value. The current value is passed
			// to the parser as its second argument.
			SetFirstNumber(Math.Abs(NumberParser.ParseInt(array[0], GetFirstNumber())));
		}
		if (array.Length > 1 && !string.IsNullOrWhiteSpace(array[1]))
		{
			SetSecondNumber(Math.Abs(NumberParser.ParseInt(array[1], GetSecondNumber())));
		}
		if (array.Length > 2 && !string.IsNullOrWhiteSpace(array[2]))
		{
			// Only the first character is kept, so "XY" gives 'X'.
			SetSeparator(array[2][0]);
		}
		if (array.Length > 3 && !string.IsNullOrWhiteSpace(array[3]))
		{
			// This field uses int.Parse rather than NumberParser, so non-numeric text throws
			// FormatException and a minus sign is kept.
			SetFourthNumber(int.Parse(array[3]));
		}
		if (array.Length > 4 && !string.IsNullOrWhiteSpace(array[4]))
		{
			// The label is stored as it is, including any surrounding spaces.
			SetLabel(array[4]);
		}
	}
}
