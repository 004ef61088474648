using System;

internal sealed class QrMatrixRenderer : LuhnCheckDigit
{
/// <summary>
/// Emits the start pattern, then one bar or space per pattern character for each data digit, each
/// followed by a separator.
/// </summary>
protected override void Encode(){
brt(StringTable.bad(1869676409),StringTable.bad(1869676396));
for(int i = 0; i < __n368ffb93d49db4ef8439c2e9().Length; i++)
{
string pattern=(string)digitTable[__n368ffb93d49db4ef8439c2e9()[i]];
for(int j=0;j<pattern.Length;j++)
{
brt(pattern[j].ToString((System.IFormatProvider)System.Globalization.CultureInfo.InvariantCulture),StringTable.bad(1869669722));
brt(StringTable.bad(1869669683),StringTable.bad(1869676391));}
}
char checkDigit;
string checkPattern;
// The check digit is added only when bqv() is true; it is looked up in digitTable as a char key.
if(bqv())
{
try{{
checkDigit=Char.Parse(ComputeCheckDigit().ToString((System.IFormatProvider)System.Globalization.CultureInfo.InvariantCulture));
checkPattern=(string)digitTable[checkDigit];
for(int k=0;k<checkPattern.Length;k++)
{
brt(checkPattern[k].ToString((System.IFormatProvider)System.Globalization.CultureInfo.InvariantCulture),StringTable.bad(1869669722));
brt(StringTable.bad(1869669683),StringTable.bad(1869676391));}
{
bqi(checkDigit);
}
}
}
catch(System.Exception ex){
throw ex;}
}
brt(StringTable.bad(1869676383),StringTable.bad(1869676369));
// The check digit is appended to the value passed to bqg only when both bqv() and bqr() are true.
if(bqt())
{
if(bqv()&&bqr())
{
bqg(__n368ffb93d49db4ef8439c2e9()+bqh().ToString());}
else
{
bqg(__n368ffb93d49db4ef8439c2e9());}
}
}
}
