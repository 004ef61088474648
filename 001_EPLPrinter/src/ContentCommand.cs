/*
 * A command that collects text in a StringBuilder and reports PrinterCommandCode.Question;
 * GetLines splits that text into lines, and CloneShallow gives each copy its own builder.
 */
using System;
using System.Text;

internal sealed class ContentCommand : Dimensions
{
    private StringBuilder builder
      =
      new StringBuilder();


    public ContentCommand()
      :
      base()
    {
    }



    [System.Runtime.CompilerServices.
      SpecialName]
    internal override PrinterCommandCode GetCommandCode()
    {
        return PrinterCommandCode.Question;
    }

    internal StringBuilder GetBuilder()
    {
        return builder;
    }

    internal void SetBuilder(StringBuilder s)
    {
        builder = s;
    }

    internal string[] GetLines()
    {
        if
          (
          GetBuilder().Length
          ==
          0
          )
        {
            return null;
        }

        // Replace edits the builder in place, so the removed text is gone from this command after
        // the call.
        var data = GetBuilder().Replace
          (StringTable.bad(1869649584),
          string.Empty);

        #region Quita el ultimo NewLine
        // Only one trailing '\n' is dropped, so text ending in a newline gives no empty last line.
        if (
          GetBuilder()[GetBuilder().Length - 1]
          ==
          '\n'
          )
        {
            GetBuilder().Remove
              (
              GetBuilder().Length - 1,
              1
              );
        }
        #endregion

        return GetBuilder().ToString().Split
          (new char[] { '\n' });
    }

    protected internal override object CloneShallow()
    {
        var barcode = base.CloneShallow() as ContentCommand;
        // The clone gets a new builder with the same text, so later appends to one command never
        // reach the other.
        barcode.SetBuilder(new StringBuilder());

        barcode.GetBuilder().Append(GetBuilder().ToString());

        return barcode;
    }
}
