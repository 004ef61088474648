using System.Text;

/// <summary>
/// Appends what is left of a string from a given index, e.g. the packed values after a count
/// character, or the source text not yet consumed by a compaction step.
/// </summary>
internal static class BitWriter
{
    internal static void AppendFrom(StringBuilder builder, string value, int start)
    {
        builder.Append(value, start, value.Length - start);
    }
}
