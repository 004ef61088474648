/*
 * Wraps styled text runs into lines of a given width and draws them on a SkiaSharp canvas, or only
 * counts lines and height when the canvas is null. DrawLayout splits every run into chunks and
 * feeds each chunk's text through a StringBuilder. FitText and MeasureText cut that text into
 * line-sized pieces at word boundaries where possible. For center, right and justified alignment,
 * a first pass records each line's text and width so that a second pass can position the line.
 * Measure is DrawLayout without a canvas. ElementPool keeps preallocated arrays of entries
 * addressed by their own index, overwritten in place by its Update methods, next to name-keyed
 * font and bitmap dictionaries.
 */
#pragma warning disable  // Disable all warnings
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;



/// <summary>
/// Holds layout settings in fields behind Get/Set pairs and reads them afresh on every DrawLayout
/// call. If a setting changes between Measure and drawing, the measured line count and height no
/// longer match what is drawn.
/// </summary>
internal sealed class TextLayout : IDisposable
{
        /// <summary>
        /// Supplies regular, bold and italic typefaces by family name. DrawLayout dereferences it
        /// for every chunk that is not a line break, so it must be assigned before non-empty runs
        /// are laid out.
        /// </summary>
        internal TypefaceCache Fonts;

        /// <summary>
        /// The list handed to the constructor, stored by reference. GetRuns returns this same list,
        /// so runs added through it are included in the next layout.
        /// </summary>
        private readonly List<TextRun> runs;
        /// <summary>
        /// Added once between consecutive lines, both in the returned total height and in the y
        /// position of every line after the first.
        /// </summary>
        private float lineGap;
        /// <summary>
        /// Counted once per line in the returned height only; it never shifts where any text is
        /// drawn.
        /// </summary>
        private float topMargin;
        /// <summary>
        /// Counted once per line in the returned height, and also added with lineGap to the y
        /// position of every line after the first.
        /// </summary>
        private float bottomMargin;
        /// <summary>
        /// Width of underline strokes. Zero or a negative value makes DrawLayout derive the width
        /// from the text size instead.
        /// </summary>
        private float underlineStroke;
        /// <summary>
        /// Width of strikethrough strokes; zero or negative falls back to the same size-based
        /// default as underlines.
        /// </summary>
        private float strikeStroke;
        /// <summary>
        /// Alignment code read by DrawLayout; for right-to-left text the left and right codes are
        /// swapped before use.
        /// </summary>
        private byte alignment;
        /// <summary>
        /// When set, left and right alignment are mirrored, each placed piece and its word order
        /// are reversed, and MeasureText adds 1 to every width it returns.
        /// </summary>
        private bool rtl;
        /// <summary>
        /// When false, a justified line that ends a paragraph or the text is drawn at its natural
        /// spacing rather than stretched to the full width.
        /// </summary>
        private bool expandLastLine;

        /// <summary>
        /// Set to true by the first Dispose(bool) call; later calls see it and do nothing.
        /// </summary>
        private bool disposed;
        /// <summary>
        /// -1 means no estimate. FitText stores a characters-per-line guess here between its
        /// recursive calls and resets it to -1 once a prefix fits or the text is empty.
        /// </summary>
        private int estimatedCharsPerLine = -1;

        /// <summary>
        /// Starts with an empty run list that callers fill through GetRuns.
        /// </summary>
        public TextLayout()
                : this(new List<TextRun>())
        {
        }

        /// <summary>
        /// Keeps the caller's list itself rather than a copy, so the caller and this layout share
        /// the same runs.
        /// </summary>
        public TextLayout(List<TextRun> blocks)
        {

                runs = blocks;
        }

        public List<TextRun> GetRuns()
        {
                return runs;
        }

        public float GetLineGap()
        {
                return lineGap;
        }

        public void SetLineGap(float value)
        {
                lineGap = value;
        }

        public float GetTopMargin()
        {
                return topMargin;
        }

        public void SetTopMargin(float value)
        {
                topMargin = value;
        }

        public float GetBottomMargin()
        {
                return bottomMargin;
        }

        public void SetBottomMargin(float value)
        {
                bottomMargin = value;
        }

        public float GetUnderlineStroke()
        {
                return underlineStroke;
        }

        public void SetUnderlineStroke(float value)
        {
                underlineStroke = value;
        }

        public float GetStrikeStroke()
        {
                return strikeStroke;
        }

        public void SetStrikeStroke(float value)
        {
                strikeStroke = value;
        }

        public byte GetAlignment()
        {
                return alignment;
        }

        public void SetAlignment(byte value)
        {
                alignment = value;
        }

        public bool IsRtl()
        {
                return rtl;
        }

        public void SetRtl(bool value)
        {
                rtl = value;
        }

        public bool GetExpandLastLine()
        {
                return expandLastLine;
        }

        public void SetExpandLastLine(bool value)
        {
                expandLastLine = value;
        }

        /// <summary>
        /// Measures the no of lines required to fit the text within the width provided
        /// </summary>
        /// <param name="textPaint">paint used to measure the text</param>
        /// <param name="width">available width</param>
        /// <param name="noOfLines">number of lines required</param>
        /// <returns>height required by the text</returns>
        public float Measure(SkiaSharp.SKPaint textPaint, float width, out int noOfLines)
        {
                noOfLines = 0;
                // With no runs there is nothing to lay out, so the result is zero lines and zero
                // height.
                if (GetRuns().Count == 0)
                        return 0;

                // Passing a null canvas makes DrawText and every DrawLine call skip drawing, so
                // DrawLayout only breaks lines and counts them. The x and y of 0 do not affect the
                // count.
                var measured = DrawLayout(null, textPaint, 0, 0, width);
                // Item1 is the line count and Item2 the height computed from the margins and the
                // line gap.
                noOfLines = measured.Item1;
                return measured.Item2;
        }

