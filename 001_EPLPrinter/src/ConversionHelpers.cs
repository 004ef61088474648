/// <summary>
/// Holds static helpers that each take a string and return a check value computed by an encoder or
/// checksum routine. Some helpers first test the input against a pattern from the string table and
/// throw ArgumentException when it does not match. Others build an encoder, set its mode, give it
/// the content, call Encode, and only then read the check result. For the Code39 and checksum
/// encoders, the mode depends on whether the input has any character outside an allowed set.
/// </summary>
internal sealed class ConversionHelpers
{
   private static readonly string numberPattern = StringTable.bad(1869676189);
   public static int ParseNumber(string value)
   {
      if (System.Text.RegularExpressions.Regex.IsMatch(value, numberPattern))
      {
         // The pattern check runs first, so the EAN routine only sees input that matched.
         return EncoderBase.CalculateEanChecksum(value);
      }
      throw new System.ArgumentException(StringTable.bad(1869649267));
   }

   public static string DecodeToText(string value)
   {
      Code39Encoder encoder = new Code39Encoder();
      // Extended mode is switched on only when at least one character falls outside the allowed
      // set.
      encoder.SetExtendedMode(ContainsNonStandardChars(value));
      encoder.SetContent(value);
      encoder.Encode();
      return encoder.ComputeCheckChar().ToString();
   }

   public static string NormalizePrefix(string value)
   {
      ChecksumEncoder encoder = new ChecksumEncoder();
      encoder.SetUseShortForm(ContainsNonStandardChars(value));
      encoder.SetContent(value);
      encoder.Encode();
      string text = encoder.ComputeCheckSymbols();
      // The four prefixes are tested in order and the first match wins. The first two characters
      // are then replaced by the paired table string. Text that matches none of them is returned
      // unchanged.
      if (text.StartsWith(StringTable.bad(1869673295)))
      {
         return StringTable.bad(1869673513) + text.Substring(2);
      }
      if (text.StartsWith(StringTable.bad(1869673269)))
      {
         return StringTable.bad(1869673505) + text.Substring(2);
      }
      if (text.StartsWith(StringTable.bad(1869673251)))
      {
         return StringTable.bad(1869674463) + text.Substring(2);
      }
      if (text.StartsWith(StringTable.bad(1869673225)))
      {
         return StringTable.bad(1869674478) + text.Substring(2);
      }
      return text;
   }

   public static string FormatTwoDigits(string value)
   {
      if (System.Text.RegularExpressions.Regex.IsMatch(value, StringTable.bad(1869649207)))
      {
         // An input of exactly 8 characters gets a table prefix before the modulo 97 step. The
         // result is padded to at least two digits, so 5 becomes "05".
         return EncoderBase.CalculateModulo97Checksum((value.Length == 8) ? (StringTable.bad(1869674765) + value) : value).ToString().PadLeft(2, '0');
      }
      throw new System.ArgumentException(StringTable.bad(1869649179));
   }

   public static int ParseSecondary(string value)
   {
      if (System.Text.RegularExpressions.Regex.IsMatch(value, StringTable.bad(1869649059)))
      {
         return EncoderBase.CalculateModulo7Checksum(value);
      }
      throw new System.ArgumentException(StringTable.bad(1869649179));
   }

   public static int ParseRaw(string value)
   {
      // Unlike the other parsers, this one applies no pattern check before computing the checksum.
      return EncoderBase.CalculateModulo11Checksum(value);
   }

   private static bool ContainsNonStandardChars(string value)
   {
      // The scan stops at the first disallowed character. An empty input returns false.
      string allowed = StringTable.bad(1869671579);
      bool result = false;
      string text = value;
      for (int i = 0; i < text.Length; i++)
      {
         char c = text[i];
         if (allowed.IndexOf(c) < 0)
         {
            result = true;
            break;
         }
      }
      return result;
   }

   public static string Render(string value, bool appendSecondCheck)
   {
      CheckDigitCalculator calculator = new CheckDigitCalculator();
      // The flag is set before SetContent and Encode so that it can affect the encoded result.
      calculator.AppendSecondCheck = appendSecondCheck;
      calculator.SetContent(value);
      calculator.Encode();
      return calculator.AppendCheckDigits().ToString();
   }

   public static void Submit(string value)
   {
      Gs1Encoder.ParseAiElements(value);
   }
}
