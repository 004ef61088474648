using System.IO;

/// <summary>
/// Post-processing of rendered PNG pages.
/// </summary>
internal static class StreamTransformer
{
    /// <summary>
    /// Re-encodes an opaque 8-bit RGB or RGBA PNG as an indexed PNG whose bit depth is the smallest
    /// that holds its colours. An image with transparency, in another format, or with more than 256
    /// colours throws, and the caller keeps the original. input is read from its start.
    /// </summary>
    internal static void Transform(MemoryStream input, MemoryStream output)
    {
        input.Position = 0;
        PngReader reader = new PngReader(input, string.Empty);
        PngImageInfo source = reader.ImgInfo;
        if (source.ahf != 8 || source.ahn || source.aho)
        {
            throw new ChannelException("Only 8-bit RGB and RGBA pages are re-encoded");
        }
        ColorPalette colors = new ColorPalette();
        int[][] indexes = new int[source.ahe][];
        for (int y = 0; y < source.ahe; y++)
        {
            byte[] row = reader.ReadRow();
            int[] line = new int[source.ahd];
            for (int x = 0, i = 0; x < source.ahd; x++, i += source.ahg)
            {
                // The palette has no alpha, so a page with any transparent pixel stays as it is.
                if (source.ahm && row[i + 3] != 255)
                {
                    throw new ChannelException("Transparent pixels need the alpha channel");
                }
                line[x] = colors.GetIndex(row[i], row[i + 1], row[i + 2]);
            }
            // Stops collecting as soon as the colours no longer fit a palette.
            if (colors.Count() > 256)
            {
                throw new ChannelException("Too many colours for a palette");
            }
            indexes[y] = line;
        }
        reader.Close();
        int bitDepth = colors.BuildPalette(source).GetBitDepth();
        PngImageInfo target = new PngImageInfo(source.ahd, source.ahe, bitDepth, false, false, true);
        PngWriter writer = new PngWriter(output, target, string.Empty);
        writer.GetMetadata().Append(colors.BuildPalette(target));
        byte[] packed = new byte[target.ahj];
        for (int y = 0; y < target.ahe; y++)
        {
            System.Array.Clear(packed, 0, packed.Length);
            for (int x = 0; x < target.ahd; x++)
            {
                int bit = x * bitDepth;
                packed[bit / 8] |= (byte)(indexes[y][x] << (8 - bitDepth - bit % 8));
            }
            writer.WriteRow(packed);
        }
        writer.End();
    }
}
