using System;
using System.IO;

/// <summary>
/// A PNG that cannot be read or written as asked.
/// </summary>
internal class ChannelException : Exception
{
    public ChannelException(string message) : base(message)
    {
    }

    public ChannelException(string message, Exception inner) : base(message, inner)
    {
    }
}

/// <summary>
/// Reading a PNG failed: bad data, or an IOException of the stream beneath.
/// </summary>
internal class ReadException : ChannelException
{
    public ReadException(string message) : base(message)
    {
    }

    public ReadException(IOException inner) : base(inner.Message, inner)
    {
    }
}

/// <summary>
/// A chunk whose stored CRC does not match its data.
/// </summary>
internal sealed class CrcException : ReadException
{
    public CrcException(string message) : base(message)
    {
    }
}

/// <summary>
/// Writing a PNG failed, e.g. a chunk type that is not four bytes long.
/// </summary>
internal class WriteException : ChannelException
{
    public WriteException(string message) : base(message)
    {
    }
}

/// <summary>
/// The output file exists and overwriting was not allowed.
/// </summary>
internal sealed class FileAlreadyExistsException : WriteException
{
    public FileAlreadyExistsException(string message) : base(message)
    {
    }
}
