/*
 * Turns barcode text into a token stream, supplies QR helpers for character classes, bit strings,
 * symbol sizes and finder patterns, and draws a finished module matrix. ParseTokens reads the text
 * through TextEncoding, which SetEncodingName chooses, and fills DataTokens and EciAssignments.
 * When EscapesEnabled is set, tilde escapes add raw bytes, double-byte codes and the marker values
 * -1001 and -1002. The classification helpers treat -1001 as the alphanumeric value 38. DrawMatrix
 * reads EncodedBits, sized by Version and ModuleCount, and emits rectangles of side ErrorRate,
 * adjusted by GetQuietZone().
 */
using System;
using System.Collections.Generic;
using System.Text;

abstract class QrEncoderBase : EncoderBase
{
protected int[] FormatBits;
protected int Version;
protected int ModuleCount;
protected int[] EncodedBits;
/// <summary>
/// Output of ParseTokens: 0 to 255 for ordinary and escaped bytes, -1001 for ~1, -1002 for ~7, and
/// larger two-byte values that come only from ~k.
/// </summary>
protected int[] DataTokens;
protected int MaskId;
protected bool IsMicro;
protected System.Text.Encoding DefaultEncoding;
protected System.Text.Encoding TextEncoding;
protected EncodingMode ErrorLog;
protected bool EscapesEnabled;
protected int LastSegmentIndex=-1;
/// <summary>
/// Maps the index of each -1002 marker in the token list to the six-digit number that followed ~7;
/// every non-empty ParseTokens call replaces it.
/// </summary>
protected System.Collections.Generic.Dictionary<int,int> EciAssignments=new System.Collections.Generic.Dictionary<int,int>();
protected int PendingEci=-1;
protected System.Collections.Generic.List<int> TokenBuffer=new System.Collections.Generic.List<int>();
protected string EncodingName=StringTable.bad(1869669880);
protected double ErrorRate=0.02;
protected QrErrorCorrectionLevel ErrorCorrection=QrErrorCorrectionLevel.Medium;

public QrEncoderBase()
{
// Registering the code pages provider lets GetEncoding resolve code page encodings beyond the few
// built into .NET Core.
System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
DefaultEncoding = System.Text.Encoding.GetEncoding(StringTable.bad(1869653769));
TextEncoding = System.Text.Encoding.GetEncoding(StringTable.bad(1869669880));
}
public string GetEncodingName(){
return EncodingName;
}
public void SetEncodingName(string name){ System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
EncodingName=name;
// Resolution falls back in three steps: the name as given, then the name read as a numeric code
// page such as "1252", then the constructor's default text encoding. EncodingName keeps the
// caller's string even when the fallback is used.
try{
TextEncoding=System.Text.Encoding.GetEncoding(name);
}
catch{
try{
TextEncoding=System.Text.Encoding.GetEncoding(Int32.Parse(name));
}
catch{
TextEncoding=System.Text.Encoding.GetEncoding(StringTable.bad(1869669880));
}
}
}
public double GetErrorRate(){
return ErrorRate;
}
public void SetErrorRate(double value){
ErrorRate=value;
}
public EncodingMode GetErrorLog(){
return ErrorLog;
}
public void SetErrorLog(EncodingMode value){
ErrorLog=value;
}
public QrErrorCorrectionLevel GetErrorCorrection(){
return ErrorCorrection;
}
public void SetErrorCorrection(QrErrorCorrectionLevel value){
ErrorCorrection=value;
}
public bool GetEscapesEnabled(){
return EscapesEnabled;
}
public void SetEscapesEnabled(bool value){
EscapesEnabled=value;
}
public override bool IsWidthProportionalToModuleWidth => true;
protected void ParseTokens(string text)
{
// Null or empty text returns early and leaves DataTokens and EciAssignments as they were.
if(System.String.IsNullOrEmpty(text))
{
return;}
System.Collections.Generic.List<int> tokens=new System.Collections.Generic.List<int>();
EciAssignments=new System.Collections.Generic.Dictionary<int,int>();
int length=text.Length;
for(int pos=0;pos<length;pos++)
{
// Escapes are read only when EscapesEnabled is set; otherwise every character goes straight to
// TextEncoding bytes in the final branch.
if(EscapesEnabled&&text[pos]=='~')
{
// A tilde in the last position, or one followed by an unrecognised character, is encoded as
// ordinary text, and the next character is read on the next pass.
if(pos+1<length)
{
if(text[pos+1]=='1')
{
// In micro mode ~1 is consumed but adds no token.
if(!IsMicro)
{
tokens.Add(-1001);
}
pos++;
}
else
{
if(text[pos+1]=='d')
{
if(pos+4<length&&IsDigit(text[pos+2])&&IsDigit(text[pos+3])&&IsDigit(text[pos+4]))
{
try{
tokens.Add((int)System.Byte.Parse(text.Substring(pos+2,3)));
pos+=4;
continue;
}
catch{
throw new PrinterException(14002,PrinterException.GetErrorMessages()[14000]+StringTable.bad(1869669865)+PrinterException.GetErrorMessages()[14002]);}
}
throw new PrinterException(14002,PrinterException.GetErrorMessages()[14000]+StringTable.bad(1869669865)+PrinterException.GetErrorMessages()[14002]);
}
else
{
if(text[pos+1]=='h')
{
// pos+3<length ensures two characters follow the h, so ~h41 adds 65. Non-hex input makes Convert
// throw, and the catch reports it as 14003, as it does for the range check's own exception.
if(pos+3<length)
{
try{
int hexValue=System.Convert.ToInt32(text.Substring(pos+2,2),16);
if(hexValue>255)
{
throw new PrinterException(14003,PrinterException.GetErrorMessages()[14000]+StringTable.bad(1869669865)+PrinterException.GetErrorMessages()[14003]);
}
tokens.Add(hexValue);
pos+=3;
continue;
}
catch{
throw new PrinterException(14003,PrinterException.GetErrorMessages()[14000]+StringTable.bad(1869669865)+PrinterException.GetErrorMessages()[14003]);}
}
throw new PrinterException(14003,PrinterException.GetErrorMessages()[14000]+StringTable.bad(1869669865)+PrinterException.GetErrorMessages()[14003]);
}
else
{
if(text[pos+1]=='k'||text[pos+1]=='K')
{
// ~k needs four hex digits whose value IsDoubleByte accepts; the whole value becomes a single
// token.
if(pos+5<length)
{
try{
int kanjiValue=System.Convert.ToInt32(text.Substring(pos+2,4),16);
if(!IsDoubleByte(kanjiValue))
{
throw new PrinterException(14006,PrinterException.GetErrorMessages()[14000]+StringTable.bad(1869669865)+PrinterException.GetErrorMessages()[14006]);
}
tokens.Add(kanjiValue);
pos+=5;
continue;
}
catch{
throw new PrinterException(14006,PrinterException.GetErrorMessages()[14000]+StringTable.bad(1869669865)+PrinterException.GetErrorMessages()[14006]);}
}
throw new PrinterException(14006,PrinterException.GetErrorMessages()[14000]+StringTable.bad(1869669865)+PrinterException.GetErrorMessages()[14006]);
}
else
{
if(text[pos+1]=='~')
{
// ~~ yields the single byte of '~' without going through TextEncoding.
tokens.Add((int)((System.Byte)text[pos+1]));
pos++;
}
else
{
if(text[pos+1]=='7')
{
// ~7 needs six digits. Outside micro mode it adds the -1002 marker and records the number under
// the marker's index; in micro mode the eight characters are skipped with no token.
if(pos+7<length&&IsDigit(text[pos+2])&&IsDigit(text[pos+3])&&IsDigit(text[pos+4])&&IsDigit(text[pos+5])&&IsDigit(text[pos+6])&&IsDigit(text[pos+7]))
{
try{
if(!IsMicro)
{
int eci=System.Int32.Parse(text.Substring(pos+2,6));
tokens.Add(-1002);
// Dictionary.Add throws on a duplicate key. Each call builds a fresh token list and a fresh
// EciAssignments, so entries from an earlier call cannot collide.
EciAssignments.Add(tokens.Count-1,eci);
}
pos+=7;
}
catch{
throw new PrinterException(14001,PrinterException.GetErrorMessages()[14000]+StringTable.bad(1869669865)+PrinterException.GetErrorMessages()[14001]);}
}
else
{
throw new PrinterException(14001,PrinterException.GetErrorMessages()[14000]+StringTable.bad(1869669865)+PrinterException.GetErrorMessages()[14001]);}
}
else
{
// A character becomes as many tokens as TextEncoding gives it bytes.
tokens.AddRange(LengthConverter.ToIntArray(TextEncoding.GetBytes(text.Substring(pos,1))));}
}
}
}
}
}
}
else
{
tokens.AddRange(LengthConverter.ToIntArray(TextEncoding.GetBytes(text.Substring(pos,1))));}
}
else
{
tokens.AddRange(LengthConverter.ToIntArray(TextEncoding.GetBytes(text.Substring(pos,1))));}
}
DataTokens=tokens.ToArray();
}
protected bool IsDigit(string value){
if(value==null||value.Length==0)
{
return false;
}
return IsDigit(value[0]);
}
protected bool IsDigit(char value){
return IsDigit((byte)value);
}
protected bool IsDigit(byte value)
{
if(value>=48)
{
return value<=57;}
return false;}
/// <summary>
/// Accepts 33088 to 40956 (0x8140 to 0x9FFC) and 57408 to 60351 (0xE040 to 0xEBBF); ~k parsing
/// rejects anything else with 14006.
/// </summary>
protected bool IsDoubleByte(int value)
{
if(value>=33088&&value<=40956)
{
return true;}
if(value>=57408)
{
return value<=60351;}
return false;}
protected bool IsDigit2(char value){
return IsDigit((int)value);
}
protected bool IsDigit(int value)
{
if(value>=48)
{
return value<=57;}
return false;}
protected bool IsAlphanumericMode(char value){
return IsAlphanumericMode((int)value);
}
/// <summary>
/// Accepts digits, A to Z, space and $ % * + - . / :, plus the -1001 marker, which
/// GetAlphanumericValue also codes as 38.
/// </summary>
protected bool IsAlphanumericMode(int value)
{
if(value>=48)
{
if(value<=57)
{
return true;}
}
if(value>=65)
{
if(value<=90)
{
return true;}
}
switch(value)
{
case 32:
return true;
case 36:
return true;
}
switch(value)
{
case 37:
return true;
case 42:
return true;
}
switch(value)
{
case 43:
return true;
case 45:
return true;
}
if(value!=46&&value!=47&&value!=58)
{
return value==-1001;
}
return true;
}
protected int GetAlphanumericValue(char value){
return GetAlphanumericValue((int)value);
}
/// <summary>
/// Maps to 0 to 44: digits to 0 to 9, 'A' (65) to 65-55 = 10 up to 'Z' at 35, then space 36, $ 37,
/// % 38, * 39, + 40, - 41, . 42, / 43 and : 44. Anything else gives -1.
/// </summary>
protected int GetAlphanumericValue(int value)
{
if(value>=48)
{
if(value<=57)
{
return value-48;
}
}
if(value>=65&&value<=90)
{
return value-55;}
if(value==32)
{
return 36;}
if(value==36)
{
return 37;}
if(value==37||value==-1001)
{
return 38;}
if(value==42)
{
return 39;}
if(value==43)
{
return 40;}
if(value==45)
{
return 41;}
if(value==46)
{
return 42;}
if(value==47)
{
return 43;}
if(value==58)
{
return 44;}
return -1;
}
protected bool IsDigit2(int value)
{
if(value>=48)
{
return value<=57;}
return false;}
/// <summary>
/// True for the alphanumeric set without the digits.
/// </summary>
protected bool IsAlphanumericSymbol(int value)
{
if(value==32||value==36||value==37)
{
return true;
}
if(value!=42&&value!=43&&!(value>=45&&value<=47)&&value!=58&&!(value>=65&&value<=90))
{
return false;}
return true;
}
/// <summary>
/// True exactly for the values 0 to 255 that IsAlphanumericMode rejects, that is bytes outside the
/// digit and alphanumeric sets.
/// </summary>
protected bool IsSpecialByte(int value)
{
if(value>=0)
{
if(value<=31)
{
return true;
}
}
if(value>=33)
{
if(value<=35)
{
return true;
}
}
if(value>=38&&value<=41||value==44||value>=59&&value<=64||value>=91&&value<=255)
{
return true;}
return false;
}
protected string ToBinaryString(int value)
{
return ToPaddedBinary(value,0);
}
/// <summary>
/// Pads the base-2 text on the left to width, so ToPaddedBinary(5,8) gives "00000101"; a value
/// needing more bits than width is returned whole, not cut.
/// </summary>
protected string ToPaddedBinary(int value,int width){
return System.Convert.ToString(value,2).PadLeft(width, '0');
}
protected int ParseBinary(string bits){
return System.Convert.ToInt32(bits,2);
}
protected System.Byte ParseBinaryByte(string bits){
return System.Convert.ToByte(bits,2);
}
protected int ParseBit(char bit){
return bit=='1'?1:0;
}
/// <summary>
/// True for 1, 3, 5, 17, 33, 65 and 129; DrawMatrix draws these cells as dark, so
/// DrawFinderPattern's 3 is dark and its 2 is light.
/// </summary>
protected bool IsControlCode(int value)
{
if(value!=3)
{
if(value==17)
{
return true;
}
if(value==1||value==65||value==5||value==33)
{
return true;
}
if(value!=129)
{
return false;}
}
return true;
}
/// <summary>
/// Side length in modules: version 2 gives 21+4 = 25, micro version 4 gives 11+6 = 17.
/// </summary>
protected int GetVersionSize(int version){
if(IsMicro)
{
return 11+2*(version-1);
}
return 21+4*(version-1);
}
protected void DrawFinderPattern(ref int[] matrix,int width,int left,int top)
{
// A 7 by 7 grid read row-major through col+7*row: a dark outer ring, a light ring and a dark 3 by
// 3 centre.
int[] pattern=new int[]{1,1,1,1,1,1,1,1,0,0,0,0,0,1,1,0,1,1,1,0,1,1,0,1,1,1,0,1,1,0,1,1,1,0,1,1,0,0,0,0,0,1,1,1,1,1,1,1,1};
for(int col=0;col<7;col++)
{
for(int row=0;row<7;row++)
{
// Cells land at (left+col, top+row) in a matrix width cells wide; the caller must keep the block
// inside the matrix.
if(pattern[col+7*row]==1)
{
matrix[(row+top)*width+(col+left)]=3;
}
else
{
matrix[(row+top)*width+(col+left)]=2;
}
}
}
}

/// <summary>
/// Sum of ErrorRate over the drawn rows, reset at the start of each DrawMatrix call.
/// </summary>
private double renderedHeight;
/// <summary>
/// Draws the matrix in EncodedBits (row-major, Version modules wide and ModuleCount rows high)
/// with modules ErrorRate wide: every module whose code IsControlCode reports as dark becomes a
/// square, grown by the bar width adjustment (GetQuietZone) where a neighbour is light.
/// </summary>
protected void DrawMatrix()
{
		this.renderedHeight = 0.0;
		double x = 0.0;
		double y = this.renderedHeight;
		int module = 0;
		// With no adjustment each dark module is a plain square; with the default ErrorRate 0.02,
		// row 2 column 3 sits at (0.06, 0.04).
		if (this.GetQuietZone() == 0.0)
		{
			for (int row = 0; row < this.ModuleCount; row++)
			{
				for (int col = 0; col < this.Version; col++)
				{
					module = this.EncodedBits[row * this.Version + col];
					if (this.IsControlCode(module))
					{
						this.AddBar(x + (double)this.ErrorRate * (double)col, y + (double)this.ErrorRate * (double)row, (double)this.ErrorRate);
					}
				}
				this.renderedHeight += (double)this.ErrorRate;
			}
			return;
		}
		// Every rectangle in this branch ends at the bottom edge
		// row*ErrorRate+ErrorRate+GetQuietZone(); a module with a light cell above starts at
		// row*ErrorRate, one under a dark cell starts GetQuietZone() lower.
		y += this.GetQuietZone();
		int above = 0;
		int right = 0;
		int aboveRight = 0;
		for (int row = 0; row < this.ModuleCount; row++)
		{
			for (int col = 0; col < this.Version; col++)
			{
				module = this.EncodedBits[row * this.Version + col];
				if (this.IsControlCode(module))
				{
					// Neighbours outside the matrix count as 0, which IsControlCode treats as
					// light, so edge modules take the light-neighbour size.
					if (row > 0)
					{
						above = this.EncodedBits[(row - 1) * this.Version + col];
					}
					else
					{
						above = 0;
					}
					if (col < this.Version - 1)
					{
						right = this.EncodedBits[row * this.Version + col + 1];
					}
					else
					{
						right = 0;
					}
					if (row > 0 && col < this.Version - 1)
					{
						aboveRight = this.EncodedBits[(row - 1) * this.Version + col + 1];
					}
					else
					{
						aboveRight = 0;
					}
					// Both above and right light: grown by the adjustment in width and height.
					if (!this.IsControlCode(above) && !this.IsControlCode(right))
					{
						GetRenderContext().GetItems().Add(new ModuleRect(x + (double)this.ErrorRate * (double)col, y + (double)this.ErrorRate * (double)row - this.GetQuietZone(), (double)this.ErrorRate + this.GetQuietZone(), (double)this.ErrorRate + this.GetQuietZone()));
					}
					else if (!this.IsControlCode(above) && this.IsControlCode(right))
					{
						// Only the right neighbour dark: the width stays ErrorRate, so the right
						// edge meets that neighbour's left edge.
						GetRenderContext().GetItems().Add(new ModuleRect(x + (double)this.ErrorRate * (double)col, y + (double)this.ErrorRate * (double)row - this.GetQuietZone(), (double)this.ErrorRate, (double)this.ErrorRate + this.GetQuietZone()));
					}
					else if (this.IsControlCode(above) && !this.IsControlCode(right))
					{
						GetRenderContext().GetItems().Add(new ModuleRect(x + (double)this.ErrorRate * (double)col, y + (double)this.ErrorRate * (double)row, (double)this.ErrorRate + this.GetQuietZone(), (double)this.ErrorRate));
					}
					else if (!this.IsControlCode(aboveRight))
					{
						// Above and right dark but above-right light: besides the widened
						// rectangle, a strip |GetQuietZone()| wide starts at the widened right
						// edge, with the top and height of a light-above module.
						GetRenderContext().GetItems().Add(new ModuleRect(x + (double)this.ErrorRate * (double)col, y + (double)this.ErrorRate * (double)row, (double)this.ErrorRate + this.GetQuietZone(), (double)this.ErrorRate));
						GetRenderContext().GetItems().Add(new ModuleRect(x + (double)this.ErrorRate * (double)col + (double)this.ErrorRate + this.GetQuietZone(), y + (double)this.ErrorRate * (double)row - this.GetQuietZone(), Math.Abs(this.GetQuietZone()), (double)this.ErrorRate + this.GetQuietZone()));
					}
					else
					{
						// All three neighbours dark: a plain ErrorRate square at the shifted
						// position.
						GetRenderContext().GetItems().Add(new ModuleRect(x + (double)this.ErrorRate * (double)col, y + (double)this.ErrorRate * (double)row, (double)this.ErrorRate, (double)this.ErrorRate));
					}
				}
			}
			// Only ErrorRate per row is counted; the offset added to y is not included.
			this.renderedHeight += (double)this.ErrorRate;
		}
	}

}
