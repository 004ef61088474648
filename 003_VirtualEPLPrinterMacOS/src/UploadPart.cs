/// <summary>
/// One entry of <see cref="ConfigCatalog"/>: a name and two texts, the last one usually Base64.
/// </summary>
internal sealed class UploadPart
{
    internal readonly string Name;
    internal readonly string Type;
    internal readonly string Content;

    internal UploadPart(string a_name, string a_type, string a_content)
    {
        Name = a_name;
        Type = a_type;
        Content = a_content;
    }
}
