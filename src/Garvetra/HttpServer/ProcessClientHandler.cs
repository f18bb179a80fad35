/*
 * Request handler delegate and the request it receives: path, query string and body bytes.
 */
namespace Garvetra.HttpServer
{
    public delegate HttpResponse ProcessClientHandler(HttpRequest request);

    public struct HttpRequest
    {
        public string Path;
        public string QueryString;
        public byte[] Data;
    }
}
