/// <summary>
/// Decides whether the renderer runs in evaluation mode. The material that verifies a licence key
/// is not in the code base, so no key can verify: every owner/key pair, empty or not, is
/// evaluation, and every label gets the evaluation watermark.
/// </summary>
internal static class LicenseValidator
{
    internal static bool IsEvaluation(string owner, string key)
    {
        return true;
    }
}
