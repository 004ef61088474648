/*
 * Base for read-only, forward-only streams layered over another stream. It reports CanRead true
 * and CanSeek, CanWrite and CanTimeout false, and Seek, SetLength, Write, Length and Position all
 * throw NotImplementedException. Subclasses must supply Read, Flush and GetStreamName.
 */
using System;
using System.IO;

#nullable disable
internal abstract class IArchiveReader : Stream
{
  protected readonly Stream InnerStream;
  /// <summary>
  /// Stored as given. Nothing here acts on it, so any disposal of InnerStream is left to
  /// subclasses.
  /// </summary>
  protected readonly bool OwnsInnerStream;

  public abstract string GetStreamName();

  public IArchiveReader(Stream innerStream, bool ownsInnerStream)
  {
    this.InnerStream = innerStream;
    this.OwnsInnerStream = ownsInnerStream;
  }

  public override bool CanRead => true;

  public override bool CanWrite => false;

  public override void SetLength(long value) => throw new NotImplementedException();

  public override bool CanSeek => false;

  public override long Seek(long offset, SeekOrigin origin) => throw new NotImplementedException();

  public override long Position
  {
    get => throw new NotImplementedException();
    set => throw new NotImplementedException();
  }

  public override long Length => throw new NotImplementedException();

  public override void Write(byte[] buffer, int offset, int count) => throw new NotImplementedException();

  public override bool CanTimeout => false;
}
