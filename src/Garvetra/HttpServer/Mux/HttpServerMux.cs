/*
 * Routes HTTP requests to handlers by path prefix. SimpleMux scans its handlers in the order they
 * were added and uses the first whose key matches. It removes that key from the request path and
 * passes the rest on, so a DirectoryServe or a nested SimpleMux sees only the part below its
 * prefix. Plain delegates are wrapped in HandlerDelegate so both kinds share one list.
 */
using System;
using System.Collections.Generic;
using Garvetra.HttpServer.Mux;
using UnityEngine;

/// <summary>
/// HTTP Mux handling splitting requests based on path via multiplexer.
/// </summary>
namespace Garvetra.HttpServer.Mux
{
    class HandlerDelegate : IMuxHandler
    {
        ProcessClientHandler handler;

        public HandlerDelegate(ProcessClientHandler handler)
        {
            this.handler = handler;
        }
        #region IMuxHandler implementation

        public HttpResponse Handle(HttpRequest request)
        {
            return handler(request);
        }
        #endregion
    }

    /// <summary>
    /// Simple HTTP multiplexer for intuitiveness.
    /// </summary>
    class SimpleMux : IMuxHandler
    {
        /// <summary>
        /// A list rather than a dictionary because order decides the match: a key added earlier
        /// wins over a longer one added later, and an empty key matches every path.
        /// </summary>
        private List<KeyValuePair<string, IMuxHandler>> handlers = new List<KeyValuePair<string, IMuxHandler>>();

        public void AddHandler(string path, IMuxHandler handler)
        {
            lock (this.handlers)
            {
                this.handlers.Add(new KeyValuePair<string, IMuxHandler>(path, handler));
            }
        }

        public void AddHandler(string path, ProcessClientHandler handler)
        {
            lock (this.handlers)
            {
                this.handlers.Add(new KeyValuePair<string, IMuxHandler>(path, new HandlerDelegate(handler)));
            }
        }

        #region IMuxHandler implementation
        public HttpResponse Handle(HttpRequest request)
        {
            // Find the handler
            IMuxHandler handler = null;
            lock (handlers)
            {
                for (int i = 0; i < handlers.Count; i++)
                {
                    // A key ending in '$' matches only the identical path: "/status$" accepts
                    // "/status" and passes an empty path on, but does not accept "/status/x".
                    string key = handlers[i].Key;
                    // Is this handler an exact path match?
                    if (key.Length > 0 && key[key.Length - 1] == '$')
                    {
                        key = key.Substring(0, key.Length - 1);
                        if (key == request.Path)
                        {
                            // Exact match
                            handler = handlers[i].Value;
                            // Strip the path
                            request.Path = request.Path.Substring(key.Length);
                            break;
                        }
                    }

                    // Check the start of the path
                    if (request.Path.StartsWith(handlers[i].Key))
                    {
                        // Found the handler
                        handler = handlers[i].Value;
                        // Strip the path
                        request.Path = request.Path.Substring(key.Length);
                        // Prefix example: key "/files" and path "/files/img/a.png" leave
                        // "/img/a.png" for the handler; scanning stops at the first match.
                        break;
                    }
                }
            }
            // A handler that throws becomes a 500 carrying its message, and a path that no key
            // matches becomes a 404.
            if (handler != null)
            {
                // Work on the request
                try
                {
                    return handler.Handle(request);
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    return new HttpResponse("Exception: " + ex.Message, 500, "text/plain");
                }
            }
            else
            {
                return new HttpResponse("Page not found", 404, "text/plain");
            }
        }

        #endregion
    }
}
