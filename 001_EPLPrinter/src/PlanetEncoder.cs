/// <summary>
/// PLANET (USPS): POSTNET's frame, check digit and bar pitch with the digit patterns inverted,
/// three tall bars and two short ones per digit.
/// </summary>
internal sealed class PlanetEncoder : PostnetEncoder
{
    public PlanetEncoder()
    {
        digitBars = new string[] { "00111", "11100", "11010", "11001", "10110", "10101", "10011", "01110", "01101", "01011" };
    }
}
