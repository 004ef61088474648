internal sealed partial class IntArrayStore
{
    /// <summary>
    /// Static, so shared by all instances; null until assigned.
    /// </summary>
    private static int[] firstValues;
    /// <summary>
    /// Likewise static and null until assigned.
    /// </summary>
    private static int[] secondValues;
}
