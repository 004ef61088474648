using System.Runtime.CompilerServices;

#nullable disable
/// <summary>
/// Inherits everything from Dimensions and only reports the CaretAt command code.
/// </summary>
internal sealed class CaretAtSource : Dimensions
{
  [SpecialName]
  internal override PrinterCommandCode __nc14dfaee306d096badf87d2f() => PrinterCommandCode.CaretAt;
}
