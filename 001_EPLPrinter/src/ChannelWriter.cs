/// <summary>
/// Checks the channel arguments, then sets up a ByteWriter positioned at the given size that
/// buffers only in BUFFER mode.
/// </summary>
internal sealed class ChannelWriter
{
    protected ImageProcessingMode Mode;

    private ByteWriter writer;

    private bool enabled;

    protected int offset;

    private int length;

    public ChannelWriter(int id, string type, long size, ImageProcessingMode mode)
    {
        // The type must be exactly four characters and the id non-negative, or construction fails.
        if (type.Length != 4 || id < 0)
        {
            throw new ChannelException(StringTable.bad(1869649817) + mode.ToString());
        }
        this.Mode = mode;
        this.writer = new ByteWriter(id, type, mode == ImageProcessingMode.BUFFER);
        this.writer.SetOffset(size);
        this.enabled = !(mode == ImageProcessingMode.SKIP);
    }
}
