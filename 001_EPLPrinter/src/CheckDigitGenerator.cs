/*
 * Builds a barcode pattern sequence with optional check digits from a digit string. Encode
 * validates the content, runs the base encoding, then AppendCheckDigits adds a leading pair, one
 * table pattern per content character, the selected check digits, and a trailing pair. The check
 * mode set through SetCheckMode decides which of the two digit algorithms run and how their
 * results are chained. The appended check digits are also stored as the tag and can be shown in
 * the label.
 */
using System;
using System.Collections;
using System.Globalization;


///<summary>Interleaved 2 of 5 Barcode Encoder.</summary>
internal sealed class CheckDigitGenerator : EncoderBase
{
    /// <summary>
    /// Maps each digit character to a five-element pattern made only of 1s and 2s, with exactly two
    /// 2s per digit; filled once by the constructor.
    /// </summary>
    private Hashtable _barCodeTable;
    /// <summary>
    /// Starts at the enum's default value until SetCheckMode is called, and is read only when
    /// GetHasChecksum is true.
    /// </summary>
    private CheckAlgorithm _checksumAlgorithm;

    #region static strings
    private static String Start = "1234";
    private static String ValidChars = StringTable.Get(1869676189);
    #endregion


    #region .ctor
    ///<summary>Initializes a new instance of the CheckDigitGenerator class.</summary>
    public CheckDigitGenerator()
    {
        InitializeBarCodeTable();
    }
    #endregion //.ctor


    #region check mode

    public CheckAlgorithm GetCheckMode()
    {
        return _checksumAlgorithm;
    }

    public void SetCheckMode(CheckAlgorithm mode)
    {
        _checksumAlgorithm = mode;
    }
    #endregion


    #region Validate Code
    internal override void Encode()
    {
        // The content checks must run before base.Encode and AppendCheckDigits, since both read
        // the content without checking it again.
        if(this.GetContent() == null || this.GetContent().Length == 0)
            throw new PrinterException(10000);

        if(!EncoderBase.ContainsOnly(this.GetContent(), ValidChars))
            throw new PrinterException(11000);

        base.Encode();

        this.AppendCheckDigits();
    }
    #endregion

