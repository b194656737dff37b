// Stand-in for the ad server (www.ads-server.example) and the tracking server (www.tracking-service.example): a small HTTP server, reached as an HTTP proxy, on loopback only.
// An https request comes as a CONNECT tunnel, which ends here in TLS with the stand-in's own self-signed certificate (the host makes its client trust it).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace AdServer
{
    public sealed class RecordedRequest
    {
        public string Method { get; init; }
        public string Url { get; init; }                 // absolute URL, e.g. http://www.ads-server.example/ads/?Action=PUB&... (https:// when it came through TLS)
        public string Host { get; init; }
        public string Path { get; init; }
        public IReadOnlyDictionary<string, string> Query { get; init; }
        public IReadOnlyDictionary<string, string> Form { get; init; }   // form fields of the body (urlencoded)
        public int Status { get; set; }

        // The Action parameter, from the query or else the form.
        public string Action => Query.TryGetValue("Action", out var a) ? a : Form.TryGetValue("Action", out var f) ? f : null;

        public override string ToString() => $"{Method} {Url} -> {Status}";
    }

    public sealed class StandInServer : IDisposable
    {
        public const string AdsHost = "www.ads-server.example";
        public const string TrackingHost = "www.tracking-service.example";
        public const string CreativePath = "/ads/crea/banner.png";
        public const string LandingPath = "/ads/landing.html";
        public const string TrackingPath = "/connecteurs/api.asp";
        public const int CreativeWidth = 320, CreativeHeight = 50;

        readonly TcpListener listener;
        readonly List<RecordedRequest> requests = new List<RecordedRequest>();
        readonly object gate = new object();
        CancellationTokenSource cts;
        int adCounter;

        // What Action=ADNETWORKS answers, in order (names as AdManager parses them: TORSALIX, ADMOB, ...).
        public List<string> AdNetworks { get; set; } = new List<string> { "TORSALIX" };
        // The ad that Action=PUB answers.
        public float AdDisplayTime { get; set; } = 5f;
        public string AdText { get; set; } = "Stand-in ad";
        // When set, Action=PUB answers <Ad><Error>PubError</Error></Ad> (a refused ad).
        public string PubError { get; set; }
        // When true, the ad server answers 500 to every request (a server down).
        public bool FailAds { get; set; }
        // Called for each request once answered (the program prints it).
        public Action<RecordedRequest> OnRequest { get; set; }

        public static readonly byte[] CreativePng = Png.Solid(CreativeWidth, CreativeHeight, 0x20, 0x80, 0xE0);
        public static readonly X509Certificate2 Certificate = CreateCertificate();

        static X509Certificate2 CreateCertificate()
        {
            using var key = RSA.Create(2048);
            var request = new CertificateRequest("CN=" + TrackingHost, key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            var names = new SubjectAlternativeNameBuilder();
            names.AddDnsName(TrackingHost);
            names.AddDnsName(AdsHost);
            request.CertificateExtensions.Add(names.Build());
            using var cert = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
            return X509CertificateLoader.LoadPkcs12(cert.Export(X509ContentType.Pfx), null);
        }

        public StandInServer(int port = 0)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
        }

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;
        public string Url => $"http://127.0.0.1:{Port}/";

        public IReadOnlyList<RecordedRequest> Requests { get { lock (gate) return requests.ToArray(); } }
        public IReadOnlyList<RecordedRequest> RequestsWithAction(string action) =>
            Requests.Where(r => string.Equals(r.Action, action, StringComparison.OrdinalIgnoreCase)).ToArray();
        public IReadOnlyList<RecordedRequest> TrackedEvents =>
            Requests.Where(r => r.Host == TrackingHost && r.Method == "POST").ToArray();

        public void Start()
        {
            if (cts != null) return;
            cts = new CancellationTokenSource();
            listener.Start();
            _ = AcceptLoop(cts.Token);
        }

        public void Stop()
        {
            if (cts == null) return;
            cts.Cancel();
            listener.Stop();
            cts = null;
        }

        public void Dispose() => Stop();

        async Task AcceptLoop(CancellationToken ct)
        {
            while (!ct.IsCancellationRequested)
            {
                TcpClient client;
                try { client = await listener.AcceptTcpClientAsync(ct); }
                catch { return; }
                _ = Task.Run(() => Serve(client));
            }
        }

        void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    client.ReceiveTimeout = 10000;
                    Stream stream = client.GetStream();
                    var req = Http.ReadRequest(stream);
                    bool secure = req != null && req.Method == "CONNECT";
                    if (secure)
                    {
                        stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection Established\r\n\r\n"));
                        var tls = new SslStream(stream);
                        tls.AuthenticateAsServer(Certificate);
                        stream = tls;
                        req = Http.ReadRequest(stream);
                    }
                    if (req == null) return;
                    var resp = Answer(req, secure, out var recorded);
                    recorded.Status = resp.Status;
                    lock (gate) requests.Add(recorded);   // recorded before the answer leaves, so a client that has its answer sees it
                    OnRequest?.Invoke(recorded);
                    Http.WriteResponse(stream, resp);
                }
                catch (IOException) { }
                catch (AuthenticationException) { }
                catch (SocketException) { }
                catch (ObjectDisposedException) { }
            }
        }

        Http.Response Answer(Http.Request req, bool secure, out RecordedRequest recorded)
        {
            string host, pathAndQuery;
            if (req.Target.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
            {
                var u = new Uri(req.Target);
                host = u.Host;
                pathAndQuery = u.PathAndQuery;
            }
            else
            {
                host = (req.Headers.TryGetValue("host", out var h) ? h : "").Split(':')[0];
                pathAndQuery = req.Target;
            }
            host = host.ToLowerInvariant();
            int q = pathAndQuery.IndexOf('?');
            string path = q < 0 ? pathAndQuery : pathAndQuery.Substring(0, q);
            var query = Http.ParseUrlEncoded(q < 0 ? "" : pathAndQuery.Substring(q + 1));
            var form = Http.ParseForm(req);
            recorded = new RecordedRequest
            {
                Method = req.Method, Host = host, Path = path,
                Url = (secure ? "https://" : "http://") + host + pathAndQuery, Query = query, Form = form,
            };

            bool local = host == "127.0.0.1" || host == "localhost";
            bool ads = host == AdsHost || local, tracking = host == TrackingHost || local;

            if (tracking && path.Equals(TrackingPath, StringComparison.OrdinalIgnoreCase))
                return Http.Text(200, "OK");
            if (!ads) return Http.Text(404, "Not Found");
            if (FailAds) return Http.Text(500, "Internal Server Error");
            if (path == CreativePath) return new Http.Response { Status = 200, ContentType = "image/png", Body = CreativePng };
            if (path == LandingPath) return Http.Text(200, "<html><body>Stand-in ad landing page</body></html>", "text/html");
            if (path != "/ads/" && path != "/ads") return Http.Text(404, "Not Found");

            switch ((recorded.Action ?? "").ToUpperInvariant())
            {
                case "ADNETWORKS":
                    return Http.Text(200, "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Adnetworks>"
                        + string.Concat((AdNetworks ?? new List<string>()).Select(n => "<Adnetwork>" + SecurityElement.Escape(n) + "</Adnetwork>"))
                        + "</Adnetworks>", "text/xml");
                case "PUB":
                    if (PubError != null)
                        return Http.Text(200, "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Ad><Error>" + SecurityElement.Escape(PubError) + "</Error></Ad>", "text/xml");
                    int id = Interlocked.Increment(ref adCounter);
                    return Http.Text(200, "<?xml version=\"1.0\" encoding=\"UTF-8\"?><Ad>"
                        + "<DispTime>" + AdDisplayTime.ToString(CultureInfo.InvariantCulture) + "</DispTime>"
                        + "<CreaURL>http://" + AdsHost + CreativePath + "</CreaURL>"
                        + "<ClickURL>http://" + AdsHost + LandingPath + "?Ad=" + id + "</ClickURL>"
                        + "<Text>" + SecurityElement.Escape(AdText ?? "") + "</Text>"
                        + "</Ad>", "text/xml");
                case "CLICK":
                    return Http.Text(200, "OK");
                default:
                    return Http.Text(404, "Not Found");
            }
        }
    }
}
