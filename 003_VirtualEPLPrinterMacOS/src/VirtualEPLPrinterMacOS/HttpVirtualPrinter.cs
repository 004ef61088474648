/*
 * Declares the delegate shape for HTTP request handlers: each receives an HttpReqResp and returns
 * an int.
 */
using VirtualEPLPrinterCore;
using HttpServerLite;
using Serilog;
using System.Net.Sockets;
using System.Web;

namespace VirtualEPLPrinterMacOS
{
    internal delegate int HttpRequestHandlerDelegate(HttpReqResp reqResp);
}
