/*
 * Builds archive readers and writers over a caller-supplied stream. The shorter overloads fill in
 * defaults and forward to the fuller ones, passing leaveOpen as false unless the caller gives it.
 */
using System.IO;

internal sealed class ArchiveFactory
{
    public static IArchiveReader OpenReader(Stream stream, bool leaveOpen)
    {
        return new ArchiveReader(stream, leaveOpen);
    }

    public static IArchiveReader OpenReader(Stream stream)
    {
        return OpenReader(stream, false);
    }

    public static IArchiveWriter OpenWriter(Stream stream, int level, ArchiveMode mode, bool leaveOpen)
    {
        return new ArchiveWriter(stream, level, mode, leaveOpen);
    }

    public static IArchiveWriter OpenWriter(Stream stream)
    {
        // This chains through the (Stream, bool) overload, which supplies level 6 and
        // ArchiveMode.Default.
        return OpenWriter(stream, false);
    }

    public static IArchiveWriter OpenWriter(Stream stream, bool leaveOpen)
    {
        return OpenWriter(stream, 6, ArchiveMode.Default, leaveOpen);
    }
}
