using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Serilog;

/// <summary>
/// Represents a simple HTTP server that listens for incoming connections and
/// handles client requests on their own threads.
/// </summary>
/// <remarks>The <see cref="HttpServer"/>class allows dynamic registration of request handlers via the <see
/// cref="RegisterHandler(string, RequestHandler)"/>  method, enabling applications to respond to specific URL paths with custom logic.
/// Data that is not an HTTP request is passed on to the label printer.</remarks>
internal sealed class HttpServer
{
    /// <summary>
    /// Also serves as the running flag: only v_Listener sets it back to null, when its accept loop
    /// ends, and Stop waits for that.
    /// </summary>
    private TcpListener m_listener;
    private bool m_closed;
    private Dictionary<string, RequestHandler> m_WebPageHandler = [];

    /// <summary>
    /// Map HTTP status codes to status description.
    /// </summary>
    private readonly Dictionary<int, string> m_StatusDescription = new()
    {
        [200] = EmbeddedStringResolver.ResolveString(-1157642184),
        [301] = EmbeddedStringResolver.ResolveString(-1157642207),
        [400] = EmbeddedStringResolver.ResolveString(-1157642151),
        [403] = EmbeddedStringResolver.ResolveString(-1157642165),
        [404] = EmbeddedStringResolver.ResolveString(-1157642117),
    };

    /// <summary>
    /// Return the listening port number.
    /// Returns the port number to which the underlying socket is bound, or 0 if the port number is not available.
    /// </summary>
    public int GetPort()
    {
        // With no listener the access throws, so the method returns 0 rather than failing.
        try { return ((IPEndPoint)m_listener.Server.LocalEndPoint).Port; }
        catch { return 0; }
    }

    /// <summary>
    /// Start the HTTP listener, if it isn't already running.
    /// </summary>
    /// <param name="newPort"></param>
    /// <returns>True if the port is available and the listener successfully starts running, else false</returns>
    public bool Start(int newPort)
    {
        // Stops and waits for any earlier accept loop, so only one thread ever accepts on
        // m_listener.
        if (m_listener is not null)
            Stop();

        try
        {
            m_listener = new TcpListener(IPAddress.Any, newPort);
            m_listener.Start();
        }
        catch (Exception)
        {
            m_listener = null;  // Restore the original state
            return false;
        }

        // Cleared before the accept thread starts; otherwise a flag left set by an earlier Stop
        // would end the new loop at once.
        m_closed = false;
        new Thread(v_Listener).Start();
        return true;
    }

    /// <summary>
    /// Stop the HTTP listener
    /// </summary>
    public void Stop()
    {
        if (m_listener is null)
            return;
        // Set before the listener stops, so the exception this causes in AcceptTcpClient counts as
        // shutdown and is not logged.
        m_closed = true;
        if (m_listener is not null)
            m_listener.Stop();

        // Polls every 100 ms until the accept thread clears m_listener; that thread is the only
        // one that does, so this must not be called from it.
        while (m_listener is not null)
        {
            Thread.Sleep(100);
        }
    }

    /// <summary>
    /// Add a user provided request handler for a given path
    /// </summary>
    /// <param name="a_path"></param>
    /// <param name="a_callback"></param>
    public void RegisterHandler(string a_path, RequestHandler a_callback)
    {
        // A later registration for the same path replaces the earlier one. Keys are matched
        // against the request path without its leading '/' and without any query.
        m_WebPageHandler[a_path] = a_callback;
    }

    /// <summary>
    /// Infinite loop to poll for incoming connections.
    /// If a connection is received, spawn a new thread to process the request,
    /// and resume listening for new connections on this thread.
    /// </summary>
    private void v_Listener()
    {
        while (!m_closed)
        {
            Thread l_t = new(v_Process);
            l_t.SetApartmentState(ApartmentState.STA);
            try
            {
                // Blocks until a client connects, and throws once Stop closes the listener.
                l_t.Start(m_listener.AcceptTcpClient());
            }
            catch (Exception ex)
            {
                // Errors other than the expected one at shutdown are logged, and the loop keeps
                // accepting.
                if (!m_closed)
                {
                    string l_message = $"{EmbeddedStringResolver.ResolveString(-1157642133)}{ex.Message}";
#pragma warning disable CA2254 // Template should be a static expression
                    Log.Error(l_message);
#pragma warning restore CA2254 // Template should be a static expression
                }
            }
        }
        m_listener = null; // Signals the process is stopped.
    }

