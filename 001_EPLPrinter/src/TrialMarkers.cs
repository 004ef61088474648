/// <summary>
/// The banner drawn by the evaluation watermark tile (PatternFactory), as ASCII bytes.
/// </summary>
internal static class TrialMarkers
{
    internal static readonly byte[] TrialTagBytes = System.Text.Encoding.ASCII.GetBytes("TRIAL");
}
