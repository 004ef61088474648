/*
 * Turns a number into the module-width pattern of a two-group DataBar-style symbol. The value is
 * split by 2013571 into a left and a right part, and each part is placed in one of seven ranges.
 * Its offset within that range is split into an odd and an even number, and GetWidths turns these
 * into interleaved widths. A weighted sum of both groups, taken modulo 89, picks a check pattern.
 * The result is a guard, the left group, the check pattern, the right group and a second guard.
 * The group and check patterns are also kept in inherited fields.
 */
using System.Text;

internal sealed class DataBarLimitedEncoder : DataBarEncoder
{
    protected int[] RangeStarts = new int[7] { 0, 183064, 820064, 1000776, 1491021, 1979845, 1996939 };
    protected int[] RangeSizes = new int[7] { 28, 728, 6454, 203, 2408, 1, 16632 };
    protected int[] RangeOffsetsA = new int[7] { 17, 13, 9, 15, 11, 19, 7 };
    protected int[] RangeOffsetsB = new int[7] { 9, 13, 17, 11, 15, 7, 19 };
    protected int[] RangeStepsA = new int[7] { 6, 5, 3, 5, 4, 8, 1 };
    protected int[] RangeStepsB = new int[7] { 3, 4, 6, 4, 5, 1, 8 };
    protected int[,] Weights = new int[2, 14] 
        { { 1, 3, 9, 27, 81, 65, 17, 51, 64, 14, 42, 37, 22, 66 }, 
        { 20, 60, 2, 6, 18, 54, 73, 41, 34, 13, 39, 28, 84, 74 } };
    protected string[] CheckPatterns = new string[] { "11", "13", "19", "17", "15", "11", "19", "17", "15", "11", "19", "17", "15", "13", "17", "15", "13", "21", "19", "17", "15", "13", "21", "19", "38", "36", "34", "32", "31", "29", "27", "36", "34", "32", "31", "29", "27", "25", "34", "32", "31", "29", "27", "25", "23", "32", "31", "29", "27", "25", "23", "21", "29", "27", "25", "24", "22", "20", "18", "27", "25", "24", "22", "20", "18", "16", "25", "24", "22", "20", "18", "16", "14", "22", "20", "18", "16", "14", "12", "20", "18", "16", "14", "12", "10", "13", "11", "19", "17", "15", "13", "12", "10", "18", "16", "14", "12", "10", "17", "15", "13", "11", "9", "8", "6", "15", "13", "11", "9", "8", "7" };

    public DataBarLimitedEncoder()
    {
    }

    protected override short GetMaxMode()
    {
        return 3;
    }

    protected override int GetSegmentCount()
    {
        return 7;
    }

    protected override string EncodeValue(long value)
    {
        int leftRange, rightRange, left, right;
        // The divisor is one past the top of range 6 (2013570), so the remainder always falls
        // within the ranges. The quotient fits only while value is below 2013571 squared.
        int divisor = 2013570 + 1;

        if (this.encodingMode > 0)
        {
            value -= 10000000000000;
            value += 2015133531096;
        }

        //step 1: calculate the value of left and right
        long leftValue = value / divisor;
        // For example, value 1000 gives left 0 and right 1000.
        long rightValue = value % divisor;

        left = (int)leftValue;
        right = (int)rightValue;

        // step 2: find the group that left [and right] falls in

        leftRange = this.FindRangeIndex(left);
        rightRange = this.FindRangeIndex(right);

        // This throws on a negative value or on a left part above 2013570.
        if (leftRange == -1 || rightRange == -1)
        {
            throw new PrinterException(11000);
        }

        // Continuing value 1000: right lies in range 0 (size 28), so rightOdd is 1000 / 28 = 35
        // and rightEven is 1000 % 28 = 20.
        int leftOdd = (left - this.RangeStarts[leftRange]) / this.RangeSizes[leftRange];
        int leftEven = (left - this.RangeStarts[leftRange]) % this.RangeSizes[leftRange];
        int rightOdd = (right - this.RangeStarts[rightRange]) / this.RangeSizes[rightRange];
        int rightEven = (right - this.RangeStarts[rightRange]) % this.RangeSizes[rightRange];

        // step 3: find the binary [groupwidth -#of modules in a group]
        this.group1Pattern = this.EncodeGroup(1, leftRange, leftOdd, leftEven);
        this.group2Pattern = this.EncodeGroup(2, rightRange, rightOdd, rightEven);

        int checksum = this.ComputeChecksum(new string[2] { this.group1Pattern, this.group2Pattern });

        this.leftPad = this.CheckPatterns[checksum];

        StringBuilder pattern = new StringBuilder("11");
        pattern.Append(this.group1Pattern);
        pattern.Append(this.leftPad);
        pattern.Append(this.group2Pattern);
        pattern.Append("11");

        return pattern.ToString();
    }

    /// <summary>
    /// Each range i covers RangeStarts[i] up to one below RangeStarts[i + 1], and range 6 ends at
    /// 2013570. The bounds below must stay in step with that table.
    /// </summary>
    protected int FindRangeIndex(int value)
    {
        if (value < 0)
        {
            return -1;
        }

        if (value <= 183063)
        {
            return 0;
        }

        if (value <= 820063)
        {
            return 1;
        }

        if (value >= 820064 && value <= 1000775)
        {
            return 2;
        }

        if (value >= 1000776 && value <= 1491020)
        {
            return 3;
        }

        if (value >= 1491021 && value <= 1979844)
        {
            return 4;
        }

        if (value >= 1979845 && value <= 1996938)
        {
            return 5;
        }

        if (value >= 1996939 && value <= 2013570)
        {
            return 6;
        }

        return -1;
    }

    /// <summary>
    /// The odd widths take the odd positions and the even widths follow each one. ComputeChecksum
    /// reads 14 characters per group, so each call is expected to produce seven of each.
    /// </summary>
    protected override string EncodeGroup(int group, int range, int oddValue, int evenValue)
    {
        int[] oddWidths = this.GetWidths(oddValue, this.RangeOffsetsA[range], this.RangeStepsA[range], 1);
        int[] evenWidths = this.GetWidths(evenValue, this.RangeOffsetsB[range], this.RangeStepsB[range], 0);

        StringBuilder widths = new StringBuilder();

        for (int i = 0; i < oddWidths.Length; i++)
        {
            widths.Append(oddWidths[i].ToString());
            widths.Append(evenWidths[i].ToString());
        }

        return widths.ToString();
    }

    /// <summary>
    /// Row 0 of Weights applies to the left group and row 1 to the right. The sum modulo 89 gives
    /// an index from 0 to 88 into CheckPatterns.
    /// </summary>
    protected override int ComputeChecksum(string[] patterns)
    {
        int sum = 0;

        for (int row = 0; row < 2; row++)
        {
            for (int column = 0; column < 14; column++)
            {
                sum += this.ToDigit(patterns[row][column]) * this.Weights[row, column];
            }
        }

        return sum % 89;
    }
}