    /// <summary>
    /// Process the incoming request.
    /// Close the connection if there is no data to read.
    /// </summary>
    /// <param name="a_obj"></param>
    private void v_Process(object a_obj)
    {
        // Invariant culture keeps the int.Parse of Content-Length and the status code text
        // independent of the machine's locale.
        Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

        TcpClient l_client = (TcpClient)a_obj;
        try
        {
            Stream l_inputStream = l_client.GetStream();
            byte[] l_requestBuffer = new byte[5]; // 5 bytes are enough to identify an HTTP request

            /*
             * Read the first bytes of the stream to decide how to handle the request.
             * If the request is HTTP, the header and content are read and passed to the registered handler.
             * Otherwise all of the data is passed to the label printer.
             */
            int l_totalRead = 0, l_numRead = 0;
            // Read may return fewer bytes than asked for; this loops until 5 bytes are read or the
            // stream ends, so a 3 byte message leaves l_totalRead at 3.
            do
            {
                l_numRead = l_inputStream.Read(l_requestBuffer, l_totalRead, 5 - l_totalRead);
                l_totalRead = l_totalRead + l_numRead;
            } while (l_numRead != 0 && l_totalRead < 5);

            if (l_totalRead == 0)  // No data to read, probably just testing a connection
            {
                l_inputStream.Close();
                l_client.Close();
                return;
            }

            string l_rst = Encoding.ASCII.GetString(l_requestBuffer, 0, l_totalRead);

            if (l_rst.StartsWith(EmbeddedStringResolver.ResolveString(-1157642061)) || l_rst.StartsWith(EmbeddedStringResolver.ResolveString(-1157642074)))
            {
                int l_size = 0;             // Read content length to allow early exit
                int l_bodyRead = 0;
                byte[] l_pathBytes = new byte[8192];
                // The header is read one byte at a time so that no body bytes are taken past the
                // blank line; the body is then read by Content-Length.
                int l_incr = l_totalRead;             // Read the header up to the blank line into the path buffer
                Array.Copy(l_requestBuffer, l_pathBytes, l_totalRead);  // Copy the start of the request into the path buffer
                while (l_inputStream.Read(l_pathBytes, l_incr, 1) != 0)
                {
                    l_incr += 1;
                    // The header ends when the last four bytes read are CR LF CR LF.
                    if (l_incr >= 4 && l_pathBytes[l_incr - 4] == '\r' && l_pathBytes[l_incr - 3] == '\n' && l_pathBytes[l_incr - 2] == '\r' && l_pathBytes[l_incr - 1] == '\n')
                    {    // Reached the blank line at the end of header
                        break;
                    }
                    // At 8192 bytes the header is cut off, and whatever remains in the stream is
                    // then read as body.
                    if (l_incr >= l_pathBytes.Length)
                    {
                        break;  // header to big!
                    }
                }

                foreach (string l_l in Encoding.ASCII.GetString(l_pathBytes, 0, l_incr).Split([EmbeddedStringResolver.ResolveString(-1157642185)], StringSplitOptions.None))
                {   // Read the content length from the headers
                    if (l_l.StartsWith(EmbeddedStringResolver.ResolveString(-1157642070)))
                    {
                        // Skips the 15 characters of the header name. A value that is not a number
                        // throws into the outer catch, and no response is written.
                        l_size = int.Parse(l_l.Substring(15).Trim());
                    }
                }

                // Read the content that comes after the header
                MemoryStream l_buffer = new();
                byte[] l_chunk = new byte[8192];
                // Reads at most l_size bytes; if the client stops sending early, l_bodyRead stays
                // below l_size.
                while (l_bodyRead < l_size)
                {
                    int l_read = l_inputStream.Read(l_chunk, 0, Math.Min(l_chunk.Length, l_size - l_bodyRead));
                    if (l_read == 0)
                    {
                        break; // no more data in the stream
                    }

                    l_buffer.Write(l_chunk, 0, l_read);
                    l_bodyRead = l_bodyRead + l_read;
                }

                // Header and body are joined into one stream so a single StreamReader can parse
                // the request line, the headers and the body.
                MemoryStream l_ms = new();
                l_ms.Write(l_pathBytes, 0, l_incr);
                if (l_size > 0)
                {
                    l_ms.Write(l_buffer.GetBuffer(), 0, l_bodyRead);
                }

                l_ms.Position = 0;
                StreamReader l_reader = new(l_ms);
                string? l_userInput = l_reader.ReadLine();
                // Takes the second space-separated token and drops its first character: "GET
                // /status?x=1 HTTP/1.1" gives "status?x=1".
                l_userInput = l_userInput.Split(' ')[1][1..];   // Get the path from the HTTP request, after the first char

                // For "status?x=1" the path is "status" and the query is "x=1"; with no '?' the
                // query is empty.
                string l_path = l_userInput.IndexOf('?') == -1 ? l_userInput : l_userInput[..l_userInput.IndexOf('?')]; // Read the URL path component (before any query string)
                string l_query = l_userInput.IndexOf('?') == -1 ? string.Empty : l_userInput.Substring(l_userInput.IndexOf('?') + 1); // Get the URL Query stuff after the question mark. + 1 char for the ?

                // Content-Length is parsed again, this time from the joined stream.
                l_size = 0;
                while ((l_userInput = l_reader.ReadLine()) != null)
                {
                    if (l_userInput.StartsWith(EmbeddedStringResolver.ResolveString(-1157642070)))
                    {
                        l_size = int.Parse(l_userInput.Substring(15).Trim());
                    }
                    else if (l_userInput == string.Empty)
                    {
                        if (l_size == 0)
                        {
                            break;
                        }

                        // The char count is capped by the bytes actually received. The body is
                        // added to the query, with a separator only when a query already exists.
                        char[] l_rbuffer = new char[Math.Min(l_size, l_bodyRead)];
                        _ = l_reader.Read(l_rbuffer, 0, l_rbuffer.Length);
                        l_query += (l_query == string.Empty ? string.Empty : EmbeddedStringResolver.ResolveString(-1157642048)) + new string(l_rbuffer); //The l_rbuffer buffer contains the content data
                        break;
                    }
                }

                PrintRequest l_request = new(l_path, l_query);           // Request class
                l_request.AddHeader(EmbeddedStringResolver.ResolveString(-1157642040), EmbeddedStringResolver.ResolveString(-1157642012));

                /*
                 * Process the request
                 */
                int l_status = m_WebPageHandler.ContainsKey(l_path) ? m_WebPageHandler[l_path](l_request) : 404;

                // Handlers must return a code present in m_StatusDescription; any other code
                // throws here, and nothing is sent.
                v_Write(EmbeddedStringResolver.ResolveString(-1157642005) + l_status + EmbeddedStringResolver.ResolveString(-1157641957) + m_StatusDescription[l_status] + EmbeddedStringResolver.ResolveString(-1157642185), l_inputStream);
                v_Write(Program.AppName + EmbeddedStringResolver.ResolveString(-1157641981), l_inputStream);

                // Added after the handler has run, so the length matches the body it wrote.
                l_request.AddHeader(EmbeddedStringResolver.ResolveString(-1157641947), l_request.GetBody().Length.ToString());
                for (int l = 0; l < l_request.GetHeaders().Count; l++)
                {
                    v_Write(l_request.GetHeaders().GetKey(l) + EmbeddedStringResolver.ResolveString(-1157641902) + l_request.GetHeaders().Get(l) + EmbeddedStringResolver.ResolveString(-1157642185), l_inputStream);
                }

                v_Write(EmbeddedStringResolver.ResolveString(-1157642185), l_inputStream);
                try
                {
                    l_inputStream.Write(l_request.GetBody().GetBuffer(), 0, (int)l_request.GetBody().Length);
                }
                catch { }
            }
            else   // Not an HTTP request - pass the data on to the label printer
            {
                MemoryStream l_ms = new();
                l_ms.Write(l_requestBuffer, 0, l_totalRead);  // Keep the bytes already read
                // Reads until the client closes the connection; the print data has no length
                // prefix, so end of stream is its only terminator.
                l_inputStream.CopyTo(l_ms);
                byte[] l_copy = l_ms.ToArray();
                // Printing runs on the thread pool, so the connection closes without waiting for
                // the label to print.
                _ = Task.Run(() => LabelPrinter.PrintLabel(l_copy));
            }

            l_inputStream.Flush();
            l_inputStream.Close();
            l_client.Close();
        }
        catch
        {
            // Ignore errors
        }
    }

    /// <summary>
    /// Serialize strings to the output stream.
    /// </summary>
    /// <param name="a_text"></param>
    /// <param name="a_inputStream"></param>
    private void v_Write(string a_text, Stream a_inputStream)
    {
        byte[] l_buffer = Encoding.UTF8.GetBytes(a_text);
        try
        {
            a_inputStream.Write(l_buffer, 0, l_buffer.Length);
        }
        catch (Exception) { }       // Ignore transmission errors - typically disconnects
    }
}
