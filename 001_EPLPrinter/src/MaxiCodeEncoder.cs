using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

/// <summary>
/// MaxiCode (ISO/IEC 16023): 33 rows of 30 hexagonal modules around a bullseye, 144 six-bit
/// codewords. The primary message (codewords 1 to 10) has 10 Reed-Solomon codewords of its own;
/// the secondary message (84 codewords) is split into odd and even halves with 20 each (standard
/// error correction). Modes 2 and 3 put the structured carrier message (postal code, country, class
/// of service) in the primary message; modes 4 and 6 put the mode and the first nine data codewords
/// there. Each dark module is a rectangle of one hexagon's width and height: odd rows are moved
/// right by half a module and rows overlap by one slanted edge's rise, which is where the renderer
/// draws the hexagons and, around the centre of row 16, the bullseye rings.
/// </summary>
internal sealed class MaxiCodeEncoder : EncoderBase
{
    // Hexagon width and height in inches; the rise of a slanted edge is a quarter of the width.
    private const double HexWidth = 0.03464567;
    private const double HexHeight = 0.040157482;

    // Latches, shifts and special values of code sets A and B.
    private const int NumericShift = 31;
    private const int Pad = 33;
    private const int ShiftOther = 59;
    private const int LatchOther = 63;

    // Code set of each byte value (1 to 5 for sets A to E; 0 where the value stands in several
    // sets and the set in force decides, see ValueIn), ISO/IEC 16023 Annex A.
    private const string codeSets =
        "5555555555555055555555555555000502111111111101001111111111022222" +
        "2111111111111111111111111112222222222222222222222222222222222222" +
        "3333333333444444444445555555555554555555453435544333435443343334" +
        "3333333333333333333333333333333344444444444444444444444444444444";

    // Symbol character value of each byte value in its code set, ISO/IEC 16023 Annex A.
    private static readonly byte[] symbolValues =
    {
        0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24, 25, 26, 30, 28, 29, 30, 35,
        32, 53, 34, 35, 36, 37, 38, 39, 40, 41, 42, 43, 44, 45, 46, 47, 48, 49, 50, 51, 52, 53, 54, 55, 56, 57, 58, 37, 38, 39, 40, 41,
        52, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24, 25, 26, 42, 43, 44, 45, 46,
        0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24, 25, 26, 32, 54, 34, 35, 36,
        48, 49, 50, 51, 52, 53, 54, 55, 56, 57, 47, 48, 49, 50, 51, 52, 53, 54, 55, 56, 57, 48, 49, 50, 51, 52, 53, 54, 55, 56, 57, 36,
        37, 37, 38, 39, 40, 41, 42, 43, 38, 44, 37, 39, 38, 45, 46, 40, 41, 39, 40, 41, 42, 42, 47, 43, 44, 43, 44, 45, 45, 46, 47, 46,
        0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24, 25, 26, 32, 33, 34, 35, 36,
        0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24, 25, 26, 32, 33, 34, 35, 36,
    };

