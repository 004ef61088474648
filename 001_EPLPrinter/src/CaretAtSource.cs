/*
 * A Dimensions variant whose command code is always CaretAt.
 */
using System.Runtime.CompilerServices;

#nullable disable
internal sealed class CaretAtSource : Dimensions
{
  [SpecialName]
  internal override PrinterCommandCode GetCommandCode() => PrinterCommandCode.CaretAt;
}