        /// <summary>
        /// Lays out all runs within width and draws them at origin x when canvas is not null.
        /// Returns the line count and a height built only from margins and lineGap, independent of
        /// font metrics. Note that y is multiplied by the line number, so it acts as the step
        /// between baselines rather than a fixed offset.
        /// </summary>
        public Tuple<int, float> DrawLayout(SkiaSharp.SKCanvas canvas, SkiaSharp.SKPaint textPaint, float x, float y, float width)
        {
                // Stays at zero lines and zero height when there are no runs or no paint, since
                // the whole layout below is skipped.
                Tuple<int, float> measuredSize = new Tuple<int, float>(0, 0);

                if (GetRuns().Count > 0 && textPaint != null)
                {
                        //origin represents the text alignment: 0->left, 1->center, 2-> right, 3->justified
                        var origin = GetAlignment();

                        //swap left and right alignment for right-to-left text
                        if (IsRtl())
                        {
                                // Right-to-left text is drawn from the right edge, so left
                                // alignment becomes right and right becomes left; center and
                                // justified alignment are unchanged.
                                if (GetAlignment() == 0)
                                        origin = 2;
                                else if (GetAlignment() == 2)
                                        origin = 0;
                        }

                        // Pass 1 records each line's text and width, and pass 2 draws. Left
                        // alignment starts at pass 2 because its x never needs the finished line
                        // width, so only one pass runs and renderedLines stays empty.
                        var drawMode = (origin != 0) ? 1 : 2;

                        // Text of each output line, collected from every chunk that lands on it
                        // during pass 1. Pass 2 indexes this list by noOfLines - 1, so both passes
                        // must break the text at exactly the same places.
                        List<string> renderedLines = new List<string>();
                        // Width of each recorded line, with each piece's width rounded to a whole
                        // number before being added. Center, right and justified positioning in
                        // pass 2 read it.
                        List<float> renderedLinesLength = new List<float>();

                        // One-based number of the line currently being filled; its value after the
                        // last pass is the line count returned.
                        var noOfLines = 0;
                        for (;
                            drawMode <= 2; drawMode++)
                        {
                                // Every pass restarts the count so that pass 2 refers to the same
                                // line numbers that pass 1 recorded.
                                noOfLines = 0;
                                // Chunks are rebuilt from SplitLines of every run in order on each
                                // pass, so both passes see the same sequence of text and
                                // line-break chunks.
                                List<TextRun> chunks = new List<TextRun>();
                                for (var j = 0; j < GetRuns().Count; j++)
                                        chunks.AddRange(GetRuns()[j].SplitLines());
                                // The piece most recently placed. It is both drawn and used to
                                // shrink the free width that remains on the line.
                                var line = String.Empty;
                                // Holds the not-yet-placed rest of the current chunk. The inner
                                // while loop empties it before the next chunk is read.
                                var sb = new StringBuilder();
                                // Free width left on the current line; 0 means the next piece must
                                // open a new line. For example, with width 200 and a 50-wide piece
                                // already placed, it holds 150.
                                float startXWhenMeasure = 0;
                                // Horizontal offset from the alignment or from justified word
                                // placement; it is added to x when drawing.
                                float startX = 0;
                                // Set in pass 2 when the current line must be stretched word by
                                // word; cleared after that line's piece is drawn.
                                var justifiedLineBreak = false;

                                // Characters of the current recorded line already drawn word by
                                // word in justified mode, counting one separator per word. 0 marks
                                // the start of a line.
                                var lastCharAdded = 0;

                                // Typefaces are switched per chunk on this clone, so the caller's
                                // paint keeps its own typeface; the clone is disposed at the end
                                // of each pass.
                                using (var paint = textPaint.Clone())
                                {
                                        for (var c = 0; c < chunks.Count; c++)
                                        {
                                                // A line-break chunk adds no text. It only decides
                                                // whether an empty line is produced.
                                                if (chunks[c].IsLineBreak())
                                                {
                                                        // Clearing the free width forces the next text chunk
                                                        // to open a new line.
                                                        line = String.Empty;
                                                        startXWhenMeasure = 0;

                                                        // Only a break at the very start, or one directly
                                                        // after another break, adds a line of its own; a
                                                        // single break after text just ends that text's
                                                        // line. For example, text, break, break, text yields
                                                        // three lines: the text, an empty line, then the
                                                        // text.
                                                        if (c == 0 || chunks[c - 1].IsLineBreak())
                                                        {
                                                                noOfLines++;
                                                                if (drawMode == 1)
                                                                {
                                                                        if (noOfLines > 1)
                                                                        {
                                                                                // Before a new entry starts, trailing spaces are
                                                                                // stripped from the previous recorded line so that
                                                                                // they do not widen it for center, right or
                                                                                // justified placement.
                                                                                var removedSpaces = 0;

                                                                                while (renderedLines[noOfLines - 2].Length > 0 &&
                                                                                       renderedLines[noOfLines - 2][renderedLines[noOfLines - 2].Length - 1] == ' ')
                                                                                {
                                                                                        renderedLines[noOfLines - 2] =
                                                                                                renderedLines[noOfLines - 2].Remove(
                                                                                                        renderedLines[noOfLines - 2].Length - 1, 1);
                                                                                        removedSpaces++;
                                                                                }

                                                                                // The width of the stripped spaces is taken off the
                                                                                // line width, measured on a string formed by padding
                                                                                // a StringTable entry with spaces to removedSpaces
                                                                                // characters.
                                                                                if (removedSpaces > 0)
                                                                                        renderedLinesLength[noOfLines - 2] -=
                                                                                                MeasureText(StringTable.Get(1869669865).PadLeft(removedSpaces, ' '), paint);
                                                                        }

                                                                        // An empty line produced by consecutive breaks is
                                                                        // recorded as this StringTable value. The justified
                                                                        // check compares the next entry with it to decide
                                                                        // whether the line before it is drawn unstretched.
                                                                        renderedLines.Add(StringTable.Get(1869676197));
                                                                        renderedLinesLength.Add(0);

                                                                }
                                                        }

                                                        continue;
                                                }

                                                // Style follows the chunk's flags: both bold and
                                                // italic give BoldItalic, one alone gives Bold or
                                                // Italic, and neither gives Normal.
                                                SkiaSharp.SKFontStyle fontStyle = SkiaSharp.SKFontStyle.Normal;
                                                if (chunks[c].IsBold())
                                                {
                                                        if (chunks[c].IsItalic())
                                                                fontStyle = SkiaSharp.SKFontStyle.BoldItalic;
                                                        else
                                                                fontStyle = SkiaSharp.SKFontStyle.Bold;

                                                }
                                                else if (chunks[c].IsItalic())
                                                        fontStyle = SkiaSharp.SKFontStyle.Italic;

                                                // The typeface keeps the family of the caller's
                                                // paint and changes only the style, so all chunks
                                                // share one family.
                                                paint.Typeface = Fonts.GetFromFamily(textPaint.Typeface.FamilyName, fontStyle);

                                                // sb is empty at this point, so it now holds exactly
                                                // this chunk's text.
                                                sb.Append(chunks[c].GetText());

                                                // Each iteration places one piece of the pending
                                                // text: either all of it on the current line, or a
                                                // prefix that ends the line.
                                                while (sb.Length > 0)
                                                {
                                                        // Opening a line makes the full width free again,
                                                        // resets the alignment offset and the justified word
                                                        // count, and in pass 1 starts a new recorded entry.
                                                        if (startXWhenMeasure == 0)
                                                        {
                                                                startXWhenMeasure = width;
                                                                noOfLines++;
                                                                startX = 0;
                                                                lastCharAdded = 0;
                                                                if (drawMode == 1)
                                                                {
                                                                        // As for an empty line, trailing spaces of the
                                                                        // previous recorded line are removed before the new
                                                                        // entry is appended.
                                                                        if (noOfLines > 1)
                                                                        {
                                                                                var removedSpaces = 0;

                                                                                while (renderedLines[noOfLines - 2].Length > 0 &&
                                                                                       renderedLines[noOfLines - 2][renderedLines[noOfLines - 2].Length - 1] == ' ')
                                                                                {
                                                                                        renderedLines[noOfLines - 2] =
                                                                                                renderedLines[noOfLines - 2].Remove(
                                                                                                        renderedLines[noOfLines - 2].Length - 1, 1);
                                                                                        removedSpaces++;
                                                                                }

                                                                                // The removed spaces' width is subtracted so the
                                                                                // stored width matches the trimmed text.
                                                                                if (removedSpaces > 0)
                                                                                        renderedLinesLength[noOfLines - 2] -= MeasureText(StringTable.Get(1869669865).PadLeft(removedSpaces, ' '), paint);
                                                                        }


                                                                        // The new line starts with empty text and zero
                                                                        // width; the pieces placed on it are appended in
                                                                        // pass 1.
                                                                        renderedLines.Add(String.Empty);
                                                                        renderedLinesLength.Add(0);

                                                                }
                                                        }

                                                        // FitText returns a prefix of the pending text that
                                                        // fits the free width, and only its length is used:
                                                        // the number of leading characters that fit.
                                                        var measureTextIndex = FitText(sb.ToString(), startXWhenMeasure, paint).Length;

                                                        // Clearing the free width makes the next iteration
                                                        // open a fresh line at full width and fit the same
                                                        // text again.
                                                        if (measureTextIndex == 0)
                                                        {
                                                                //line can not fit the letter so lets put the letter in the new line as there is only one letter
                                                                startXWhenMeasure = 0;
                                                                continue;
                                                        }

                                                        // All remaining text fits, so it goes on the current
                                                        // line and the line stays open for the next chunk.
                                                        if (sb.Length <= measureTextIndex)
                                                        {
                                                                // For right-to-left text the piece is passed through
                                                                // StringExtensions.Reverse before it is recorded or
                                                                // drawn.
                                                                line = IsRtl() ? StringExtensions.Reverse(sb.ToString()) : sb.ToString();

                                                                if (drawMode == 1)
                                                                {
                                                                        // Several chunks can share a line, so each piece's
                                                                        // text and width are added to the same entry.
                                                                        renderedLines[noOfLines - 1] += line;

                                                                        // For justified lines the width leaves out the
                                                                        // separators, so the leftover width can be spread
                                                                        // over the gaps. Right-to-left text sums
                                                                        // MeasureWords, which splits on spaces;
                                                                        // left-to-right text measures the piece with the
                                                                        // StringTable entry removed. The +0.5 then int cast
                                                                        // rounds, so 47.6 becomes 48.
                                                                        if (origin == 3)
                                                                                renderedLinesLength[noOfLines - 1] += (int)((IsRtl() ? MeasureWords(line, paint) : MeasureText(line.Replace(StringTable.Get(1869669865), String.Empty), paint)) + 0.5f);
                                                                        else
                                                                                renderedLinesLength[noOfLines - 1] += (int)(MeasureText(line, paint) + 0.5f);
                                                                }

                                                                // The drawing pass reads the widths recorded in pass
                                                                // 1 for the same line number.
                                                                if (drawMode == 2)
                                                                {
                                                                        //this is the drawing pass

                                                                        if (origin == 0)
                                                                                startX = 0;

                                                                        // Center uses half the free width and right uses all
                                                                        // of it; for example, width 200 and a recorded 120
                                                                        // give 40 and 80.
                                                                        if (origin == 1)
                                                                                startX = (width - renderedLinesLength[noOfLines - 1]) / 2;
                                                                        else if (origin == 2)
                                                                                startX = width - renderedLinesLength[noOfLines - 1];
                                                                        else if (origin == 3)
                                                                        {
                                                                                // Without expandLastLine, some justified lines are
                                                                                // drawn unstretched instead.
                                                                                if (!GetExpandLastLine())
                                                                                {
                                                                                        // A line is left unstretched when it is the last
                                                                                        // recorded line, when the next entry is the
                                                                                        // empty-line value from consecutive breaks, or when
                                                                                        // it holds a single character. Right-to-left lines
                                                                                        // are then pushed against the right edge by their
                                                                                        // measured width.
                                                                                        if (noOfLines == renderedLines.Count || renderedLines[noOfLines] == StringTable.Get(1869676197) || renderedLines[noOfLines - 1].Length == 1)
                                                                                        {
                                                                                                if (IsRtl())
                                                                                                        startX = width - (int)(MeasureText(renderedLines[noOfLines - 1], paint) + 0.5f);
                                                                                                else
                                                                                                        startX = 0;

                                                                                        }
                                                                                        else
                                                                                                justifiedLineBreak = true;
                                                                                }
                                                                                else
                                                                                {
                                                                                        // With expandLastLine set, every justified line is
                                                                                        // stretched, including paragraph ends.
                                                                                        justifiedLineBreak = true;
                                                                                }


                                                                        }

                                                                        // Justified drawing places each word separately,
                                                                        // with a computed gap between words.
                                                                        if (justifiedLineBreak)
                                                                        {

                                                                                // The gap count is taken over the whole recorded
                                                                                // line: it is the word count minus one, after the
                                                                                // StringTable pattern is replaced and the ends are
                                                                                // trimmed. Four words give 3 gaps.
                                                                                var remainingWhiteSpace = (int)((Regex.Replace(renderedLines[noOfLines - 1], StringTable.Get(1869639490), StringTable.Get(1869669865))).Trim().Split(' ').Length - 1);
                                                                                // The leftover width is shared equally over the
                                                                                // gaps, then rounded down to a half unit: (200 -
                                                                                // 170) / 3 = 10, 10.6 becomes 10.5, and 10.4 becomes
                                                                                // 10.
                                                                                var justifiedSpace = (width - renderedLinesLength[noOfLines - 1]) / remainingWhiteSpace;
                                                                                if (justifiedSpace - (int)justifiedSpace >= 0.5) justifiedSpace = (int)justifiedSpace + 0.5f; else justifiedSpace = (int)justifiedSpace;

                                                                                // Only the words of the current piece are drawn
                                                                                // here; the recorded line may hold several chunks,
                                                                                // which is why lastCharAdded carries progress
                                                                                // between them.
                                                                                var words = Regex.Replace(line, StringTable.Get(1869639490), StringTable.Get(1869669865)).Trim().Split(' ');

                                                                                // The piece was reversed for right-to-left text, so
                                                                                // the words are also reversed to be placed from the
                                                                                // right edge leftwards.
                                                                                if (IsRtl())
                                                                                        Array.Reverse(words);


                                                                                // Right-to-left words are placed from the right edge
                                                                                // leftwards, left-to-right from 0 rightwards; a chunk
                                                                                // continuing a line goes on from the previous chunk.
                                                                                if (lastCharAdded == 0)
                                                                                        startX = IsRtl() ? width : 0;

                                                                                // w is declared outside the loop so that words[w -
                                                                                // 1] names the last word once the loop ends.
                                                                                int w;
                                                                                for (w = 0; w < words.Length; w++)
                                                                                {
                                                                                        // Right-to-left: each word steps left by its own
                                                                                        // width, plus a gap after the first word.
                                                                                        // Left-to-right: each word after the first steps
                                                                                        // right past the previous word plus a gap, so with
                                                                                        // widths 20 and 25 and gap 10 the words start at 0
                                                                                        // and 30.
                                                                                        if (IsRtl())
                                                                                        {
                                                                                                startX -= MeasureText(words[w], paint);
                                                                                                if (w > 0)
                                                                                                        startX -= justifiedSpace;
                                                                                        }
                                                                                        else if (w > 0)
                                                                                                startX += (MeasureText(words[w - 1], paint) + justifiedSpace);

                                                                                        DrawText(words[w], x + startX, y * noOfLines + (GetLineGap() + GetBottomMargin()) * (noOfLines - 1), paint, canvas);

                                                                                        // Underlines are drawn per word so they follow the
                                                                                        // stretched spacing.
                                                                                        if (chunks[c].IsUnderline())
                                                                                        {
                                                                                                using (var underlinePaint = paint.Clone())
                                                                                                {
                                                                                                        underlinePaint.IsAntialias = false;
                                                                                                        underlinePaint.IsStroke = true;
                                                                                                        // The default stroke width is 10% of the text size,
                                                                                                        // rounded; text size 24 gives 2.9 truncated to 2.
                                                                                                        underlinePaint.StrokeWidth = GetUnderlineStroke() > 0 ? GetUnderlineStroke() : (int)(paint.TextSize * .1f + 0.5f);


                                                                                                        // The vertical offset below the baseline defaults to
                                                                                                        // the text paint's stroke width and is replaced by
                                                                                                        // the font's underline position when the font
                                                                                                        // reports one.
                                                                                                        var verticalPos = paint.StrokeWidth;

                                                                                                        if (paint.FontMetrics.UnderlinePosition.HasValue)
                                                                                                                verticalPos = paint.FontMetrics.UnderlinePosition.Value;


                                                                                                        // For every word after the first, the line starts
                                                                                                        // one gap earlier so the space before the word is
                                                                                                        // underlined too; it ends at the word's right edge.
                                                                                                        if (canvas != null)
                                                                                                                canvas.DrawLine(x + startX - (w == 0 ? 0 : justifiedSpace), y * noOfLines + (GetLineGap() + GetBottomMargin()) * (noOfLines - 1) + verticalPos, x + startX + MeasureText(words[w], paint), y * noOfLines + (GetLineGap() + GetBottomMargin()) * (noOfLines - 1) + verticalPos, underlinePaint);
                                                                                                }
                                                                                        }

                                                                                        if (chunks[c].IsStrikethrough())
                                                                                        {
                                                                                                using (var strikeoutPaint = paint.Clone())
                                                                                                {
                                                                                                        strikeoutPaint.IsAntialias = false;
                                                                                                        strikeoutPaint.IsStroke = true;
                                                                                                        // Uses the strikethrough setting, or the same
                                                                                                        // 10%-of-text-size default as underlines.
                                                                                                        strikeoutPaint.StrokeWidth = GetStrikeStroke() > 0 ? GetStrikeStroke() : (int)(paint.TextSize * .1f + 0.5f);


                                                                                                        // The strike line sits one third of the ascent above
                                                                                                        // the baseline; an ascent of 18 puts it at -6.
                                                                                                        var verticalPos = (-Math.Abs(paint.FontMetrics.Ascent)) / 3;


                                                                                                        if (canvas != null)
                                                                                                                canvas.DrawLine(x + startX - (w == 0 ? 0 : justifiedSpace), y * noOfLines + (GetLineGap() + GetBottomMargin()) * (noOfLines - 1) + verticalPos, x + startX + MeasureText(words[w], paint), y * noOfLines + (GetLineGap() + GetBottomMargin()) * (noOfLines - 1) + verticalPos, strikeoutPaint);
                                                                                                }
                                                                                        }


                                                                                        // Counts the word plus one separator, so the next
                                                                                        // chunk on the same recorded line knows how far into
                                                                                        // it drawing has progressed.
                                                                                        lastCharAdded += words[w].Length + 1;

                                                                                }

                                                                                // After the loop, startX moves past the last word so
                                                                                // that a following chunk on this line continues from
                                                                                // its end.
                                                                                startX += MeasureText(words[w - 1], paint);

                                                                                // If more text follows on this recorded line and the
                                                                                // character before that point is a space, one gap is
                                                                                // added so the next chunk is separated from this
                                                                                // one.
                                                                                if (lastCharAdded < renderedLines[noOfLines - 1].Length && renderedLines[noOfLines - 1][lastCharAdded - 1] == ' ')
                                                                                        startX += justifiedSpace;

                                                                                // Cleared so the next piece decides its own
                                                                                // justification anew.
                                                                                justifiedLineBreak = false;

                                                                        }
                                                                        else
                                                                        {

                                                                                // The offset adds the width already used on this
                                                                                // line to the alignment offset; with width 200 and
                                                                                // 150 still free, the piece starts 50 further right.
                                                                                DrawText(line, x + startX + (width - startXWhenMeasure), y * noOfLines + (GetLineGap() + GetBottomMargin()) * (noOfLines - 1), paint, canvas);

                                                                                if (chunks[c].IsUnderline())
                                                                                {
                                                                                        using (var underlinePaint = paint.Clone())
                                                                                        {
                                                                                                underlinePaint.IsAntialias = false;
                                                                                                underlinePaint.IsStroke = true;
                                                                                                // Uses the underline setting, or 10% of the text
                                                                                                // size rounded when none is set.
                                                                                                underlinePaint.StrokeWidth = GetUnderlineStroke() > 0 ? GetUnderlineStroke() : (int)(paint.TextSize * .1f + 0.5f);


                                                                                                // Defaults to the text paint's stroke width unless
                                                                                                // the font reports an underline position.
                                                                                                var verticalPos = paint.StrokeWidth;

                                                                                                if (paint.FontMetrics.UnderlinePosition.HasValue)
                                                                                                        verticalPos = paint.FontMetrics.UnderlinePosition.Value;

                                                                                                // The underline spans the measured width of the
                                                                                                // whole piece, starting where the piece was drawn.
                                                                                                if (canvas != null)
                                                                                                        canvas.DrawLine(x + startX + (width - startXWhenMeasure), y * noOfLines + (GetLineGap() + GetBottomMargin()) * (noOfLines - 1) + verticalPos, x + startX + (width - startXWhenMeasure) + MeasureText(line, paint), y * noOfLines + (GetLineGap() + GetBottomMargin()) * (noOfLines - 1) + verticalPos, underlinePaint);
                                                                                        }
                                                                                }

                                                                                if (chunks[c].IsStrikethrough())
                                                                                {
                                                                                        using (var strikeoutPaint = paint.Clone())
                                                                                        {
                                                                                                strikeoutPaint.IsAntialias = false;
                                                                                                strikeoutPaint.IsStroke = true;
                                                                                                strikeoutPaint.StrokeWidth = GetStrikeStroke() > 0 ? GetStrikeStroke() : (int)(paint.TextSize * .1f + 0.5f);


                                                                                                // One third of the ascent above the baseline, the
                                                                                                // same as for justified words.
                                                                                                var verticalPos = (-Math.Abs(paint.FontMetrics.Ascent)) / 3;


                                                                                                // The strike line spans the whole piece at the same
                                                                                                // start x as the drawn text.
                                                                                                if (canvas != null)
                                                                                                        canvas.DrawLine(x + startX + (width - startXWhenMeasure), y * noOfLines + (GetLineGap() + GetBottomMargin()) * (noOfLines - 1) + verticalPos, x + startX + (width - startXWhenMeasure) + MeasureText(line, paint), y * noOfLines + (GetLineGap() + GetBottomMargin()) * (noOfLines - 1) + verticalPos, strikeoutPaint);
                                                                                        }
                                                                                }
                                                                        }

                                                                }


                                                                // All pending text has been placed, which ends the
                                                                // while loop for this chunk.
                                                                sb.Clear();
                                                                // The line stays open: its free width shrinks by the
                                                                // piece's width, so the next chunk continues after
                                                                // it.
                                                                startXWhenMeasure -= MeasureText(line, paint);
                                                        }
                                                        else
                                                        {
                                                                // The text does not fit, and the cut falls inside a
                                                                // word, so the code looks for a word boundary inside
                                                                // the fitted prefix.
                                                                if (sb[(int)measureTextIndex] != ' ')
                                                                {
                                                                        //line is truncated and letters are still to fill line but measured line does not end with space so lets locate previous space (is any) 
                                                                        var spaceIndex = sb.ToString().Substring(0, (int)measureTextIndex).LastIndexOf(' ');
                                                                        // A space after the first position exists, so the
                                                                        // line is broken there and the word that did not fit
                                                                        // moves on.
                                                                        if (spaceIndex > 0)
                                                                        {
                                                                                measureTextIndex = spaceIndex;
                                                                        }
                                                                        else
                                                                        {
                                                                                // The only space is at position 0, so leading spaces
                                                                                // are stripped from the pending text;
                                                                                // measureTextIndex is left unchanged.
                                                                                if (spaceIndex == 0)
                                                                                {
                                                                                        // Stripping continues until the first non-space
                                                                                        // character or until the text is empty.
                                                                                        while (sb.Length > 0 && sb[0] == ' ')
                                                                                                sb.Remove(0, 1);
                                                                                }


                                                                                // Looks for the first space inside the fitted
                                                                                // prefix, which may now start at a different
                                                                                // character after the stripping.
                                                                                spaceIndex = sb.ToString().Substring(0, (int)measureTextIndex).IndexOf(' ');

                                                                                // No space means the prefix is part of a single word
                                                                                // longer than the free space.
                                                                                if (spaceIndex == -1)
                                                                                {
                                                                                        //no space found, so start a new line unless the current line is still empty
                                                                                        if (startXWhenMeasure != width)
                                                                                        {
                                                                                                // A line that already holds text is closed and the
                                                                                                // word is retried on a fresh line. On an empty line,
                                                                                                // execution falls through and cuts the word at
                                                                                                // measureTextIndex.
                                                                                                startXWhenMeasure = 0;
                                                                                                continue;
                                                                                        }

                                                                                }
                                                                                else
                                                                                {
                                                                                        // A word crossing the print area boundary is moved whole to a new line when it fits
                                                                                        // in the full width, instead of being split one letter per line.
                                                                                        if (MeasureText(sb.ToString().Substring(0, spaceIndex), paint) < width)
                                                                                        {

                                                                                                // The first word fits within a full line, so a new
                                                                                                // line is opened for it. Otherwise execution falls
                                                                                                // through and the text is cut at measureTextIndex.
                                                                                                startXWhenMeasure = 0;
                                                                                                continue;

                                                                                        }
                                                                                }
                                                                        }
                                                                }

                                                                // The piece is the fitted prefix with its trailing
                                                                // spaces removed, reversed for right-to-left text.
                                                                line = IsRtl() ? StringExtensions.Reverse(sb.ToString().Substring(0, (int)measureTextIndex).TrimEnd(' ')) : sb.ToString().Substring(0, (int)measureTextIndex).TrimEnd(' ');

                                                                if (drawMode == 1)
                                                                {
                                                                        // The piece is added to the current recorded line in
                                                                        // pass 1, in the same way as a piece that ends a
                                                                        // chunk.
                                                                        renderedLines[noOfLines - 1] += line;

                                                                        // Justified widths again leave out the separators,
                                                                        // so that pass 2 can distribute the leftover width
                                                                        // over the gaps.
                                                                        if (origin == 3)
                                                                                renderedLinesLength[noOfLines - 1] += (int)((IsRtl() ? MeasureWords(line, paint) : MeasureText(line.Replace(StringTable.Get(1869669865), String.Empty), paint)) + 0.5f);
                                                                        else
                                                                                renderedLinesLength[noOfLines - 1] += (int)(MeasureText(line, paint) + 0.5f);
                                                                }

                                                                // The drawing pass for a piece that fills the rest
                                                                // of its line.
                                                                if (drawMode == 2)
                                                                {
                                                                        //this is the drawing pass

                                                                        if (origin == 0)
                                                                                startX = 0;

                                                                        // Center and right placement use the width recorded
                                                                        // in pass 1 for this line number.
                                                                        if (origin == 1)
                                                                                startX = (width - renderedLinesLength[noOfLines - 1]) / 2;
                                                                        else if (origin == 2)
                                                                                startX = width - renderedLinesLength[noOfLines - 1];
                                                                        else if (origin == 3)
                                                                        {
                                                                                // Same unstretched-line rules as for a piece that
                                                                                // ends its chunk.
                                                                                if (!GetExpandLastLine())
                                                                                {
                                                                                        // Unstretched when the line is last, when it is
                                                                                        // followed by the empty-line value, or when it holds
                                                                                        // one character.
                                                                                        if (noOfLines == renderedLines.Count || renderedLines[noOfLines] == StringTable.Get(1869676197) || renderedLines[noOfLines - 1].Length == 1)
                                                                                        {
                                                                                                if (IsRtl())
                                                                                                        startX = width - (int)(MeasureText(renderedLines[noOfLines - 1], paint) + 0.5f);
                                                                                                else
                                                                                                        startX = 0;

                                                                                        }
                                                                                        else
                                                                                                justifiedLineBreak = true;
                                                                                }
                                                                                else
                                                                                {
                                                                                        // expandLastLine stretches every justified line.
                                                                                        justifiedLineBreak = true;
                                                                                }
                                                                        }

                                                                        if (justifiedLineBreak)
                                                                        {

                                                                                // Counts the gaps over the whole recorded line, not
                                                                                // just this piece, so the gap width matches across
                                                                                // chunks that share the line.
                                                                                var remainingWhiteSpace = (int)((Regex.Replace(renderedLines[noOfLines - 1], StringTable.Get(1869639490), StringTable.Get(1869669865))).Trim().Split(' ').Length - 1);
                                                                                // Free width divided by the gap count, then rounded
                                                                                // down to the nearest half unit.
                                                                                var justifiedSpace = (width - renderedLinesLength[noOfLines - 1]) / remainingWhiteSpace;
                                                                                if (justifiedSpace - (int)justifiedSpace >= 0.5) justifiedSpace = (int)justifiedSpace + 0.5f; else justifiedSpace = (int)justifiedSpace;

                                                                                // Words of this piece only; earlier chunks of the
                                                                                // same line have already been drawn.
                                                                                var words = Regex.Replace(line, StringTable.Get(1869639490), StringTable.Get(1869669865)).Trim().Split(' ');

                                                                                if (IsRtl())
                                                                                        Array.Reverse(words);


                                                                                // At the start of a line the position begins at the
                                                                                // right edge for right-to-left text and at 0
                                                                                // otherwise; a continuing chunk keeps the position
                                                                                // left by the previous chunk.
                                                                                if (lastCharAdded == 0)
                                                                                        startX = IsRtl() ? width : 0;

                                                                                int w;
                                                                                // Each word is drawn at its own position, with
                                                                                // underline and strike applied per word.
                                                                                for (w = 0; w < words.Length; w++)
                                                                                {
                                                                                        if (IsRtl())
                                                                                        {
                                                                                                startX -= MeasureText(words[w], paint);
                                                                                                if (w > 0)
                                                                                                        startX -= justifiedSpace;
                                                                                        }
                                                                                        else if (w > 0)
                                                                                                startX += (MeasureText(words[w - 1], paint) + justifiedSpace);

                                                                                        // Same baseline formula as every other draw: y times
                                                                                        // the line number plus lineGap and bottomMargin for
                                                                                        // each earlier line.
                                                                                        DrawText(words[w], x + startX, y * noOfLines + (GetLineGap() + GetBottomMargin()) * (noOfLines - 1), paint, canvas);

                                                                                        if (chunks[c].IsUnderline())
                                                                                        {
                                                                                                using (var underlinePaint = paint.Clone())
                                                                                                {
                                                                                                        underlinePaint.IsAntialias = false;
                                                                                                        underlinePaint.IsStroke = true;
                                                                                                        underlinePaint.StrokeWidth = GetUnderlineStroke() > 0 ? GetUnderlineStroke() : (int)(paint.TextSize * .1f + 0.5f);


                                                                                                        var verticalPos = paint.StrokeWidth;

                                                                                                        if (paint.FontMetrics.UnderlinePosition.HasValue)
                                                                                                                verticalPos = paint.FontMetrics.UnderlinePosition.Value;


                                                                                                        // The underline begins one gap before each word
                                                                                                        // after the first, covering the stretched space.
                                                                                                        if (canvas != null)
                                                                                                                canvas.DrawLine(x + startX - (w == 0 ? 0 : justifiedSpace), y * noOfLines + (GetLineGap() + GetBottomMargin()) * (noOfLines - 1) + verticalPos, x + startX + MeasureText(words[w], paint), y * noOfLines + (GetLineGap() + GetBottomMargin()) * (noOfLines - 1) + verticalPos, underlinePaint);
                                                                                                }
                                                                                        }

                                                                                        if (chunks[c].IsStrikethrough())
                                                                                        {
                                                                                                using (var strikeoutPaint = paint.Clone())
                                                                                                {
                                                                                                        strikeoutPaint.IsAntialias = false;
                                                                                                        strikeoutPaint.IsStroke = true;
                                                                                                        strikeoutPaint.StrokeWidth = GetStrikeStroke() > 0 ? GetStrikeStroke() : (int)(paint.TextSize * .1f + 0.5f);


                                                                                                        var verticalPos = (-Math.Abs(paint.FontMetrics.Ascent)) / 3;


                                                                                                        // The strike line is extended over the preceding gap
                                                                                                        // in the same way as the underline.
                                                                                                        if (canvas != null)
                                                                                                                canvas.DrawLine(x + startX - (w == 0 ? 0 : justifiedSpace), y * noOfLines + (GetLineGap() + GetBottomMargin()) * (noOfLines - 1) + verticalPos, x + startX + MeasureText(words[w], paint), y * noOfLines + (GetLineGap() + GetBottomMargin()) * (noOfLines - 1) + verticalPos, strikeoutPaint);
                                                                                                }
                                                                                        }

                                                                                        // Advances by the word plus one separator within the
                                                                                        // recorded line.
                                                                                        lastCharAdded += words[w].Length + 1;

                                                                                }

                                                                                // Leaves startX at the end of the last word for any
                                                                                // following chunk on this line.
                                                                                startX += MeasureText(words[w - 1], paint);

                                                                                // Adds a gap when more text follows on the line
                                                                                // after a space.
                                                                                if (lastCharAdded < renderedLines[noOfLines - 1].Length && renderedLines[noOfLines - 1][lastCharAdded - 1] == ' ')
                                                                                        startX += justifiedSpace;

                                                                                justifiedLineBreak = false;

                                                                        }
                                                                        else
                                                                        {

                                                                                // Unstretched pieces start at the alignment offset
                                                                                // plus the width already used on the line.
                                                                                DrawText(line, x + startX + (width - startXWhenMeasure), y * noOfLines + (GetLineGap() + GetBottomMargin()) * (noOfLines - 1), paint, canvas);

                                                                                if (chunks[c].IsUnderline())
                                                                                {
                                                                                        using (var underlinePaint = paint.Clone())
                                                                                        {
                                                                                                underlinePaint.IsAntialias = false;
                                                                                                underlinePaint.IsStroke = true;
                                                                                                underlinePaint.StrokeWidth = GetUnderlineStroke() > 0 ? GetUnderlineStroke() : (int)(paint.TextSize * .1f + 0.5f);


                                                                                                var verticalPos = paint.StrokeWidth;

                                                                                                if (paint.FontMetrics.UnderlinePosition.HasValue)
                                                                                                        verticalPos = paint.FontMetrics.UnderlinePosition.Value;

                                                                                                // The underline covers the piece's full measured
                                                                                                // width.
                                                                                                if (canvas != null)
                                                                                                        canvas.DrawLine(x + startX + (width - startXWhenMeasure), y * noOfLines + (GetLineGap() + GetBottomMargin()) * (noOfLines - 1) + verticalPos, x + startX + (width - startXWhenMeasure) + MeasureText(line, paint), y * noOfLines + (GetLineGap() + GetBottomMargin()) * (noOfLines - 1) + verticalPos, underlinePaint);
                                                                                        }
                                                                                }

                                                                                if (chunks[c].IsStrikethrough())
                                                                                {
                                                                                        using (var strikeoutPaint = paint.Clone())
                                                                                        {
                                                                                                strikeoutPaint.IsAntialias = false;
                                                                                                strikeoutPaint.IsStroke = true;
                                                                                                strikeoutPaint.StrokeWidth = GetStrikeStroke() > 0 ? GetStrikeStroke() : (int)(paint.TextSize * .1f + 0.5f);


                                                                                                var verticalPos = (-Math.Abs(paint.FontMetrics.Ascent)) / 3;


                                                                                                // The strike line covers the piece's full measured
                                                                                                // width.
                                                                                                if (canvas != null)
                                                                                                        canvas.DrawLine(x + startX + (width - startXWhenMeasure), y * noOfLines + (GetLineGap() + GetBottomMargin()) * (noOfLines - 1) + verticalPos, x + startX + (width - startXWhenMeasure) + MeasureText(line, paint), y * noOfLines + (GetLineGap() + GetBottomMargin()) * (noOfLines - 1) + verticalPos, strikeoutPaint);
                                                                                        }
                                                                                }
                                                                        }
                                                                }

                                                                // This piece ended its line, so the next iteration
                                                                // opens a new one.
                                                                startXWhenMeasure = 0;

                                                                if (measureTextIndex < sb.Length)
                                                                {
                                                                        //text is not completed so update StringBuilder by removing measured characters
                                                                        sb.Remove(0, (int)measureTextIndex);

                                                                }

                                                                // The remainder now begins a new line, so its
                                                                // leading spaces are dropped before it is fitted.
                                                                if (sb.Length > 0 && startXWhenMeasure == 0)
                                                                {
                                                                        //the word does not fit in the line (starts at position 0) so remove extra spaces so word can be fitted
                                                                        while (sb.Length > 0 && sb[0] == ' ')
                                                                                sb.Remove(0, 1);

                                                                }
                                                        }
                                                }


                                        }
                                }
                        }

                        // Height is (topMargin + bottomMargin) per line plus lineGap between
                        // lines; with margins 2 and 3, gap 1 and 4 lines, that gives 20 + 3 = 23.
                        measuredSize = new Tuple<int, float>(noOfLines, (GetTopMargin() + GetBottomMargin()) * noOfLines + (noOfLines - 1) * GetLineGap());
                }

                return measuredSize;
        }

