/*
 * Defines the request object that a RequestHandler delegate receives, and a generated settings
 * class. PrintRequest parses the query string once at construction and keeps any headers added
 * later. It accumulates body bytes in one MemoryStream through WriteBytes, WriteText and
 * WriteLine, each of which builds on the one before. Settings exposes a single synchronized
 * instance, created when the class is first used.
 */
using System.Text;
using System.Web;
using System.Collections.Specialized;
using System.IO;

internal delegate int RequestHandler(PrintRequest request);

/// <summary>
/// Holds one incoming request: the URL path, the parsed query values, the headers added
/// afterwards, and a body that grows with each write.
/// </summary>
internal sealed class PrintRequest
{
    private string _path;
    private NameValueCollection _queryStringValues;
    private NameValueCollection _headers;
    private MemoryStream _content;

    internal PrintRequest(string path, string query)
    {
        _path = path;
        // Parsed once here. Later lookups through the indexer return null for a missing name and a
        // comma-joined value for a repeated one, so a=1&a=2 gives "1,2".
        _queryStringValues = HttpUtility.ParseQueryString(query);
        _headers = new NameValueCollection();
        _content = new MemoryStream();
    }

    public string GetPath()
    {
        return _path;
    }

    public string this[string name]
    {
        get { return _queryStringValues[name]; }
    }

    internal NameValueCollection GetHeaders()
    {
        return _headers;
    }

    /// <summary>
    /// Returns the live stream, positioned after the last write, so a reader must rewind it first.
    /// </summary>
    public MemoryStream GetBody()
    {
        return _content;
    }

    public void AddHeader(string name, string value)
    {
        // NameValueCollection.Add keeps duplicate names and appends the value rather than
        // replacing it.
        _headers.Add(name, value);
    }

    public void WriteBytes(byte[] buffer)
    {
        _content.Write(buffer, 0, buffer.Length);
    }

    public void WriteText(string text)
    {
        this.WriteBytes(Encoding.UTF8.GetBytes(text));
    }

    public void WriteLine(string text)
    {
        // The resolved suffix is appended before the text is UTF-8 encoded by WriteText.
        this.WriteText(text + EmbeddedStringResolver.ResolveString(-1157642185));
    }
}

namespace VirtualEPLPrinterWindows.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.10.0.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings GetInstance()
        {
            return defaultInstance;
        }
    }
}
