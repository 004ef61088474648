/*
 * Rounds a double or float to an int, with halves going away from zero, and raises any result
 * below 1 to 1.
 */
using System;

internal static class NumericExtensions
{
	internal static int ToPositiveInt(this double value)
	{
		int num = (int)Math.Round(value, 0, MidpointRounding.AwayFromZero);
		if (num < 1)
		{
			return 1;
		}
		return num;
	}

	internal static int ToPositiveInt(this float value)
	{
		return ((double)value).ToPositiveInt();
	}
}