    // Module sequence, ISO/IEC 16023 Figure 5: for each of the 33 rows of 30 modules, the number
    // of the codeword bit the module shows (codeword (n - 1) / 6, bit (n - 1) % 6 counted from the
    // most significant of its six), 0 for the bullseye area, orientation marks and unused modules.
    private static readonly short[] moduleSequence =
    {
        122, 121, 128, 127, 134, 133, 140, 139, 146, 145, 152, 151, 158, 157, 164, 163, 170, 169, 176, 175, 182, 181, 188, 187, 194, 193, 200, 199, 0, 0,
        124, 123, 130, 129, 136, 135, 142, 141, 148, 147, 154, 153, 160, 159, 166, 165, 172, 171, 178, 177, 184, 183, 190, 189, 196, 195, 202, 201, 817, 0,
        126, 125, 132, 131, 138, 137, 144, 143, 150, 149, 156, 155, 162, 161, 168, 167, 174, 173, 180, 179, 186, 185, 192, 191, 198, 197, 204, 203, 819, 818,
        284, 283, 278, 277, 272, 271, 266, 265, 260, 259, 254, 253, 248, 247, 242, 241, 236, 235, 230, 229, 224, 223, 218, 217, 212, 211, 206, 205, 820, 0,
        286, 285, 280, 279, 274, 273, 268, 267, 262, 261, 256, 255, 250, 249, 244, 243, 238, 237, 232, 231, 226, 225, 220, 219, 214, 213, 208, 207, 822, 821,
        288, 287, 282, 281, 276, 275, 270, 269, 264, 263, 258, 257, 252, 251, 246, 245, 240, 239, 234, 233, 228, 227, 222, 221, 216, 215, 210, 209, 823, 0,
        290, 289, 296, 295, 302, 301, 308, 307, 314, 313, 320, 319, 326, 325, 332, 331, 338, 337, 344, 343, 350, 349, 356, 355, 362, 361, 368, 367, 825, 824,
        292, 291, 298, 297, 304, 303, 310, 309, 316, 315, 322, 321, 328, 327, 334, 333, 340, 339, 346, 345, 352, 351, 358, 357, 364, 363, 370, 369, 826, 0,
        294, 293, 300, 299, 306, 305, 312, 311, 318, 317, 324, 323, 330, 329, 336, 335, 342, 341, 348, 347, 354, 353, 360, 359, 366, 365, 372, 371, 828, 827,
        410, 409, 404, 403, 398, 397, 392, 391, 80, 79, 0, 0, 14, 13, 38, 37, 3, 0, 45, 44, 110, 109, 386, 385, 380, 379, 374, 373, 829, 0,
        412, 411, 406, 405, 400, 399, 394, 393, 82, 81, 41, 0, 16, 15, 40, 39, 4, 0, 0, 46, 112, 111, 388, 387, 382, 381, 376, 375, 831, 830,
        414, 413, 408, 407, 402, 401, 396, 395, 84, 83, 42, 0, 0, 0, 0, 0, 6, 5, 48, 47, 114, 113, 390, 389, 384, 383, 378, 377, 832, 0,
        416, 415, 422, 421, 428, 427, 104, 103, 56, 55, 17, 0, 0, 0, 0, 0, 0, 0, 21, 20, 86, 85, 434, 433, 440, 439, 446, 445, 834, 833,
        418, 417, 424, 423, 430, 429, 106, 105, 58, 57, 0, 0, 0, 0, 0, 0, 0, 0, 23, 22, 88, 87, 436, 435, 442, 441, 448, 447, 835, 0,
        420, 419, 426, 425, 432, 431, 108, 107, 60, 59, 0, 0, 0, 0, 0, 0, 0, 0, 0, 24, 90, 89, 438, 437, 444, 443, 450, 449, 837, 836,
        482, 481, 476, 475, 470, 469, 49, 0, 31, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 1, 54, 53, 464, 463, 458, 457, 452, 451, 838, 0,
        484, 483, 478, 477, 472, 471, 50, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 466, 465, 460, 459, 454, 453, 840, 839,
        486, 485, 480, 479, 474, 473, 52, 51, 32, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 2, 0, 43, 468, 467, 462, 461, 456, 455, 841, 0,
        488, 487, 494, 493, 500, 499, 98, 97, 62, 61, 0, 0, 0, 0, 0, 0, 0, 0, 0, 27, 92, 91, 506, 505, 512, 511, 518, 517, 843, 842,
        490, 489, 496, 495, 502, 501, 100, 99, 64, 63, 0, 0, 0, 0, 0, 0, 0, 0, 29, 28, 94, 93, 508, 507, 514, 513, 520, 519, 844, 0,
        492, 491, 498, 497, 504, 503, 102, 101, 66, 65, 18, 0, 0, 0, 0, 0, 0, 0, 19, 30, 96, 95, 510, 509, 516, 515, 522, 521, 846, 845,
        560, 559, 554, 553, 548, 547, 542, 541, 74, 73, 33, 0, 0, 0, 0, 0, 0, 11, 68, 67, 116, 115, 536, 535, 530, 529, 524, 523, 847, 0,
        562, 561, 556, 555, 550, 549, 544, 543, 76, 75, 0, 0, 8, 7, 36, 35, 12, 0, 70, 69, 118, 117, 538, 537, 532, 531, 526, 525, 849, 848,
        564, 563, 558, 557, 552, 551, 546, 545, 78, 77, 0, 34, 10, 9, 26, 25, 0, 0, 72, 71, 120, 119, 540, 539, 534, 533, 528, 527, 850, 0,
        566, 565, 572, 571, 578, 577, 584, 583, 590, 589, 596, 595, 602, 601, 608, 607, 614, 613, 620, 619, 626, 625, 632, 631, 638, 637, 644, 643, 852, 851,
        568, 567, 574, 573, 580, 579, 586, 585, 592, 591, 598, 597, 604, 603, 610, 609, 616, 615, 622, 621, 628, 627, 634, 633, 640, 639, 646, 645, 853, 0,
        570, 569, 576, 575, 582, 581, 588, 587, 594, 593, 600, 599, 606, 605, 612, 611, 618, 617, 624, 623, 630, 629, 636, 635, 642, 641, 648, 647, 855, 854,
        728, 727, 722, 721, 716, 715, 710, 709, 704, 703, 698, 697, 692, 691, 686, 685, 680, 679, 674, 673, 668, 667, 662, 661, 656, 655, 650, 649, 856, 0,
        730, 729, 724, 723, 718, 717, 712, 711, 706, 705, 700, 699, 694, 693, 688, 687, 682, 681, 676, 675, 670, 669, 664, 663, 658, 657, 652, 651, 858, 857,
        732, 731, 726, 725, 720, 719, 714, 713, 708, 707, 702, 701, 696, 695, 690, 689, 684, 683, 678, 677, 672, 671, 666, 665, 660, 659, 654, 653, 859, 0,
        734, 733, 740, 739, 746, 745, 752, 751, 758, 757, 764, 763, 770, 769, 776, 775, 782, 781, 788, 787, 794, 793, 800, 799, 806, 805, 812, 811, 861, 860,
        736, 735, 742, 741, 748, 747, 754, 753, 760, 759, 766, 765, 772, 771, 778, 777, 784, 783, 790, 789, 796, 795, 802, 801, 808, 807, 814, 813, 862, 0,
        738, 737, 744, 743, 750, 749, 756, 755, 762, 761, 768, 767, 774, 773, 780, 779, 786, 785, 792, 791, 798, 797, 804, 803, 810, 809, 816, 815, 864, 863,
    };

