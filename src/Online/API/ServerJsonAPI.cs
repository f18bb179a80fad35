/*
 * Turns a JSON POST to the game server into a UniRx observable. Each subscription sends a new
 * BestHTTP request with the body serialized as UTF-8 JSON. A 2xx reply is handed to the caller's
 * parser and emitted once. A missing or empty reply, or any other status, becomes a
 * ServerJsonException. Each attempt times out after 15 s, and failures with no response, 5xx
 * statuses and timeouts are retried after 5 s on the main thread.
 */
using System;
using System.Text;
using System.IO;
using System.Net;
using UnityEngine;
using Boomlagoon.JSON;
using UniRx;
using Garvetra.Unity.UniRxExtensions;

using BestHTTP;

namespace Online.API
{
    public class ServerJsonException : Exception {
        public HttpStatusCode StatusCode;
        /// <summary>
        /// The raw integer code, kept for range checks such as the 5xx test below.
        /// </summary>
        public int StatusCodeInt;
        public bool HasResponse;

        public override string ToString()
        {
            // Prints, for example, "True : NotFound" for a 404.
            return string.Format("{0} : {1}", HasResponse, StatusCode);
        }
    }

    public static class ServerJsonAPI
    {
        /// <summary>
        /// Paths such as "/API/Client/New" are appended directly, so they carry their own leading
        /// slash.
        /// </summary>
        public static string BaseUrl = "http://api1.game-server.example:8080";

        public static IObservable<T> POST<T>(string urlPath, Func<JSONObject, T> parseJSON, JSONObject request = null)
        {
            if (request == null) {
                request = new JSONObject();
            }

            var observable = Observable.Create<T>(observer =>
            {
                Debug.LogFormat("ServerJsonAPI Request {0}", urlPath);

                HTTPRequest httpRequest = new HTTPRequest(new Uri(BaseUrl + urlPath), HTTPMethods.Post, (originalRequest, response) =>
                {
                    // A reply with an empty body counts as no response, so it is retried like a
                    // dropped connection.
                    if (response == null || response.Data == null || response.Data.Length == 0) {
                        ServerJsonException ex = new ServerJsonException();
                        ex.StatusCode = (HttpStatusCode)0;
                        ex.StatusCodeInt = 0;
                        ex.HasResponse = false;

                        Debug.LogWarningFormat("ServerJsonAPI ERROR {0} : {1}", urlPath, ex);

                        observer.OnError(ex);
                    }
                    else if (response.StatusCode >= 200 && response.StatusCode < 300) {
                        JSONObject json = JSONObject.Parse(response.DataAsText);
                        T ret = default(T);
                        try {
                            ret = parseJSON(json);
                        }
                        catch (Exception exception) {
                            observer.OnError(exception);
                            return;
                        }
                        // An exception thrown by a subscriber is logged rather than passed back as
                        // OnError.
                        try {
                            observer.OnNext(ret);
                            observer.OnCompleted();
                        }
                        catch (Exception exception) {Debug.LogException(exception);}
                    }
                    else {
                        ServerJsonException ex = new ServerJsonException();
                        ex.StatusCode = (HttpStatusCode)response.StatusCode;
                        ex.StatusCodeInt = response.StatusCode;
                        ex.HasResponse = true;

                        Debug.LogWarningFormat("ServerJsonAPI ERROR {0} : {1}", urlPath, ex);

                        observer.OnError(ex);
                    }
                });
                httpRequest.AddHeader("Content-Type", "application/json");
                httpRequest.RawData = System.Text.Encoding.UTF8.GetBytes(request.ToString());
                httpRequest.DisableCache = true;
                httpRequest.Send();

                // Because Create runs this lambda on every subscription, each retry sends a fresh
                // request.
                return null;
            }).Timeout(TimeSpan.FromSeconds(15));
            observable = observable.OnErrorRetryIf((Exception ex) =>
            {
                if (ex is ServerJsonException) 
                {
                    ServerJsonException serverJsonException = ex as ServerJsonException;
                    // The && binds tighter than ||, so this means no response or a status from 500
                    // to 599; a 503 is retried, a 404 is not.
                    if (!serverJsonException.HasResponse || 500 <= serverJsonException.StatusCodeInt && serverJsonException.StatusCodeInt <= 599) 
                    {
                        Debug.LogWarningFormat("ServerJsonAPI GONNA RETRY {0} : {1}", urlPath, ex);
                        return true;
                    }
                }
                else if(ex is TimeoutException) return true;
                return false;
            }, 2, TimeSpan.FromSeconds(5), Scheduler.MainThread);

            return observable;
        }
    }
}
