/*
 * HTTP server contract: a request callback, start on a port, stop, and an Update that callers
 * poll.
 */
namespace Garvetra.HttpServer
{
    public interface IHttpServer
    {
        ProcessClientHandler ProcessClient { set; }

        void Start(int port);
        void Stop();

        void Update();
    }
}
