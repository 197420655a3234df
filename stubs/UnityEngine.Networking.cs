// Stand-in for UnityEngine.Networking: UnityWebRequest sends a real GET with HttpClient in the
// background and reads the body in chunks, so that downloadProgress rises while frames run.
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public byte[] data { get; internal set; }
    }

    public class UnityWebRequest
    {
        static readonly HttpClient client = new HttpClient();
        readonly string url;
        volatile bool done;
        long received, length;

        UnityWebRequest(string url) { this.url = url; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri);
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();
        public bool isDone => done;
        public float downloadProgress => done ? 1 : length > 0 ? (float)Interlocked.Read(ref received) / length : 0;
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public string error { get; private set; }

        /// <summary>
        /// Unity's SendWebRequest returns an operation a coroutine can yield on; this one returns
        /// nothing and downloads on a thread-pool task, so callers poll isDone.
        /// </summary>
        public void SendWebRequest() => Task.Run(Send);
        public void Dispose() => downloadHandler.data = null;

        async Task Send()
        {
            try
            {
                using var response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead);
                length = response.Content.Headers.ContentLength ?? 0;
                using var stream = await response.Content.ReadAsStreamAsync();
                var body = new MemoryStream();
                var chunk = new byte[4096];
                int n;
                while ((n = await stream.ReadAsync(chunk)) > 0)
                {
                    body.Write(chunk, 0, n);
                    Interlocked.Add(ref received, n);
                }
                downloadHandler.data = body.ToArray();
                if ((int)response.StatusCode >= 400)
                {
                    isHttpError = true;
                    error = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                isNetworkError = true;
                error = e.Message;
            }
            done = true;
        }
    }
}
