using System.IO;

/// <summary>
/// Reads a non-interlaced PNG: the header into ImgInfo, then the image rows one by one, unfiltered.
/// Chunks between the header and the image data are checked and passed over.
/// </summary>
internal sealed class PngReader
{
    internal readonly PngImageInfo ImgInfo;

    private readonly string fileName;

    private readonly IArchiveReader rows;

    private byte[] current;

    private byte[] previous;

    private int rowNumber = -1;

    public PngReader(Stream inputStream, string fileName)
    {
        this.fileName = fileName;
        byte[] signature = new byte[8];
        ByteConverter.ReadBytes(inputStream, signature, 0, 8);
        if (!ByteArrays.ArraysEqual(signature, BlobCodec.Signature))
        {
            throw new ReadException("Not a PNG file: " + fileName);
        }
        int length = ByteConverter.ReadInt32(inputStream);
        string type = ReadType(inputStream);
        if (length != 13 || type != BlobCodec.HeaderTag)
        {
            throw new ReadException("PNG header chunk missing: " + fileName);
        }
        ByteWriter raw = new ByteWriter(length, type, true);
        raw.Read(inputStream, true);
        RangeRecord header = new RangeRecord(null);
        header.Deserialize(raw);
        int colorType = header.GetIncrement();
        if (header.GetLimit() != 0 || header.GetPadding() != 0 || header.GetChecksum() != 0)
        {
            throw new ReadException("Unsupported PNG compression, filter or interlace method: " + fileName);
        }
        ImgInfo = new PngImageInfo(header.GetStart(), header.GetStop(), header.GetStep(), (colorType & 4) != 0, (colorType & 2) == 0 && colorType != 3, colorType == 3);
        long offset = 8 + 25;
        while (true)
        {
            length = ByteConverter.ReadInt32(inputStream);
            type = ReadType(inputStream);
            offset += 8;
            if (type == BlobCodec.Default)
            {
                break;
            }
            if (type == BlobCodec.EmptyBytes)
            {
                throw new ReadException("PNG without image data: " + fileName);
            }
            new ByteWriter(length, type, true).Read(inputStream, true);
            offset += length + 4;
        }
        // The image data may span several chunks; it is collected whole, then inflated row by row.
        ChunkDataStream idat = new ChunkDataStream(inputStream, length, offset);
        MemoryStream data = new MemoryStream();
        byte[] buffer = new byte[8192];
        int read;
        while ((read = idat.Read(buffer, 0, buffer.Length)) > 0)
        {
            data.Write(buffer, 0, read);
        }
        data.Position = 0;
        rows = ArchiveFactory.OpenReader(data);
        current = new byte[ImgInfo.ahj + 1];
        previous = new byte[ImgInfo.ahj + 1];
    }

    private static string ReadType(Stream stream)
    {
        byte[] type = new byte[4];
        ByteConverter.ReadBytes(stream, type, 0, 4);
        return BlobCodec.GetString(type);
    }

    /// <summary>
    /// The next row's bytes as the header describes them (samples packed for depths below 8).
    /// The array is reused by the next call.
    /// </summary>
    public byte[] ReadRow()
    {
        if (rowNumber + 1 >= ImgInfo.ahe)
        {
            throw new ReadException("No more rows in " + fileName);
        }
        rowNumber++;
        byte[] swap = previous;
        previous = current;
        current = swap;
        ByteConverter.ReadBytes(rows, current, 0, current.Length);
        int bpp = ImgInfo.ahi;
        for (int i = 1; i < current.Length; i++)
        {
            int left = i > bpp ? current[i - bpp] : 0;
            int up = rowNumber > 0 ? previous[i] : 0;
            int upLeft = i > bpp && rowNumber > 0 ? previous[i - bpp] : 0;
            switch ((FilterType)current[0])
            {
                case FilterType.FILTER_NONE:
                    break;
                case FilterType.FILTER_SUB:
                    current[i] = (byte)(current[i] + left);
                    break;
                case FilterType.FILTER_UP:
                    current[i] = (byte)(current[i] + up);
                    break;
                case FilterType.FILTER_AVERAGE:
                    current[i] = (byte)(current[i] + ((left + up) >> 1));
                    break;
                case FilterType.FILTER_PAETH:
                    current[i] = (byte)(current[i] + PngWriter.Paeth(left, up, upLeft));
                    break;
                default:
                    throw new ReadException("Bad filter type " + current[0].ToString() + " in row " + rowNumber.ToString());
            }
        }
        byte[] row = new byte[ImgInfo.ahj];
        System.Array.Copy(current, 1, row, 0, row.Length);
        return row;
    }

    public void Close()
    {
        rows.Dispose();
    }
}
