using System.IO;

/// <summary>
/// Reads a graphic's bytes as they are, from a stream or a file; decoding is left to the caller.
/// </summary>
internal static class GraphicLoader
{
    /// <summary>
    /// Reads from the current position to the end. initialLength sizes the first buffer; 0 or less
    /// means the length is not known.
    /// </summary>
    internal static byte[] ReadStream(Stream stream, int initialLength)
    {
        using (MemoryStream buffer = new MemoryStream(initialLength > 0 ? initialLength : 32768))
        {
            stream.CopyTo(buffer);
            return buffer.ToArray();
        }
    }

    internal static byte[] ReadFile(string path)
    {
        return File.ReadAllBytes(path);
    }
}
