using System;
using System.IO;
using System.Text;

/// <summary>
/// Big-endian integer reads and writes on PNG streams and chunk data.
/// </summary>
internal static class ByteConverter
{
    /// <summary>PNG text chunks hold ISO 8859-1 text.</summary>
    public static readonly Encoding Latin1 = Encoding.GetEncoding(28591);

    public static int ReadByte(byte[] buffer, int offset)
    {
        return buffer[offset] & 0xFF;
    }

    /// <summary>
    /// The next byte, or -1 at the end of the stream.
    /// </summary>
    public static int ReadByte(Stream stream)
    {
        return stream.ReadByte();
    }

    public static int ReadInt16(byte[] buffer, int offset)
    {
        return ((buffer[offset] & 0xFF) << 8) | (buffer[offset + 1] & 0xFF);
    }

    public static int ReadInt32(byte[] buffer, int offset)
    {
        return ((buffer[offset] & 0xFF) << 24) | ((buffer[offset + 1] & 0xFF) << 16) | ((buffer[offset + 2] & 0xFF) << 8) | (buffer[offset + 3] & 0xFF);
    }

    /// <summary>
    /// Throws ReadException when the stream ends before four bytes.
    /// </summary>
    public static int ReadInt32(Stream stream)
    {
        byte[] buffer = new byte[4];
        ReadBytes(stream, buffer, 0, 4);
        return ReadInt32(buffer, 0);
    }

    public static void WriteByte(MemoryStream stream, byte value)
    {
        stream.WriteByte(value);
    }

    public static void WriteInt16(MemoryStream stream, int value)
    {
        stream.WriteByte((byte)(value >> 8));
        stream.WriteByte((byte)value);
    }

    public static void WriteInt16(int value, byte[] buffer, int offset)
    {
        buffer[offset] = (byte)(value >> 8);
        buffer[offset + 1] = (byte)value;
    }

    public static void WriteInt32(int value, byte[] buffer, int offset)
    {
        buffer[offset] = (byte)(value >> 24);
        buffer[offset + 1] = (byte)(value >> 16);
        buffer[offset + 2] = (byte)(value >> 8);
        buffer[offset + 3] = (byte)value;
    }

    public static void WriteInt32(Stream stream, int value)
    {
        byte[] buffer = new byte[4];
        WriteInt32(value, buffer, 0);
        stream.Write(buffer, 0, 4);
    }

    /// <summary>
    /// Reads exactly count bytes; a stream that ends first throws ReadException.
    /// </summary>
    public static void ReadBytes(Stream stream, byte[] buffer, int offset, int count)
    {
        try
        {
            while (count > 0)
            {
                int read = stream.Read(buffer, offset, count);
                if (read <= 0)
                {
                    throw new ReadException("Unexpected end of PNG stream, " + count.ToString() + " bytes missing");
                }
                offset += read;
                count -= read;
            }
        }
        catch (IOException ex)
        {
            throw new ReadException(ex);
        }
    }

    public static void WriteBytes(Stream stream, byte[] buffer)
    {
        stream.Write(buffer, 0, buffer.Length);
    }

    public static void WriteBytes(Stream stream, byte[] buffer, int offset, int count)
    {
        stream.Write(buffer, offset, count);
    }

    /// <summary>
    /// Fixed point with five decimals, as chromaticities are stored.
    /// </summary>
    public static int DoubleToInt100000(double value)
    {
        return (int)(value * 100000.0 + 0.5);
    }

    public static double IntToDouble100000(int value)
    {
        return value / 100000.0;
    }

    /// <summary>
    /// Reports an error that is not thrown (a failure while closing).
    /// </summary>
    public static void Log(string message, Exception ex)
    {
        System.Diagnostics.Debug.WriteLine(message + ": " + ex.Message);
    }
}