        /// <summary>
        /// Width used for fitting, line widths and word placement. Null or empty text measures 0.
        /// </summary>
        private float MeasureText(string text, SkiaSharp.SKPaint textPaint)
        {

                if (String.IsNullOrEmpty(text))
                        return 0;

                // This sets subpixel text on the paint passed in, so that paint keeps the setting
                // for later drawing.
                textPaint.SubpixelText = true;

                // Leading and trailing spaces are counted separately so both ends can be
                // compensated.
                var leadingSpaces = text.Length - text.TrimStart(' ').Length;
                var trailingSpaces = text.Length - text.TrimEnd(' ').Length;

                float additionalSpacesWidth = 0f;

                SkiaSharp.SKRect rect = new SkiaSharp.SKRect();

                //if there are leading or trailing spaces, we measure the text with a noop char (char) to compensate the space left by the
                // trimmed spaces
                if (leadingSpaces > 0 || trailingSpaces > 0)
                        additionalSpacesWidth = (textPaint.MeasureText(StringTable.Get(1869639479)) - textPaint.MeasureText(StringTable.Get(1869676204))) * (leadingSpaces + trailingSpaces);


                // The result is SKPaint's advance width, plus the width difference of two
                // StringTable strings multiplied by the count of leading and trailing spaces, plus
                // 1 for right-to-left text. With 2 leading spaces and 1 trailing space, the
                // difference is added three times.
                return textPaint.MeasureText(text, ref rect) + additionalSpacesWidth + (IsRtl() ? 1f : 0f);
        }


