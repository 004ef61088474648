/*
 * Turns a data string into a string of '0' and '1' characters sized to fit a capacity chosen from
 * ccType and width. Encode first picks one of three methods from the leading characters. It writes
 * a header and any compacted prefix straight to the bit string and collects the rest in a text
 * buffer. The buffer is then written in a numeric-pair, an alphanumeric or an ISO-style mode,
 * switching modes with latch bits as the characters ahead require. GetBlockSpec supplies the
 * capacity mid-stream for a lone trailing digit and again at the end for padding, and character
 * 200 acts as a separator with its own code in every mode.
 */
using System;
using System.Text;
internal sealed class QrTables
{
    /// <summary>
    /// Holds the input of the current Encode call; because it is static, each call overwrites it
    /// and every read inside Encode refers to that call's data.
    /// </summary>
    private static string source = null;
    /// <summary>
    /// Returns the bit string in BlockInfo.Text, and for ccType 3 also the dimensions GetBlockSpec
    /// chose. Throws ArgumentOutOfRangeException when the compacted field holds a disallowed
    /// character or when no capacity fits the bit count.
    /// </summary>
    internal static BlockInfo Encode(string data, short ccType, short width)
    {
        int pos;
        StringBuilder bits;
        int i;
        string text;
        int consumed;
        short encoding;
        StringBuilder general;
        int prefixLength;
        string remainder;
        int fnc1Index, textLength;
        string field;
        int padCount;
        // currentWidth, currentHeight and currentDepth carry dimensions between GetBlockSpec calls
        // and are replaced only when ccType is 3.
        short currentWidth = width;
        short currentHeight = (short)0;
        short currentDepth = (short)0;
        source = data;
        bits = new StringBuilder();
        consumed = 0;
        fnc1Index = -1;
        // encoding is the active mode of the main loop: 1 numeric pairs, 2 alphanumeric, 3 ISO
        // characters. It starts at 1, and its value after the loop decides how padding begins.
        encoding = 1;
        general = new StringBuilder();
        // method selects the header: 1 writes a single 0 bit and hands the whole input to the mode
        // loop, 2 handles an eight-character prefix holding a date, 3 compacts a leading field.
        int method = 1;
        int compaction = 0;
        int remaining;
        BlockSpec finalSpec;
        string head;
        BlockSpec spec;
        int lookEnd, j;
        string dateText;
        int fieldLength;
        bool hasLetter;
        int upperCount, symbolCount, digitCount, number, free;
        bool hasFirstSuffix = false;
        bool hasSecondSuffix = false;
        // Method 2 needs at least 8 characters because it reads indexes 2 to 7; a shorter input
        // with the same start is tested against the method 3 prefix instead.
        if ((source.StartsWith(StringTable.bad(1869674765)) || source.StartsWith(StringTable.bad(1869674758))) && source.Length >= 8) {
            method = 2;
        } else if (source.StartsWith(StringTable.bad(1869674751))) {
            method = 3;
        }
        string letters;
        int capacity;
        bool noIsoAhead;
        int dateValue;
        if (method == 1) {
            bits.Append('0');
            general.Append(source);
        } else if (method == 2) {
            bits.Append(StringTable.bad(1869672873));
            if (source.StartsWith(StringTable.bad(1869674765)) || source.StartsWith(StringTable.bad(1869674758))) {
                dateText = source.Substring(2, 6);
                // Packs the three digit pairs as first*384 + (second-1)*32 + third, which fits the
                // 16 bits written next; for 991231 that is 99*384 + 11*32 + 31 = 38399.
                dateValue = int.Parse(dateText.Substring(0, 2)) * 384 + (int.Parse(dateText.Substring(2, 2)) - 1) * 32 + int.Parse(dateText.Substring(4, 2));
                bits.Append(ToBinary(dateValue, 16));
                // The second input character selects which of two bit strings follows the date.
                bits.Append(source[1] == '1' ? StringTable.bad(1869670410) : StringTable.bad(1869669730));
                consumed = 8;
                // If the next two characters match the given string they are skipped; otherwise a
                // separator goes into the buffer ahead of the rest, so the mode loop writes it
                // first.
                if (source.Length - consumed >= 2 && source.Substring(consumed, 2) == StringTable.bad(1869672873)) {
                    consumed += 2;
                } else {
                    general.Append('\u00c8');
                }
            } else {
                bits.Append(StringTable.bad(1869674765));
                consumed = 2;
            }
            BitWriter.AppendFrom(general, source, consumed);
        } else if (method == 3) {
            // The field is the text after the two leading characters, up to the first separator,
            // or to the end when there is none.
            fnc1Index = source.IndexOf('\u00c8', 2);
            field = fnc1Index == -1 ? source.Substring(2) : source.Substring(2, fnc1Index - 2);
            fieldLength = field.Length;
            if (fieldLength > 0) {
                // Only the first four characters can form the prefix: an optional digit run not
                // starting with 0, ended by an uppercase letter. For 12AB the prefix is 12A with
                // length 3; for 0A or 1234 no letter is found and the whole input goes to the mode
                // loop unchanged.
                head = fieldLength >= 4 ? field.Substring(0, 4) : field;
                hasLetter = false;
                prefixLength = 0;
                i = 0;
                while (i < head.Length) {
                    if (IsUpper(head[i])) {
                        hasLetter = true;
                        prefixLength++;
                        break;
                    } else if (i == 0 && IsNonZeroDigit(head[i]) || i > 0 && IsDigit(head[i])) {
                        prefixLength++;
                    } else {
                        hasLetter = false;
                        break;
                    }
                    i++;
                }
                if (hasLetter) {
                    bits.Append(StringTable.bad(1869674765));
                    consumed += 2;
                    remainder = field.Substring(prefixLength);
                    upperCount = 0;
                    symbolCount = 0;
                    digitCount = 0;
                    i = 0;
                    // Counts character kinds after the prefix. Any character other than an
                    // uppercase letter, a digit or one of * , - . / makes the whole call throw.
                    while (i < fieldLength - prefixLength) {
                        if (IsUpper(remainder[i])) {
                            upperCount++;
                        } else if (IsDigit(remainder[i])) {
                            digitCount++;
                        } else if (IsAlphanumericSymbol(remainder[i])) {
                            symbolCount++;
                        } else {
                            throw new System.ArgumentOutOfRangeException(StringTable.bad(1869674736));
                        }
                        i++;
                    }
                    // The counts choose how the rest is written. Any symbol forces per-character
                    // alphanumeric codes (compaction 1). More letters than digits selects the
                    // 5/6-bit letter-digit codes (2). Otherwise the rest goes to the mode loop
                    // (3).
                    if (symbolCount > 0) {
                        bits.Append('0');
                        compaction = 1;
                    } else if (upperCount > digitCount) {
                        bits.Append(StringTable.bad(1869674765));
                        compaction = 2;
                    } else {
                        bits.Append(StringTable.bad(1869672873));
                        compaction = 3;
                    }
                    // When a separator exists and the text after it starts with one of two
                    // strings, a two-bit flag records which; otherwise a single 0 bit is written.
                    // The flags matter only in the compaction 3 path.
                    if (fnc1Index > -1 && (source.Substring(fnc1Index + 1).StartsWith(StringTable.bad(1869674716)) || source.Substring(fnc1Index + 1).StartsWith(StringTable.bad(1869674709)))) {
                        if (source.Substring(fnc1Index + 1).StartsWith(StringTable.bad(1869674716))) {
                            bits.Append(StringTable.bad(1869672873));
                            hasFirstSuffix = true;
                        } else {
                            bits.Append(StringTable.bad(1869674765));
                            hasSecondSuffix = true;
                        }
                    } else {
                        bits.Append('0');
                    }
                    // consumed counts the source characters already written, starting with the two
                    // leading ones, and is the offset handed to BitWriter.AppendFrom.
                    consumed += prefixLength;
                    // number is the digit run before the letter, or 0 when the prefix is only a
                    // letter. The four-character head limits it to three digits, at most 999,
                    // which fits the 10-bit form.
                    number = prefixLength <= 1 ? 0 : int.Parse(field.Substring(0, prefixLength - 1));
                    letters = StringTable.bad(1869674696);
                    // The short form needs number below 31 and the letter present in the letters
                    // string; it writes 5 bits of number plus 4 bits of the letter's index there.
                    // Otherwise the long form writes a marker, 10 bits of number and the letter as
                    // 0 to 25 in 5 bits.
                    if (number < 31 && letters.IndexOf(field[prefixLength - 1]) > -1) {
                        bits.Append(ToBinary(number, 5));
                        bits.Append(ToBinary(letters.IndexOf(field[prefixLength - 1]), 4));
                    } else {
                        bits.Append(StringTable.bad(1869674679));
                        bits.Append(ToBinary(number, 10));
                        bits.Append(ToBinary((byte)field[prefixLength - 1] - 65, 5));
                    }
                    // Compaction 2 writes letters in 5 bits (A is 0, Z is 25) and digits in 6 bits
                    // as code+4, so 0 becomes 52 and 9 becomes 61. No symbol can reach here
                    // because symbolCount is 0.
                    if (compaction == 2) {
                        i = 0;
                        while (i < remainder.Length) {
                            if (IsUpper(remainder[i])) {
                                bits.Append(ToBinary((byte)remainder[i] - 65, 5));
                            } else {
                                bits.Append(ToBinary((byte)remainder[i] + 4, 6));
                            }
                            consumed++;
                            i++;
                        }
                        // The separator reuses the long-form marker bits, and consumed steps past
                        // it too, so the offset equals fnc1Index + 1.
                        if (fnc1Index > -1) {
                            bits.Append(StringTable.bad(1869674679));
                            consumed++;
                        }
                        BitWriter.AppendFrom(general, source, consumed);
                    } else if (compaction == 1) {
                        i = 0;
                        while (i < remainder.Length) {
                            bits.Append(EncodeAlphanumeric(remainder[i]));
                            consumed++;
                            i++;
                        }
                        if (fnc1Index > -1) {
                            bits.Append(EncodeAlphanumeric('\u00c8'));
                            consumed++;
                        }
                        BitWriter.AppendFrom(general, source, consumed);
                    } else {
                        // Compaction 3 leaves the rest of the field and its separator to the mode
                        // loop. Text after the separator is added from fnc1Index + 3 when the
                        // first flag is set, fnc1Index + 5 for the second, and fnc1Index + 1
                        // otherwise.
                        general.Append(remainder);
                        if (fnc1Index > -1) {
                            general.Append('\u00c8');
                        }
                        if (hasFirstSuffix) {
                            BitWriter.AppendFrom(general, source, (consumed + remainder.Length + 1 + 2));
                        }
                        if (hasSecondSuffix) {
                            BitWriter.AppendFrom(general, source, (consumed + remainder.Length + 1 + 4));
                        }
                        if (fnc1Index > -1 && !hasFirstSuffix && !hasSecondSuffix) {
                            BitWriter.AppendFrom(general, source, (consumed + remainder.Length + 1));
                        }
                    }
                } else {
                    // No header bits are written in this case, so the bit string starts with the
                    // mode loop's output.
                    general.Append(source);
                }
            } else {
                general.Append(source);
            }
        }
        // The mode loop consumes text left to right, and each pass may write codes or only a
        // latch. The three mode blocks are separate ifs, so a switch from numeric to alphanumeric,
        // or from alphanumeric to ISO, is acted on in the same pass.
        text = general.ToString();
        textLength = text.Length;
        string digitBits;
        if (textLength > 0) {
            pos = 0;
            while (pos < textLength) {
                if (encoding == 1) {
                    // Two characters are coded together when they form a numeric pair: two digits,
                    // or a digit and a separator in either order. Anything else latches to
                    // alphanumeric without consuming a character.
                    if (textLength - pos >= 2 && !IsNumericPair(text.Substring(pos, 2))) {
                        bits.Append(StringTable.bad(1869674667));
                        encoding = 2;
                    } else if (textLength - pos == 1) {
                        if (IsDigit(text[pos])) {
                            spec = GetBlockSpec(ccType, currentWidth, bits.Length, currentHeight, (short)currentDepth);
                            if (ccType == 3) {
                                currentWidth = spec.Rows;
                                currentHeight = spec.Columns;
                                currentDepth = spec.Depth;
                            }
                            capacity = spec.BitCount;
                            if (capacity == -1) {
                                throw new System.ArgumentOutOfRangeException();
                            }
                            free = capacity - bits.Length;
                            // With 4 to 6 free bits, the digit is written as value+1 in 4 bits and
                            // zero-filled to use every free bit. Digit 7 with 5 free bits gives
                            // 1000, then 10000. Otherwise it is paired with a separator as a 7-bit
                            // code.
                            if (free >= 4 && free <= 6) {
                                digitBits = ToBinary(text[pos] - 48 + 1, 4);
                                bits.Append(digitBits.PadRight(free, '0'));
                                pos++;
                            } else {
                                bits.Append(EncodeNumericPair(text[pos], '\u00c8'));
                                pos++;
                            }
                        } else {
                            bits.Append(StringTable.bad(1869674667));
                            encoding = 2;
                        }
                    } else {
                        // EncodeNumericPair gives 11*first + second + 8, counting a separator as
                        // 10.
                        bits.Append(EncodeNumericPair(text[pos], text[pos + 1]));
                        pos += 2;
                    }
                }
                if (encoding == 2) {
                    // A separator in alphanumeric mode is written and returns the loop to numeric
                    // mode.
                    if (text[pos] == (char)200) {
                        bits.Append(EncodeAlphanumeric(text[pos]));
                        pos++;
                        encoding = 1;
                    } else if (IsIsoOnly(text[pos])) {
                        bits.Append(StringTable.bad(1869674654));
                        encoding = 3;
                    } else if (textLength - pos >= 6 && IsNumericPair(text.Substring(pos, 2)) && IsNumericPair(text.Substring(pos + 2, 2)) && IsNumericPair(text.Substring(pos + 4, 2))) {
                        bits.Append(StringTable.bad(1869674642));
                        encoding = 1;
                    } else if (textLength - pos >= 4 && IsAllNumericPairs(text.Substring(pos))) {
                        bits.Append(StringTable.bad(1869674642));
                        encoding = 1;
                    } else {
                        bits.Append(EncodeAlphanumeric(text[pos]));
                        pos++;
                    }
                }
                // ISO mode holds while an ISO-only character lies within the next ten characters,
                // or fewer near the end. A separator is written without leaving the mode.
                if (encoding == 3) {
                    if (text[pos] == (char)200) {
                        bits.Append(EncodeIso(text[pos]));
                        pos++;
                    } else {
                        noIsoAhead = true;
                        lookEnd = textLength - pos;
                        if (lookEnd >= 10) {
                            lookEnd = pos + 10;
                        } else {
                            lookEnd = textLength;
                        }
                        for (j = pos; j < lookEnd; j++) {
                            if (IsIsoOnly(text[j])) {
                                noIsoAhead = false;
                                break;
                            }
                        }
                        if (noIsoAhead) {
                            // With no ISO-only character ahead, at least four characters left that
                            // start with a numeric pair switch to numeric; the latch is written
                            // only when the previous character is not a separator. Five or more
                            // left switch to alphanumeric, and otherwise the character is written
                            // in ISO form.
                            if (pos + 4 <= textLength && IsNumericPair(text.Substring(pos, 4))) {
                                if (pos <= 0 || text[pos - 1] != (char)200) {
                                    bits.Append(StringTable.bad(1869674642));
                                }
                                encoding = 1;
                            } else if (pos + 5 <= textLength) {
                                bits.Append(StringTable.bad(1869674654));
                                encoding = 2;
                            } else {
                                bits.Append(EncodeIso(text[pos]));
                                pos++;
                            }
                        } else {
                            bits.Append(EncodeIso(text[pos]));
                            pos++;
                        }
                    }
                }
            }
        }
        // Capacity is taken again from the final length. For ccType 3 this can give larger
        // dimensions than the mid-stream call, and these are the ones returned.
        finalSpec = GetBlockSpec(ccType, currentWidth, bits.Length, currentHeight, (short)currentDepth);
        if (ccType == 3) {
            currentWidth = finalSpec.Rows;
            currentHeight = finalSpec.Columns;
            currentDepth = finalSpec.Depth;
        }
        if (finalSpec.BitCount == -1) {
            throw new System.ArgumentOutOfRangeException();
        }
        // Padding fills exactly up to capacity. In numeric mode with at most 4 bits left, one bit
        // string is zero-filled to that length. With more, a 4-bit latch moves to alphanumeric,
        // then 5-bit units repeat and the last is cut to fit: 13 free bits in numeric mode give 4
        // + 5 + 4.
        remaining = finalSpec.BitCount - bits.Length;
        padCount = 0;
        while (padCount < remaining) {
            if (encoding == 1) {
                if (remaining <= 4) {
                    bits.Append(StringTable.bad(1869670410).PadRight(remaining, '0'));
                    break;
                } else {
                    bits.Append(StringTable.bad(1869674667));
                    padCount += 4;
                    encoding = 2;
                }
            } else if (remaining - padCount >= 5) {
                bits.Append(StringTable.bad(1869674654));
                padCount += 5;
            } else {
                bits.Append(StringTable.bad(1869674654), 0, remaining - padCount);
                break;
            }
        }
        // Rows, Columns and Depth stay 0 unless ccType is 3.
        var result = new BlockInfo();
        if (ccType == 3) {
            result.Rows = currentWidth;
            result.Columns = currentHeight;
            result.Depth = currentDepth;
        }
        result.Text = bits.ToString();
        return result;
    }
    /// <summary>
    /// Returns in BitCount the capacity for a bit length, or -1 when nothing fits. For ccType 1 and
    /// 2 it picks, from a fixed list per width, the smallest capacity not below bitLength, and
    /// height and depth are not read. For ccType 3 it computes depth and grid size and returns them
    /// with the capacity.
    /// </summary>
    private static BlockSpec GetBlockSpec(short ccType, short width, int bitLength, short height, short depth)
    {
        int capacity = -1;
        int dataCodewords;
        int byteCount;
        int levelIndex;
        int[] limits;
        var spec = new BlockSpec();
        switch (ccType) {
            case 1:
                switch (width) {
                    case 2:
                        // The ifs run from the largest threshold down, so the last match sets the
                        // smallest fitting capacity: bitLength 100 ends at 108.
                        if (bitLength > 167) {
                            capacity = -1;
                        }
                        if (bitLength <= 167) {
                            capacity = 167;
                        }
                        if (bitLength <= 138) {
                            capacity = 138;
                        }
                        if (bitLength <= 118) {
                            capacity = 118;
                        }
                        if (bitLength <= 108) {
                            capacity = 108;
                        }
                        if (bitLength <= 88) {
                            capacity = 88;
                        }
                        if (bitLength <= 78) {
                            capacity = 78;
                        }
                        if (bitLength <= 59) {
                            capacity = 59;
                        }
                        break;
                    case 3:
                        if (bitLength > 167) {
                            capacity = -1;
                        }
                        if (bitLength <= 167) {
                            capacity = 167;
                        }
                        if (bitLength <= 138) {
                            capacity = 138;
                        }
                        if (bitLength <= 118) {
                            capacity = 118;
                        }
                        if (bitLength <= 98) {
                            capacity = 98;
                        }
                        if (bitLength <= 78) {
                            capacity = 78;
                        }
                        break;
                    // Any width other than 2 or 3 uses this list.
                    default:
                        if (bitLength > 197) {
                            capacity = -1;
                        }
                        if (bitLength <= 197) {
                            capacity = 197;
                        }
                        if (bitLength <= 167) {
                            capacity = 167;
                        }
                        if (bitLength <= 138) {
                            capacity = 138;
                        }
                        if (bitLength <= 108) {
                            capacity = 108;
                        }
                        if (bitLength <= 78) {
                            capacity = 78;
                        }
                        break;
                }
                break;
            // Widths other than 2, 3 and 4 match no case here and leave capacity at -1, which
            // makes Encode throw.
            case 2:
                switch (width) {
                    case 2:
                        if (bitLength > 336) {
                            capacity = -1;
                        }
                        if (bitLength <= 336) {
                            capacity = 336;
                        }
                        if (bitLength <= 296) {
                            capacity = 296;
                        }
                        if (bitLength <= 256) {
                            capacity = 256;
                        }
                        if (bitLength <= 208) {
                            capacity = 208;
                        }
                        if (bitLength <= 160) {
                            capacity = 160;
                        }
                        if (bitLength <= 104) {
                            capacity = 104;
                        }
                        if (bitLength <= 56) {
                            capacity = 56;
                        }
                        break;
                    case 3:
                        if (bitLength > 768) {
                            capacity = -1;
                        }
                        if (bitLength <= 768) {
                            capacity = 768;
                        }
                        if (bitLength <= 648) {
                            capacity = 648;
                        }
                        if (bitLength <= 536) {
                            capacity = 536;
                        }
                        if (bitLength <= 416) {
                            capacity = 416;
                        }
                        if (bitLength <= 304) {
                            capacity = 304;
                        }
                        if (bitLength <= 208) {
                            capacity = 208;
                        }
                        if (bitLength <= 152) {
                            capacity = 152;
                        }
                        if (bitLength <= 112) {
                            capacity = 112;
                        }
                        if (bitLength <= 72) {
                            capacity = 72;
                        }
                        if (bitLength <= 32) {
                            capacity = 32;
                        }
                        break;
                    case 4:
                        if (bitLength > 1184) {
                            capacity = -1;
                        }
                        if (bitLength <= 1184) {
                            capacity = 1184;
                        }
                        if (bitLength <= 1016) {
                            capacity = 1016;
                        }
                        if (bitLength <= 840) {
                            capacity = 840;
                        }
                        if (bitLength <= 672) {
                            capacity = 672;
                        }
                        if (bitLength <= 496) {
                            capacity = 496;
                        }
                        if (bitLength <= 352) {
                            capacity = 352;
                        }
                        if (bitLength <= 264) {
                            capacity = 264;
                        }
                        if (bitLength <= 208) {
                            capacity = 208;
                        }
                        if (bitLength <= 152) {
                            capacity = 152;
                        }
                        if (bitLength <= 96) {
                            capacity = 96;
                        }
                        if (bitLength <= 56) {
                            capacity = 56;
                        }
                        break;
                }
                break;
            case 3:
                limits = new[] {
                    48,
                    176,
                    352,
                    927,
                    0
                };
                // Bits are rounded up to bytes, each 6 bytes count as 5 codewords, and leftover
                // bytes count one each. 100 bits give 13 bytes and 2*5 + 1 = 11 codewords.
                byteCount = (bitLength + 7) / 8;
                dataCodewords = (byteCount / 6) * 5 + byteCount % 6;
                levelIndex = 0;
                // The incoming depth is overwritten. The first of 8, 16, 32 and 64 whose sum with
                // the codewords fits the matching limit is kept, so 11 codewords take depth 8
                // since 19 <= 48. Failing at 64 leaves depth 128 and throws.
                for (depth = 8; depth <= 64; depth *= 2) {
                    if (dataCodewords + depth <= limits[levelIndex]) {
                        break;
                    }
                    levelIndex++;
                }
                if (depth > 64) {
                    throw new System.ArgumentOutOfRangeException();
                }
                // From the given width, height is the rows needed for codewords plus depth plus 3
                // overhead, at least 3. Width shrinks while width + 4 exceeds four times height,
                // and a height above 90 throws. Width 4 with 22 codewords gives height (22+3)/4 =
                // 6 and stops at once.
                width++;
                do {
                    width--;
                    height = (short)Math.Max(3, (3 + dataCodewords + depth + width - 1) / width);
                    if (height > 90) {
                        throw new System.ArgumentOutOfRangeException();
                    }
                } while (!(width + 4 <= height * 4));
                // At the minimum height, width grows as needed to hold everything in 3 rows, and
                // is at least 4.
                if (height == 3) {
                    width = (short)Math.Max(4, (3 + dataCodewords + depth + 2) / 3);
                }
                // The capacity is whatever the chosen grid holds, converted back from codewords to
                // bytes at 5 to 6. Here 4*6 - 3 - 8 = 13 codewords gives 2*6 + 3 = 15 bytes, or
                // 120 bits, so Encode pads to fill the whole grid.
                dataCodewords = width * height - 1 - 2 - depth;
                byteCount = (dataCodewords / 5) * 6 + dataCodewords % 5;
                capacity = byteCount * 8;
                // Rows receives width and Columns receives height; Encode copies them back in the
                // same order.
                spec.Rows = width;
                spec.Columns = height;
                spec.Depth = depth;
                break;
        }
        spec.BitCount = capacity;
        return spec;
    }
    /// <summary>
    /// Left-pads with zeros to length; a value needing more bits than length comes back at full
    /// width, not cut.
    /// </summary>
    private static string ToBinary(int value, int length)
    {
        return System.Convert.ToString(value, 2).PadLeft(length, '0');
    }
    private static bool IsUpper(char c)
    {
        return c >= 'A' && c <= 'Z';
    }
    private static bool IsNonZeroDigit(char c)
    {
        return c >= '1' && c <= '9';
    }
    private static bool IsDigit(char c)
    {
        return c >= '0' && c <= '9';
    }
    private static bool IsAlphanumericSymbol(char c)
    {
        return c == '*' || c == ',' || c == '-' || c == '.' || c == '/';
    }
    /// <summary>
    /// Digits map to 5 bits as code-43 (0 is 5, 9 is 14) and uppercase letters to 6 bits as code-33
    /// (A is 32, Z is 57). The separator and five symbols have fixed strings, and any other
    /// character yields an empty string, so nothing is written for it.
    /// </summary>
    private static string EncodeAlphanumeric(char c)
    {
        if (IsDigit(c)) {
            return ToBinary((byte)c - 43, 5);
        } else if (IsUpper(c)) {
            return ToBinary((byte)c - 33, 6);
        }
        switch (c) {
            case (char)200:
                return StringTable.bad(1869674628);
            case '*':
                return StringTable.bad(1869674616);
            case ',':
                return StringTable.bad(1869674605);
            case '-':
                return StringTable.bad(1869674594);
            case '.':
                return StringTable.bad(1869674583);
            case '/':
                return StringTable.bad(1869674564);
            default:
                return string.Empty;
        }
    }
    /// <summary>
    /// Reads only indexes 0 and 1, so a longer string is judged by its first two characters; two
    /// separators do not count as a pair.
    /// </summary>
    private static bool IsNumericPair(string pair)
    {
        if (IsDigit(pair[0]) && IsDigit(pair[1])) {
            return true;
        }
        if (IsDigit(pair[0]) && pair[1] == (char)200) {
            return true;
        }
        if (pair[0] == (char)200) {
            return IsDigit(pair[1]);
        }
        return false;
    }
    /// <summary>
    /// Values run from 8 for 00 up to 127 for a separator followed by 9, all within 7 bits; 1 then
    /// 2 gives 21.
    /// </summary>
    private static string EncodeNumericPair(char first, char second)
    {
        int firstValue = first == (char)200 ? 10 : first - 48;
        int secondValue = second == (char)200 ? 10 : second - 48;
        return ToBinary((11 * firstValue) + secondValue + 8, 7);
    }
    /// <summary>
    /// Lists characters that only ISO mode codes: lowercase letters, space and a set of
    /// punctuation. Digits, uppercase letters and * , - . / are left out because alphanumeric mode
    /// covers them.
    /// </summary>
    private static bool IsIsoOnly(char c)
    {
        return (c >= 'a' && c <= 'z') || c == '!' || c == '"' || c == '%' || c == '&' || c == '\'' || c == '(' || c == ')' || c == '+' || c == ':' || c == ';' || c == '<' || c == '=' || c == '>' || c == '?' || c == '_' || c == ' ';
    }
    /// <summary>
    /// Digits keep their 5-bit alphanumeric codes, uppercase letters take code-1 in 7 bits (A is
    /// 64), and lowercase letters take code-7 in 7 bits (a is 90, z is 115). Punctuation takes
    /// 8-bit values 232 to 252, and other characters give an empty string.
    /// </summary>
    private static string EncodeIso(char c)
    {
        if (IsDigit(c)) {
            return ToBinary((byte)c - 43, 5);
        } else if (IsUpper(c)) {
            return ToBinary((byte)c - 1, 7);
        } else if (c == (char)200) {
            return StringTable.bad(1869674628);
        } else if (c >= 'a' && c <= 'z') {
            return ToBinary((byte)c - 7, 7);
        } else if (c == '!') {
            return ToBinary(232, 8);
        } else if (c == '"') {
            return ToBinary(233, 8);
        } else if (c == '%') {
            return ToBinary(234, 8);
        } else if (c == '&') {
            return ToBinary(235, 8);
        } else if (c == '\'') {
            return ToBinary(236, 8);
        } else if (c == '(') {
            return ToBinary(237, 8);
        } else if (c == ')') {
            return ToBinary(238, 8);
        } else if (c == '*') {
            return ToBinary(239, 8);
        } else if (c == '+') {
            return ToBinary(240, 8);
        } else if (c == ',') {
            return ToBinary(241, 8);
        } else if (c == '-') {
            return ToBinary(242, 8);
        } else if (c == '.') {
            return ToBinary(243, 8);
        } else if (c == '/') {
            return ToBinary(244, 8);
        } else if (c == ':') {
            return ToBinary(245, 8);
        } else if (c == ';') {
            return ToBinary(246, 8);
        } else if (c == '<') {
            return ToBinary(247, 8);
        } else if (c == '=') {
            return ToBinary(248, 8);
        } else if (c == '>') {
            return ToBinary(249, 8);
        } else if (c == '?') {
            return ToBinary(250, 8);
        } else if (c == '_') {
            return ToBinary(251, 8);
        } else if (c == ' ') {
            return ToBinary(252, 8);
        } else {
            return string.Empty;
        }
    }
    /// <summary>
    /// True only for an even-length string made wholly of numeric pairs. An odd length returns
    /// false at once, and an empty string returns true.
    /// </summary>
    private static bool IsAllNumericPairs(string value)
    {
        bool result = true;
        if (value.Length % 2 != 0) {
            return false;
        }
        for (int k = 0; k < value.Length; k += 2) {
            if (!IsNumericPair(value.Substring(k, 2))) {
                result = false;
                break;
            }
        }
        return result;
    }
    /// <summary>
    /// Capacity result of GetBlockSpec; Rows, Columns and Depth are set only for ccType 3.
    /// </summary>
    private struct BlockSpec
    {
        internal int BitCount;
        internal short Rows;
        internal short Columns;
        internal short Depth;
    }
    /// <summary>
    /// Result of Encode: Text is the bit string of '0' and '1' characters, and the dimensions are
    /// filled only for ccType 3.
    /// </summary>
    internal struct BlockInfo
    {
        internal string Text;
        internal int Rows;
        internal int Columns;
        internal int Depth;
    }
}