    private readonly int mode;
    private bool processTilde;
    private int symbolIndex = 1;
    private int symbolCount = 1;

    /// <summary>
    /// Printer resolution in dots per inch; when above 0, module positions are rounded to whole
    /// dots at that resolution.
    /// </summary>
    public float Scale;

    public MaxiCodeEncoder(int mode)
    {
        this.mode = mode;
    }

    public void SetProcessTilde(bool value)
    {
        processTilde = value;
    }

    public void SetSymbolIndex(int value)
    {
        symbolIndex = value;
    }

    public void SetSymbolCount(int value)
    {
        symbolCount = value;
    }

    internal override void Encode()
    {
        if (string.IsNullOrEmpty(GetContent()))
        {
            throw new PrinterException(10000);
        }
        base.Encode();

        int[] codewords = BuildCodewords(ParseTilde(GetContent()));
        double rowPitch = HexHeight - HexWidth / 4;
        for (int row = 0; row < 33; row++)
        {
            for (int col = 0; col < 30; col++)
            {
                if (IsDark(codewords, row, col))
                {
                    AddBar(Snap(col * HexWidth + (row % 2) * HexWidth / 2), Snap(row * rowPitch), HexWidth, HexHeight, true);
                }
            }
        }
    }

    private double Snap(double inches)
    {
        return Scale > 0 ? Math.Round(inches * Scale) / Scale : inches;
    }

    /// <summary>
    /// A module is dark where its codeword bit is set, and always for the orientation marks
    /// around the bullseye and the two filler modules at the top right.
    /// </summary>
    private static bool IsDark(int[] codewords, int row, int col)
    {
        int bit = moduleSequence[row * 30 + col];
        if (bit > 0)
        {
            return ((codewords[(bit - 1) / 6] >> (5 - (bit - 1) % 6)) & 1) != 0;
        }
        switch (row * 30 + col)
        {
            case 0 * 30 + 28: case 0 * 30 + 29:
            case 9 * 30 + 10: case 9 * 30 + 11: case 10 * 30 + 11:
            case 15 * 30 + 7: case 16 * 30 + 8:
            case 16 * 30 + 20: case 17 * 30 + 20:
            case 22 * 30 + 10: case 23 * 30 + 10:
            case 22 * 30 + 17: case 23 * 30 + 17:
                return true;
        }
        return false;
    }

