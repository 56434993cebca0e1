// Stands in for BestHTTP's HTTPRequest: real HTTP through one shared HttpClient, the callback run on the main thread inside a frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace BestHTTP
{
	public class HTTPRequest
	{
		static readonly HttpRequestOptionsKey<TimeSpan> ConnectTimeoutKey = new HttpRequestOptionsKey<TimeSpan>("ConnectTimeout");

		// Every request shares this client; a new connection gets the ConnectTimeout of the request that opens it.
		static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { ConnectCallback = Connect }) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

		readonly HTTPMethods method;
		readonly OnRequestFinishedDelegate callback;
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		readonly Dictionary<string, string> headers = new Dictionary<string, string>();

		public Uri Uri { get; private set; }
		public Uri CurrentUri { get; private set; }
		public object Tag { get; set; }
		public bool DisableCache { get; set; } // nothing is cached here
		public TimeSpan ConnectTimeout { get; set; } = TimeSpan.FromSeconds(20);
		public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(60);
		public bool UseStreaming { get; set; }
		public int StreamFragmentSize { get; set; } = 4 * 1024;
		public bool EnableTimoutForStreaming { get; set; }
		public OnDownloadProgressDelegate OnProgress;
		public HTTPRequestStates State { get; private set; }
		public Exception Exception { get; private set; }
		public HTTPResponse Response { get; private set; }

		public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback) : this(uri, HTTPMethods.Get, callback) { }

		public HTTPRequest(Uri uri, HTTPMethods method, OnRequestFinishedDelegate callback)
		{
			Uri = CurrentUri = uri;
			this.method = method;
			this.callback = callback;
		}

		public void AddField(string name, string value) { fields.Add(new KeyValuePair<string, string>(name, value)); }

		public void SetHeader(string name, string value) { headers[name] = value; }

		public HTTPRequest Send()
		{
			State = HTTPRequestStates.Processing;
			Interlocked.Increment(ref HTTPManager.activeRequests);
			Interlocked.Increment(ref UnityEngine.Host.Pending);
			Task.Run(Run);
			return this;
		}

		async Task Run()
		{
			var state = HTTPRequestStates.Finished;
			Exception exception = null;
			HTTPResponse response = null;
			Uri finalUri = Uri;
			using (var timeout = new CancellationTokenSource())
			{
				if (!UseStreaming || EnableTimoutForStreaming)
					timeout.CancelAfter(Timeout);
				try
				{
					var message = new HttpRequestMessage(new HttpMethod(method.ToString().ToUpperInvariant()), Uri);
					message.Options.Set(ConnectTimeoutKey, ConnectTimeout);
					// Only request headers go on: the form fields are sent as application/x-www-form-urlencoded, whatever Content-Type was set.
					foreach (var header in headers)
						message.Headers.TryAddWithoutValidation(header.Key, header.Value);
					if (fields.Count > 0)
						message.Content = new FormUrlEncodedContent(fields);
					using (var reply = await client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, timeout.Token))
					{
						finalUri = reply.RequestMessage.RequestUri;
						long length = reply.Content.Headers.ContentLength ?? 0, downloaded = 0;
						var body = await reply.Content.ReadAsStreamAsync(timeout.Token);
						var whole = new MemoryStream();
						var fragments = new List<byte[]>();
						var buffer = new byte[UseStreaming ? StreamFragmentSize : 16 * 1024];
						int read;
						while ((read = await body.ReadAsync(buffer, 0, buffer.Length, timeout.Token)) > 0)
						{
							// With UseStreaming set, fragments are only collected here and the
							// callback runs once, after the whole body is read; BestHTTP itself
							// calls the callback repeatedly as fragments arrive, with
							// IsStreamingFinished false until the last one.
							if (UseStreaming)
								fragments.Add(buffer.Take(read).ToArray());
							else
								whole.Write(buffer, 0, read);
							downloaded += read;
							long progress = downloaded;
							if (OnProgress != null)
								UnityEngine.Host.Post(() => OnProgress(this, progress, length));
						}
						response = new HTTPResponse((int)reply.StatusCode, reply.ReasonPhrase, UseStreaming ? null : whole.ToArray(), UseStreaming ? fragments : null);
					}
				}
				catch (Exception e)
				{
					exception = e;
					state = timeout.IsCancellationRequested ? HTTPRequestStates.TimedOut
						: e.InnerException is TimeoutException ? HTTPRequestStates.ConnectionTimedOut : HTTPRequestStates.Error;
				}
			}
			Interlocked.Decrement(ref HTTPManager.activeRequests);
			UnityEngine.Host.Post(() =>
			{
				State = state;
				Exception = exception;
				Response = response;
				CurrentUri = finalUri;
				callback(this, response);
			});
			Interlocked.Decrement(ref UnityEngine.Host.Pending);
		}

		static async ValueTask<Stream> Connect(SocketsHttpConnectionContext context, CancellationToken token)
		{
			var socket = new Socket(SocketType.Stream, ProtocolType.Tcp) { NoDelay = true };
			using (var limit = CancellationTokenSource.CreateLinkedTokenSource(token))
			{
				limit.CancelAfter(context.InitialRequestMessage.Options.TryGetValue(ConnectTimeoutKey, out TimeSpan connectTimeout) ? connectTimeout : System.Threading.Timeout.InfiniteTimeSpan);
				try
				{
					await socket.ConnectAsync(context.DnsEndPoint, limit.Token);
					return new NetworkStream(socket, true);
				}
				catch (OperationCanceledException) when (!token.IsCancellationRequested)
				{
					socket.Dispose();
					throw new TimeoutException("Connecting to " + context.DnsEndPoint.Host + " timed out");
				}
				catch
				{
					socket.Dispose();
					throw;
				}
			}
		}
	}
}
