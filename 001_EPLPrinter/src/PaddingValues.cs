using System.Runtime.CompilerServices;

internal sealed class PaddingValues : Dimensions
{
	private float left;

	private float top;

	private float right;

	private float bottom;

	[SpecialName]
	internal override PrinterCommandCode GetCommandCode()
	{
		return PrinterCommandCode.LabelOn;
	}

	[SpecialName]
	internal override bool IsActive()
	{
		return true;
	}

	internal float GetLeft()
	{
		return left;
	}

	internal void SetLeft(float value)
	{
		left = value;
	}

	internal float GetTop()
	{
		return top;
	}

	internal void SetTop(float value)
	{
		top = value;
	}

	internal float GetRight()
	{
		return right;
	}

	internal void SetRight(float value)
	{
		right = value;
	}

	internal float GetBottom()
	{
		return bottom;
	}

	internal void SetBottom(float value)
	{
		bottom = value;
	}

	internal override void ReadFields(string parseStr, char sep)
	{
		string[] array = parseStr.Split(sep);
		// Empty or blank fields keep the current value, so "5,,7" changes only left and right.
		// Negative inputs are stored as their absolute value.
		if (array.Length != 0 && !string.IsNullOrWhiteSpace(array[0]))
		{
			SetLeft(System.Math.Abs(NumberParser.ParseFloat(array[0], GetLeft())));
		}
		if (array.Length > 1 && !string.IsNullOrWhiteSpace(array[1]))
		{
			SetTop(System.Math.Abs(NumberParser.ParseFloat(array[1], GetTop())));
		}
		if (array.Length > 2 && !string.IsNullOrWhiteSpace(array[2]))
		{
			SetRight(System.Math.Abs(NumberParser.ParseFloat(array[2], GetRight())));
		}
		if (array.Length > 3 && !string.IsNullOrWhiteSpace(array[3]))
		{
			SetBottom(System.Math.Abs(NumberParser.ParseFloat(array[3], GetBottom())));
		}
	}
}