    /// <summary>
    /// With tilde processing on, "~dNNN" is the byte NNN and "~~" a single '~'. Characters outside
    /// Latin-1 cannot be encoded.
    /// </summary>
    private List<int> ParseTilde(string text)
    {
        List<int> bytes = new List<int>();
        for (int i = 0; i < text.Length; i++)
        {
            if (processTilde && text[i] == '~' && i + 1 < text.Length)
            {
                if (text[i + 1] == '~')
                {
                    bytes.Add('~');
                    i++;
                    continue;
                }
                if (text[i + 1] == 'd')
                {
                    int value;
                    if (i + 4 >= text.Length || !int.TryParse(text.Substring(i + 2, 3), NumberStyles.None, CultureInfo.InvariantCulture, out value) || value > 255)
                    {
                        throw new PrinterException(14002, PrinterException.GetErrorMessages()[14000] + StringTable.bad(1869669865) + PrinterException.GetErrorMessages()[14002]);
                    }
                    bytes.Add(value);
                    i += 4;
                    continue;
                }
            }
            if (text[i] > 255)
            {
                throw new PrinterException(15000);
            }
            bytes.Add(text[i]);
        }
        return bytes;
    }

    /// <summary>
    /// The 144 codewords: primary message and its check codewords, then the secondary message
    /// with the check codewords of its even and odd halves interleaved after it.
    /// </summary>
    private int[] BuildCodewords(List<int> data)
    {
        int[] codewords = new int[144];
        List<int> values;
        int capacity;
        if (mode == 2 || mode == 3)
        {
            long primary = EncodeCarrierMessage(data);
            for (int i = 0; i < 10; i++)
            {
                codewords[i] = (int)((primary >> (6 * i)) & 63);
            }
            values = EncodeText(data);
            capacity = 84;
        }
        else
        {
            values = EncodeText(data);
            values.Insert(0, mode);
            capacity = 94;
        }

        // Structured append: PAD, then the position and the count less one in three bits each,
        // as the first two data codewords.
        if (symbolCount > 1)
        {
            int at = (mode == 2 || mode == 3) ? 0 : 1;
            values.Insert(at, Pad);
            values.Insert(at + 1, ((symbolIndex - 1) << 3) | (symbolCount - 1));
        }
        if (values.Count > capacity)
        {
            throw new PrinterException(15000);
        }
        while (values.Count < capacity)
        {
            values.Add(Pad);
        }

        int offset = 0;
        if (capacity == 94)
        {
            values.CopyTo(0, codewords, 0, 10);
            offset = 10;
        }
        values.CopyTo(offset, codewords, 20, 84);

        ReedSolomonEncoder encoder = new ReedSolomonEncoder();
        encoder.InitTables(67);
        encoder.BuildGenerator(10, 1);
        int[] block = new int[20];
        Array.Copy(codewords, block, 10);
        encoder.Encode(ref block, 10);
        Array.Copy(block, 10, codewords, 10, 10);

        encoder.BuildGenerator(20, 1);
        for (int half = 0; half < 2; half++)
        {
            block = new int[62];
            for (int i = 0; i < 42; i++)
            {
                block[i] = codewords[20 + 2 * i + half];
            }
            encoder.Encode(ref block, 42);
            for (int i = 0; i < 20; i++)
            {
                codewords[104 + 2 * i + half] = block[42 + i];
            }
        }
        return codewords;
    }

