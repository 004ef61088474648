/*
 * An element type whose only member here reports the Normal command code.
 */
namespace Neodynamic.SDK.EPLPrinter
{
	internal sealed class NoEmitMarker : Dimensions
	{
		internal override PrinterCommandCode GetCommandCode()
		{
			return PrinterCommandCode.Normal;
		}
	}
}
