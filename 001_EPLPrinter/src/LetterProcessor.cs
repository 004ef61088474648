/// <summary>
/// Keeps one letter, 'T' by default, which ReadFields replaces with the first character of a line's
/// first field. The command code it reports is Zero.
/// </summary>
internal sealed class LetterProcessor : Dimensions
{
   private char currentLetter = 'T';
   internal override PrinterCommandCode GetCommandCode()
   {
      return PrinterCommandCode.Zero;
   }

   internal char GetCurrentLetter()
   {
      return this.currentLetter;
   }

   internal void SetCurrentLetter(char letter)
   {
      this.currentLetter = letter;
   }

   internal override void ReadFields(string line, char separator)
   {
      string[] array = line.Split(new char[]
      {
         separator
      });
      if (array.Length != 0)
      {
         // A blank or whitespace-only first field leaves the letter unchanged. For "B,x" with a
         // ',' separator, the letter becomes 'B'.
         if (!string.IsNullOrWhiteSpace(array[0]))
         {
            this.SetCurrentLetter(array[0][0]);
         }
      }
   }
}
