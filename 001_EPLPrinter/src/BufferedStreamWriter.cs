/*
 * Hands each full block from the base buffer to the stream through a ByteWriter; Close only
 * flushes.
 */
using System.IO;

internal sealed class BufferedStreamWriter : BufferedStreamBase
{
	// Fields
	private readonly Stream stream;

	/// <summary>
	/// A block size of 8 or less falls back to 32768.
	/// </summary>
	public BufferedStreamWriter(Stream a, int b) : base((b > 8) ? b : 32768)
	{
		this.stream = a;
	}

	protected override void ProcessBlock(byte[] a, int b)
	{
		ByteWriter writer = new ByteWriter(b, BlobCodec.Default, false);
		writer.data = a;
		writer.Write(this.stream);
	}

	public override void Close()
	{
		this.Flush();
	}
}
