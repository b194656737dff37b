// Stand-in for the ad and tracking servers: a minimal HTTP/1.1 reader and writer (request line, headers, Content-Length body; answers with Connection: close).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;

namespace AdServer
{
    static class Http
    {
        public sealed class Request
        {
            public string Method, Target;
            public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            public byte[] Body = Array.Empty<byte>();
        }

        public sealed class Response
        {
            public int Status;
            public string ContentType = "text/plain";
            public byte[] Body = Array.Empty<byte>();
        }

        public static Response Text(int status, string text, string contentType = "text/plain") =>
            new Response { Status = status, ContentType = contentType + "; charset=utf-8", Body = Encoding.UTF8.GetBytes(text) };

        static string ReadLine(Stream s)
        {
            var sb = new StringBuilder();
            while (true)
            {
                int b = s.ReadByte();
                if (b < 0) return sb.Length == 0 ? null : sb.ToString();
                if (b == '\n') break;
                if (b != '\r') sb.Append((char)b);
                if (sb.Length > 65536) throw new IOException("line too long");
            }
            return sb.ToString();
        }

        static byte[] ReadExactly(Stream s, int count)
        {
            var buf = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = s.Read(buf, read, count - read);
                if (n <= 0) throw new IOException("connection closed");
                read += n;
            }
            return buf;
        }

        public static Request ReadRequest(Stream s)
        {
            string line = ReadLine(s);
            if (string.IsNullOrEmpty(line)) return null;
            var parts = line.Split(' ');
            if (parts.Length < 3) return null;
            var req = new Request { Method = parts[0].ToUpperInvariant(), Target = parts[1] };
            while (!string.IsNullOrEmpty(line = ReadLine(s)))
            {
                int c = line.IndexOf(':');
                if (c > 0) req.Headers[line.Substring(0, c).Trim()] = line.Substring(c + 1).Trim();
            }
            // Only a body sized by Content-Length is read: a request with chunked
            // Transfer-Encoding, which HTTP/1.1 allows, keeps an empty Body here.
            if (req.Headers.TryGetValue("Content-Length", out var cl) && int.TryParse(cl, out int len) && len > 0)
            {
                req.Body = ReadExactly(s, len);
            }
            return req;
        }

        public static void WriteResponse(Stream s, Response r)
        {
            // Every answer closes the connection, so there is no keep-alive: each request needs a
            // connection of its own.
            string head = $"HTTP/1.1 {r.Status} {Reason(r.Status)}\r\nContent-Type: {r.ContentType}\r\nContent-Length: {r.Body.Length}\r\nConnection: close\r\n\r\n";
            var h = Encoding.ASCII.GetBytes(head);
            s.Write(h, 0, h.Length);
            s.Write(r.Body, 0, r.Body.Length);
            s.Flush();
        }

        static string Reason(int status) => status switch
        {
            200 => "OK", 400 => "Bad Request", 404 => "Not Found", 500 => "Internal Server Error", _ => "Status",
        };

        public static Dictionary<string, string> ParseUrlEncoded(string text)
        {
            var d = new Dictionary<string, string>();
            foreach (var pair in (text ?? "").Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int e = pair.IndexOf('=');
                string k = WebUtility.UrlDecode(e < 0 ? pair : pair.Substring(0, e));
                string v = e < 0 ? "" : WebUtility.UrlDecode(pair.Substring(e + 1));
                d[k] = v;
            }
            return d;
        }

        // Form fields of a body: application/x-www-form-urlencoded (WWWForm's encoding).
        public static Dictionary<string, string> ParseForm(Request req)
        {
            if (req.Body.Length == 0) return new Dictionary<string, string>();
            req.Headers.TryGetValue("Content-Type", out var ct);
            ct ??= "";
            string body = Encoding.UTF8.GetString(req.Body);
            if (ct.Length == 0 || ct.StartsWith("application/x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase))
                return ParseUrlEncoded(body);
            // Other content types give no fields, so a multipart/form-data body, which WWWForm
            // sends once binary data is added, reads as empty here.
            return new Dictionary<string, string>();
        }
    }
}
