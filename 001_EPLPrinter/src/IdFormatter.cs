/*
 * Prepares content for a GS1 symbol by adding a separator and an EAN check digit, chosen by the
 * content's leading characters and its length, before the base class builds the symbol. Once the
 * symbol is built and auto-labelling is on, the final content is stripped of 'È' characters and
 * split into fixed-width groups to make the label. The branch flag set while the content is
 * prepared tells the label step how many leading characters to skip. IsValidEncoding checks input
 * against a single regular expression and is separate from BuildSymbol.
 */
using System;
using SkiaSharp;
using System.Text.RegularExpressions;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;


internal sealed class IdFormatter : Gs1Encoder {
    /// <summary>
    /// The whole-string check used by IsValidEncoding. BuildSymbol does not consult it.
    /// </summary>
    private static string _pattern = StringTable.bad(1869646498);

    public override bool IsValidEncoding(string value) {
        return Regex.IsMatch(value, _pattern);
    }

    protected override void BuildSymbol() {

        // Despite its name, this holds the content's length, which is what every branch below
        // tests.
        int checkDigit = GetContent().Length;
        // Set only when the 33-character path inserts the separator after 12 characters. The label
        // step then skips 12 characters instead of 8.
        bool is8003HasGroupSeparatorIfDigitsInvalid = false;

        // One of five leading codes with 21 or 25 characters gets an EAN check digit appended,
        // computed over the whole string. That makes 22 or 26 characters, the lengths the label
        // step formats.
        if(((GetContent().StartsWith(StringTable.bad(1869646344))) || 
            GetContent().StartsWith(StringTable.bad(1869646337)) || 
            GetContent().StartsWith(StringTable.bad(1869649402)) || 
            GetContent().StartsWith(StringTable.bad(1869649395)) || 
            GetContent().StartsWith(StringTable.bad(1869649380))) && (checkDigit == 21 || checkDigit == 25)){

            base.SetContent(GetContent() + EncoderBase.CalculateEanChecksum(GetContent()).ToString());

        }
        else if (GetContent().StartsWith(StringTable.bad(1869644531))){
            // At 29 characters the separator goes after the first 8 characters, and the check
            // digit covers only characters 8 onward.
            if(checkDigit == 29){
                var s1 = GetContent().Substring(0, 8);
                var s2 = StringTable.bad(1869649373);
                var s3 = GetContent().Substring(8);
                var check = EncoderBase.CalculateEanChecksum(GetContent().Substring(8)).ToString();
                base.SetContent(s1 + s2 + s3 + check);
            }
            else if (checkDigit == 33){
                // For 33 characters, characters 8–9 and 12–13 decide whether the split falls at 12
                // or at 8.
                var prefix = GetContent().Substring(8, 2);
                var fnc1Char = GetContent().Substring(12, 2);

                if (prefix != StringTable.bad(1869646337) && prefix != StringTable.bad(1869649402)){
                    var s1 = GetContent().Substring(0, 12);
                    var s2 = StringTable.bad(1869649373);
                    var s3 = GetContent().Substring(12);
                    var check = EncoderBase.CalculateEanChecksum(GetContent().Substring(12)).ToString();
                    base.SetContent(s1 + s2 + s3 + check);

                    is8003HasGroupSeparatorIfDigitsInvalid = true;
                }
                else if (fnc1Char == StringTable.bad(1869646337) || fnc1Char == StringTable.bad(1869649402) || fnc1Char == StringTable.bad(1869649395) || fnc1Char == StringTable.bad(1869649380)){
                    var s1 = GetContent().Substring(0, 12);
                    var s2 = StringTable.bad(1869649373);
                    var s3 = GetContent().Substring(12);
                    var check = EncoderBase.CalculateEanChecksum(GetContent().Substring(12)).ToString();
                    base.SetContent(s1 + s2 + s3 + check);

                    is8003HasGroupSeparatorIfDigitsInvalid = true;
                }
                else {
                    var s1 = GetContent().Substring(0, 8);
                    var s2 = StringTable.bad(1869649373);
                    var s3 = GetContent().Substring(8);
                    var check = EncoderBase.CalculateEanChecksum(GetContent().Substring(8)).ToString();
                    base.SetContent(s1 + s2 + s3 + check);
                }
            }else{
                // Any other length under this leading code gets the separator after 8 characters
                // and no check digit.
                base.SetContent(GetContent().Substring(0, 8) + StringTable.bad(1869649373) + GetContent().Substring(8));
            }

        }else{
            // Content that matches no rule is written back unchanged.
            base.SetContent(GetContent());
        }


        base.BuildSymbol();

        if (GetAutoLabel())
        {
            // 'È' characters are removed only from this label copy. The encoded content keeps
            // them.
            string a = base.GetContent().Replace('È'.ToString(), string.Empty);

            if (a.StartsWith(StringTable.bad(1869646344)) || a.StartsWith(StringTable.bad(1869646337))
            || a.StartsWith(StringTable.bad(1869649402)) || a.StartsWith(StringTable.bad(1869649395))
            || a.StartsWith(StringTable.bad(1869649380)))
            {
                // 22 characters give five 4-character groups plus a 2-character tail. Any other
                // length gives six groups plus a tail from index 24.
                if (a.Length == 22)
                {
                    EncodedData = string.Format(StringTable.bad(1869649365),
                        new object[] { a.Substring(0, 4), a.Substring(4, 4), a.Substring(8, 4), a.Substring(12, 4), a.Substring(16, 4), a.Substring(20) });
                }
                else
                {
                    EncodedData = string.Format(StringTable.bad(1869649339),
                        new object[] { a.Substring(0, 4), a.Substring(4, 4), a.Substring(8, 4), a.Substring(12, 4), a.Substring(16, 4), a.Substring(20, 4), a.Substring(24) });
                }
            }
            else if (a.Length == 30)
            {
                // If characters 8–9 equal the first leading code, the label gets groups of 3 and
                // 5, then five groups of 4 and a tail from 28. Otherwise the first 8 characters
                // are dropped and the rest is grouped.
                if(a.Substring(8,2) == StringTable.bad(1869646344)){
                    EncodedData = string.Format(StringTable.bad(1869649301),
                    new object[] { a.Substring(0, 3), a.Substring(3, 5), a.Substring(8, 4), a.Substring(12, 4), a.Substring(16, 4), a.Substring(20, 4), a.Substring(24, 4), a.Substring(28) });
                }
                else{
                    a = a.Substring(8);
                    EncodedData = string.Format(StringTable.bad(1869649365),
                        new object[] { a.Substring(0, 4), a.Substring(4, 4), a.Substring(8, 4), a.Substring(12, 4), a.Substring(16, 4), a.Substring(20) });
                }
            }
            else
            {
                // Drops the leading 12 or 8 characters so that grouping starts where the separator
                // was inserted.
                if(is8003HasGroupSeparatorIfDigitsInvalid == true){
                    a = a.Substring(12);
                }else{
                    a = a.Substring(8);
                }

                if (a.Length == 22)
                {
                    EncodedData = string.Format(StringTable.bad(1869649365),
                        new object[] { a.Substring(0, 4), a.Substring(4, 4), a.Substring(8, 4), a.Substring(12, 4), a.Substring(16, 4), a.Substring(20) });
                }
                else
                {
                    EncodedData = string.Format(StringTable.bad(1869649339),
                        new object[] { a.Substring(0, 4), a.Substring(4, 4), a.Substring(8, 4), a.Substring(12, 4), a.Substring(16, 4), a.Substring(20, 4), a.Substring(24) });
                }
            }
            // EncodedData now holds the formatted label as well, because the same field carries it
            // to SetLabel.
            SetLabel(EncodedData);
        }
    }
   
}
