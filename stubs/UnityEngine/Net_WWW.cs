// Stand-in for UnityEngine (Unity engine): WWW and WWWForm. Not the engine; real HTTP with HttpClient in the background, honouring the http_proxy / https_proxy environment variables and the certificates the host installed (EngineHost.trustedCertificates).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }

        public Dictionary<string, string> headers
        {
            get
            {
                var h = new Dictionary<string, string>();
                h["Content-Type"] = "application/x-www-form-urlencoded";
                return h;
            }
        }

        // url-encoded fields.
        public byte[] data
        {
            get
            {
                var sb = new StringBuilder();
                foreach (var kv in fields)
                {
                    if (sb.Length > 0) sb.Append('&');
                    sb.Append(WebUtility.UrlEncode(kv.Key)).Append('=').Append(WebUtility.UrlEncode(kv.Value));
                }
                return Encoding.UTF8.GetBytes(sb.ToString());
            }
        }
    }

    public class WWW : IDisposable
    {
        static readonly ConcurrentDictionary<string, HttpClient> clients = new ConcurrentDictionary<string, HttpClient>();

        readonly string _url;
        volatile bool _done;
        string _error;
        byte[] _bytes = new byte[0];
        Texture2D _texture;

        public WWW(string url) : this(url, (byte[])null, null) { }
        public WWW(string url, WWWForm form) : this(url, form != null ? form.data : null, form != null ? form.headers : null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            _url = url ?? "";
            bool post = postData != null;
            var hdrs = headers != null ? new Dictionary<string, string>(headers) : new Dictionary<string, string>();
            if (post && !ContainsKey(hdrs, "Content-Type")) hdrs["Content-Type"] = "application/x-www-form-urlencoded";
            Task.Run(() => Run(post ? postData : null, hdrs));
        }

        static bool ContainsKey(Dictionary<string, string> d, string key)
        {
            foreach (var k in d.Keys) if (string.Equals(k, key, StringComparison.OrdinalIgnoreCase)) return true;
            return false;
        }

        // One client per proxy setting, read at each request.
        static HttpClient ClientFor(Uri uri)
        {
            string proxy = null;
            if (uri.Scheme == "https") proxy = Environment.GetEnvironmentVariable("https_proxy") ?? Environment.GetEnvironmentVariable("HTTPS_PROXY");
            if (string.IsNullOrEmpty(proxy)) proxy = Environment.GetEnvironmentVariable("http_proxy") ?? Environment.GetEnvironmentVariable("HTTP_PROXY");
            proxy = string.IsNullOrEmpty(proxy) ? "" : proxy.Trim();
            return clients.GetOrAdd(proxy, p =>
            {
                var handler = new HttpClientHandler { AllowAutoRedirect = true };
                handler.ServerCertificateCustomValidationCallback = (m, cert, chain, errors) => errors == SslPolicyErrors.None
                    || (errors == SslPolicyErrors.RemoteCertificateChainErrors && EngineHost.trustedCertificates.Find(X509FindType.FindByThumbprint, cert.Thumbprint, false).Count > 0);
                if (p.Length > 0)
                {
                    string pu = p.Contains("://") ? p : "http://" + p;
                    handler.Proxy = new WebProxy(new Uri(pu)) { BypassProxyOnLocal = true };
                    handler.UseProxy = true;
                }
                else handler.UseProxy = false;
                // In this stub a request fails after 60 seconds, and error then reports the
                // timeout message. Unity's WWW sets no timeout of its own.
                return new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(60) };
            });
        }

        async Task Run(byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                Uri uri;
                if (!Uri.TryCreate(_url, UriKind.Absolute, out uri)) { Finish(null, "Malformed URL: " + _url); return; }
                if (uri.IsFile) { Finish(File.ReadAllBytes(uri.LocalPath), null); return; }
                if (uri.Scheme != "http" && uri.Scheme != "https") { Finish(null, "Unsupported protocol: " + uri.Scheme); return; }

                var req = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, uri);
                if (postData != null)
                {
                    req.Content = new ByteArrayContent(postData);
                }
                foreach (var kv in headers)
                {
                    if (req.Content != null && kv.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase)) req.Content.Headers.TryAddWithoutValidation(kv.Key, kv.Value);
                    else req.Headers.TryAddWithoutValidation(kv.Key, kv.Value);
                }
                using (HttpResponseMessage resp = await ClientFor(uri).SendAsync(req).ConfigureAwait(false))
                {
                    byte[] body = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    int code = (int)resp.StatusCode;
                    Finish(body, code >= 200 && code < 300 ? null : code + " " + resp.ReasonPhrase);
                }
            }
            catch (Exception e)
            {
                Exception inner = e;
                while (inner.InnerException != null) inner = inner.InnerException;
                Finish(null, inner.Message);
            }
        }

        void Finish(byte[] body, string error)
        {
            _bytes = body ?? new byte[0];
            _error = error;
            _done = true;
        }

        public string url { get { return _url; } }
        public bool isDone { get { return _done; } }

        // null while loading and on success; the failure (message, or "404 Not Found" for a non-2xx status) otherwise.
        public string error { get { return _done ? _error : null; } }
        public string text { get { return _done ? Encoding.UTF8.GetString(_bytes) : ""; } }

        public Texture2D texture
        {
            get
            {
                if (!_done) return null;
                // This stub decodes the image once and caches it, so every read after completion
                // returns the same Texture2D instance. Unity allocates a new Texture2D on each
                // read of texture.
                if (_texture == null)
                {
                    _texture = new Texture2D(2, 2);
                    _texture.LoadImage(_bytes);
                }
                return _texture;
            }
        }

        public void LoadImageIntoTexture(Texture2D tex)
        {
            if (tex == null || !_done) return;
            if (!tex.LoadImage(_bytes)) Debug.LogError("LoadImageIntoTexture: the data is not a PNG or JPEG image (" + _url + ")");
        }

        public void Dispose() { }
    }
}
