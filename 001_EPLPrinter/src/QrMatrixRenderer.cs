using System;

internal sealed class QrMatrixRenderer : LuhnCheckDigit
{
/// <summary>
/// Emits the start pattern, then one bar or space per pattern character for each data digit, each
/// followed by a separator.
/// </summary>
protected override void EncodeBars(){
AddPattern(StringTable.bad(1869676409),StringTable.bad(1869676396));
for(int i = 0; i < GetContent().Length; i++)
{
string pattern=(string)digitTable[GetContent()[i]];
for(int j=0;j<pattern.Length;j++)
{
AddPattern(pattern[j].ToString((System.IFormatProvider)System.Globalization.CultureInfo.InvariantCulture),StringTable.bad(1869669722));
AddPattern(StringTable.bad(1869669683),StringTable.bad(1869676391));}
}
char checkDigit;
string checkPattern;
// The check digit is added only when GetHasChecksum() is true; it is looked up in digitTable as a char key.
if(GetHasChecksum())
{
try{{
checkDigit=Char.Parse(ComputeCheckDigit().ToString((System.IFormatProvider)System.Globalization.CultureInfo.InvariantCulture));
checkPattern=(string)digitTable[checkDigit];
for(int k=0;k<checkPattern.Length;k++)
{
AddPattern(checkPattern[k].ToString((System.IFormatProvider)System.Globalization.CultureInfo.InvariantCulture),StringTable.bad(1869669722));
AddPattern(StringTable.bad(1869669683),StringTable.bad(1869676391));}
{
SetTag(checkDigit);
}
}
}
catch(System.Exception ex){
throw ex;}
}
AddPattern(StringTable.bad(1869676383),StringTable.bad(1869676369));
// The check digit is appended to the value passed to bqg only when both GetHasChecksum() and GetShowGuards() are true.
if(GetAutoLabel())
{
if(GetHasChecksum()&&GetShowGuards())
{
SetLabel(GetContent()+GetTag().ToString());}
else
{
SetLabel(GetContent());}
}
}
}
