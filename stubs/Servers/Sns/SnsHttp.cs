// Stand-in helpers for the social-network stand-in servers (Twitter, Facebook, YouTube): reading query strings,
// forms, OAuth 1.0 headers and multipart bodies, and computing OAuth 1.0 HMAC-SHA1 signatures.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace Ixtelin.Stubs.Servers.Sns
{
    /// <summary>One part of a multipart body.</summary>
    public class SnsPart
    {
        public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public string Name;
        public string FileName;
        public byte[] Data;

        public string Text { get { return Encoding.UTF8.GetString(Data); } }
    }

    internal static class SnsHttp
    {
        private static readonly Encoding Latin1 = Encoding.GetEncoding("iso-8859-1");

        internal static string NewToken()
        {
            return Guid.NewGuid().ToString("N");
        }

        /// <summary>Pairs of "a=1&amp;b=2", percent-decoded ('+' stays '+').</summary>
        internal static List<KeyValuePair<string, string>> ParsePairs(string text)
        {
            var pairs = new List<KeyValuePair<string, string>>();
            foreach (string item in (text ?? "").Split('&'))
            {
                if (item.Length == 0)
                    continue;
                int eq = item.IndexOf('=');
                string key = eq < 0 ? item : item.Substring(0, eq);
                string value = eq < 0 ? "" : item.Substring(eq + 1);
                pairs.Add(new KeyValuePair<string, string>(Uri.UnescapeDataString(key), Uri.UnescapeDataString(value)));
            }
            return pairs;
        }

        /// <summary>The query string of the request as it was sent.</summary>
        internal static List<KeyValuePair<string, string>> Query(HttpListenerContext context)
        {
            string raw = context.Request.RawUrl;
            int q = raw.IndexOf('?');
            return ParsePairs(q < 0 ? "" : raw.Substring(q + 1));
        }

        /// <summary>An application/x-www-form-urlencoded body ('+' is a space there).</summary>
        internal static Dictionary<string, string> Form(HttpListenerContext context)
        {
            return ParsePairs(StubServer.ReadBody(context).Replace("+", "%20"))
                .GroupBy(p => p.Key).ToDictionary(g => g.Key, g => g.First().Value);
        }

        /// <summary>The parameters of an "OAuth k="v", …" header (quoted or not), decoded; empty without one.</summary>
        internal static Dictionary<string, string> OAuthHeader(HttpListenerContext context)
        {
            var result = new Dictionary<string, string>();
            string header = context.Request.Headers["Authorization"];
            // The scheme name is matched case-sensitively here, whereas HTTP treats authentication
            // scheme names as case-insensitive, so a header starting "oauth " gives an empty
            // result.
            if (header == null || !header.StartsWith("OAuth ", StringComparison.Ordinal))
                return result;
            foreach (string item in header.Substring(6).Split(','))
            {
                int eq = item.IndexOf('=');
                if (eq < 0)
                    continue;
                result[item.Substring(0, eq).Trim()] = Uri.UnescapeDataString(item.Substring(eq + 1).Trim().Trim('"'));
            }
            return result;
        }

        /// <summary>RFC 3986 percent-encoding, as OAuth 1.0 signs.</summary>
        internal static string Encode(string value)
        {
            var sb = new StringBuilder();
            foreach (byte b in Encoding.UTF8.GetBytes(value ?? ""))
            {
                char c = (char)b;
                if ((c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || (c >= '0' && c <= '9') || c == '-' || c == '.' || c == '_' || c == '~')
                    sb.Append(c);
                else
                    sb.Append('%').Append(b.ToString("X2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// The OAuth 1.0 HMAC-SHA1 signature of a request: method, the address without query, and all
        /// parameters (query, oauth_* but the signature, form fields) sorted, signed with both secrets.
        /// </summary>
        internal static string Signature(string method, Uri url, IEnumerable<KeyValuePair<string, string>> parameters, string consumerSecret, string tokenSecret)
        {
            string baseUrl = url.Scheme.ToLowerInvariant() + "://" + url.Authority.ToLowerInvariant() + url.AbsolutePath;
            string paramString = string.Join("&", parameters
                .Where(p => p.Key != "oauth_signature")
                .Select(p => Encode(p.Key) + "=" + Encode(p.Value))
                .OrderBy(s => s, StringComparer.Ordinal));
            string signatureBase = method.ToUpperInvariant() + "&" + Encode(baseUrl) + "&" + Encode(paramString);
            using (var hmac = new HMACSHA1(Encoding.ASCII.GetBytes(Encode(consumerSecret) + "&" + Encode(tokenSecret))))
                return Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(signatureBase)));
        }

        /// <summary>
        /// The parts of a multipart body (form-data or related), by the boundary of its Content-Type.
        /// Lines may end in CRLF or in LF alone.
        /// </summary>
        internal static List<SnsPart> Multipart(HttpListenerContext context)
        {
            string contentType = context.Request.ContentType ?? "";
            int at = contentType.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
            if (at < 0)
                throw new InvalidDataException("no multipart boundary");
            string boundary = contentType.Substring(at + 9).Split(';')[0].Trim().Trim('"');
            byte[] bytes;
            using (var ms = new MemoryStream())
            {
                context.Request.InputStream.CopyTo(ms);
                bytes = ms.ToArray();
            }
            string body = Latin1.GetString(bytes);
            string delimiter = "--" + boundary;
            var parts = new List<SnsPart>();
            int pos = body.IndexOf(delimiter, StringComparison.Ordinal);
            while (pos >= 0)
            {
                int start = pos + delimiter.Length;
                if (string.CompareOrdinal(body, start, "--", 0, 2) == 0)
                    break;
                start = body.IndexOf('\n', start) + 1;
                int next = body.IndexOf(delimiter, start, StringComparison.Ordinal);
                if (start == 0 || next < 0)
                    break;
                int end = next;
                if (end > start && body[end - 1] == '\n') end--;
                if (end > start && body[end - 1] == '\r') end--;
                string raw = body.Substring(start, end - start);
                int crlf = raw.IndexOf("\r\n\r\n", StringComparison.Ordinal), lf = raw.IndexOf("\n\n", StringComparison.Ordinal);
                int headerEnd = crlf >= 0 && (lf < 0 || crlf < lf) ? crlf : lf;
                int separator = headerEnd == crlf ? 4 : 2;
                var part = new SnsPart();
                foreach (string line in raw.Substring(0, Math.Max(headerEnd, 0)).Split('\n'))
                {
                    int colon = line.IndexOf(':');
                    if (colon > 0)
                        part.Headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
                }
                part.Data = headerEnd < 0 ? new byte[0] : Latin1.GetBytes(raw.Substring(headerEnd + separator));
                string disposition;
                if (part.Headers.TryGetValue("Content-Disposition", out disposition))
                {
                    part.Name = DispositionValue(disposition, "name");
                    part.FileName = DispositionValue(disposition, "filename");
                }
                parts.Add(part);
                pos = next;
            }
            return parts;
        }

        private static string DispositionValue(string disposition, string key)
        {
            foreach (string item in disposition.Split(';'))
            {
                string[] kv = item.Trim().Split(new[] { '=' }, 2);
                // Parameter names match case-sensitively and filename* is never read, whereas
                // Content-Disposition parameter names are case-insensitive and filename* carries
                // an encoded file name.
                if (kv.Length == 2 && kv[0] == key)
                    return Encoding.UTF8.GetString(Latin1.GetBytes(kv[1].Trim('"')));
            }
            return null;
        }
    }
}
