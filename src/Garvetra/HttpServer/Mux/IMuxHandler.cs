/*
 * Internal per-route handler that turns one HttpRequest into an HttpResponse.
 */
namespace Garvetra.HttpServer.Mux
{
    internal interface IMuxHandler
    {
        HttpResponse Handle(HttpRequest request);
    }
}
