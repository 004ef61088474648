/*
 * Represents a span of text with bold, italic, underline and strikethrough flags, or a bare
 * line-break marker. SplitLines normalizes line endings and cuts the text into runs. Each run
 * keeps this run's style flags, and a line-break run is placed at every newline.
 */
using System;
using System.Collections.Generic;
using System.Text;

internal sealed class TextRun
{
    public TextRun(string text, bool bold, bool italic, bool underline, bool strikethrough)
    {
        this.SetText(text);
        this.SetBold(bold);
        this.SetItalic(italic);
        this.SetStrikethrough(strikethrough);
        this.SetUnderline(underline);
    }

    /// <summary>
    /// A line-break run leaves text null and every style flag false.
    /// </summary>
    public TextRun(bool lineBreak)
    {
        this.SetLineBreak(lineBreak);
    }

    public bool IsBold()
    {
        return this.bold;
    }

    public void SetBold(bool a)
    {
        this.bold = a;
    }

    public bool IsItalic()
    {
        return this.italic;
    }

    public void SetItalic(bool a)
    {
        this.italic = a;
    }

    public bool IsUnderline()
    {
        return this.underline;
    }

    public void SetUnderline(bool a)
    {
        this.underline = a;
    }

    public bool IsStrikethrough()
    {
        return this.strikethrough;
    }

    public void SetStrikethrough(bool a)
    {
        this.strikethrough = a;
    }

    public bool IsLineBreak()
    {
        return this.lineBreak;
    }

    public void SetLineBreak(bool a)
    {
        this.lineBreak = a;
    }

    public string GetText()
    {
        return this.text;
    }

    public void SetText(string a)
    {
        this.text = a;
    }

    public TextRun[] SplitLines()
    {
        List<TextRun> list = new List<TextRun>();
        StringBuilder stringBuilder = new StringBuilder();
        // Both replacements use the same target string, so the two source sequences end up alike
        // before the loop splits on '\n'.
        string text = this.GetText().Replace(StringTable.bad(1869639465), StringTable.bad(1869676197)).Replace(StringTable.bad(1869639458), StringTable.bad(1869676197));
        for (int i = 0; i < text.Length; i++)
        {
            // Each newline first flushes any pending text and then adds a break run. Consecutive
            // newlines give consecutive break runs with no empty text runs between them.
            if (text[i] == '\n')
            {
                if (stringBuilder.Length > 0)
                {
                    list.Add(new TextRun(stringBuilder.ToString(), this.IsBold(), this.IsItalic(), this.IsUnderline(), this.IsStrikethrough()));
                    stringBuilder.Clear();
                }
                list.Add(new TextRun(true));
            }
            else
            {
                stringBuilder.Append(text[i]);
            }
        }
        // Flushes the text after the last newline. Normalized text "a\n\nb" gives the runs a,
        // break, break, b, and empty text gives an empty array.
        if (stringBuilder.Length > 0)
        {
            list.Add(new TextRun(stringBuilder.ToString(), this.IsBold(), this.IsItalic(), this.IsUnderline(), this.IsStrikethrough()));
        }
        return list.ToArray();
    }

    private bool bold;

    private bool italic;

    private bool underline;

    private bool strikethrough;

    private bool lineBreak;

    private string text;
}
