using System.Collections.Generic;
using System.IO;
using System.Text;

/// <summary>
/// Chunk types, text encodings and zlib compression of chunk data.
/// </summary>
internal static class BlobCodec
{
    /// <summary>The image data chunk.</summary>
    public const string Default = "IDAT";

    /// <summary>The image end chunk.</summary>
    public const string EmptyBytes = "IEND";

    /// <summary>The image header chunk.</summary>
    public const string HeaderTag = "IHDR";

    /// <summary>The image data chunk type as bytes.</summary>
    public static readonly byte[] EncodedLabelThree = GetBytes(Default);

    /// <summary>The eight bytes every PNG file starts with.</summary>
    public static readonly byte[] Signature = new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 };

    public static byte[] GetBytes(string text)
    {
        return ByteConverter.Latin1.GetBytes(text);
    }

    public static string GetString(byte[] bytes)
    {
        return ByteConverter.Latin1.GetString(bytes);
    }

    public static string GetString(byte[] bytes, int offset, int count)
    {
        return ByteConverter.Latin1.GetString(bytes, offset, count);
    }

    public static byte[] EncodeUtf8(string text)
    {
        return Encoding.UTF8.GetBytes(text);
    }

    public static string DecodeUtf8(byte[] bytes)
    {
        return Encoding.UTF8.GetString(bytes);
    }

    public static string DecodeUtf8Range(byte[] bytes, int offset, int count)
    {
        return Encoding.UTF8.GetString(bytes, offset, count);
    }

    public static byte[] EncodeAscii(string text)
    {
        return Encoding.ASCII.GetBytes(text);
    }

    public static string DecodeAscii(byte[] bytes)
    {
        return Encoding.ASCII.GetString(bytes);
    }

    public static string DecodeAsciiRange(byte[] bytes, int offset, int count)
    {
        return Encoding.ASCII.GetString(bytes, offset, count);
    }

    public static byte[] Transform(byte[] bytes, bool compress)
    {
        return Transform(bytes, 0, bytes.Length, compress);
    }

    /// <summary>
    /// zlib-compresses (compress true) or inflates the given range.
    /// </summary>
    public static byte[] Transform(byte[] bytes, int offset, int count, bool compress)
    {
        MemoryStream input = new MemoryStream(bytes, offset, count);
        MemoryStream output = new MemoryStream();
        if (compress)
        {
            using (IArchiveWriter writer = ArchiveFactory.OpenWriter(output, true))
            {
                input.CopyTo(writer);
            }
        }
        else
        {
            using (IArchiveReader reader = ArchiveFactory.OpenReader(input))
            {
                reader.CopyTo(output);
            }
        }
        return output.ToArray();
    }

    public static void WriteBytes(MemoryStream stream, byte[] bytes)
    {
        stream.Write(bytes, 0, bytes.Length);
    }

    /// <summary>
    /// Index of the first zero byte, or -1.
    /// </summary>
    public static int IndexOfZero(byte[] bytes)
    {
        return System.Array.IndexOf(bytes, (byte)0);
    }

    public static void RemoveAll(List<Record> records, IRenderFilter filter)
    {
        records.RemoveAll(filter.Accepts);
    }

    /// <summary>
    /// Two chunks are equivalent when one would replace the other: same type and, for types that
    /// may repeat, the same key (text keyword or palette name).
    /// </summary>
    public static bool IsEquivalent(Record first, Record second)
    {
        if (first == second)
        {
            return true;
        }
        if (first == null || second == null || !first.Name.Equals(second.Name) || first.GetType() != second.GetType())
        {
            return false;
        }
        if (!second.IsContainer())
        {
            return true;
        }
        if (first is TextItem)
        {
            return ((TextItem)first).GetTitle().Equals(((TextItem)second).GetTitle());
        }
        if (first is CodeTable)
        {
            return ((CodeTable)first).GetCaption().Equals(((CodeTable)second).GetCaption());
        }
        return false;
    }
}
