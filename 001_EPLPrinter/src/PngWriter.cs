using System.IO;

/// <summary>
/// Writes a non-interlaced PNG: signature and header, the queued chunks (palette first), the rows
/// as filtered, zlib-compressed image data, then the end chunk.
/// </summary>
internal sealed class PngWriter
{
    internal readonly PngImageInfo ImgInfo;

    private readonly Stream os;

    private readonly string fileName;

    private readonly PngChunkQueue chunks;

    private readonly ObjectFactory metadata;

    private readonly PngFilterSelector filterSelector;

    private IArchiveWriter idat;

    private byte[] previous;

    private byte[] filtered;

    private int rowNumber = -1;

    public PngWriter(Stream output, PngImageInfo options, string fileName)
    {
        os = output;
        ImgInfo = options;
        this.fileName = fileName;
        chunks = new PngChunkQueue(options);
        metadata = new ObjectFactory(chunks);
        filterSelector = new PngFilterSelector(options, FilterType.FILTER_DEFAULT);
    }

    /// <summary>
    /// Queues chunks to write before the image data.
    /// </summary>
    public ObjectFactory GetMetadata()
    {
        return metadata;
    }

    private void Begin()
    {
        ByteConverter.WriteBytes(os, BlobCodec.Signature);
        RangeRecord header = new RangeRecord(ImgInfo);
        header.SetStart(ImgInfo.ahd);
        header.SetStop(ImgInfo.ahe);
        header.SetStep(ImgInfo.ahf);
        header.SetIncrement(ImgInfo.GetColorType());
        header.Write(os);
        chunks.AddWritten(header);
        // Only chunks that may follow the palette are queued through ObjectFactory, so the palette
        // goes first and the rest after it.
        chunks.WriteQueued(os, record => record.Name == Commands.COMMAND_DM_R);
        chunks.WriteQueued(os, record => true);
        idat = ArchiveFactory.OpenWriter(new BufferedStreamWriter(os, 0), 6, ArchiveMode.Default, false);
        previous = new byte[ImgInfo.ahj];
        filtered = new byte[ImgInfo.ahj + 1];
    }

    /// <summary>
    /// Writes the next row, given as the header describes it (samples packed for depths below 8).
    /// </summary>
    public void WriteRow(byte[] row)
    {
        if (rowNumber < 0)
        {
            Begin();
        }
        if (rowNumber + 1 >= ImgInfo.ahe || row.Length < ImgInfo.ahj)
        {
            throw new WriteException("Row " + (rowNumber + 1).ToString() + " does not fit the image " + fileName);
        }
        rowNumber++;
        if (filterSelector.ShouldSkipFilter(rowNumber))
        {
            for (int type = 0; type < 5; type++)
            {
                Filter(row, (FilterType)type);
                double sum = 0;
                for (int i = 1; i < filtered.Length; i++)
                {
                    sum += System.Math.Abs((sbyte)filtered[i]);
                }
                filterSelector.UpdateStatistics(rowNumber, (FilterType)type, sum, null, false);
            }
        }
        Filter(row, filterSelector.ChooseFilter(rowNumber, false));
        idat.Write(filtered, 0, filtered.Length);
        System.Array.Copy(row, previous, previous.Length);
    }

    private void Filter(byte[] row, FilterType type)
    {
        int bpp = ImgInfo.ahi;
        filtered[0] = (byte)type;
        for (int i = 0; i < ImgInfo.ahj; i++)
        {
            int left = i >= bpp ? row[i - bpp] : 0;
            int up = rowNumber > 0 ? previous[i] : 0;
            int upLeft = i >= bpp && rowNumber > 0 ? previous[i - bpp] : 0;
            int predicted;
            switch (type)
            {
                case FilterType.FILTER_SUB:
                    predicted = left;
                    break;
                case FilterType.FILTER_UP:
                    predicted = up;
                    break;
                case FilterType.FILTER_AVERAGE:
                    predicted = (left + up) >> 1;
                    break;
                case FilterType.FILTER_PAETH:
                    predicted = Paeth(left, up, upLeft);
                    break;
                default:
                    predicted = 0;
                    break;
            }
            filtered[i + 1] = (byte)(row[i] - predicted);
        }
    }

    /// <summary>
    /// The Paeth predictor of the PNG specification.
    /// </summary>
    internal static int Paeth(int left, int up, int upLeft)
    {
        int p = left + up - upLeft;
        int pa = System.Math.Abs(p - left);
        int pb = System.Math.Abs(p - up);
        int pc = System.Math.Abs(p - upLeft);
        if (pa <= pb && pa <= pc)
        {
            return left;
        }
        return pb <= pc ? up : upLeft;
    }

    /// <summary>
    /// Finishes the image data and writes the end chunk. Every row must have been written.
    /// </summary>
    public void End()
    {
        if (rowNumber != ImgInfo.ahe - 1)
        {
            throw new WriteException("Only " + (rowNumber + 1).ToString() + " rows written to " + fileName);
        }
        idat.Dispose();
        NullValue end = new NullValue(ImgInfo);
        end.Write(os);
        chunks.AddWritten(end);
    }
}
