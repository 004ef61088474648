/// <summary>
/// Physical pixel size chunk: pixels per unit in x and y (4 bytes each) and the unit (1 byte, 1 =
/// metre). Get/SetCoordsSize work in dots per inch.
/// </summary>
internal sealed class ConfigCmd : WrappedValue
{
    private const double MetresPerInch = 0.0254;

    private long pixelsPerUnitX;

    private long pixelsPerUnitY;

    private int unit;

    public ConfigCmd(PngImageInfo options) : base(Commands.COMMAND_MANAGER_GET_PRINTER_COORD_SYS_R, options)
    {
    }

    public override Record.RecordKind GetKind()
    {
        return Record.RecordKind.Binary;
    }

    public override ByteWriter Serialize()
    {
        ByteWriter writer = CreateChunk(9, true);
        ByteConverter.WriteInt32((int)pixelsPerUnitX, writer.data, 0);
        ByteConverter.WriteInt32((int)pixelsPerUnitY, writer.data, 4);
        writer.data[8] = (byte)unit;
        return writer;
    }

    public override void Deserialize(ByteWriter chunk)
    {
        if (chunk.length != 9)
        {
            throw new ReadException("Bad pHYs chunk length " + chunk.length.ToString());
        }
        pixelsPerUnitX = ByteConverter.ReadInt32(chunk.data, 0) & 0xFFFFFFFFL;
        pixelsPerUnitY = ByteConverter.ReadInt32(chunk.data, 4) & 0xFFFFFFFFL;
        unit = ByteConverter.ReadByte(chunk.data, 8);
    }

    public override void CopyFrom(Record source)
    {
        ConfigCmd other = (ConfigCmd)source;
        pixelsPerUnitX = other.pixelsPerUnitX;
        pixelsPerUnitY = other.pixelsPerUnitY;
        unit = other.unit;
    }

    /// <summary>
    /// Dots per inch in x and y; -1, -1 when the unit is not the metre.
    /// </summary>
    public double[] GetCoordsSize()
    {
        if (unit != 1)
        {
            return new double[] { -1.0, -1.0 };
        }
        return new double[] { pixelsPerUnitX * MetresPerInch, pixelsPerUnitY * MetresPerInch };
    }

    public void SetCoordsSize(double x, double y)
    {
        unit = 1;
        pixelsPerUnitX = (long)(x / MetresPerInch + 0.5);
        pixelsPerUnitY = (long)(y / MetresPerInch + 0.5);
    }
}
