// Stand-in for Unity's web requests (WWW, WWWForm, UnityEngine.Networking.UnityWebRequest): real HTTP that
// stays on this machine; GAME_HOST_MAP maps outside hosts here, any other outside host fails as unreachable.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// WWW and UnityWebRequest both hand their exchange to WebTransport.Send, which resolves the
    /// address first. Loopback addresses pass as they are, and hosts named in GAME_HOST_MAP are
    /// rewritten onto a loopback target; without that map, one default host is pointed at
    /// GAME_API_URL or a local port. Any other address gives a network error without sending.
    /// Exchanges are chained so each starts after the previous one ends, and each Result reaches
    /// its callback through Engine.Post. A status of 400 or more counts as an error besides network
    /// failures.
    /// </summary>
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
        public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value))));
    }

    // The HTTP exchange behind WWW and UnityWebRequest; the result is handed over on the main thread.
    internal static class WebTransport
    {
        /// <summary>
        /// Unity's requests have no timeout by default; these give up after 60 seconds with a
        /// network error.
        /// </summary>
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
        internal static int inFlight;
        // The exchanges go out one after another, in the order the game makes them, so two saves made in
        // one frame reach the server in that order.
        static Task last = Task.CompletedTask;

        internal class Result { public long code; public byte[] body = Array.Empty<byte>(); public string networkError; public string reason; }

        static Dictionary<string, string> HostMap()
        {
            string api = Environment.GetEnvironmentVariable("GAME_API_URL");
            string map = Environment.GetEnvironmentVariable("GAME_HOST_MAP");
            if (string.IsNullOrEmpty(map)) map = "graph.facebook.com=" + (string.IsNullOrEmpty(api) ? "http://127.0.0.1:5080/" : api);
            var d = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var pair in map.Split(',', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                if (eq > 0) d[pair.Substring(0, eq).Trim()] = pair.Substring(eq + 1).Trim();
            }
            return d;
        }

        // The address actually asked: local hosts as they are, mapped hosts rewritten, others refused (null).
        internal static Uri Resolve(string url)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri) || (uri.Scheme != "http" && uri.Scheme != "https")) return null;
            if (uri.IsLoopback) return uri;
            if (!HostMap().TryGetValue(uri.Host, out string target) || !Uri.TryCreate(target, UriKind.Absolute, out Uri t) || !t.IsLoopback) return null;
            return new Uri(t.GetLeftPart(UriPartial.Authority) + t.AbsolutePath.TrimEnd('/') + uri.PathAndQuery);
        }

        internal static void Send(string method, string url, byte[] body, string contentType, Action<Result> done)
        {
            Uri target = Resolve(url);
            System.Threading.Interlocked.Increment(ref inFlight);
            lock (client) last = last.ContinueWith(async _ =>
            {
                var r = new Result();
                if (target == null) r.networkError = "Cannot resolve destination host";
                else
                {
                    try
                    {
                        using var req = new HttpRequestMessage(new HttpMethod(method), target);
                        if (body != null)
                        {
                            req.Content = new ByteArrayContent(body);
                            req.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                        }
                        using var resp = await client.SendAsync(req);
                        r.code = (long)resp.StatusCode;
                        r.reason = resp.ReasonPhrase;
                        r.body = await resp.Content.ReadAsByteArrayAsync();
                    }
                    catch (TaskCanceledException) { r.networkError = "Request timeout"; }
                    catch (Exception ex) { r.networkError = "Cannot connect to destination host (" + ex.Message + ")"; }
                }
                Engine.Post(() => done(r));
                System.Threading.Interlocked.Decrement(ref inFlight);
            }, TaskScheduler.Default).Unwrap();
        }
    }

    public class WWW : CustomYieldInstruction
    {
        bool done;
        byte[] m_Bytes = Array.Empty<byte>();
        public string error { get; private set; }
        public bool isDone => done;
        public byte[] bytes => m_Bytes;
        public string text => Encoding.UTF8.GetString(m_Bytes);
        public override bool keepWaiting => !done;

        public WWW(string url) : this(url, null) { }
        public WWW(string url, WWWForm form)
        {
            WebTransport.Send(form == null ? "GET" : "POST", url, form?.data, "application/x-www-form-urlencoded", r =>
            {
                m_Bytes = r.body;
                error = r.networkError ?? (r.code >= 400 ? r.code + " " + r.reason : null);
                done = true;
            });
        }
        // The reply is held in managed memory only; nothing else to release.
        public void Dispose() { }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] bytes = Array.Empty<byte>();
        internal string url;
        public string text => Encoding.UTF8.GetString(bytes);
    }

    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        // A blank texture named after the URL; a PNG's own size is kept.
        public Texture2D texture
        {
            get
            {
                int w = 8, h = 8;
                if (bytes.Length >= 24 && bytes[1] == 'P' && bytes[2] == 'N' && bytes[3] == 'G')
                {
                    w = bytes[16] << 24 | bytes[17] << 16 | bytes[18] << 8 | bytes[19];
                    h = bytes[20] << 24 | bytes[21] << 16 | bytes[22] << 8 | bytes[23];
                }
                return new Texture2D(w, h) { name = url };
            }
        }
        public static Texture2D GetContent(UnityWebRequest www)
        {
            if (!(www.downloadHandler is DownloadHandlerTexture h)) throw new InvalidOperationException("The request has no texture download handler.");
            if (!www.isDone || www.isNetworkError) throw new InvalidOperationException("The texture request did not succeed: " + www.error);
            return h.texture;
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest : IDisposable
    {
        readonly string url, method;
        public DownloadHandler downloadHandler { get; set; }
        public bool isDone { get; private set; }
        public string error { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get; private set; }

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandler() };

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation();
            WebTransport.Send(method, url, null, null, r =>
            {
                if (downloadHandler != null) { downloadHandler.bytes = r.body; downloadHandler.url = url; }
                if (r.networkError != null) { isNetworkError = true; error = r.networkError; }
                else if (r.code >= 400) { isHttpError = true; error = "HTTP/1.1 " + r.code + " " + r.reason; }
                isDone = true;
                op.Complete();
            });
            return op;
        }
        /// <summary>
        /// Empty here; Unity's Dispose frees the request's native resources.
        /// </summary>
        public void Dispose() { }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerTexture() };
    }
}
