using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;

/// <summary>
/// Simple, unquick, unhappy and minimalistic HTTP server. Has to be polled at Update.
/// </summary>
namespace Garvetra.HttpServer
{
    public struct HttpResponse
    {
        public int ResultCode;
        public string DataString;
        public byte[] DataBytes;
        public string ContentType;

        public HttpResponse (string data, int resultCode = 200, string contentType = "text/plain")
        {
            DataString = data;
            DataBytes = null;
            ResultCode = resultCode;
            ContentType = contentType;
        }

        /// <summary>
        /// Create HTTP response object with bytes, default content type is octet-stream.
        /// </summary>
        /// <param name="data">Data.</param>
        /// <param name="resultCode">Result code.</param>
        /// <param name="contentType">Content type.</param>
        public HttpResponse (byte[] data, int resultCode = 200, string contentType = "application/octet-stream")
        {
            DataBytes = data;
            DataString = null;
            ResultCode = resultCode;
            ContentType = contentType;
        }
    }

    /// <summary>
    /// A simpl TCP server poorly functioning as HTTP.
    /// </summary>
    public class HttpServer : IHttpServer
    {
        private TcpListener listener;
        // Process client handler
        private ProcessClientHandler processClient;

        // Polling client thread
        private Thread clientPollThread;
        // Client polling thread stop signal
        private ManualResetEvent serverStopEvent = new ManualResetEvent(false);

        private class httpTask
        {
            public HttpResponse result;
            public HttpRequest query;
            public ManualResetEvent resultDone = new ManualResetEvent(false);
        }
        Queue<httpTask> tasks = new Queue<httpTask>();

        public HttpServer()
        {
        }

        public ProcessClientHandler ProcessClient
        {
            set
            {
                processClient = value;
            }
        }

        public void Start(int port)
        {
            listener = new TcpListener(IPAddress.Any, port);
            listener.Start();
            // Clear a stop signal that an earlier Stop left set
            serverStopEvent.Reset();
            // Start the polling thread
            clientPollThread = new Thread(threadClientPoll);
            clientPollThread.Start();
        }

        void threadClientPoll()
        {
            while (!serverStopEvent.WaitOne(0))
            {
                if (listener.Pending())
                {
                    TcpClient client = listener.AcceptTcpClient();
                    if (client == null)
                    {
                        break;
                    }
                    new Thread(() =>
                    {
                        try { threadHttpClient(client); }
                        // A client that disconnects or resets mid-request is closed here, with its stream
                        catch (System.IO.IOException) { client.Close(); }
                    }).Start();
                }
                else if (serverStopEvent.WaitOne(2))
                {
                    // Reset the stop signal so the server can be started again
                    serverStopEvent.Reset();
                    break;
                }
            }
        }

        void threadHttpClient(TcpClient client)
        {
            // Get the client stream
            NetworkStream stream = client.GetStream();

            List<byte> recBytes = new List<byte>(4096);
            while (true)
            {
                int b;
                b = stream.ReadByte();
                if (b < 0)
                {
                    break;
                }
                recBytes.Add((byte)b);
                // Stop reading at the end of the headers
                if (recBytes.Count >= 4
                    && recBytes[recBytes.Count - 4] == (byte)'\r'
                    && recBytes[recBytes.Count - 3] == (byte)'\n'
                    && recBytes[recBytes.Count - 2] == (byte)'\r'
                    && recBytes[recBytes.Count - 1] == (byte)'\n')
                {
                    // The end of string
                    break;
                }
            }

            // Spawn a task
            httpTask task = new httpTask();

            // Get Query
            string[] split = Encoding.UTF8.GetString(recBytes.ToArray()).Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);
            task.query = new HttpRequest();
            if (split.Length > 0)
            {
                string[] firstLineSplit = split[0].Split(new string[] { " " }, StringSplitOptions.None);
                if (firstLineSplit.Length >= 2)
                {
                    task.query.Path = firstLineSplit[1];
                    // Remove version
                    if (task.query.Path.EndsWith(" HTTP/1.1") || task.query.Path.EndsWith(" HTTP/1.0"))
                    {
                        task.query.Path = task.query.Path.Substring(0, task.query.Path.Length - 9);
                    }
                }
            }

            // Check if query had the needed headers
            if (task.query.Path != null)
            {
                // Queue the request
                lock (tasks)
                {
                    tasks.Enqueue(task);
                }

                string response;
                byte[] dataBytes = null;
                // Wait for it to be done
                if (task.resultDone.WaitOne(60000))
                {
                    // Form the response string
                    lock (task.resultDone)
                    {
                        response = "HTTP/1.1 " + task.result.ResultCode + " OK\r\n";
                        response += "Server: Unity-Garvetra\r\n";
                        response += "Content-Type: " + task.result.ContentType + "\r\n";
                        if (task.result.DataString != null)
                        {
                            response += "Content-Length: " + Encoding.UTF8.GetByteCount(task.result.DataString) + "\r\n";
                        }
                        else if (task.result.DataBytes != null)
                        {
                            response += "Content-Length: " + task.result.DataBytes.Length + "\r\n";
                            dataBytes = task.result.DataBytes;
                        }
                        response += "\r\n";
                        if (task.result.DataString != null)
                        {
                            response += task.result.DataString;
                        }
                    }
                }
                else
                {
                    // Sending a 408 because timeout
                    string dataString = "TIMEOUT";
                    response = "HTTP/1.1 408 OK\r\n";
                    response += "Server: Unity-Garvetra\r\n";
                    response += "Content-Type: text/html\r\n";
                    response += "Content-Length: " + dataString.Length + "\r\n";
                    response += "\r\n";
                    response += dataString;
                }

                // Sending actual response
                byte[] responseBytes = Encoding.UTF8.GetBytes(response);
                stream.Write(responseBytes, 0, responseBytes.Length);
                if (dataBytes != null)
                {
                    stream.Write(dataBytes, 0, dataBytes.Length);
                }
                stream.Flush();
            }
            else
            {
                Debug.LogWarning("Invalid HTTP request");
            }

            // Close the stream
            stream.Close();

            // Close the client
            client.Close();
        }

        public void Stop()
        {
            // Stop the client TCP poll
            serverStopEvent.Set();
            clientPollThread.Join();

            // Stop the TCP server
            listener.Stop();
        }

        /// <summary>
        /// Needs to be called at Update.
        /// </summary>
        public void Update()
        {
            while (true)
            {
                // Task op
                httpTask task;
                lock (tasks)
                {
                    if (tasks.Count > 0)
                    {
                        task = tasks.Dequeue();
                    }
                    else
                    {
                        break;
                    }
                }

                // Execute the task
                HttpResponse res;
                try
                {
                    res = processClient(task.query);
                }
                catch (Exception e)
                {
                    res = new HttpResponse("Exception: " + e.Message, 500, "text/plain");
                    Debug.LogError("HttpServer: " + task.query.Path);
                    Debug.LogException(e);
                }
                lock (task.resultDone)
                {
                    task.result = res;
                }
                task.resultDone.Set();
            }
        }
    }

    /// <summary>
    /// Dummy without any functions. For non Unity stuff.
    /// </summary>
    public class HttpServerDummy : IHttpServer
    {
        public HttpServerDummy()
        {
        }

        public ProcessClientHandler ProcessClient
        {
            set
            {
            }
        }

        public void Start(int port)
        {
        }

        public void Stop()
        {
        }

        public void Update()
        {
        }
    }
}
