/*
 * Stand-in for the BestHTTP plug-in's HTTPRequest, HTTPMethods, HTTPRequestStates and
 * OnRequestFinishedDelegate. Send() really sends the request with System.Net.Http.HttpClient on a
 * background task and calls the callback on the engine's main thread (the next frame) through
 * EngineStandIn.RunOnMainThread. Any HTTP status is a finished request with a response; a failure
 * to connect sets State = Error (or TimedOut) and Exception and passes a null response.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
	public enum HTTPMethods
	{
		Get,
		Head,
		Post,
		Put,
		Delete,
		Patch
	}

	public enum HTTPRequestStates
	{
		Initial,
		Queued,
		Processing,
		Finished,
		Error,
		Aborted,
		ConnectionTimedOut,
		TimedOut
	}

	public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

	public class HTTPRequest
	{
		static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseCookies = false }) {
			Timeout = System.Threading.Timeout.InfiniteTimeSpan
		};

		private readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();

		public Uri Uri { get; private set; }
		public HTTPMethods MethodType { get; private set; }
		public OnRequestFinishedDelegate Callback { get; set; }
		public byte[] RawData { get; set; }
		public bool DisableCache { get; set; }
		public TimeSpan Timeout { get; set; }
		public HTTPRequestStates State { get; private set; }
		public Exception Exception { get; private set; }
		public HTTPResponse Response { get; private set; }

		public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
		{
			Uri = uri;
			MethodType = methodType;
			Callback = callback;
			Timeout = TimeSpan.FromSeconds(60);
			State = HTTPRequestStates.Initial;
		}

		public void AddHeader(string name, string value)
		{
			headers.Add(new KeyValuePair<string, string>(name, value));
		}

		public HTTPRequest Send()
		{
			// The state goes from Queued straight to its final value on the main thread. BestHTTP
			// reports Processing while the request is sent and read, which never happens here.
			State = HTTPRequestStates.Queued;
			HttpRequestMessage message = buildMessage();
			TimeSpan timeout = Timeout;

			Task.Run(async () =>
			{
				HTTPResponse response = null;
				HTTPRequestStates state;
				Exception exception = null;
				using (var cts = new CancellationTokenSource(timeout))
				{
					try
					{
						using (HttpResponseMessage reply = await client.SendAsync(message, cts.Token))
						{
							byte[] data = await reply.Content.ReadAsByteArrayAsync(cts.Token);
							response = new HTTPResponse((int)reply.StatusCode, reply.ReasonPhrase, data);
						}
						state = HTTPRequestStates.Finished;
					}
					catch (OperationCanceledException ex)
					{
						// Any cancellation lands here, so failing to connect in time also gives
						// TimedOut. BestHTTP has a separate ConnectTimeout whose expiry gives
						// ConnectionTimedOut.
						state = HTTPRequestStates.TimedOut;
						exception = ex;
					}
					catch (Exception ex)
					{
						state = HTTPRequestStates.Error;
						exception = ex;
					}
				}
				message.Dispose();

				EngineStandIn.RunOnMainThread(() =>
				{
					State = state;
					Exception = exception;
					Response = response;
					if (Callback == null)
						return;
					try
					{
						Callback(this, response);
					}
					catch (Exception ex)
					{
						Debug.LogException(ex);
					}
				});
			});
			return this;
		}

		HttpRequestMessage buildMessage()
		{
			var message = new HttpRequestMessage(toHttpMethod(MethodType), Uri);
			if (RawData != null)
				message.Content = new ByteArrayContent(RawData);

			foreach (var header in headers)
			{
				if (header.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
				{
					if (message.Content == null)
						message.Content = new ByteArrayContent(new byte[0]);
					message.Content.Headers.Remove(header.Key);
					message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
				}
				else
				{
					message.Headers.TryAddWithoutValidation(header.Key, header.Value);
				}
			}

			if (DisableCache)
				message.Headers.CacheControl = new CacheControlHeaderValue { NoCache = true, NoStore = true };
			return message;
		}

		static HttpMethod toHttpMethod(HTTPMethods method)
		{
			switch (method)
			{
				case HTTPMethods.Head: return HttpMethod.Head;
				case HTTPMethods.Post: return HttpMethod.Post;
				case HTTPMethods.Put: return HttpMethod.Put;
				case HTTPMethods.Delete: return HttpMethod.Delete;
				case HTTPMethods.Patch: return HttpMethod.Patch;
				default: return HttpMethod.Get;
			}
		}
	}
}