    #region public methods
    ///<summary>Gets the checksum (MOD10) value for a given message.</summary>
    ///<param name=message>A String containing the message to process.</param>
    public int ComputeLuhnCheckDigit(string message)
    {
        // Reading from the right, every other digit starting with the last is joined into one
        // number and doubled, and the rest are summed directly. For "123": s becomes "13" and
        // evens is 2; 13*2=26 adds 2+6, giving 10; 10%10=0, so the result is 0.
        if(message != null && message.Length > 0)
        {
            String s = String.Empty;
            int evens = 0;
            bool isOdd = true;
            for(int c = message.Length - 1; c >= 0; c--)
            {
                if(!isOdd)
                {
                    evens += int.Parse(message[c].ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                }

                if(isOdd)
                {
                    s = message[c].ToString(CultureInfo.InvariantCulture) + s;
                }

                isOdd = !isOdd;
            }
            // The joined digits must fit in a long, or the parse throws.
            s = (long.Parse(s, CultureInfo.InvariantCulture) * 2).ToString(CultureInfo.InvariantCulture);
            for(int c = s.Length - 1; c >= 0; c--)
            {
                evens += int.Parse(s[c].ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
            }

            // A remainder of 0 stays 0; otherwise it is turned into the distance to the next
            // multiple of ten.
            int v = evens % 10;
            if(v != 0)
                v = 10 - v;

            return v;
        }
        else
            throw new PrinterException(10000);
    }

    ///<summary>Gets the checksum (Mod11) value for a given message.</summary>
    ///<param name=message>A String containing the message to process.</param>
    public int ComputeModulus11CheckDigit(string message)
    {
        // Weights run 2,3,...,7 from the rightmost digit and then repeat. For "123":
        // 3*2+2*3+1*4=16, and 16%11=5 is returned as it is, not subtracted from 11.
        if (message != null && message.Length > 0)
        {
            int cnt = 2;
            int isum = 0;

            for (int c = message.Length - 1; c >= 0; c--)
            {
                isum = isum + (int.Parse(message[c].ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture) * cnt);
                cnt++;

                if (cnt > 7)
                {
                    cnt = 2; //Weights from 2 to 7
                }
            }

            int cksum = isum % 11;

            // A remainder of 10 cannot be written as one digit, so -1 is returned instead.
            if (cksum == 10)
                return -1; //Means invalid
            else
                return cksum;
        }
        else
            throw new PrinterException(10000);
    }
    #endregion //public methods


    #region protected methods
    ///<summary>Builds the Barcode EPL code.</summary>
    protected void AppendCheckDigits()
    {
        String checksum = String.Empty;
        AddPattern(StringTable.Get(1869666163), StringTable.Get(1869666148));

        // Each content character is looked up as a char key in the table.
        for(int i=0;i<this.GetContent().Length; i++)
        {
            AddPattern((String)_barCodeTable[this.GetContent()[i]], Start);
            continue;
        }

        if(GetHasChecksum())
        {
            try
            {
                int ichksum = -1;
                if(_checksumAlgorithm == CheckAlgorithm.MOD10)
                {
                    ichksum = ComputeLuhnCheckDigit(this.GetContent());
                    checksum = ichksum.ToString();
                }
                else if(_checksumAlgorithm == CheckAlgorithm.MOD11)
                {
                    // Two digits are appended: the first is the Luhn digit of the content, and the
                    // second is the Luhn digit of the content followed by that first digit.
                    checksum = ComputeLuhnCheckDigit(this.GetContent()).ToString();
                    ichksum = ComputeLuhnCheckDigit(this.GetContent() + checksum);
                    checksum += ichksum.ToString();
                }
                else if(_checksumAlgorithm == CheckAlgorithm.MSISOIEC)
                {
                    int cksum = ComputeModulus11CheckDigit(this.GetContent());
                    // When the modulus 11 result is -1, no digit is added for it, so only the Luhn
                    // digit of the content is appended.
                    if(cksum > -1)
                        checksum = cksum.ToString();

                    ichksum = ComputeLuhnCheckDigit(this.GetContent() + checksum);
                    checksum += ichksum.ToString();
                }

                // Check digits use the same table patterns as the content digits, so they are
                // encoded between the data and the trailing pair.
                for(int i=0; i < checksum.Length;i++)
                {
                    AddPattern((String)_barCodeTable[checksum[i]], Start);
                }

                SetTag(checksum);
            }
            catch(Exception)
            {
                // Any failure in the checksum step, such as a parse error, is reported as this
                // single printer error code.
                throw new PrinterException(13000);
            }
        }

        AddPattern(StringTable.Get(1869666141), StringTable.Get(1869676369));

        // The label shows the check digits only when both checksum and guard display are enabled;
        // otherwise it is the plain content.
        if(GetAutoLabel())
        {
            if(GetHasChecksum() && GetShowGuards())
            {
                SetLabel(this.GetContent() + GetTag().ToString());
                return;
            }

            SetLabel(this.GetContent());
        }
    }

    #endregion //protected methods


    #region private methods
    private void InitializeBarCodeTable()
    {
        //Barcode Values 
        _barCodeTable = new Hashtable();
        _barCodeTable.Add('0', "11221");
        _barCodeTable.Add('1', "21112");
        _barCodeTable.Add('2', "12112");
        _barCodeTable.Add('3', "22111");
        _barCodeTable.Add('4', "11212");
        _barCodeTable.Add('5', "21211");
        _barCodeTable.Add('6', "12211");
        _barCodeTable.Add('7', "11122");
        _barCodeTable.Add('8', "21121");
        _barCodeTable.Add('9', "12121");
    }
    #endregion //private methods

}
