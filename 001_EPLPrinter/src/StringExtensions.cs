/// <summary>
/// Extension helpers for strings: a numeric-parse check, a match against four fixed table strings,
/// and reversal of characters or of words.
/// </summary>
internal static class StringExtensions
{
   internal static bool TryParseDouble(this string value, System.Globalization.NumberStyles styles, System.Globalization.CultureInfo culture)
   {
      if (culture == null)
      {
         // A null culture falls back to the invariant culture.
         culture = System.Globalization.CultureInfo.InvariantCulture;
      }
      double num;
      // The parsed number is thrown away and only success matters. Blank input always gives false.
      return double.TryParse(value, styles, culture, out num) && !string.IsNullOrWhiteSpace(value);
   }

   internal static bool IsAffirmative(this string value)
   {
      // The comparison is exact and case-sensitive, so a value counts as affirmative only if it
      // equals one of the four table strings.
      if (!(value == StringTable.bad(1869639451)))
      {
         if (!(value == StringTable.bad(1869639438)))
         {
            if (!(value == StringTable.bad(1869639425)))
            {
               return value == StringTable.bad(1869639413);
            }
         }
      }
      return true;
   }

   internal static string Reverse(this string value)
   {
      char[] array = new char[value.Length];
      int num = 0;
      // Fills the array from the last character backward, so "abc" becomes "cba".
      for (int i = value.Length - 1; i >= 0; i--)
      {
         array[num++] = value[i];
      }
      return new string(array);
   }

   internal static string ReverseWords(this string value)
   {
      // The split uses single spaces and keeps empty entries, so runs of spaces survive. For
      // example, "a  b" becomes "b  a".
      string[] array = value.Split(new char[]
      {
         ' '
      });
      System.Array.Reverse(array);
      System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
      for (int i = 0; i < array.Length; i++)
      {
         stringBuilder.Append(array[i]);
         if (i < array.Length - 1)
         {
            stringBuilder.Append(' ');
         }
      }
      return stringBuilder.ToString();
   }
}
