/// <summary>
/// One image row: its samples as ints (Rgb) or bytes (Devicen), and the image row it stands for.
/// </summary>
internal sealed class Cell
{
    /// <summary>
    /// How the samples of a row are stored.
    /// </summary>
    public enum CellType
    {
        Rgb,
        Devicen,
    }

    internal readonly PngImageInfo header;

    internal readonly CellType cellType;

    internal readonly bool unpacked;

    internal readonly int[] intSamples;

    internal readonly byte[] byteSamples;

    private int row = -1;

    public Cell(PngImageInfo header, CellType cellType, bool unpacked, int[] intSamples, byte[] byteSamples)
    {
        this.header = header;
        this.cellType = cellType;
        this.unpacked = unpacked;
        this.intSamples = intSamples;
        this.byteSamples = byteSamples;
    }

    /// <summary>
    /// Sets the image row this row stands for.
    /// </summary>
    public void SetRow(int value)
    {
        row = value;
    }
}
