/*
 * Checks ElGamal-style signatures. The constructor turns the modulus, generator and public key
 * bytes into BigIntegers, and Verify tests publicKey^r · r^s ≡ generator^message modulo the
 * modulus.
 */
using BigNumber = System.Numerics.BigInteger;

internal sealed class SignatureVerifier
{
    private BigNumber modulus;
    private BigNumber generator;
    private BigNumber publicKey;
    public SignatureVerifier(byte[] modulus, byte[] generator, byte[] publicKey)
    {
        Initialize(modulus, generator, publicKey);
    }
    private void Initialize(byte[] modulusBytes, byte[] generatorBytes, byte[] publicKeyBytes)
    {
        modulus = new BigNumber(modulusBytes);
        generator = new BigNumber(generatorBytes);
        publicKey = new BigNumber(publicKeyBytes);
    }
    /// <summary>
    /// Splits the signature into equal halves r and s, and ignores a trailing byte when the length
    /// is odd. Each byte array is read as a little-endian two's-complement number, as BigInteger's
    /// byte constructor does.
    /// </summary>
    public bool Verify(byte[] message, byte[] signature)
    {
        int half = signature.Length / 2;
        byte[] firstPart = new byte[half];
        System.Array.Copy(signature, 0, firstPart, 0, firstPart.Length);
        byte[] secondPart = new byte[half];
        System.Array.Copy(signature, half, secondPart, 0, secondPart.Length);
        BigNumber r = new BigNumber(firstPart);
        BigNumber s = new BigNumber(secondPart);
        BigNumber left = Mod(publicKey.ModPow(r, modulus) * r.ModPow(s, modulus), modulus);
        BigNumber right = generator.ModPow(new BigNumber(message), modulus);
        return left == right;
    }
    /// <summary>
    /// Moves a negative remainder into the range 0 to divisor − 1, because % keeps the sign of the
    /// dividend.
    /// </summary>
    private BigNumber Mod(BigNumber value, BigNumber divisor)
    {
        BigNumber result = value % divisor;
        if (result < (BigNumber)0)
        {
            result += divisor;
        }
        return result;
    }
}

internal static class BigNumberExtensions
{
    /// <summary>
    /// value^exponent mod modulus, called on the value.
    /// </summary>
    internal static BigNumber ModPow(this BigNumber value, BigNumber exponent, BigNumber modulus)
    {
        return BigNumber.ModPow(value, exponent, modulus);
    }
}
