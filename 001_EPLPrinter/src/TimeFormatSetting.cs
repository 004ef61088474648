using System.Text;

sealed class TimeFormatSetting : Dimensions
{
	public TimeFormatSetting()
	{
	}

	internal override void ReadFields(string value, char separator)
	{
		// Null, blank, or a value lacking all three recognized tokens leaves the current format
		// unchanged.
		if (string.IsNullOrWhiteSpace(value))
		{
			return;
		}
		if (!value.Contains(StringTable.Get(1869649473)) && !value.Contains(StringTable.Get(1869649465)) && !value.Contains(StringTable.Get(1869649457)))
		{
			return;
		}
		StringBuilder stringBuilder = new StringBuilder();
		// Each h, m, s and + is replaced by its own table string, and every other character is
		// copied as is.
		foreach (char current in value)
		{
			if (current == 'h')
			{
				stringBuilder.Append(StringTable.Get(1869649449));
			}
			else if (current == 'm')
			{
				stringBuilder.Append(StringTable.Get(1869649442));
			}
			else if (current == 's')
			{
				stringBuilder.Append(StringTable.Get(1869649435));
			}
			else if (current == '+')
			{
				stringBuilder.Append(StringTable.Get(1869649420));
			}
			else
			{
				stringBuilder.Append(current);
			}
		}
		WriteFormat(stringBuilder.ToString());
		// Runs after the whole string is built. When the + replacement is present, every h
		// replacement is swapped, wherever it occurred.
		if (this.ReadFormat().Contains(StringTable.Get(1869649420)))
		{
			this.WriteFormat(this.ReadFormat().Replace(StringTable.Get(1869649449), StringTable.Get(1869649413)));
		}
	}

	private string format = StringTable.Get(1869649490);

	internal override PrinterCommandCode GetCommandCode() => PrinterCommandCode.TextTop;

	internal string ReadFormat() => this.format;

	internal void WriteFormat(string value)
	{
		this.format = value;
	}
}
