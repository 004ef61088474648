using System.Security.Cryptography;

/// <summary>
/// The CRC-32 of zlib and PNG (reflected polynomial 0xEDB88320, register preset to all ones and
/// inverted at the end). Update adds bytes, GetValue reads the CRC of all bytes so far and
/// Initialize starts again. ComputeHash gives the 4 bytes big-endian, the order a PNG chunk stores
/// them in.
/// </summary>
internal sealed class Crc32 : HashAlgorithm
{
    private static readonly uint[] table = CreateTable();

    private uint register = 0xFFFFFFFF;

    public Crc32()
    {
        HashSizeValue = 32;
    }

    private static uint[] CreateTable()
    {
        uint[] result = new uint[256];
        for (uint n = 0; n < 256; n++)
        {
            uint c = n;
            for (int k = 0; k < 8; k++)
            {
                c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
            }
            result[n] = c;
        }
        return result;
    }

    public void Update(byte[] buffer, int offset, int count)
    {
        for (int i = offset; i < offset + count; i++)
        {
            register = table[(register ^ buffer[i]) & 0xFF] ^ (register >> 8);
        }
    }

    public uint GetValue()
    {
        return ~register;
    }

    public override void Initialize()
    {
        register = 0xFFFFFFFF;
    }

    protected override void HashCore(byte[] array, int ibStart, int cbSize)
    {
        Update(array, ibStart, cbSize);
    }

    protected override byte[] HashFinal()
    {
        uint value = GetValue();
        return new byte[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
    }
}