    /// <summary>
    /// Takes the class of service, country code and postal code off the front of data (after an
    /// optional header, its marker and the five characters after it, which stays), each field
    /// ended by the separator the drawers join them with, and returns the
    /// 60 primary bits, least significant first: mode (4), postal code (36), country (10), class
    /// (10). Mode 2 carries a numeric postal code of up to 9 digits as its value (30 bits) and
    /// length (6 bits); mode 3 six code set A characters, space padded.
    /// </summary>
    private long EncodeCarrierMessage(List<int> data)
    {
        // The marker and the separator are the drawers' (EPLPrinter.Drawers, MaxiCode branch).
        string marker = StringTable.Get(1869648001);
        string text = new string(data.ConvertAll(b => (char)b).ToArray());
        string header = text.StartsWith(marker, StringComparison.Ordinal) && text.Length >= marker.Length + 5 ? text.Substring(0, marker.Length + 5) : string.Empty;
        string[] fields = text.Substring(header.Length).Split(new[] { StringTable.Get(1869647988) }, 4, StringSplitOptions.None);
        if (fields.Length < 3 || fields[0].Length < 3)
        {
            throw new PrinterException(15000);
        }
        // A class field longer than three digits keeps the rest in the secondary message.
        string service = fields[0].Substring(0, 3);
        string rest = fields[0].Substring(3) + (fields.Length > 3 ? fields[3] : string.Empty);
        int serviceClass = ParseDigits(service, 3);
        int country = ParseDigits(fields[1], 3);

        long postal;
        string postcode = fields[2];
        if (mode == 2)
        {
            if (postcode.Length > 9)
            {
                throw new PrinterException(15000);
            }
            postal = ParseDigits(postcode, 9) | ((long)postcode.Length << 30);
        }
        else
        {
            postal = 0;
            postcode = postcode.ToUpperInvariant().PadRight(6).Substring(0, 6);
            foreach (char c in postcode)
            {
                int value = c < 256 ? ValueIn(c, 1) : -1;
                postal = (postal << 6) | (long)(value < 0 ? 32 : value);
            }
        }

        data.Clear();
        foreach (char c in header + rest)
        {
            data.Add(c);
        }
        return mode | (postal << 4) | ((long)country << 40) | ((long)serviceClass << 50);
    }

    private static int ParseDigits(string text, int maxLength)
    {
        int value;
        if (text.Length == 0 || text.Length > maxLength || !int.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out value))
        {
            throw new PrinterException(15000);
        }
        return value;
    }

    /// <summary>
    /// Symbol character value of a byte in a code set (1 to 5 for A to E), or -1 when the set
    /// lacks it. CR, FS, GS, RS, space and , . / : stand in several sets.
    /// </summary>
    private static int ValueIn(int c, int set)
    {
        int home = codeSets[c] - '0';
        if (home != 0)
        {
            return home == set ? symbolValues[c] : -1;
        }
        switch (c)
        {
            case 13:
                return set == 1 ? 0 : set == 5 ? 13 : -1;
            case 28:
            case 29:
            case 30:
                return set == 5 ? c + 4 : c;
            case 32:
                return set == 1 ? 32 : set == 2 ? 47 : 59;
        }
        if (set == 1) return c;
        if (set == 2) return 48 + ",./:".IndexOf((char)c);
        return -1;
    }

    /// <summary>
    /// Code set A is in force at the start. A run of nine digits is sent as NS and a 30-bit number
    /// in five codewords. A character of the other of sets A and B is reached with a latch when the
    /// next character needs that set too, else with a one-character shift; sets C, D and E are
    /// reached with a shift.
    /// </summary>
    private static List<int> EncodeText(List<int> data)
    {
        List<int> values = new List<int>();
        int current = 1;
        for (int i = 0; i < data.Count; i++)
        {
            if (i + 9 <= data.Count && data.GetRange(i, 9).TrueForAll(c => c >= '0' && c <= '9'))
            {
                int number = 0;
                for (int k = 0; k < 9; k++) number = number * 10 + (data[i + k] - '0');
                values.Add(NumericShift);
                for (int shift = 24; shift >= 0; shift -= 6) values.Add((number >> shift) & 63);
                i += 8;
                continue;
            }
            int c = data[i];
            int value = ValueIn(c, current);
            if (value >= 0)
            {
                values.Add(value);
                continue;
            }
            int other = 3 - current;
            if (ValueIn(c, other) >= 0)
            {
                bool latch = i + 1 < data.Count && ValueIn(data[i + 1], current) < 0 && ValueIn(data[i + 1], other) >= 0;
                values.Add(latch ? LatchOther : ShiftOther);
                values.Add(ValueIn(c, other));
                if (latch) current = other;
                continue;
            }
            int set = codeSets[c] - '0';
            values.Add(57 + set);
            values.Add(symbolValues[c]);
        }
        return values;
    }

}
