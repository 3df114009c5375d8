// Stand-in for UnityEngine.Networking (UnityWebRequest, UnityWebRequestTexture, DownloadHandler,
// DownloadHandlerTexture) and the old WWW/WWWForm: real HTTP through HttpClient, and file:// URLs.
// The environment variable UNITY_URL_MAP ("prefix=replacement;...") rewrites request URLs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient http = new HttpClient { DefaultRequestHeaders = { ConnectionClose = true } };
        static int pending;
        /// <summary>Requests sent and not yet done, for the host to wait on.</summary>
        public static int Pending => pending;
        readonly string url, method;
        byte[] body;
        volatile bool done;
        Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public DownloadHandler downloadHandler { get; private set; } = new DownloadHandler();
        public bool isDone => done;
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }
        public string error { get; private set; }

        UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET");
        /// <summary>
        /// Unity's Head sets no download handler, so downloadHandler is null there; here it is
        /// always set and stays empty.
        /// </summary>
        public static UnityWebRequest Head(string uri) => new UnityWebRequest(uri, "HEAD");
        public static UnityWebRequest Post(string uri, WWWForm form) => new UnityWebRequest(uri, "POST") { body = form.data };
        public static UnityWebRequest Post(string uri, string postData) => new UnityWebRequest(uri, "POST") { body = Encoding.UTF8.GetBytes(postData) };
        internal static UnityWebRequest Texture(string uri) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerTexture() };

        /// <summary>Nothing is held open here: the response is closed when it has been read.</summary>
        public void Dispose() { }

        public string GetResponseHeader(string name) => headers.TryGetValue(name, out var v) ? v : null;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            Interlocked.Increment(ref pending);
            Task.Run(Send);
            return new UnityWebRequestAsyncOperation(this);
        }

        async Task Send()
        {
            try
            {
                var target = UrlMap.Map(url);
                if (target.StartsWith("file://"))
                {
                    downloadHandler.data = File.ReadAllBytes(target.Substring(7));
                    return;
                }
                var request = new HttpRequestMessage(new HttpMethod(method), target);
                if (body != null) request.Content = new ByteArrayContent(body) { Headers = { { "Content-Type", "application/x-www-form-urlencoded" } } };
                using var response = await http.SendAsync(request);
                foreach (var h in response.Headers.Concat(response.Content.Headers)) headers[h.Key] = string.Join(",", h.Value);
                downloadHandler.data = await response.Content.ReadAsByteArrayAsync();
                if ((int)response.StatusCode >= 400)
                {
                    isHttpError = true;
                    error = "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception)
            {
                isNetworkError = true;
                error = "Cannot connect to destination host";
            }
            finally
            {
                done = true;
                Interlocked.Decrement(ref pending);
            }
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        readonly UnityWebRequest request;
        internal UnityWebRequestAsyncOperation(UnityWebRequest r) => request = r;
        public override bool isDone => request.isDone;
    }

    public class DownloadHandler
    {
        public byte[] data { get; internal set; } = new byte[0];
        public string text => Encoding.UTF8.GetString(data);
    }

    public class DownloadHandlerTexture : DownloadHandler
    {
        public static Texture2D GetContent(UnityWebRequest www) => Texture2D.Decode(www.downloadHandler.data, "");
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => UnityWebRequest.Texture(uri);
    }

    static class UrlMap
    {
        internal static string Map(string url)
        {
            foreach (var pair in (Environment.GetEnvironmentVariable("UNITY_URL_MAP") ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                var kv = pair.Split('=', 2);
                if (kv.Length == 2 && url.StartsWith(kv[0])) return kv[1] + url.Substring(kv[0].Length);
            }
            return url;
        }
    }
}

namespace UnityEngine
{
    /// <summary>The old download API: a GET streamed in the background, with progress.</summary>
    public class WWW : IDisposable
    {
        static readonly HttpClient http = new HttpClient { DefaultRequestHeaders = { ConnectionClose = true } };
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        long received, total;
        volatile bool done;
        public bool isDone => done;
        public string error { get; private set; }
        public byte[] bytes { get; private set; } = new byte[0];
        public float progress => done ? 1 : total > 0 ? (float)Interlocked.Read(ref received) / total : 0;

        public WWW(string url) => Task.Run(() => Fetch(Networking.UrlMap.Map(url)));

        async Task Fetch(string url)
        {
            try
            {
                using var response = await http.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, cancel.Token);
                if (!response.IsSuccessStatusCode)
                {
                    error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    return;
                }
                total = response.Content.Headers.ContentLength ?? 0;
                using var stream = await response.Content.ReadAsStreamAsync(cancel.Token);
                var data = new MemoryStream();
                var buffer = new byte[8192];
                for (int n; (n = await stream.ReadAsync(buffer, cancel.Token)) > 0;)
                {
                    data.Write(buffer, 0, n);
                    Interlocked.Add(ref received, n);
                }
                bytes = data.ToArray();
            }
            catch (Exception e)
            {
                error ??= cancel.IsCancellationRequested ? "Request aborted" : e.Message;
            }
            finally
            {
                done = true;
            }
        }

        public void Dispose()
        {
            if (!done) error = "Request aborted";
            cancel.Cancel();
        }
    }

    public class WWWForm
    {
        readonly List<string> fields = new List<string>();
        public void AddField(string fieldName, string value) => fields.Add(Uri.EscapeDataString(fieldName) + "=" + Uri.EscapeDataString(value));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
        public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", fields));
    }
}
