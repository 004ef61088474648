/*
 * Turns raw EPL printer bytes into a list of CommandGroup objects, one per label. ParseRecords
 * scans the bytes once and collects each line in a buffer. At each line feed it picks a command
 * object by its one- or two-character mnemonic through LookupEntry and CreateEntry, lets that
 * object read its own fields, and adds it to the current group. Some commands switch the scan into
 * raw modes: TextSegment and RecordParser take the following bytes by count, and ContentCommand
 * takes the following lines as text. Label-ending commands close a group, and a label still open
 * at the end of data is closed with a DimensionPair.
 */
namespace Neodynamic.SDK.EPLPrinter
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Text.RegularExpressions;
    
    internal class EntryParser
    {
        /// <summary>
        /// Set to code page 850 by the constructor. It is a single-byte encoding, so each decoded
        /// character matches one buffer byte, and the index arithmetic in ParseRecords depends on
        /// that.
        /// </summary>
        internal Encoding TextEncoding;
        /// <summary>
        /// Passed to every ReadFields call, and counted when the parser splits a RecordParser
        /// header.
        /// </summary>
        private char separator = ',';
        /// <summary>
        /// Shared static array. LookupEntry treats its index order as the numeric order of
        /// PrinterCommandCode.
        /// </summary>
        private string[] commandNames = PrinterCommandMnemonics.Names;
        /// <summary>
        /// The code pages provider must be registered before GetEncoding(850) will work on .NET
        /// Core and later, where only a few encodings are built in.
        /// </summary>
        internal EntryParser()
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            this.TextEncoding = Encoding.GetEncoding(850);
        }

        /// <summary>
        /// Empty data gives an empty list. Lines with an unknown mnemonic are skipped without
        /// error, but a known command whose fields fail to parse raises ArgumentException naming
        /// the mnemonic and the line text. A line ends at byte 10 (LF), and byte 13 (CR) is dropped
        /// outside an open quote. An LF inside an open quote stays in the line, so a quoted value
        /// can span lines.
        /// </summary>
        internal List<CommandGroup> ParseRecords(byte[] data)
        {
            List<byte> buffer;
            Dimensions entry;
            int index, closingQuote, position;
            CommandGroup group;
            byte current;
            string code;
            int openingQuote;
            bool inQuotes, quoteClosed;
            ContentCommand content;
            int length;
            bool labelOpen;
            byte lineFeed;
            int separatorCount, fieldEnd, offset;
            var groups = new List<CommandGroup>();
            length = data.Length;
            if (length > 0)
            {
                // State carried from line to line: group is the label being built, labelOpen says
                // whether that label has begun, and buffer holds the bytes of the current line.
                group = new CommandGroup();
                code = null;
                entry = null;
                buffer = new List<byte>();
                labelOpen = false;
                lineFeed = 10;
                TextSegment segment;
                int commaIndex;
                byte quote = 34;
                bool readingContent, readingSegment;
                // The latest SkipCommand seen. This same object is later inserted into each new
                // label that starts with a ContentCommand and whose group.GetSkipCommand() is
                // null.
                SkipCommand skipCommand;
                string header;
                int byteCount;
                DimensionPair printEntry;

                byte backslash = 92;

                readingContent = false;
                readingSegment = false;
                inQuotes = false;
                quoteClosed = false;
                skipCommand = null;
                string fieldsText, lineText, quotedText, commandText;
                for (index = 0; index < length; index++)
                {
                    current = data[index];
                    // inQuotes turns on at the line's first double quote (34). After that, each
                    // quote sets quoteClosed, which is true unless the byte before the quote is a
                    // backslash (92).
                    if (current == quote)
                    {
                        if (inQuotes)
                        {
                            // Example: for the bytes "a\" the second quote follows a backslash, so
                            // quoteClosed stays false and a following LF is kept in the line.
                            quoteClosed = (index - 1 < 0) || (data[index - 1] != backslash);
                        }
                        else
                        {
                            inQuotes = true;
                        }
                    }

                    if (current == lineFeed)
                    {
                        // The data after a TextSegment (GM) command is raw payload, starting
                        // with the PCX header byte 10 (LF). Bytes are appended to that segment
                        // until it holds the size the command gave. A blank line (LF LF) ends it.
                        if (readingSegment)
                        {
                            // Nothing happens when this LF is the last byte or is followed by
                            // another LF, and readingSegment then stays set.
                            if (index + 1 < length)
                            {
                                if (data[index + 1] != lineFeed)
                                {
                                    segment = group.Commands[group.Commands.Count - 1] as TextSegment;
                                    segment.GetBytes().Add(lineFeed);
                                    index++;
                                    // The size is checked before each byte is added. So the loop
                                    // stops with index on the first byte beyond the size, and the
                                    // outer loop's increment then steps past that byte.
                                    for (; index < length; index++)
                                    {
                                        current = data[index];
                                        if (segment.GetBytes().Count >= segment.GetNumber())
                                        {
                                            break;
                                        }

                                        segment.GetBytes().Add(current);
                                    }

                                    readingSegment = false;
                                }
                            }
                        }
                        else if (readingContent)
                        {
                            if (index + 1 < length)
                            {
                                if (data[index + 1] != lineFeed)
                                {
                                    // Text mode: the bytes gathered since the ContentCommand line,
                                    // which form its first content line, go into the command's
                                    // builder. Each further line is then copied byte by byte.
                                    content = group.Commands[group.Commands.Count - 1] as ContentCommand;
                                    content.GetBuilder().Append(this.TextEncoding.GetString(buffer.ToArray()));
                                    content.GetBuilder().Append('\n');
                                    buffer.Clear();
                                    index++;
                                    for (; index < length; index++)
                                    {
                                        current = data[index];
                                        if (current == lineFeed)
                                        {
                                            content.GetBuilder().Append(this.TextEncoding.GetString(new[] { current }));
                                            // A line that, with backslashes removed, is a single
                                            // quoted string from start to end marks the end of the
                                            // content. Example: the line "END" matches, but
                                            // A10,"END" does not. That line and its LF are taken
                                            // back out of the builder, and index is rewound to the
                                            // LF before the line, so the outer loop parses it
                                            // again as a command.
                                            if (Regex.IsMatch(this.TextEncoding.GetString(buffer.ToArray()).Replace("\\", string.Empty), "^(\".*\")$"))
                                            {
                                                content.GetBuilder().Remove(content.GetBuilder().Length - buffer.Count - 1, buffer.Count + 1);
                                                index -= buffer.Count + 1;
                                                buffer.Clear();
                                                break;
                                            }

                                            buffer.Clear();
                                        }
                                        else
                                        {
                                            buffer.Add(current);
                                            content.GetBuilder().Append(this.TextEncoding.GetString(new[] { current }));
                                        }
                                    }

                                    // When data ends without a final LF, the last partial line
                                    // gets the same check. It has no LF in the builder, so only
                                    // its bytes are removed, and the rewind again lands on the LF
                                    // before it.
                                    if (Regex.IsMatch(this.TextEncoding.GetString(buffer.ToArray()).Replace("\\", string.Empty), "^(\".*\")$"))
                                    {
                                        content.GetBuilder().Remove(content.GetBuilder().Length - buffer.Count, buffer.Count);
                                        index -= buffer.Count + 1;
                                        buffer.Clear();
                                    }

                                    readingContent = false;
                                }
                            }
                        }
                        else if (inQuotes && !quoteClosed)
                        {
                            // An LF inside an open quote is part of the value, not a line end.
                            buffer.Add(current);
                        }
                        else if (buffer.Count > 0)
                        {
                            // The mnemonic is tried first as the first byte, then as the first two
                            // bytes. Example: for a line starting GW10, the one-byte code G
                            // matches no name, so GW is tried.
                            code = this.TextEncoding.GetString(new[] { buffer[0] });

                            if (code == "\u0001")
                            {
                                code = "SOH";
                            }

                            entry = LookupEntry(code);
                            if (entry == null && buffer.Count > 1)
                            {
                                code = this.TextEncoding.GetString(new[] { buffer[0], buffer[1] });
                                if (code == "\u0002")
                                {
                                    code = "STX";
                                }

                                entry = LookupEntry(code);
                            }

                            if (entry != null)
                            {
                                // Kept for later labels. It is still added to the current group
                                // below, like any other command.
                                if (entry is SkipCommand)
                                {
                                    skipCommand = entry as SkipCommand;
                                }

                                // A NoEmitMarker closes an open label, adding a DimensionPair to
                                // end it, and also begins the next label. The marker itself is
                                // added to the fresh group further down.
                                if (entry is NoEmitMarker)
                                {
                                    if (labelOpen)
                                    {
                                        group.Commands.Add(new DimensionPair());
                                        groups.Add(group);
                                        group = new CommandGroup();
                                    }
                                    else
                                    {
                                        labelOpen = true;
                                    }
                                }
                                else
                                {
                                    // Any other command seen outside a label opens one, with a
                                    // NoEmitMarker placed first.
                                    if (labelOpen == false)
                                    {
                                        group.Commands.Add(new NoEmitMarker());
                                        labelOpen = true;
                                        if (entry is ContentCommand && group.GetSkipCommand() == null && skipCommand != null)
                                        {
                                            group.Commands.Add(skipCommand);
                                        }
                                    }

                                    // Only lines with text after the mnemonic have their fields
                                    // read. A bare mnemonic keeps the object's defaults.
                                    if (buffer.Count > code.Length)
                                    {
                                        try
                                        {
                                            // Binary record: the header after the two-character
                                            // mnemonic runs up to the fourth separator, or to the
                                            // line end when only three separators are found. The
                                            // third and fourth header values multiply to the
                                            // payload size, and the payload is copied straight
                                            // from data rather than from the line.
                                            if (entry is RecordParser)
                                            {
                                                separatorCount = 0;
                                                for (fieldEnd = 2; fieldEnd < buffer.Count; fieldEnd++)
                                                {
                                                    if (buffer[fieldEnd] == (byte)this.separator)
                                                    {
                                                        separatorCount++;
                                                    }

                                                    if (separatorCount == 4)
                                                    {
                                                        break;
                                                    }
                                                }

                                                // Example: for GW10,20,3,2 followed by an LF and 6
                                                // raw bytes, three separators are found, the header
                                                // is 10,20,3,2, and byteCount is 3 times 2 = 6.
                                                if (separatorCount == 4 || separatorCount == 3)
                                                {
                                                    header = this.TextEncoding.GetString(buffer.GetRange(2, fieldEnd - 2).ToArray());
                                                    entry.ReadFields(header, this.separator);
                                                    byteCount = ((RecordParser)entry).GetThirdValue() * ((RecordParser)entry).GetFourthValue();
                                                    // Rewinds from the line's LF to the byte just after
                                                    // the header. buffer.Count minus the 2 mnemonic
                                                    // bytes minus the header length is the number of
                                                    // bytes that followed the header in the line. If the
                                                    // byte reached is a comma or an LF, it is skipped.
                                                    index -= buffer.Count - header.Length - 2;
                                                    if (data[index] == 44 || data[index] == 10)
                                                    {
                                                        index++;
                                                    }

                                                    // Bytes past the end of data are left out, so a
                                                    // short payload is stored truncated.
                                                    for (offset = 0; offset < byteCount; offset++)
                                                    {
                                                        if (index + offset < length)
                                                        {
                                                            ((RecordParser)entry).GetValues().Add(data[index + offset]);
                                                        }
                                                    }

                                                    // Leaves index on the last payload byte, so the
                                                    // loop's increment moves to the byte after the
                                                    // payload.
                                                    index += byteCount - 1;
                                                }
                                            }
                                            else if (inQuotes && quoteClosed)
                                            {
                                                // The outermost quotes bound the value: the first
                                                // quote found from the left and the last found from
                                                // the right. Any quotes between them stay in the
                                                // value.
                                                openingQuote = 0;
                                                closingQuote = 0;
                                                position = 0;
                                                for (; position < buffer.Count; position++)
                                                {
                                                    if (buffer[position] == quote)
                                                    {
                                                        openingQuote = position;
                                                        break;
                                                    }
                                                }

                                                position = buffer.Count - 1;
                                                for (; position >= 0; position--)
                                                {
                                                    if (buffer[position] == quote)
                                                    {
                                                        closingQuote = position;
                                                        break;
                                                    }
                                                }

                                                // Parameters are the bytes before the last comma at
                                                // or before the opening quote, with the mnemonic cut
                                                // off. If no comma is found, commaIndex stays 0, the
                                                // text is empty, and Substring on it throws, which
                                                // ends in the ArgumentException below.
                                                if (entry is StringElement || entry is CodeElement || entry is BinaryTextElement)
                                                {
                                                    position = openingQuote;
                                                    commaIndex = 0;
                                                    for (; position >= 0; position--)
                                                    {
                                                        if (buffer[position] == 44)
                                                        {
                                                            commaIndex = position;
                                                            break;
                                                        }
                                                    }

                                                    fieldsText = this.TextEncoding.GetString(buffer.GetRange(0, commaIndex).ToArray());
                                                    entry.ReadFields(fieldsText.Substring(code.Length), this.separator);

                                                    if (entry is StringElement)
                                                    {
                                                        // For barcode types DU, DP and DQ, the text is
                                                        // everything after that comma, quotes included. For
                                                        // all other types it is the quoted part plus
                                                        // anything after the closing quote.
                                                        if (((StringElement)entry).GetBarcodeType() == "DU" || ((StringElement)entry).GetBarcodeType() == "DP" || ((StringElement)entry).GetBarcodeType() == "DQ")
                                                        {
                                                            ((StringElement)entry).SetText(this.TextEncoding.GetString(buffer.GetRange(commaIndex + 1, buffer.Count - commaIndex - 1).ToArray()));
                                                        }
                                                        else
                                                        {
                                                            ((StringElement)entry).SetText(this.TextEncoding.GetString(buffer.GetRange(openingQuote + 1, closingQuote - openingQuote - 1).ToArray()));

                                                            // When the closing quote is the last byte, the range
                                                            // appended below is empty and nothing is added.
                                                            if (buffer.Count - closingQuote > 0)
                                                            {
                                                                var stringElement = ((StringElement)entry);
                                                                stringElement.SetText(stringElement.GetText() + this.TextEncoding.GetString(buffer.GetRange(closingQuote + 1, buffer.Count - closingQuote - 1).ToArray()));
                                                            }
                                                        }
                                                    }
                                                    else if (entry is CodeElement)
                                                    {
                                                        ((CodeElement)entry).GetPayload().AddRange(buffer.GetRange(openingQuote + 1, closingQuote - openingQuote - 1));

                                                        if (buffer.Count - closingQuote > 0)
                                                        {
                                                            ((CodeElement)entry).GetPayload().AddRange(buffer.GetRange(closingQuote + 1, buffer.Count - closingQuote - 1));
                                                        }
                                                    }
                                                    else if (entry is BinaryTextElement)
                                                    {
                                                        ((BinaryTextElement)entry).GetBytes().AddRange(buffer.GetRange(openingQuote + 1, closingQuote - openingQuote - 1));

                                                        if (buffer.Count - closingQuote > 0)
                                                        {
                                                            // Trailing bytes after the closing quote that start
                                                            // with T then T (84, 84) are kept whole as TtSuffix,
                                                            // and those starting with T then D (84, 68) as
                                                            // TdSuffix. Any other trailing bytes join the value.
                                                            if (buffer.Count - closingQuote >= 2 && buffer[closingQuote + 1] == 84 && (buffer[closingQuote + 2] == 84 || buffer[closingQuote + 2] == 68))
                                                            {
                                                                if (buffer[closingQuote + 2] == 84)
                                                                {
                                                                    ((BinaryTextElement)entry).TtSuffix = this.TextEncoding.GetString(buffer.GetRange(closingQuote + 1, buffer.Count - closingQuote - 1).ToArray());
                                                                }
                                                                else
                                                                {
                                                                    ((BinaryTextElement)entry).TdSuffix = this.TextEncoding.GetString(buffer.GetRange(closingQuote + 1, buffer.Count - closingQuote - 1).ToArray());
                                                                }
                                                            }
                                                            else
                                                            {
                                                                ((BinaryTextElement)entry).GetBytes().AddRange(buffer.GetRange(closingQuote + 1, buffer.Count - closingQuote - 1));
                                                            }
                                                        }
                                                    }
                                                }
                                                else if (entry is TextSegment || entry is MarkerElement || entry is ScaledEntry || entry is NumericFieldDefinition || entry is VariableCommand)
                                                {
                                                    // These types parse the whole line after the
                                                    // mnemonic, quotes included.
                                                    lineText = this.TextEncoding.GetString(buffer.ToArray());
                                                    entry.ReadFields(lineText.Substring(code.Length), this.separator);
                                                }
                                                else
                                                {
                                                    // All remaining types receive only the text between
                                                    // the outer quotes.
                                                    quotedText = this.TextEncoding.GetString(buffer.GetRange(openingQuote + 1, closingQuote - openingQuote - 1).ToArray());
                                                    entry.ReadFields(quotedText, this.separator);
                                                }

                                                inQuotes = false;
                                                quoteClosed = false;
                                            }
                                            else
                                            {
                                                // Unquoted line: everything after the mnemonic goes
                                                // to ReadFields.
                                                commandText = this.TextEncoding.GetString(buffer.ToArray());
                                                entry.ReadFields(commandText.Substring(code.Length), this.separator);
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            throw new ArgumentException(
                                                "EPL code is not properly formatted: The following EPL Command cannot be parsed: " +
                                                entry.GetCommandCode().ToMnemonic() + " -> " + this.TextEncoding.GetString(buffer.ToArray()) + ". Parsing Error: " + ex.Message);
                                        }
                                    }
                                }

                                // The command is added after its fields are read, so the group
                                // holds the parsed state. NoEmitMarker and SkipCommand entries are
                                // added here too.
                                group.Commands.Add(entry);

                                // These commands end the label: the group is stored and a new
                                // empty one is started.
                                if (entry is DimensionPair || entry is GroupEndCommand)
                                {
                                    labelOpen = false;
                                    groups.Add(group);
                                    group = new CommandGroup();
                                }

                                // Switches on the raw payload modes, which are handled at the next
                                // LF.
                                if (entry is TextSegment)
                                {
                                    readingSegment = true;
                                }

                                if (entry is ContentCommand)
                                {
                                    readingContent = true;
                                }

                                // Resets the per-line state, so the next line starts with an empty
                                // buffer and no open quote.
                                entry = null;
                                buffer.Clear();
                                inQuotes = false;
                                quoteClosed = false;
                            }
                            else
                            {
                                // No mnemonic matched, so the line is dropped.
                                entry = null;
                                buffer.Clear();
                                inQuotes = false;
                                quoteClosed = false;
                            }
                        }
                        else
                        {
                            entry = null;
                            buffer.Clear();
                            inQuotes = false;
                            quoteClosed = false;
                        }
                    }

                    else if (current != 13)
                    {
                        buffer.Add(current);
                    }
                    else if (inQuotes && !quoteClosed)
                    {
                        // A CR inside an open quote is kept. Everywhere else CR is dropped, so
                        // CRLF input parses like LF input.
                        buffer.Add(current);
                    }
                }

                // At the end of data, a label still open is closed with a DimensionPair. Any bytes
                // left in buffer form a last line without an LF, which the loop above never
                // parsed. Only if that line is P followed by a digit from 1 to 9 are the
                // characters after P read into the closing entry; for example, P3 gives it the
                // text 3.
                if (labelOpen)
                {
                    printEntry = new DimensionPair();
                    /*Label (P command) has a number after 'P' like in P1, P2, etc. */
                    if (buffer.Count > 1 && buffer[0] == 'P' && buffer[1] > '0' && buffer[1] <= '9')
                    {
                        var printArgs = this.TextEncoding.GetString(buffer.GetRange(1, buffer.Count - 1).ToArray());
                        printEntry.ReadFields(printArgs, this.separator);
                    }
                    group.Commands.Add(printEntry);

                    groups.Add(group);
                }
            }

            return groups;
        }

        /// <summary>
        /// Looks up an exact, case-sensitive mnemonic match. Unknown codes return null and their
        /// line is ignored.
        /// </summary>
        private Dimensions LookupEntry(string code)
        {
            // Array.IndexOf gives the first position of the name. That position, cast to
            // PrinterCommandCode, selects the object in CreateEntry.
            foreach (var name in this.commandNames)
            {
                if (name == code)
                {
                    return this.CreateEntry((PrinterCommandCode)Array.IndexOf(this.commandNames, name));
                }
            }

            return null;
        }

        /// <summary>
        /// Builds a fresh object on each call, so each parsed line owns its own command. A code
        /// without a case gives null, which LookupEntry passes back unchanged.
        /// </summary>
        internal Dimensions CreateEntry(PrinterCommandCode commandCode)
        {
            switch (commandCode)
            {
                case PrinterCommandCode.Normal:
                    return new NoEmitMarker();
                case PrinterCommandCode.Plain:
                    return new DimensionPair();
                case PrinterCommandCode.Extended:
                    return new RectangleElement();
                case PrinterCommandCode.Quiet:
                    return new FloatEntry();
                case PrinterCommandCode.Quoted:
                    return new PageHeight();
                case PrinterCommandCode.CaretAt:
                    return new CaretAtSource();
                case PrinterCommandCode.LabelOn:
                    return new PaddingValues();
                case PrinterCommandCode.LabelEnd:
                    return new OverlayElement();
                case PrinterCommandCode.LabelWidth:
                    return new BoundsEntry();
                case PrinterCommandCode.LabelSize:
                    return new BoundsElement();
                case PrinterCommandCode.Reverse:
                    return new OriginSetting();
                case PrinterCommandCode.GraphicGroup:
                    return new MarkerElement();
                case PrinterCommandCode.GraphicKey:
                    return new FirstFieldParser();
                case PrinterCommandCode.GraphicMode:
                    return new TextSegment();
                case PrinterCommandCode.GraphicWidth:
                    return new RecordParser();
                case PrinterCommandCode.Bold:
                    return new StringElement();
                case PrinterCommandCode.Blink:
                    return new CodeElement();
                case PrinterCommandCode.Anchor:
                    return new BinaryTextElement();
                case PrinterCommandCode.Vertical:
                    return new ScaledEntry();
                case PrinterCommandCode.FontEnlarge:
                    return new GroupEndCommand();
                case PrinterCommandCode.FontKern:
                    return new VariableCommand();
                case PrinterCommandCode.FontRotate:
                    return new SkipCommand();
                case PrinterCommandCode.FontSize:
                    return new FormatStartCommand();
                case PrinterCommandCode.Question:
                    return new ContentCommand();
                case PrinterCommandCode.Centered:
                    return new NumericFieldDefinition();
                case PrinterCommandCode.TextSpacing:
                    return new ClockSetCommand();
                case PrinterCommandCode.TextTop:
                    return new TimeFormatSetting();
                case PrinterCommandCode.TextDirection:
                    return new LabelEntry();
                case PrinterCommandCode.Zero:
                    return new LetterProcessor();
                default:
                    return null;
            }
        }
    }

    /// <summary>
    /// The EPL2 mnemonic of each command code, indexed by the code's numeric value. "?" and "^@"
    /// are not C# identifiers, so the enum's member names cannot carry the mnemonics themselves.
    /// </summary>
    internal static class PrinterCommandMnemonics
    {
        /// <summary>
        /// The order matters: each entry's position must equal the numeric value of its
        /// PrinterCommandCode, because ToMnemonic and LookupEntry both index this array by that
        /// number.
        /// </summary>
        internal static readonly string[] Names =
        {
            "N", "X", "P", "q", "Q", "Z", "^@", "LO", "LE", "LW", "LS", "R", "GG", "GK", "GM",
            "GW", "B", "b", "A", "V", "FE", "FK", "FR", "FS", "?", "C", "TS", "TT", "TD",
        };

        /// <summary>
        /// Extension method. A code outside the array's 29 entries throws IndexOutOfRangeException.
        /// </summary>
        internal static string ToMnemonic(this PrinterCommandCode code)
        {
            return Names[(int)code];
        }
    }
}
