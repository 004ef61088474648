using System.Collections;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Serilog;

/// <summary>
/// The program's server: starts the <see cref="HttpServer"/> on the printer's TCP port and
/// registers the pages that Program and MainForm open (home, test page, logs). Raw label data
/// on the same port goes to the label printer (HttpServer).
/// </summary>
internal sealed class PrinterApi
{
    /// <summary>
    /// The running server; its GetPort() answers 0 when the port could not be opened.
    /// </summary>
    internal HttpServer Routes { get; } = new();

    internal PrinterApi(int a_port)
    {
        // The paths are those of the URLs that Program and MainForm open, after the port.
        Routes.RegisterHandler(PathOf(-1157641670), HomePage);
        Routes.RegisterHandler(PathOf(-1157642365), TestPage);
        Routes.RegisterHandler(PathOf(-1157642437), LogsPage);
        if (!Routes.Start(a_port))
            Log.Error("The server could not listen on port " + a_port);
    }

    /// <summary>
    /// The path as HttpServer reads it from a request: without the leading '/' and the query.
    /// </summary>
    private static string PathOf(int a_id)
    {
        string l_suffix = EmbeddedStringResolver.ResolveString(a_id);
        if (l_suffix.IndexOf('?') != -1)
            l_suffix = l_suffix.Substring(0, l_suffix.IndexOf('?'));
        return l_suffix.StartsWith("/") ? l_suffix.Substring(1) : l_suffix;
    }

    /// <summary>
    /// Home page: the printer's settings.
    /// </summary>
    private static int HomePage(PrintRequest a_request)
    {
        StringBuilder l_rows = new();
        foreach (DictionaryEntry l_entry in UserSettings.ToHashtable(UserSettings.Load()))
            l_rows.Append("<tr><td>").Append(Html(l_entry.Key)).Append("</td><td>").Append(Html(l_entry.Value)).Append("</td></tr>");
        WritePage(a_request, "<table>" + l_rows + "</table>");
        return 200;
    }

    /// <summary>
    /// Test page: prints a test label through the label printer, as if it had come in on the port.
    /// </summary>
    private static int TestPage(PrintRequest a_request)
    {
        byte[] l_label = Encoding.ASCII.GetBytes("N\r\nA50,50,0,4,1,1,N,\"" + Program.AppName + "\"\r\nP1\r\n");
        _ = Task.Run(() => LabelPrinter.PrintLabel(l_label));
        WritePage(a_request, "<p>Test label sent.</p>");
        return 200;
    }

    /// <summary>
    /// Logs page: the newest log file of the log folder.
    /// </summary>
    private static int LogsPage(PrintRequest a_request)
    {
        FileInfo l_newest = new DirectoryInfo(UserSettings.GetLocalLogFolder()).GetFiles().OrderByDescending(f => f.LastWriteTimeUtc).FirstOrDefault();
        string l_text = string.Empty;
        if (l_newest != null)
        {
            // The logger keeps today's file open for writing.
            using StreamReader l_reader = new(new FileStream(l_newest.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
            l_text = l_reader.ReadToEnd();
        }
        WritePage(a_request, "<h2>" + Html(l_newest?.Name) + "</h2><pre>" + Html(l_text) + "</pre>");
        return 200;
    }

    private static void WritePage(PrintRequest a_request, string a_body)
    {
        a_request.WriteLine("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>" + Html(Program.AppName) + "</title></head><body><h1>"
            + Html(Program.AppName) + "</h1>" + a_body + "</body></html>");
    }

    private static string Html(object a_value) => HttpUtility.HtmlEncode(a_value?.ToString() ?? string.Empty);
}
