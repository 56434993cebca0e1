// Stand-in for Unity's web requests (not Unity's code): UnityWebRequest and WWW over HttpClient.
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler { public byte[] data { get; internal set; } }
    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest : IDisposable
    {
        internal static readonly HttpClient http = new HttpClient();
        readonly string url;
        long total;
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();
        public bool isNetworkError { get; private set; }
        public bool isHttpError => responseCode >= 400;
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public ulong downloadedBytes { get; private set; }
        public float downloadProgress => total > 0 ? Math.Min(1f, (float)downloadedBytes / total) : 0;

        UnityWebRequest(string url) { this.url = url; }
        public static UnityWebRequest Get(string url) => new UnityWebRequest(url);

        // The body is read off the main thread; the result lands on the main thread inside a frame.
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation();
            Interlocked.Increment(ref Host.Pending);
            Task.Run(async () =>
            {
                long code = 0; byte[] body = null; string err = null;
                try
                {
                    using var response = await http.GetAsync(url, HttpCompletionOption.ResponseHeadersRead);
                    code = (long)response.StatusCode;
                    total = response.Content.Headers.ContentLength ?? 0;
                    using var stream = await response.Content.ReadAsStreamAsync();
                    var buffer = new MemoryStream();
                    var chunk = new byte[81920];
                    for (int n; (n = await stream.ReadAsync(chunk, 0, chunk.Length)) > 0; downloadedBytes += (ulong)n) buffer.Write(chunk, 0, n);
                    body = buffer.ToArray();
                    if (code >= 400) err = "HTTP/1.1 " + code + " " + response.ReasonPhrase;
                }
                catch (Exception ex) { err = ex.Message; }
                Host.Post(() =>
                {
                    (responseCode, downloadHandler.data, error, isNetworkError) = (code, body, err, body == null);
                    if (body != null) total = body.Length;
                    op.isDone = true;
                });
                Interlocked.Decrement(ref Host.Pending);
            });
            return op;
        }

        /// <summary>
        /// Dispose does nothing in this stub, whereas in Unity it releases the request's native
        /// resources and aborts a request that is still running.
        /// </summary>
        public void Dispose() { }
    }
}

namespace UnityEngine
{
    // Completes off the main thread (callers may block on isDone); "file://" addresses are read from disk.
    public class WWW : CustomYieldInstruction
    {
        volatile bool done;
        public bool isDone => done;
        public string error { get; private set; }
        public byte[] bytes { get; private set; }
        public string text => bytes == null ? "" : new StreamReader(new MemoryStream(bytes)).ReadToEnd();
        public override bool keepWaiting => !done;

        public WWW(string url)
        {
            Task.Run(async () =>
            {
                try
                {
                    if (url.StartsWith("file://")) bytes = await File.ReadAllBytesAsync(new Uri(url).LocalPath);
                    else
                    {
                        using var response = await Networking.UnityWebRequest.http.GetAsync(url);
                        bytes = await response.Content.ReadAsByteArrayAsync();
                        if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
                catch (Exception ex) { error = ex.Message; }
                done = true;
            });
        }

        public void LoadImageIntoTexture(Texture2D texture) => texture.LoadImage(bytes);
    }
}
