/*
 * Renders parsed EPL command blocks into label images and collects them as encoded byte buffers.
 * ProcessCommands works in three passes over Blocks. The first stores format blocks in DataStore
 * and removes them from the list. The second expands every block that names a stored format,
 * filling the format's variable and counter placeholders from the block's data lines. The third
 * walks each remaining block's commands, drawing elements onto PageBitmap through DrawElement and
 * calling EncodeOutput at each print command. EncodeOutput composes the page with CaptureBitmap,
 * pads, rotates and encodes it, stores one buffer per copy and raises OnRender. All of this shares
 * the instance fields, which ResetState puts back to defaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using SkiaSharp;
using Newtonsoft.Json;
using System.Reflection;
using Neodynamic.SDK.EPLPrinter;


internal sealed class EplPageRenderer : IDisposable {
    /// <summary>
    /// Makes ProcessCommands run the evaluation check once per instance; later calls reuse the
    /// cached evaluationMode.
    /// </summary>
    private bool licenseChecked = false;
    /// <summary>
    /// Passed with RegistrationCode to LicenseValidator.IsEvaluation on the first ProcessCommands
    /// call only, so changes after that call have no effect.
    /// </summary>
    internal string RegistrationName = string.Empty;
    internal string RegistrationCode = string.Empty;
    /// <summary>
    /// Starts true and stays true until ProcessCommands has run the check. It is copied into
    /// RenderContext for every element and makes CaptureBitmap tile a rotated text pattern over the
    /// page.
    /// </summary>
    private bool evaluationMode = true;
    /// <summary>
    /// Job-wide store: stored formats live in Fonts by name, variable and counter definitions in
    /// Nodes and Tiles by index, and named downloaded data in Bitmaps. It is shared with
    /// RenderContext, and only ResetState replaces it.
    /// </summary>
    internal ElementPool DataStore = new ElementPool();
    /// <summary>
    /// Base time for {time:...} and {date:...} tokens. A ClockSetCommand overwrites it, and
    /// ResetState sets it back to the current local time.
    /// </summary>
    internal RealTimeClock Clock = new RealTimeClock();
    /// <summary>
    /// Input blocks for a job. ProcessCommands rewrites this list in place: format blocks are
    /// removed, and templated blocks with a quantity are replaced by their clones.
    /// </summary>
    internal List<CommandGroup> Blocks = new List<CommandGroup>();
    /// <summary>
    /// Code page used to turn BinaryTextElement bytes into text and back during placeholder
    /// substitution. It is also handed to RenderContext and defaults to code page 850.
    /// </summary>
    internal Encoding TextEncoding;
    /// <summary>
    /// Surface of the label being built. It is replaced, and the old one disposed, whenever a block
    /// contains an active command. It is read by CaptureBitmap and by the rotation math in
    /// DrawElement.
    /// </summary>
    internal SKBitmap PageBitmap;
    internal SKCanvas PageCanvas;
    /// <summary>
    /// Applied to the paint of each element bitmap and copied into RenderContext and into the
    /// evaluation tile pattern.
    /// </summary>
    internal bool Antialias = false;
    internal SKColor ForegroundColor = SKColors.Black;
    internal SKColor BackgroundColor = SKColors.Transparent;
    /// <summary>
    /// Fills the composed bitmap before the background is drawn and is the colour used for
    /// InvertColors when ApplyTint is set. When fully opaque (alpha 255), PNG and PDF output is
    /// also passed through StreamTransformer.
    /// </summary>
    internal SKColor TintColor = SKColors.Transparent;
    /// <summary>
    /// Chooses the encoder branch in EncodeOutput. PDF pages are first encoded as PNG and merged at
    /// the end of ProcessCommands.
    /// </summary>
    internal RenderOutputFormat OutputFormat;
    internal RenderOutputRotation OutputRotation = RenderOutputRotation.None;
    /// <summary>
    /// Decodes element payloads into the Content text of collected EPLElement metadata and is
    /// copied to RenderContext as InputEncoding.
    /// </summary>
    internal Encoding ContentEncoding;
    internal string PdfAuthor = string.Empty;
    internal string PdfCreator = string.Empty;
    internal string PdfProducer = string.Empty;
    internal string PdfTitle = string.Empty;
    internal string PdfSubject = string.Empty;
    /// <summary>
    /// Background sources are tried in the order bytes, path, base64 data, then fallback path. Only
    /// the first one present is drawn.
    /// </summary>
    internal string BackgroundPath = string.Empty;
    internal string BackgroundFallbackPath = string.Empty;
    internal byte[] BackgroundBytes;
    internal string BackgroundEncodedData = string.Empty;
    /// <summary>
    /// Watermark sources use the same priority as the background ones: bytes, path, base64 data,
    /// then fallback path.
    /// </summary>
    internal string WatermarkPath = string.Empty;
    internal string WatermarkFallbackPath = string.Empty;
    internal string WatermarkEncodedData = string.Empty;
    internal byte[] WatermarkBytes;
    /// <summary>
    /// Percent opacity of the tiled watermark, clamped to 0..100 before use.
    /// </summary>
    internal int WatermarkOpacity = 100;
    /// <summary>
    /// When above zero, EncodeOutput pads the composed page with ResizeToSquare and skips writing
    /// DPI metadata into PNG and JPG output.
    /// </summary>
    internal int Padding = 0;
    /// <summary>
    /// While true, FloatEntry commands in a block no longer change the page width, so PageWidth
    /// keeps its value.
    /// </summary>
    internal bool LayoutLocked = false;
    /// <summary>
    /// While true, PageHeight commands in a block are ignored and the current PageHeight stays in
    /// use.
    /// </summary>
    internal bool StyleLocked = false;
    /// <summary>
    /// Printer resolution in dots per inch. It scales PDF pages to points and is written into PNG,
    /// JPG, PCX and PCL output.
    /// </summary>
    internal float Dpi = 203f;
    /// <summary>
    /// Typeface cache handed to RenderContext. It is cleared before being replaced in ResetState
    /// and cleared again in Dispose.
    /// </summary>
    internal TypefaceCache PrinterSettings = new TypefaceCache();
    /// <summary>
    /// Last print command seen. Its width times its height (at least 1) gives the number of copies
    /// EncodeOutput stores. It is set to null when a new page bitmap starts and by ResetState.
    /// </summary>
    internal DimensionPair PrintCommand = new DimensionPair();
    /// <summary>
    /// Current page width in dots. A block's own FloatEntry overrides it unless LayoutLocked is
    /// set.
    /// </summary>
    internal FloatEntry PageWidth = new FloatEntry();
    /// <summary>
    /// Current page height. Only the first PageHeight of each block is taken, and none while
    /// StyleLocked is set.
    /// </summary>
    internal PageHeight PageHeight = new PageHeight();
    /// <summary>
    /// Colour mode. When its current letter is 'B', the page bitmap is transformed by
    /// BitmapPrinterCodec before encoding.
    /// </summary>
    internal LetterProcessor ColorMode = new LetterProcessor();
    /// <summary>
    /// Offset added to every drawn element by DrawElement.
    /// </summary>
    internal OriginSetting Origin = new OriginSetting();
    /// <summary>
    /// Quality passed to the JPEG encoder, only in the JPG branch.
    /// </summary>
    internal int JpegQuality = 100;
    /// <summary>
    /// One buffer per printed copy, in print order. In PDF mode they are replaced at the end by a
    /// single buffer holding the whole document.
    /// </summary>
    internal List<byte[]> RenderedPages = new List<byte[]>();
    /// <summary>
    /// When CollectElements is on, this gets one entry per stored copy. Copies of the same page
    /// share one list instance.
    /// </summary>
    internal List<List<EPLElement>> PageElements = new List<List<EPLElement>>();
    /// <summary>
    /// Elements traced on the page being built. EncodeOutput swaps in a fresh list after each page.
    /// </summary>
    internal List<EPLElement> CurrentElements = new List<EPLElement>();
    /// <summary>
    /// Turns on element tracing in DrawElement and the filling of PageElements in EncodeOutput.
    /// </summary>
    internal bool CollectElements = false;
    internal bool ResetPending = false;
    /// <summary>
    /// Format used to write {time:...} tokens. A TimeFormatSetting command replaces it.
    /// </summary>
    internal TimeFormatSetting TimeFormat = new TimeFormatSetting();
    /// <summary>
    /// Its label is the date format string used for {date:...} tokens. A LabelEntry command
    /// replaces it.
    /// </summary>
    internal LabelEntry DateFormat = new LabelEntry();
    /// <summary>
    /// When set, CaptureBitmap inverts PageBitmap with TintColor before drawing it over the
    /// background.
    /// </summary>
    internal bool ApplyTint = false;
    /// <summary>
    /// Wraps GRF, EPL, FP and PCL output between start and end marker texts. For NV output it
    /// selects the hand-built byte sequence instead of BuildGraphicsCommand.
    /// </summary>
    internal bool WrapCommands = false;
    /// <summary>
    /// Receives a snapshot of the renderer settings and the current element before each element is
    /// drawn, and renders that element to a bitmap.
    /// </summary>
    internal RenderContext RenderContext = new RenderContext();


    /// <summary>
    /// Registering the code pages provider is what makes Encoding.GetEncoding(850) work on .NET
    /// Core; without it that call throws.
    /// </summary>
    internal EplPageRenderer() {
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        TextEncoding = Encoding.GetEncoding(850);
        ContentEncoding = Encoding.GetEncoding(850);
    }


    /// <summary>
    /// Restores label parameters and empties job collections, but leaves output settings (format,
    /// colours, background, watermark, padding, rotation) and the current bitmap alone. A reset
    /// command inside ProcessCommands calls it, then puts the job collections back.
    /// </summary>
    internal void ResetState() {
        Dpi = 203f;
        DataStore = new ElementPool();
        Blocks = new List<CommandGroup>();
        TextEncoding = Encoding.GetEncoding(850);
        LayoutLocked = false;
        StyleLocked = false;
        RenderedPages = new List<byte[]>();
        PageElements = new List<List<EPLElement>>();
        CurrentElements = new List<EPLElement>();
        CollectElements = false;
        // The old cache is cleared before a new one is assigned, so anything still holding the old
        // instance sees it empty.
        PrinterSettings.Clear();
        PrinterSettings = new TypefaceCache();
        ResetPending = false;
        PrintCommand = null;
        PageWidth = new FloatEntry();
        PageHeight = new PageHeight();
        ColorMode = new LetterProcessor();
        Origin = new OriginSetting();
        Clock.Now = DateTime.Now;
        TimeFormat = new TimeFormatSetting();
        DateFormat = new LabelEntry();
    }


    /// <summary>
    /// Raised once per stored copy by EncodeOutput, with that copy's encoded buffer, before
    /// ProcessCommands returns.
    /// </summary>
    private event RenderEventHandler OnRender;

    internal void AddRenderListener(RenderEventHandler handler) {
        OnRender += handler;
    }

    internal void RemoveRenderListener(RenderEventHandler handler) {
        OnRender -= handler;
    }

    /// <summary>
    /// The null-conditional invoke makes raising the event a no-op while no listener is registered.
    /// </summary>
    protected void OnRenderEvent(RenderEventArgs e) {
        OnRender?.Invoke(this, e);
    }


    /// <summary>
    /// Runs the whole job over Blocks and leaves the result in RenderedPages and, if traced,
    /// PageElements. DataStore is not reset here, so formats, definitions and named data from an
    /// earlier call remain usable unless ResetState ran in between.
    /// </summary>
    internal void ProcessCommands() {
        // The evaluation check happens before any drawing, so RenderContext and CaptureBitmap see
        // the right mode even on the first page.
        if (!licenseChecked) {
            //validate plugin's license
            evaluationMode = LicenseValidator.IsEvaluation(RegistrationName, RegistrationCode);
            licenseChecked = true;
        }

        // Output from any earlier call is discarded so each call reports only its own pages.
        RenderedPages.Clear();
        PageElements.Clear();
        CurrentElements.Clear();

        //register stored formats and their variable definitions
        int def_cnt = Blocks.Count;
        // ScaledEntry, NumericFieldDefinition and VariableCommand are acted on wherever they
        // appear in a format block. Other commands are kept only between a FormatStartCommand and
        // its GroupEndCommand.
        for (int i = 0; i < def_cnt; i++) {
            FormatStartCommand formatStart = null;
            CommandGroup format = null;
            int fieldCount = 0;
            int nodeCount = 0;

            if (Blocks[i].IsFormatBlock()) {
                if (Blocks[i].HasCommands()) {
                    int cmd_cnt = Blocks[i].Commands.Count;
                    for (int p = 0; p < cmd_cnt; p++) {
                        Dimensions cmd = Blocks[i].Commands[p];
                        // The counts span the whole block and become the format's NodeCount
                        // (variables) and FieldCount (counters). The expansion pass uses them to
                        // find counter lines and the offset of counter data.
                        if (cmd is ScaledEntry) {
                            nodeCount++;
                            DataStore.UpdateNode(cmd as ScaledEntry);
                        } else if (cmd is NumericFieldDefinition) {
                            fieldCount++;
                            DataStore.UpdateTile(cmd as NumericFieldDefinition);
                        } else if (cmd is VariableCommand) {
                            // A VariableCommand with "?" deletes every stored format; any other
                            // value deletes only the format of that name, if present.
                            var varCmd = cmd as VariableCommand;
                            if (varCmd.GetValue() == "?") {
                                DataStore.Fonts.Clear();
                            } else if (DataStore.Fonts.ContainsKey(varCmd.GetValue())) {
                                DataStore.Fonts.Remove(varCmd.GetValue());
                            }
                        } else if (cmd is FormatStartCommand) {
                            formatStart = cmd as FormatStartCommand;
                            format = new CommandGroup();
                        } else if (cmd is GroupEndCommand) {
                            // An end command with no start before it stores nothing. A format
                            // whose name is already stored replaces the older one.
                            if (formatStart != null) {
                                format.FieldCount = fieldCount;
                                format.NodeCount = nodeCount;

                                if (DataStore.Fonts.ContainsKey(formatStart.GetName())) {
                                    DataStore.Fonts[formatStart.GetName()] = format;
                                } else {
                                    DataStore.Fonts.Add(formatStart.GetName(), format);
                                }

                                // A completed format block is removed so it is never rendered as a
                                // label. def_cnt is refreshed so the loop bound matches the
                                // shortened list, and i steps back to the block that moved into
                                // this slot.
                                Blocks.RemoveAt(i);
                                def_cnt = Blocks.Count;
                                i--;
                            }
                        } else if (format != null) {
                            format.Commands.Add(cmd);
                        }
                    }
                }
            }
        }


        // Second pass: a block whose SkipCommand names a stored format gets that format's commands
        // merged in, with placeholders filled from the block's data lines.
        int lay_cnt = Blocks.Count;
        CommandGroup lay, templateLay;
        templateLay = null;
        for (int i = 0; i < lay_cnt; i++) {
            var el = Blocks[i];
            var templateCmd = el.GetSkipCommand();

            if (templateCmd != null && DataStore.Fonts.ContainsKey(templateCmd.GetName())) {
                //clone vars
                templateLay = DataStore.Fonts[templateCmd.GetName()].Clone();
                int vars_count = templateLay.FieldCount;

                //Render Variable Rows
                int iterations = el.GetQuantity();
                var rep_data = el.GetContent();

                // Expansion into several labels happens only when the format has counters, the
                // quantity is above one and the block carries data. Counter values are the last
                // FieldCount data lines.
                if (vars_count > 0 && iterations > 1 && rep_data != null) {
                    List<CommandGroup> repeated_layouts = new List<CommandGroup>();
                    lay = el.Clone();
                    rep_data = lay.GetContent();
                    string[] data_arr = rep_data.GetLines();

                    // data_arr is changed in place, so each iteration counts on from the previous
                    // one. With counter line "007", a step of 1 and a width of 3, the clones get
                    // 007, 008, 009.
                    for (int c = 0; c < iterations; c++) {
                        var cloneLay = lay.Clone();

                        for (int v = 0; v < vars_count; v++) {
                            // Counter definitions are read by position: the v-th counter line uses
                            // DataStore.Tiles[v]. The line must parse as an integer, or int.Parse
                            // throws out of ProcessCommands.
                            var vdef = DataStore.Tiles[v];
                            var idx = data_arr.Length - vars_count + v;
                            int val = int.Parse(data_arr[idx]) + (c > 0 ? vdef.GetFourthNumber() : 0);
                            // A negative result wraps within the field width. With width 3, step
                            // -1 and "000", val is -1 and becomes 1000 - 1 = 999.
                            if (val < 0) {
                                val = (int)Math.Pow(10, vdef.GetSecondNumber()) + val;
                            }
                            // A value written with a leading zero keeps zero-padding to the field
                            // width; otherwise it is written without padding.
                            if (data_arr[idx].Length > 1 && data_arr[idx].StartsWith("0")) {
                                data_arr[idx] = val.ToString().PadLeft(vdef.GetSecondNumber(), '0');
                            } else {
                                data_arr[idx] = val.ToString();
                            }


                            //increase _vs to move next layout to next vertical position 
                            (cloneLay.Commands[cloneLay.Commands.Count - 1] as DimensionPair).SetWidth(1);

                            //set data
                            for (int x = 0; x < cloneLay.Commands.Count; x++) {
                                // Each ContentCommand's text is rebuilt from data_arr joined with
                                // newlines, so the clone carries the counter values for its own
                                // position in the sequence.
                                if (cloneLay.Commands[x] is ContentCommand) {
                                    (cloneLay.Commands[x] as ContentCommand).GetBuilder().Clear();
                                    for (int d = 0; d < data_arr.Length; d++) {
                                        (cloneLay.Commands[x] as ContentCommand).GetBuilder().Append(data_arr[d]);

                                        if (d + 1 < data_arr.Length) {
                                            (cloneLay.Commands[x] as ContentCommand).GetBuilder().Append('\n');
                                        }
                                    }
                                } else if (cloneLay.Commands[x] is DimensionPair) {
                                    (cloneLay.Commands[x] as DimensionPair).SetWidth(1);
                                }
                            }
                        }

                        // Every clone here has all its DimensionPair widths set to 1, so
                        // EncodeOutput stores one copy per clone instead of repeating the original
                        // quantity.
                        repeated_layouts.Add(cloneLay);
                    }


                    // The original block is replaced by its clones in the same slot. i now points
                    // at the first clone, and lay_cnt grows so the loop also visits the rest.
                    Blocks.RemoveAt(i);
                    Blocks.InsertRange(i, repeated_layouts);
                    lay_cnt = Blocks.Count;
                }



                //Render Variable Components
                int c_cnt = Blocks[i].Commands.Count;
                // Records where the last SkipCommand was removed. The format's commands are
                // inserted at that index, or at 0 if none was found.
                int same_pos = 0;
                for (int p = 0; p < c_cnt; p++) {
                    var elc = Blocks[i].Commands[p];
                    if (elc is SkipCommand) {
                        Blocks[i].Commands.RemoveAt(p);
                        same_pos = p;
                        if (p > 0) {
                            p--;
                        }
                        c_cnt = Blocks[i].Commands.Count;
                    } else if (elc is ContentCommand) {
                        string[] data_slices = (elc as ContentCommand).GetLines();
                        // Only StringElement and BinaryTextElement text is searched for
                        // placeholders. BinaryTextElement bytes are decoded with TextEncoding
                        // first.
                        for (int v = 0; v < templateLay.Commands.Count; v++) {
                            if (templateLay.Commands[v] is BinaryTextElement || templateLay.Commands[v] is StringElement) {
                                string full_data = null;
                                if (templateLay.Commands[v] is BinaryTextElement) {
                                    full_data = TextEncoding.GetString((templateLay.Commands[v] as BinaryTextElement).GetBytes().ToArray());
                                } else if (templateLay.Commands[v] is StringElement) {
                                    full_data = (templateLay.Commands[v] as StringElement).GetText();
                                }


                                // The pattern allows one digit, so {V0} to {V9}. Only the first
                                // placeholder found is filled, but Replace swaps every occurrence
                                // of that same placeholder.
                                Match variable_style = Regex.Match(full_data, @"(\{V([\d])\})");
                                int varsTemplateCmdOffset = templateLay.NodeCount;
                                if (variable_style.Success) {
                                    string str_full_vnum = variable_style.Groups[1].Value;
                                    int vnum = int.Parse(variable_style.Groups[2].Value);
                                    // When the data line or the variable definition is missing,
                                    // the placeholder is left untouched.
                                    if (vnum < data_slices.Length && vnum < DataStore.Nodes.Length) {
                                        string how = data_slices[vnum];
                                        ScaledEntry vtdef = DataStore.Nodes[vnum];
                                        int len = vtdef.GetOffsetY();
                                        char jus = vtdef.GetCode();
                                        // Data longer than the defined length is cut. Shorter data
                                        // is padded to the length by the justification code: 'R'
                                        // pads left, 'C' centres, anything else pads right.
                                        if (how.Length > len) {
                                            how = how.Substring(0, len);
                                        } else if (jus == 'R') {
                                            how = how.PadLeft(len, ' ');
                                        } else if (jus == 'C') {
                                            // Centring splits the padding evenly and puts one
                                            // extra space on the right for odd amounts. With
                                            // length 6, "ABC" gives offset 1, " ABC " (5 chars),
                                            // then " ABC  ".
                                            int offset = (len - how.Length) / 2;
                                            how = string.Empty.PadLeft(offset, ' ') + how + string.Empty.PadLeft(offset, ' ');

                                            if (how.Length < len) {
                                                how += " ";
                                            }
                                        } else {
                                            how = how.PadRight(len, ' ');
                                        }


                                        // The filled text is written back to the element.
                                        // BinaryTextElement bytes are re-encoded with
                                        // TextEncoding, so characters outside that code page are
                                        // not kept.
                                        full_data = full_data.Replace(str_full_vnum, how);

                                        if (templateLay.Commands[v] is BinaryTextElement) {
                                            (templateLay.Commands[v] as BinaryTextElement).GetBytes().Clear();
                                            (templateLay.Commands[v] as BinaryTextElement).GetBytes().AddRange(TextEncoding.GetBytes(full_data));
                                        } else if (templateLay.Commands[v] is StringElement) {
                                            (templateLay.Commands[v] as StringElement).SetText(full_data);
                                        }
                                    }
                                }


                                // Counter placeholders {T0} to {T9} are looked for in the text as
                                // it stands after variable filling, with the same single-match
                                // rule.
                                variable_style = Regex.Match(full_data, @"(\{T([\d])\})");
                                if (variable_style.Success) {
                                    string str_full_tnum = variable_style.Groups[1].Value;
                                    int tnum = int.Parse(variable_style.Groups[2].Value);
                                    if (varsTemplateCmdOffset + tnum < data_slices.Length && tnum < DataStore.Tiles.Length) {
                                        string how = data_slices[varsTemplateCmdOffset + tnum];
                                        NumericFieldDefinition vdef = DataStore.Tiles[tnum];
                                        int len = vdef.GetSecondNumber();
                                        char jus = vdef.GetSeparator();
                                        if (how.Length > len) {
                                            how = how.Substring(0, len);
                                        } else {
                                            // A counter with a leading zero is zero-filled to the
                                            // full length first, which leaves nothing for the
                                            // justification step to pad.
                                            if (how.Length > 1 && how.StartsWith("0")) {
                                                how = how.PadLeft(len, '0');
                                            }

                                            if (jus == 'R') {
                                                how = how.PadLeft(len, ' ');
                                            } else if (jus == 'C') {
                                                int offset = (len - how.Length) / 2;
                                                how = string.Empty.PadLeft(offset, ' ') + how + string.Empty.PadLeft(offset, ' ');

                                                if (how.Length < len) {
                                                    how += " ";
                                                }
                                            } else {
                                                how = how.PadRight(len, ' ');
                                            }
                                        }


                                        full_data = full_data.Replace(str_full_tnum, how);

                                        if (templateLay.Commands[v] is BinaryTextElement) {
                                            (templateLay.Commands[v] as BinaryTextElement).GetBytes().Clear();
                                            (templateLay.Commands[v] as BinaryTextElement).GetBytes().AddRange(TextEncoding.GetBytes(full_data));
                                        } else if (templateLay.Commands[v] is StringElement) {
                                            (templateLay.Commands[v] as StringElement).SetText(full_data);
                                        }
                                    }
                                }
                            }
                        }


                        Blocks[i].Commands.RemoveAt(p);
                        if (p > 0) {
                            p--;
                        }
                        c_cnt = Blocks[i].Commands.Count;
                    }
                }


                //Insert variable contents in new position
                Blocks[i].Commands.InsertRange(same_pos, templateLay.Commands);

            }
        }



        //Render layouts
        lay_cnt = Blocks.Count;
        // Third pass: each block is pre-scanned for page size and active commands, then its
        // commands are executed in order against the shared state.
        for (int l = 0; l < lay_cnt; l++) {
            var layout = Blocks[l];
            int cmd_cnt = layout.Commands.Count;
            bool LGL_found = false;

            // Size defaults to the current page settings. The last FloatEntry in the block wins
            // for width, but only the first PageHeight counts for height.
            float layoutWidth = PageWidth.GetAmount();
            float layoutHeight = PageHeight.GetScale();
            bool gw1row = false;
            for (int p = 0; p < cmd_cnt; p++) {
                var lc = layout.Commands[p];
                if (lc.IsActive()) {
                    LGL_found = true;
                }

                if (lc is FloatEntry && !LayoutLocked) {
                    layoutWidth = (lc as FloatEntry).GetAmount();
                }

                if (lc is PageHeight && !StyleLocked && !gw1row) {
                    layoutHeight = (lc as PageHeight).GetScale();
                    gw1row = true;
                }
            }

            // The flag is cleared so the command loop below again takes only the block's first
            // PageHeight into the renderer state.
            gw1row = false;

            // Only a block with an active command starts a new page bitmap. A block without one
            // draws onto whatever canvas the previous block left.
            if (LGL_found) {
                //create a new bitmap to render the label
                if (PageCanvas != null) {
                    PageCanvas.Dispose();
                }
                if (PageBitmap != null) {
                    PageBitmap.Dispose();
                }

                // Each dimension is forced to at least 1 pixel, so a zero or negative page size
                // still yields a valid 1x1 bitmap.
                int bmpWidth = NumericExtensions.ToPositiveInt(layoutWidth);
                if (bmpWidth < 1) {
                    bmpWidth = 1;
                }
                int bmpHeight = NumericExtensions.ToPositiveInt(layoutHeight);
                if (bmpHeight < 1) {
                    bmpHeight = 1;
                }

                PageBitmap = new SKBitmap(bmpWidth, bmpHeight, false);
                PageCanvas = new SKCanvas(PageBitmap);
                PageCanvas.Clear(SKColors.Transparent);
                // Clearing the print command keeps a copy count from an earlier page from being
                // applied to this one.
                PrintCommand = null;
            }

            for (int c = 0; c < cmd_cnt; c++) {
                Dimensions com = layout.Commands[c];
                if (com is DimensionPair) {
                    //print command found
                    this.PrintCommand = com as DimensionPair;

                    //render layout if apply (it was not already rendered)
                    if (LGL_found) {
                        //apply possible filters to layout
                        if (PageBitmap != null && this.ColorMode.GetCurrentLetter() == 'B') {
                            // Colour mode 'B' transforms the finished page just before encoding.
                            // The bitmap is passed by reference, so the field may now hold a new
                            // bitmap.
                            PageBitmap = BitmapPrinterCodec.TransformBitmap(ref PageBitmap, true, false);
                        }


                        //only render layout if previous layout (if any) was rendered above
                        if (PageBitmap != null) {
                            // Encoding happens at the print command itself, so elements after it
                            // in the same block are drawn onto a page already stored.
                            EncodeOutput();
                        }
                    }
                } else if (com is CaretAtSource) {
                    //Reset label parameters to defaults
                    // ResetState also empties Blocks and the output; the job being rendered goes
                    // on with the blocks that follow the reset and keeps the pages and traced
                    // elements rendered before it.
                    var jobBlocks = Blocks;
                    var jobPages = RenderedPages;
                    var jobPageElements = PageElements;
                    var jobElements = CurrentElements;
                    bool collectElements = CollectElements;
                    ResetState();
                    Blocks = jobBlocks;
                    RenderedPages = jobPages;
                    PageElements = jobPageElements;
                    CurrentElements = jobElements;
                    CollectElements = collectElements;
                } else if (com is OriginSetting) {
                    this.Origin = com as OriginSetting;
                } else if (com is FloatEntry && !LayoutLocked) {
                    this.PageWidth = com as FloatEntry;
                } else if (com is PageHeight && !StyleLocked && !gw1row) {
                    this.PageHeight = com as PageHeight;
                    gw1row = true;
                } else if (com is LetterProcessor) {
                    this.ColorMode = com as LetterProcessor;
                } else if (com is FirstFieldParser) {
                    //process var start cmd
                    string var_name = (com as FirstFieldParser).GetFieldValue().Replace("{I}", string.Empty).Trim();
                    // "{I}" is removed and the name trimmed before use. "?" deletes all named
                    // data, any other name deletes only its own entry.
                    if (var_name == "?") {
                        DataStore.Bitmaps.Clear();
                    } else if (DataStore.Bitmaps.ContainsKey(var_name)) {
                        DataStore.Bitmaps.Remove(var_name);
                    }
                } else if (com is TextSegment) {
                    //process var set
                    var varSet = com as TextSegment;

                    // Stored data is keyed by the segment text; a later segment with the same text
                    // overwrites the earlier bytes.
                    if (DataStore.Bitmaps.ContainsKey(varSet.GetText()))
                        DataStore.Bitmaps[varSet.GetText()] = varSet.GetBytes().ToArray();
                    else
                        DataStore.Bitmaps.Add(varSet.GetText(), varSet.GetBytes().ToArray());

                }
                else if (com is RectangleElement || com is PaddingValues || com is OverlayElement || com is BoundsEntry || com is BoundsElement || com is MarkerElement || com is RecordParser || com is StringElement || com is CodeElement || com is BinaryTextElement) {
                    //parse time and date tokens of text elements
                    if (com is BinaryTextElement && (com as BinaryTextElement).TimeToken != null) {
                        // Time and date tokens add their formatted text to the element's bytes
                        // right before drawing, using Clock as it stands at that point in the
                        // block.
                        ApplyTimeToken(ref com);
                    }

                    if (com is BinaryTextElement && (com as BinaryTextElement).DateToken != null) {
                        ApplyDateToken(ref com);
                    }
                    //render graphic component
                    DrawElement(com);
                } else if (com is ClockSetCommand) {
                    //set clock command => update clock
                    ClockSetCommand rtc = com as ClockSetCommand;
                    // Two-digit years of 90 or more are placed in the 1900s, lower values in the
                    // 2000s, so a year value of 7 gives 2000 + 7. Out-of-range parts make the
                    // DateTime constructor throw, the exception is swallowed, and Clock keeps its
                    // old time.
                    int hour = rtc.GetHour();
                    try {
                        DateTime dt = new DateTime(
                            (rtc.GetYear() >= 90 ? 1900 : 2000) + rtc.GetYear(),
                            rtc.GetMonth(),
                            rtc.GetDay(),
                            hour,
                            rtc.GetMinute(),
                            rtc.GetSecond());
                        Clock.Now = dt;
                    } catch { }
                } else if (com is TimeFormatSetting) {
                    TimeFormat = (TimeFormatSetting)com;
                } else if (com is LabelEntry) {
                    DateFormat = (LabelEntry)com;
                }
            }
        }


        // Merges the PNG buffers from EncodeOutput into one PDF. PageElements is not touched, so
        // it keeps one entry per label while RenderedPages ends with a single entry.
        if (OutputFormat == RenderOutputFormat.PDF && RenderedPages.Count > 0) {

            using (MemoryStream msPdf = new MemoryStream()) {
                using (var wstream = new SKManagedWStream(msPdf)) {
                    using (var doc = SKDocument.CreatePdf(wstream, CreatePdfMetadata())) {
                        for (int i = 0; i < RenderedPages.Count; i++) {
                            using (MemoryStream ms = new MemoryStream(RenderedPages[i])) {
                                using (var stream = new SKManagedStream(ms))
                                using (SKBitmap bmp = SKBitmap.Decode(stream)) {
                                    // Page size in points is pixels / Dpi * 72. A width of 812 px
                                    // at 203 dpi gives 4 inches, so 288 points.
                                    int with72dpi_width = NumericExtensions.ToPositiveInt(bmp.Width / Dpi * 72f);
                                    int with72dpi_height = NumericExtensions.ToPositiveInt(bmp.Height / Dpi * 72f);
                                    using (var canvas = doc.BeginPage(with72dpi_width, with72dpi_height)) {
                                        canvas.Clear(SKColors.White);
                                        // Scaling by 72 / Dpi maps the pixel bitmap onto the
                                        // point-sized page, so the label fills it exactly over a
                                        // white fill.
                                        canvas.Scale(72f / Dpi);
                                        canvas.DrawBitmap(bmp, new SKPoint(0, 0));
                                        doc.EndPage();
                                    }
                                }
                            }
                        }

                        // Closing the document flushes it into msPdf before ToArray reads the
                        // bytes back.
                        doc.Close();

                        RenderedPages.Clear();
                        RenderedPages.Add(msPdf.ToArray());
                    }
                }
            }
        }
    }


    /// <summary>
    /// Called before every element, so settings changed mid-job, such as a DataStore replaced by a
    /// reset command, reach the renderer.
    /// </summary>
    internal void SyncRenderContext() {
        // copy props from this class to the render context
        RenderContext.Antialias = Antialias;
        RenderContext.ForeColor = ForegroundColor;
        RenderContext.BackColor = BackgroundColor;
        RenderContext.InvertedColor = TintColor;
        RenderContext.InputEncoding = ContentEncoding;
        RenderContext.TextEncoding = TextEncoding;
        RenderContext.Assets = DataStore;
        RenderContext.Resolution = Dpi;
        RenderContext.EvaluationMode = evaluationMode;
        RenderContext.Typefaces = PrinterSettings;
    }

    internal void DrawElement(Dimensions a) {



        // Save and Restore bracket this method so the origin and element translations do not build
        // up across elements.
        PageCanvas.Save();

        //copy props
        SyncRenderContext();

        RenderContext.Source = a;

        //move canvas horizontally and vertically according to the origin
        float nx = Origin.ReadFirst();
        // The origin shift applies first, so every element position is measured from it.
        float ny = Origin.ReadSecond();
        PageCanvas.Translate(nx, ny);


        using (var paint = new SKPaint()) {
            paint.IsAntialias = Antialias;

            //reverse image elements are drawn with XOR
            paint.BlendMode = a is OverlayElement || a is BoundsEntry ? SKBlendMode.Xor : SKBlendMode.SrcOver;

            // RenderContext renders the current element to its own bitmap. When it returns null,
            // nothing is drawn and nothing is traced.
            using (var bmp = RenderContext.RenderBitmap()) {
                if (bmp != null) {
                    // Reverse and box-type elements were given an XOR blend on the line above, so
                    // they invert what is already on the page instead of covering it.
                    int x = 0, y = 0;

                    //process translate for the following components
                    if (a is RectangleElement) {
                        // Rectangles and boxes move to their smaller corner coordinates, so
                        // reversed corners work. Start (100,50) with end (20,80) translates to
                        // (20,50).
                        PageCanvas.Translate(Math.Min(((RectangleElement)a).GetStartX(), ((RectangleElement)a).GetEndX()), Math.Min(((RectangleElement)a).GetStartY(), ((RectangleElement)a).GetEndY()));
                    } else if (a is BoundsElement) {
                        PageCanvas.Translate(Math.Min(((BoundsElement)a).GetStartX(), ((BoundsElement)a).GetEndX()), Math.Min(((BoundsElement)a).GetStartY(), ((BoundsElement)a).GetEndY()));
                    } else if (a is PaddingValues) {
                        PageCanvas.Translate(((PaddingValues)a).GetLeft(), ((PaddingValues)a).GetTop());
                    } else if (a is OverlayElement) {
                        PageCanvas.Translate(((OverlayElement)a).GetX(), ((OverlayElement)a).GetY());
                    } else if (a is BoundsEntry) {
                        PageCanvas.Translate(((BoundsEntry)a).GetLeft(), ((BoundsEntry)a).GetTop());
                    } else if (a is MarkerElement) {
                        PageCanvas.Translate(((MarkerElement)a).GetWidth(), ((MarkerElement)a).GetHeight());
                    } else if (a is RecordParser) {
                        PageCanvas.Translate(((RecordParser)a).GetFirstValue(), ((RecordParser)a).GetSecondValue());
                    } else if (a is StringElement) {
                        PageCanvas.Translate(((StringElement)a).GetX(), ((StringElement)a).GetY());
                    } else if (a is CodeElement) {
                        PageCanvas.Translate(((CodeElement)a).GetFirstValue(), ((CodeElement)a).GetSecondValue());
                    } else if (a is BinaryTextElement) {
                        PageCanvas.Translate(((BinaryTextElement)a).GetX(), ((BinaryTextElement)a).GetY());
                    }


                    // The element bitmap is drawn at the translated origin; its own size fixes its
                    // extent.
                    PageCanvas.DrawBitmap(bmp, 0, 0, paint);


                    if (CollectElements) {
                        //render elements metadata
                        if (!(a is NoEmitMarker)) {
                            //not required to store 'no code' info

                            SKMatrix m = PageCanvas.TotalMatrix;
                            // The canvas's total translation is the element's top-left in page
                            // pixels, origin included, truncated to whole pixels.
                            x = (int)m.TransX;
                            y = (int)m.TransY;

                            int w = bmp.Width;
                            int h = bmp.Height;
                            // Traced boxes are mapped into the rotated output. For 90°, with page
                            // height 400, y 30 and height 50, x becomes 400 - 30 - 50 = 320 and y
                            // takes the old x, and width and height swap.
                            if (OutputRotation == RenderOutputRotation.Rot90Clockwise) {
                                int aux = x;
                                x = PageBitmap.Height - y - h;
                                y = aux;

                                aux = w;
                                w = h;
                                h = aux;
                            } else if (OutputRotation == RenderOutputRotation.Rot270Clockwise) {
                                int aux = y;
                                y = PageBitmap.Width - x - w;
                                x = aux;

                                aux = w;
                                w = h;
                                h = aux;
                            } else if (OutputRotation == RenderOutputRotation.Rot180) {
                                x = PageBitmap.Width - x - w;
                                y = PageBitmap.Height - y - h;
                            }

                            // The element name is the command mnemonic plus the barcode type or
                            // label where one exists. Content is text or payload decoded with
                            // ContentEncoding.
                            var elem = new EPLElement() {
                                Name = a.GetCommandCode().ToMnemonic() +
                                 (a is StringElement ? (a as StringElement).GetBarcodeType()
                                    : a is CodeElement ? (a as CodeElement).GetLabel()
                                    : string.Empty),
                                Content = a is StringElement ? (a as StringElement).GetText()
                                    : a is CodeElement ? ContentEncoding.GetString((a as CodeElement).GetPayload().ToArray())
                                    : a is BinaryTextElement ? ContentEncoding.GetString((a as BinaryTextElement).GetBytes().ToArray())
                                    : string.Empty,
                                X = x,
                                Y = y,
                                Width = w,
                                Height = h
                            };

                            // Traced elements wait in CurrentElements until EncodeOutput files
                            // them with the page's copies.
                            CurrentElements.Add(elem);
                        }
                    }
                }
            }
        }

        // Restore undoes both the origin and element translations before the next element is
        // drawn.
        PageCanvas.Restore();
    }

    /// <summary>
    /// Builds a new composed bitmap that the caller must dispose, or returns null when no page
    /// exists. The layers from bottom to top are TintColor, background, page content, watermark and
    /// evaluation pattern.
    /// </summary>
    internal SKBitmap CaptureBitmap() {
        if (PageBitmap != null) {
            //create new bitmap
            SKBitmap SelectedLayout = new SKBitmap(PageBitmap.Width, PageBitmap.Height);
            // The composed bitmap has the same size as PageBitmap, and the overlays below all fill
            // exactly that rectangle.
            using (var cvL = new SKCanvas(SelectedLayout)) {
                //background color
                cvL.Clear(TintColor);


                DrawBackground(cvL);

                // Inversion is applied to PageBitmap itself, by reference, rather than to the
                // composed copy.
                if (ApplyTint) {
                    BitmapPrinterCodec.InvertColors(ref PageBitmap, TintColor);
                }

                //draw label's contents above background
                cvL.DrawBitmap(PageBitmap, 0, 0);


                //draw overlays
                DrawWatermark(cvL);


                //draw watermark
                if (evaluationMode) {
                    //draw evaluation watermark
                    using (var paint = new SKPaint()) {
                        // The evaluation tile is a tenth of the page width, at least 1 pixel; an
                        // 812-pixel page gets 81-pixel tiles. The shader repeats it at a 45°
                        // rotation.
                        int tileWidthHeight = PageBitmap.Width / 10;
                        if (tileWidthHeight <= 0)
                            tileWidthHeight = 1;
                        using (SKBitmap tileBm = PatternFactory.RenderTextImage(tileWidthHeight, tileWidthHeight, Antialias))
                        using (SKShader shader = SKShader.CreateBitmap(tileBm, SKShaderTileMode.Repeat, SKShaderTileMode.Repeat, SKMatrix.MakeRotation((float)(Math.PI / 4)))) {
                            paint.Shader = shader;

                            cvL.DrawRect(0, 0, PageBitmap.Width, PageBitmap.Height, paint);
                        }
                    }

                }

            }

            return SelectedLayout;
        }

        return null;
    }

    /// <summary>
    /// Draws the first available background source unscaled at the top-left corner; when none is
    /// set it draws nothing.
    /// </summary>
    internal void DrawBackground(SKCanvas a) {
        SKPoint p = SKPoint.Empty;

        if (BackgroundBytes != null) {
            a.DrawBitmap(BitmapPrinterCodec.DecodeBitmap(BackgroundBytes), p);
        } else if (!string.IsNullOrWhiteSpace(BackgroundPath)) {
            a.DrawBitmap(BitmapPrinterCodec.LoadFromPathOrUrl(BackgroundPath), p);
        } else if (!string.IsNullOrWhiteSpace(BackgroundEncodedData)) {
            a.DrawBitmap(BitmapPrinterCodec.DecodeBase64Bitmap(BackgroundEncodedData), p);
        } else if (!string.IsNullOrWhiteSpace(BackgroundFallbackPath)) {
            a.DrawBitmap(BitmapPrinterCodec.LoadFromPathOrUrl(BackgroundFallbackPath), p);
        }
    }

    /// <summary>
    /// Decodes the first available watermark source and tiles it across the whole page at the set
    /// opacity. When none is set it draws nothing.
    /// </summary>
    internal void DrawWatermark(SKCanvas a) {
        SKBitmap bm = null;

        if (WatermarkBytes != null) {
            bm = BitmapPrinterCodec.DecodeBitmap(WatermarkBytes);
        } else if (!string.IsNullOrWhiteSpace(WatermarkPath)) {
            bm = BitmapPrinterCodec.LoadFromPathOrUrl(WatermarkPath);
        } else if (!string.IsNullOrWhiteSpace(WatermarkEncodedData)) {
            bm = BitmapPrinterCodec.DecodeBase64Bitmap(WatermarkEncodedData);
        } else if (!string.IsNullOrWhiteSpace(WatermarkFallbackPath)) {
            bm = BitmapPrinterCodec.LoadFromPathOrUrl(WatermarkFallbackPath);
        }


        if (bm != null) {
            using (var paint = new SKPaint()) {
                // Opacity is clamped, then scaled to an alpha byte: 50 gives 50 * 255 / 100 = 127
                // after integer division.
                int tOpacity = WatermarkOpacity < 0 ? 0 : WatermarkOpacity > 100 ? 100 : WatermarkOpacity;
                // With a bitmap shader, the paint colour's alpha scales the shader output, which
                // is how the opacity reaches the tiled image.
                SKColor tColor = SKColors.White.WithAlpha((byte)((tOpacity * 255) / 100));
                paint.Color = tColor;

                using (SKShader shader = SKShader.CreateBitmap(bm, SKShaderTileMode.Repeat, SKShaderTileMode.Repeat)) {
                    paint.Shader = shader;
                    a.DrawRect(0, 0, PageBitmap.Width, PageBitmap.Height, paint);
                }


                // The decoded watermark is disposed only after the shader using it has been
                // disposed.
                bm.Dispose();
            }
        }
    }

    /// <summary>
    /// Composes the current page, optionally pads and rotates it, encodes it in OutputFormat, then
    /// stores and announces the result once per copy requested by PrintCommand.
    /// </summary>
    internal void EncodeOutput() {
        byte[] buffer = null;
        SKBitmap layoutBitmap = CaptureBitmap();
        if (layoutBitmap != null) {
            // Rotation to the output orientation happens after composing, so the background and
            // overlays turn with the label.
            double rotAngle = 0d;
            if (OutputRotation == RenderOutputRotation.Rot90Clockwise) {
                rotAngle = 90d;
            } else if (OutputRotation == RenderOutputRotation.Rot180) {
                rotAngle = 180d;
            } else if (OutputRotation == RenderOutputRotation.Rot270Clockwise) {
                rotAngle = 270d;
            }

            // Padding fills with transparent for PNG and white for other formats. The unpadded
            // bitmap is disposed right after, and bitmap is disposed near the end either way.
            var bitmap = Padding > 0 ? BitmapPrinterCodec.ResizeToSquare(ref layoutBitmap, Padding, OutputFormat == RenderOutputFormat.PNG ? SKColors.Transparent : SKColors.White) : layoutBitmap;
            if (Padding > 0) {
                layoutBitmap.Dispose();
            }

            // PDF shares the PNG branch because the PDF pass at the end of ProcessCommands decodes
            // these PNG buffers.
            if (OutputFormat == RenderOutputFormat.PNG || OutputFormat == RenderOutputFormat.PDF) {
                var rotBm = rotAngle != 0d ? BitmapPrinterCodec.RotateBitmap(ref bitmap, rotAngle) : bitmap;
                using (var image = SKImage.FromBitmap(rotBm))
                using (var data = image.Encode(SKEncodedImageFormat.Png, 100))
                using (var outMs = new MemoryStream()) {
                    data.SaveTo(outMs);

                    // With an opaque TintColor, the PNG is passed through StreamTransformer. If
                    // that throws, the plain PNG bytes are used instead.
                    if (TintColor.Alpha == 255) {
                        try {
                            using (var ms2 = new MemoryStream()) {
                                StreamTransformer.Transform(outMs, ms2);
                                buffer = ms2.ToArray();
                            }
                        } catch (Exception) {
                            buffer = outMs.ToArray();
                        }
                    } else {
                        buffer = outMs.ToArray();
                    }

                    if (rotAngle != 0d)
                        rotBm.Dispose();
                }

                // DPI metadata is written only for unpadded PNG output. PDF buffers skip it
                // because their scale comes from Dpi.
                if (OutputFormat == RenderOutputFormat.PNG && Padding <= 0) {
                    BitmapPrinterCodec.InsertPhysChunk(ref buffer, Dpi);
                }
            } else if (OutputFormat == RenderOutputFormat.JPG) {
                // JPEG output uses JpegQuality and gets its resolution set only when no padding
                // was applied.
                var rotBm = rotAngle != 0d ? BitmapPrinterCodec.RotateBitmap(ref bitmap, rotAngle) : bitmap;
                using (var image = SKImage.FromBitmap(rotBm))
                using (var data = image.Encode(SKEncodedImageFormat.Jpeg, JpegQuality))
                using (var outMs = new MemoryStream()) {
                    data.SaveTo(outMs);
                    buffer = outMs.ToArray();

                    if (rotAngle != 0d)
                        rotBm.Dispose();
                }

                if (Padding <= 0) {
                    BitmapPrinterCodec.SetResolution(ref buffer, Dpi);
                }
            } else if (OutputFormat == RenderOutputFormat.PCX) {
                // PCX encoding receives Dpi directly.
                var rotBm = rotAngle != 0d ? BitmapPrinterCodec.RotateBitmap(ref bitmap, rotAngle) : bitmap;
                buffer = BitmapPrinterCodec.EncodePcx(ref rotBm, Dpi);

                if (rotAngle != 0d)
                    rotBm.Dispose();
            } else if (OutputFormat == RenderOutputFormat.GRF) {
                // GRF output is a "GW" heading with the width and height from ToZplHexData,
                // followed by the hex data.
                var rotBm = rotAngle != 0d ? BitmapPrinterCodec.RotateBitmap(ref bitmap, rotAngle) : bitmap;
                int w, h;
                var bmpContent = BitmapPrinterCodec.ToZplHexData(ref rotBm, out w, out h, false);
                var heading = Encoding.ASCII.GetBytes(String.Format("GW{0},{1},", w.ToString(), h.ToString()));

                if (rotAngle != 0d)
                    rotBm.Dispose();

                // Marker layout when wrapping: start marker, heading, data, end marker. Without
                // wrapping, only heading and data are written.
                var cStart = Encoding.ASCII.GetBytes("{grabchar:start}");
                var cEnd = Encoding.ASCII.GetBytes("{grabchar:end}");
                var bufferLength = heading.Length + bmpContent.Length;
                if (WrapCommands)
                    bufferLength += cStart.Length + cEnd.Length;

                buffer = new byte[bufferLength];
                if (WrapCommands) {
                    Buffer.BlockCopy(cStart, 0, buffer, 0, cStart.Length);
                    Buffer.BlockCopy(heading, 0, buffer, cStart.Length, heading.Length);
                    Buffer.BlockCopy(bmpContent, 0, buffer, cStart.Length + heading.Length, bmpContent.Length);
                    Buffer.BlockCopy(cEnd, 0, buffer, cStart.Length + heading.Length + bmpContent.Length, cEnd.Length);
                } else {
                    Buffer.BlockCopy(heading, 0, buffer, 0, heading.Length);
                    Buffer.BlockCopy(bmpContent, 0, buffer, heading.Length, bmpContent.Length);
                }
            } else if (OutputFormat == RenderOutputFormat.EPL) {
                var rotBm = rotAngle != 0d ? BitmapPrinterCodec.RotateBitmap(ref bitmap, rotAngle) : bitmap;
                int w, h;
                var bmpContent = BitmapPrinterCodec.ToPackedBits(ref rotBm, out w, out h, false);
                // The EPL heading writes the two dimensions from ToPackedBits in h, w order.
                var heading = Encoding.ASCII.GetBytes(String.Format("GW{0},{1},", h.ToString(), w.ToString()));

                if (rotAngle != 0d)
                    rotBm.Dispose();

                var newLine = '\n';
                // EPL markers carry a newline before and after each marker text.
                var cStart = Encoding.ASCII.GetBytes(newLine.ToString() + "{grabchar:start}" + newLine.ToString());
                var cEnd = Encoding.ASCII.GetBytes(newLine.ToString() + "{grabchar:end}" + newLine.ToString());
                var bufferLength = heading.Length + bmpContent.Length;
                if (WrapCommands)
                    bufferLength += cStart.Length + cEnd.Length;

                buffer = new byte[bufferLength];
                if (WrapCommands) {
                    Buffer.BlockCopy(cStart, 0, buffer, 0, cStart.Length);
                    Buffer.BlockCopy(heading, 0, buffer, cStart.Length, heading.Length);
                    Buffer.BlockCopy(bmpContent, 0, buffer, cStart.Length + heading.Length, bmpContent.Length);
                    Buffer.BlockCopy(cEnd, 0, buffer, cStart.Length + heading.Length + bmpContent.Length, cEnd.Length);
                } else {
                    Buffer.BlockCopy(heading, 0, buffer, 0, heading.Length);
                    Buffer.BlockCopy(bmpContent, 0, buffer, heading.Length, bmpContent.Length);
                }
            } else if (OutputFormat == RenderOutputFormat.FP) {
                var rotBm = rotAngle != 0d ? BitmapPrinterCodec.RotateBitmap(ref bitmap, rotAngle) : bitmap;
                var bmpContent = BitmapPrinterCodec.ToRunLengthBytes(ref rotBm);
                // The FP heading gives the length in bytes of the run-length data that follows it.
                var heading = Encoding.ASCII.GetBytes(String.Format("GP{0},", bmpContent.Length.ToString()));

                if (rotAngle != 0d)
                    rotBm.Dispose();

                var cStart = Encoding.ASCII.GetBytes("{grabchar:start}");
                var cEnd = Encoding.ASCII.GetBytes("{grabchar:end}");
                var bufferLength = heading.Length + bmpContent.Length;
                if (WrapCommands)
                    bufferLength += cStart.Length + cEnd.Length;

                buffer = new byte[bufferLength];
                if (WrapCommands) {
                    Buffer.BlockCopy(cStart, 0, buffer, 0, cStart.Length);
                    Buffer.BlockCopy(heading, 0, buffer, cStart.Length, heading.Length);
                    Buffer.BlockCopy(bmpContent, 0, buffer, cStart.Length + heading.Length, bmpContent.Length);
                    Buffer.BlockCopy(cEnd, 0, buffer, cStart.Length + heading.Length + bmpContent.Length, cEnd.Length);
                } else {
                    Buffer.BlockCopy(heading, 0, buffer, 0, heading.Length);
                    Buffer.BlockCopy(bmpContent, 0, buffer, heading.Length, bmpContent.Length);
                }
            } else if (OutputFormat == RenderOutputFormat.NV) {
                var rotBm = rotAngle != 0d ? BitmapPrinterCodec.RotateBitmap(ref bitmap, rotAngle) : bitmap;
                // The unwrapped form is built entirely by BuildGraphicsCommand from a StringTable
                // entry. The wrapped form below is assembled byte by byte.
                if (!WrapCommands) {
                    buffer = BitmapPrinterCodec.BuildGraphicsCommand(ref rotBm, StringTable.Get(1869651428));
                } else {
                    var bmpContent = BitmapPrinterCodec.ToBitBytes(ref rotBm, out int width, out int height);
                    var mem = new List<byte>();
                    mem.AddRange(new byte[] { 0x1d, 0x28, 0x4c });  //GS ( L

                    // The length field is the bitmap data length plus 11, written low byte first;
                    // 1000 data bytes give 1011, stored as 0xF3 then 0x03.
                    var p2content_len = bmpContent.Length + 4 + 6 + 1;
                    mem.Add((byte)(p2content_len));
                    mem.Add((byte)(p2content_len >> 8));

                    mem.AddRange(new byte[] { 0x30, 0x53, 0x30 });
                    mem.Add((byte)0x54);
                    mem.Add((byte)0x4C);
                    mem.Add((byte)0x1);
                    // Width and height are written as 16-bit little-endian values, so only their
                    // low 16 bits reach the output.
                    mem.Add((byte)width); //width, low byte
                    mem.Add((byte)(width >> 8)); //width, high byte
                    mem.Add((byte)height); //height, low byte
                    mem.Add((byte)(height >> 8)); //height, high byte
                    mem.Add((byte)0x31);
                    mem.AddRange(bmpContent); //bitmap data

                    mem.AddRange(new byte[] { 0x1d, 0x28, 0x4c, 0x06, 0x00, 0x30, 0x55 });  //GS ( L
                    mem.Add((byte)0x54);
                    mem.Add((byte)0x4C);
                    mem.Add((byte)0x1);
                    mem.Add((byte)0x1);

                    mem.AddRange(new byte[] { 0x1d, 0x28, 0x4c, 0x04, 0x00, 0x30, 0x52 });   //GS ( L
                    mem.Add((byte)0x54);
                    mem.Add((byte)0x4C);

                    buffer = mem.ToArray();
                }

                if (rotAngle != 0d)
                    rotBm.Dispose();
            } else if (OutputFormat == RenderOutputFormat.PCL) {
                // PCL output uses Dpi truncated to an integer, and -1 for both trailing arguments
                // of BuildPrintJob.
                var rotBm = rotAngle != 0d ? BitmapPrinterCodec.RotateBitmap(ref bitmap, rotAngle) : bitmap;
                var bmpContent = BitmapPrinterCodec.BuildPrintJob(ref rotBm, (int)Dpi, -1, -1);

                if (rotAngle != 0d)
                    rotBm.Dispose();

                var cStart = Encoding.ASCII.GetBytes("{grabchar:start}");
                var cEnd = Encoding.ASCII.GetBytes("{grabchar:end}");
                var bufferLength = bmpContent.Length;
                if (WrapCommands)
                    bufferLength += cStart.Length + cEnd.Length;

                buffer = new byte[bufferLength];
                if (WrapCommands) {
                    Buffer.BlockCopy(cStart, 0, buffer, 0, cStart.Length);
                    Buffer.BlockCopy(bmpContent, 0, buffer, cStart.Length, bmpContent.Length);
                    Buffer.BlockCopy(cEnd, 0, buffer, cStart.Length + bmpContent.Length, cEnd.Length);
                } else {
                    Buffer.BlockCopy(bmpContent, 0, buffer, 0, bmpContent.Length);
                }
            }

            // Disposes the composed bitmap, or its padded replacement; the rotated copy was
            // already disposed inside its branch.
            bitmap.Dispose();


            //store buffer
            if (buffer != null) {
                // Copies are PrintCommand width times its height (at least 1). Width 2 and height
                // 3 store six entries and raise six events. A null print command or a width below
                // 1 stores nothing and raises nothing.
                if (PrintCommand != null && PrintCommand.GetWidth() >= 1) {
                    for (int c = 1; c <= PrintCommand.GetWidth(); c++) {
                        int repeatCount = PrintCommand.GetHeight() <= 1 ? 1 : PrintCommand.GetHeight();
                        for (int d = 1; d <= repeatCount; d++) {
                            // Each copy adds the same buffer instance, so changing one entry's
                            // bytes changes them all.
                            RenderedPages.Add(buffer);

                            if (CollectElements) {
                                //store elements metadata
                                PageElements.Add(this.CurrentElements);
                            }

                            //trigger OnRenderEvent event to allow user to get each label immediatly after it is rendered
                            OnRenderEvent(new RenderEventArgs() { Buffer = buffer });
                        }
                    }
                }

                // The traced list is replaced even when no copy was stored, so elements never
                // carry over to the next page.
                if (CollectElements) {
                    //reset metadata for next layout
                    this.CurrentElements = new List<EPLElement>();
                }
            }
        }
    }


    /// <summary>
    /// Builds the metadata for the merged PDF from the Pdf fields, stamped with the current local
    /// time.
    /// </summary>
    private SKDocumentPdfMetadata CreatePdfMetadata() {
        //PDF metadata
        SKDocumentPdfMetadata metadata = new SKDocumentPdfMetadata() {
            Author = PdfAuthor,
            Creation = DateTime.Now,
            Creator = PdfCreator,
            Producer = PdfProducer,
            Title = PdfTitle,
            Subject = PdfSubject
        };

        // RasterDpi is looked up by reflection and set to 100 only if the SkiaSharp build in use
        // has that property.
        PropertyInfo qualityProp = metadata.GetType().GetProperty("RasterDpi");
        if (qualityProp != null) {
            // The metadata is a struct, so the value is set on a boxed copy and unboxed back;
            // otherwise the write would be lost on a temporary.
            object tmpMetadata = metadata;
            qualityProp.SetValue(tmpMetadata, 100);
            metadata = (SKDocumentPdfMetadata)tmpMetadata;
        }

        return metadata;
    }


    /// <summary>
    /// Handles "{time:now}" and "{time:+N}" or "{time:-N}" minute offsets. It adds the UTF-8 bytes
    /// of the formatted time after the element's existing bytes, instead of replacing them.
    /// </summary>
    private void ApplyTimeToken(ref Dimensions a) {
        string ts = null;
        if (a is BinaryTextElement) {
            ts = (a as BinaryTextElement).TimeToken;
        }

        if (ts != null) {
            string rep = null;
            // Only the exact text "{time:now}" matches; any other token without a sign prefix
            // leaves the element unchanged.
            if (ts == "{time:now}") {
                rep = Clock.Now.ToString(this.TimeFormat.ReadFormat());
            } else if (ts.StartsWith("{time:+") || ts.StartsWith("{time:-")) {
                try {
                    // The number sits between the sign and the closing brace: "{time:+15}" has
                    // length 10, so Substring(7, 2) gives "15".
                    int offset = int.Parse(ts.Substring(7, ts.Length - 8));
                    // The sign is read from index 6. Parse errors are swallowed and leave rep
                    // null, so nothing is added.
                    if (ts[6] == '-') {
                        offset *= -1;
                    }

                    rep = Clock.Now.AddMinutes(offset).ToString(this.TimeFormat.ReadFormat());
                } catch { }
            }

            // The result is encoded as UTF-8 rather than TextEncoding, which matters only for
            // characters outside ASCII.
            if (rep != null && a is BinaryTextElement) {
                (a as BinaryTextElement).GetBytes().AddRange(Encoding.UTF8.GetBytes(rep));
            }
        }
    }

    /// <summary>
    /// Same as ApplyTimeToken but for days, formatted with the DateFormat label and upper-cased
    /// with the invariant culture before being added.
    /// </summary>
    private void ApplyDateToken(ref Dimensions a) {
        string ds = null;
        if (a is BinaryTextElement) {
            ds = (a as BinaryTextElement).DateToken;
        }

        if (ds != null) {
            string rep = null;
            // Only the exact text "{date:now}" matches; any other token without a sign prefix
            // leaves the element unchanged.
            if (ds == "{date:now}") {
                rep = Clock.Now.ToString(DateFormat.GetLabel());
            } else if (ds.StartsWith("{date:+") || ds.StartsWith("{date:-")) {
                try {
                    // "{date:-3}" gives Substring(7, 1) = "3", which the sign at index 6 turns
                    // into three days before Clock.
                    int offset = int.Parse(ds.Substring(7, ds.Length - 8));
                    if (ds[6] == '-') {
                        offset *= -1;
                    }

                    rep = Clock.Now.AddDays(offset).ToString(DateFormat.GetLabel());
                } catch { }
            }

            // The date is upper-cased with the invariant culture and added as UTF-8 after the
            // element's existing bytes.
            if (rep != null && a is BinaryTextElement) {
                (a as BinaryTextElement).GetBytes().AddRange(Encoding.UTF8.GetBytes(rep.ToUpperInvariant()));
            }
        }
    }

    /// <summary>
    /// Releases the page canvas and bitmap and empties the typeface cache. Stored pages and traced
    /// elements stay readable afterwards.
    /// </summary>
    public void Dispose() {
        if (this.PageCanvas != null) {
            this.PageCanvas.Dispose();
        }
        if (this.PageBitmap != null) {
            this.PageBitmap.Dispose();
        }
        if (this.PrinterSettings != null) {
            this.PrinterSettings.Clear();
        }
    }
}