        /// <summary>
        /// Returns a prefix of text that measures no wider than maxWidth, shrinking it through
        /// recursion. Non-empty text always yields at least its first character, even if that
        /// character alone is too wide. The caller uses only the length.
        /// </summary>
        private string FitText(string text, float maxWidth, SkiaSharp.SKPaint textPaint)
        {
                var textWidth = MeasureText(text, textPaint);

                // The text fits, so the estimate is cleared for the next independent call and the
                // text is returned whole.
                if (textWidth <= maxWidth)
                {
                        this.estimatedCharsPerLine = -1;
                        return text;
                }


                if (text.Length == 0)
                {
                        this.estimatedCharsPerLine = -1;
                        return String.Empty;
                }

                // The default is to drop one character per recursive call.
                var charactersFit = text.Length;

                // Only a call that finds no estimate computes one, which lets later recursive
                // calls shrink one character at a time from the estimated size.
                if (this.estimatedCharsPerLine == -1)
                {

                        // This is how many whole widths the text spans; 100 characters measuring
                        // 620 against 200 give 3.
                        var noOfLines = (float)Math.Floor(textWidth / maxWidth);

                        if (noOfLines > 1)
                        {
                                // The characters-per-line guess is rounded: 100 / 3 + 0.5 gives
                                // 33. Text narrower than twice maxWidth gets no estimate.
                                this.estimatedCharsPerLine = (int)((text.Length / noOfLines) + 0.5f);
                        }


                        if (this.estimatedCharsPerLine > 0)
                        {
                                // The guess is padded by 10% so the search starts slightly above
                                // it: 33 + 3 = 36, and the next call tries 35 characters.
                                charactersFit = this.estimatedCharsPerLine;

                                var extraCharacters = charactersFit * .1f;

                                if (extraCharacters == 0)
                                        extraCharacters = 1;

                                if (charactersFit + extraCharacters < text.Length)
                                {
                                        charactersFit += (int)extraCharacters;
                                }
                        }

                }

                // A single character is the smallest result, so the loop always places at least
                // one character.
                if (charactersFit <= 1)
                        return text.Substring(0, 1);

                // Retries with one character fewer than charactersFit; the recursion ends when a
                // prefix fits or one character is left.
                return FitText(text.Substring(0, charactersFit - 1), maxWidth, textPaint);
        }


