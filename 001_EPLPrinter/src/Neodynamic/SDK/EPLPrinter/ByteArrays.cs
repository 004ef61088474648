/*
 * Compares byte arrays, either on their first four bytes only or on their full length and
 * contents.
 */
namespace Neodynamic.SDK.EPLPrinter;

internal sealed class ByteArrays
{
	/// <summary>
	/// Both arrays must hold at least four bytes, or indexing throws.
	/// </summary>
	internal static bool MatchesHeader(byte[] a, byte[] b)
	{
		if (a[0] != b[0])
		{
			return false;
		}
		if (a[1] != b[1])
		{
			return false;
		}
		if (a[2] != b[2])
		{
			return false;
		}
		return a[3] == b[3];
	}

	internal static bool ArraysEqual(byte[] a, byte[] b)
	{
		if (a.Length != b.Length)
		{
			return false;
		}
		for (int i = 0; i < a.Length; i++)
		{
			if (a[i] != b[i])
			{
				return false;
			}
		}
		return true;
	}
}
