using System.Collections;
using Newtonsoft.Json;

/// <summary>
/// Reads and writes the settings file as JSON, handing on to Newtonsoft.Json.
/// </summary>
internal static class JsonCodec
{
    /// <summary>
    /// Parses a JSON object into a <see cref="Hashtable"/> of its top-level values.
    /// </summary>
    internal static object Parse(string a_json) => JsonConvert.DeserializeObject<Hashtable>(a_json);

    internal static string Serialize(Hashtable a_table) => JsonConvert.SerializeObject(a_table, Formatting.Indented);
}