        /// <summary>
        /// Skips drawing when there is no canvas or no paint, which is how a measuring call avoids
        /// drawing text.
        /// </summary>
        private void DrawText(string text, float x, float y, SkiaSharp.SKPaint textPaint, SkiaSharp.SKCanvas canvas)
        {

                if (canvas != null && textPaint != null)
                        canvas.DrawText(text, x, y, textPaint);

        }

        /// <summary>
        /// Sums the widths of the words after the StringTable replacement, trimming and splitting
        /// on spaces, so gaps are not counted. For right-to-left text every word adds MeasureText's
        /// extra 1.
        /// </summary>
        private float MeasureWords(string s, SkiaSharp.SKPaint textPaint)
        {

                string[] words = Regex.Replace(s, StringTable.Get(1869639490), StringTable.Get(1869669865)).Trim().Split(' ');
                float result = 0;

                for (int i = 0; i < words.Length; i++)
                        result += MeasureText(words[i], textPaint);

                return result;
        }

        /// <summary>
        /// Only marks the layout as disposed the first time; repeated calls change nothing.
        /// </summary>
        protected void Dispose(bool disposing)
        {
                if (!disposed)
                {
                        disposed = true;
                }
        }

        /// <summary>
        /// Forwards to Dispose(bool) with disposing set to true.
        /// </summary>
        public void Dispose()
        {
                // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
                Dispose(true);
        }
}
/// <summary>
/// Preallocates every slot when constructed, so the Update methods always overwrite an existing
/// object rather than inserting a new one.
/// </summary>
internal sealed class ElementPool
{
        /// <summary>
        /// 100 entries; the entry at index i has OffsetX i, which UpdateNode uses to find it.
        /// </summary>
        internal ScaledEntry[] Nodes;
        /// <summary>
        /// 10 entries; the entry at index i has FirstNumber i, which UpdateTile uses to find it.
        /// </summary>
        internal NumericFieldDefinition[] Tiles;
        /// <summary>
        /// Byte data keyed by name; the constructor seeds seven StringTable keys with null values,
        /// so calling Add again with those keys throws an ArgumentException.
        /// </summary>
        internal Dictionary<string, byte[]> FontData = new Dictionary<string, byte[]>();
        /// <summary>
        /// Starts empty and maps names to CommandGroup values.
        /// </summary>
        internal Dictionary<string, CommandGroup> Fonts = new Dictionary<string, CommandGroup>();
        /// <summary>
        /// Starts empty and maps names to byte arrays.
        /// </summary>
        internal Dictionary<string, byte[]> Bitmaps = new Dictionary<string, byte[]>();



