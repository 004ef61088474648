using System;
using System.Collections.Generic;

/// <summary>
/// Localized Messages according to the app language
/// </summary>
sealed class ConfigCatalog
{
    internal List<UploadPart> Entries = new();

    /// <summary>
    /// Keep All messages here
    /// </summary>
    public ConfigCatalog()
    {
        Entries.Add(new UploadPart("title", "Title_es", "Title_en"));
        Entries.Add(new UploadPart("url", "https://www.vendor-site.example/", Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(EncodedPayload))));
    }

    internal static string EncodedPayload = "https://www.vendor-site.example/";
    internal static string PrimaryKeyName = "&apos;";
    internal static string SecondaryKeyName = "Hello {0} 👋<br>Thanks for using our software. Your license has expired. To continue using our software, please renew your license by clicking on this link: {1}<br>The link has no expiration date, you can store it for 💾 future use.<br>Best regards<br>{2}";
    internal static string TertiaryKeyName = EmbeddedStringResolver.ResolveString(-1157634640);
    internal static string QuaternaryKeyName = EmbeddedStringResolver.ResolveString(-1157629686);
}
