using System.Collections.Generic;

namespace Neodynamic.SDK.EPLPrinter
{
	internal sealed class CodeElement : Dimensions
	{
		private float firstValue;

		private float secondValue;

		private string label = string.Empty;

		private List<string> tags = new List<string>();

		private List<byte> payload = new List<byte>();

		internal override PrinterCommandCode __nc14dfaee306d096badf87d2f()
		{
			return PrinterCommandCode.Blink;
		}

		internal override bool IsActive()
		{
			return true;
		}

		internal float GetFirstValue()
		{
			return firstValue;
		}

		internal void SetFirstValue(float a)
		{
			firstValue = a;
		}

		internal float GetSecondValue()
		{
			return secondValue;
		}

		internal void SetSecondValue(float a)
		{
			secondValue = a;
		}

		internal string GetLabel()
		{
			return label;
		}

		internal void SetLabel(string a)
		{
			label = a;
		}

		internal List<string> GetTags()
		{
			return tags;
		}

		internal void SetTags(List<string> a)
		{
			tags = a;
		}

		internal List<byte> GetPayload()
		{
			return payload;
		}

		internal void SetPayload(List<byte> a)
		{
			payload = a;
		}

		internal override void Report(string a, char b)
		{
			string[] array = a.Split(b);
			// Blank or missing fields keep the current value, and Abs keeps both numbers
			// non-negative, so "-5" stores 5.
			if (array.Length != 0 && !string.IsNullOrWhiteSpace(array[0]))
			{
				SetFirstValue(System.Math.Abs(NumberParser.ParseFloat(array[0], GetFirstValue())));
			}
			if (array.Length > 1 && !string.IsNullOrWhiteSpace(array[1]))
			{
				SetSecondValue(System.Math.Abs(NumberParser.ParseFloat(array[1], GetSecondValue())));
			}
			// A blank label field keeps the previous label.
			if (array.Length > 2 && !string.IsNullOrWhiteSpace(array[2]))
			{
				SetLabel(array[2].Trim());
			}
			// Every field from the fourth on becomes a tag; tags are appended, so repeated calls
			// accumulate them.
			if (array.Length > 3)
			{
				for (int num = 3; num < array.Length; num++)
				{
					GetTags().Add(array[num].Trim());
				}
			}
		}

		protected internal override object CloneShallow()
		{
			CodeElement copy = base.CloneShallow() as CodeElement;
			// New lists so that editing the copy's payload or tags never changes this element's
			// lists.
			copy.SetPayload(new List<byte>());
			copy.GetPayload().AddRange(GetPayload());
			copy.SetTags(new List<string>());
			copy.GetTags().AddRange(GetTags());
			return copy;
		}
	}
}