        /// <summary>
        /// Starts as an empty string, so it is never null before being set.
        /// </summary>
        internal string Title = String.Empty;
        internal string Subtitle = String.Empty;

        public ElementPool()
        {
                // Each seeded key starts with a null value, to be filled in later by key.
                FontData.Add(StringTable.Get(1869669730), null);
                FontData.Add(StringTable.Get(1869670402), null);
                FontData.Add(StringTable.Get(1869671418), null);
                FontData.Add(StringTable.Get(1869671410), null);
                FontData.Add(StringTable.Get(1869671402), null);
                FontData.Add(StringTable.Get(1869671394), null);
                FontData.Add(StringTable.Get(1869671386), null);


                // Both arrays are filled before use, so the Update methods find a slot at every
                // valid index.
                InitNodes();
                InitTiles();
        }

        internal void InitNodes()
        {
                // Calling InitNodes again replaces every entry with a fresh one, discarding
                // earlier updates.
                Nodes = new ScaledEntry[100];
                for (var i = 0; i < Nodes.Length; i++)
                {
                        var node = new ScaledEntry();
                        // Storing the index as OffsetX lets an incoming item name its slot.
                        node.SetOffsetX(i);
                        Nodes[i] = node;
                }
        }

        /// <summary>
        /// The item's OffsetX picks the slot and must be between 0 and 99, or the array access
        /// throws IndexOutOfRangeException. OffsetY, Code and Label are copied into the existing
        /// entry, and the item itself is not kept.
        /// </summary>
        internal void UpdateNode(ScaledEntry item)
        {

                Nodes[item.GetOffsetX()].SetOffsetY(item.GetOffsetY());
                Nodes[item.GetOffsetX()].SetCode(item.GetCode());
                Nodes[item.GetOffsetX()].SetLabel(item.GetLabel());
        }

        internal void InitTiles()
        {
                // Calling InitTiles again replaces all ten entries, dropping earlier updates.
                Tiles = new NumericFieldDefinition[10];
                for (int i = 0; i < Tiles.Length; i++)
                {
                        var tile = new NumericFieldDefinition();
                        // The index is stored as FirstNumber so UpdateTile can locate the slot.
                        tile.SetFirstNumber(i);
                        Tiles[i] = tile;
                }
        }

        /// <summary>
        /// The item's FirstNumber selects the slot and must be between 0 and 9. SecondNumber,
        /// Separator, FourthNumber and Label are copied into the slot's entry, which stays in
        /// place.
        /// </summary>
        internal void UpdateTile(NumericFieldDefinition item)
        {

                Tiles[item.GetFirstNumber()].SetSecondNumber(item.GetSecondNumber());
                Tiles[item.GetFirstNumber()].SetSeparator(item.GetSeparator());
                Tiles[item.GetFirstNumber()].SetFourthNumber(item.GetFourthNumber());
                Tiles[item.GetFirstNumber()].SetLabel(item.GetLabel());
        }
}
