/*
 * Gives each distinct RGB colour a sequential index from zero as it is first seen, and returns the
 * existing index for a repeat. BuildPalette later writes every recorded colour into a Palette at
 * its assigned index.
 */
using System;
using System.Collections.Generic;

internal sealed class ColorPalette
{
    private Dictionary<int, int> colorIndices = new Dictionary<int, int>();

    private int lastIndex = -1;

    public ColorPalette()
    {
    }

    public int GetIndex(int red, int green, int blue)
    {
        // Packs the channels into one key, e.g. (1,2,3) gives 65536 + 512 + 3 = 66051.
        int num = red << 16 | green << 8 | blue;
        if (this.colorIndices.ContainsKey(num))
        {
            return this.colorIndices[num];
        }
        this.lastIndex++;
        this.colorIndices[num] = this.lastIndex;
        return this.lastIndex;
    }

    public Palette BuildPalette(PngImageInfo options)
    {
        KeyValuePair<int, int> keyValuePair = default(KeyValuePair<int, int>);
        Palette palette = new Palette(options);
        palette.SetCount(this.colorIndices.Count);
        foreach (KeyValuePair<int, int> entry in this.colorIndices)
        {
            keyValuePair = entry;
            int key = keyValuePair.Key;
            // Unpacks the key back into red, green and blue, reversing the packing in GetIndex.
            palette.SetColor(keyValuePair.Value, key >> 16, (key & 65280) >> 8, key & 255);
        }
        return palette;
    }

    public int Count()
    {
        return this.colorIndices.Count;
    }
}
