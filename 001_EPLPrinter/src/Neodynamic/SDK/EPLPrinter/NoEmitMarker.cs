namespace Neodynamic.SDK.EPLPrinter
{
	internal sealed class NoEmitMarker : Dimensions
	{
		/// <summary>
		/// Always reports Normal; this class adds no fields or other members.
		/// </summary>
		internal override PrinterCommandCode __nc14dfaee306d096badf87d2f()
		{
			return PrinterCommandCode.Normal;
		}
	}
}
