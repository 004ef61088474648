using System;

internal sealed class ClockSetCommand : Dimensions
{
    private int month = 1;

    private int day = 1;

    private int year;

    private int hour;

    private int minute;

    private int second;
    
    internal override PrinterCommandCode __nc14dfaee306d096badf87d2f()
    { return PrinterCommandCode.TextSpacing; }

    internal int GetMonth()
    {
        return this.month;
    }

    internal void SetMonth(int value)
    {
        this.month = value;
    }

    internal int GetDay()
    {
        return this.day;
    }

    internal void SetDay(int value)
    {
        this.day = value;
    }

    internal int GetYear()
    {
        return this.year;
    }

    internal void SetYear(int value)
    {
        this.year = value;
    }

    internal int GetHour()
    {
        return this.hour;
    }

    internal void SetHour(int value)
    {
        this.hour = value;
    }

    internal int GetMinute()
    {
        return this.minute;
    }

    internal void SetMinute(int value)
    {
        this.minute = value;
    }

    internal int GetSecond()
    {
        return this.second;
    }

    internal void SetSecond(int value)
    {
        this.second = value;
    }

    /// <summary>
    /// Fields are read in the order month, day, year, hour, minute, second. Missing trailing fields
    /// keep their previous values, and fields past the sixth are ignored.
    /// </summary>
    internal override void Report(string data, char separator)
    {
        string[] array = data.Split(new char[]
        {
            separator
        });
        if (array.Length != 0)
        {
            // A blank field leaves the current value unchanged.
            if (!string.IsNullOrWhiteSpace(array[0]))
            {
                // Math.Abs turns a negative such as -5 into 5. It throws OverflowException for
                // int.MinValue.
                this.SetMonth(Math.Abs(NumberParser.ParseInt(array[0], this.GetMonth())));
            }
            // An out-of-range value resets to the default, 1, not to the previous value. The same
            // reset applies to every later field.
            if (this.GetMonth() < 1 || this.GetMonth() > 12)
            {
                this.SetMonth(1);
            }
        }
        if (array.Length > 1)
        {
            if (!string.IsNullOrWhiteSpace(array[1]))
            {
                this.SetDay(Math.Abs(NumberParser.ParseInt(array[1], this.GetDay())));
            }
            // Day 31 is accepted for any month, so 2/31 passes.
            if (this.GetDay() < 1 || this.GetDay() > 31)
            {
                this.SetDay(1);
            }
        }
        if (array.Length > 2)
        {
            if (!string.IsNullOrWhiteSpace(array[2]))
            {
                this.SetYear(Math.Abs(NumberParser.ParseInt(array[2], this.GetYear())));
            }
            // Year is two-digit, 0 to 99. A value such as 2024 resets to 0.
            if (this.GetYear() < 0 || this.GetYear() > 99)
            {
                this.SetYear(0);
            }
        }
        if (array.Length > 3)
        {
            if (!string.IsNullOrWhiteSpace(array[3]))
            {
                this.SetHour(Math.Abs(NumberParser.ParseInt(array[3], this.GetHour())));
            }
            // Hour uses the 24-hour range, 0 to 23.
            if (this.GetHour() < 0 || this.GetHour() > 23)
            {
                this.SetHour(0);
            }
        }
        if (array.Length > 4)
        {
            if (!string.IsNullOrWhiteSpace(array[4]))
            {
                this.SetMinute(Math.Abs(NumberParser.ParseInt(array[4], this.GetMinute())));
            }
            if (this.GetMinute() < 0 || this.GetMinute() > 59)
            {
                this.SetMinute(0);
            }
        }
        if (array.Length > 5)
        {
            if (!string.IsNullOrWhiteSpace(array[5]))
            {
                this.SetSecond(Math.Abs(NumberParser.ParseInt(array[5], this.GetSecond())));
            }
            if (this.GetSecond() < 0 || this.GetSecond() > 59)
            {
                this.SetSecond(0);
            }
        }
    }

}
