// Stand-in for UnityEngine.WWW, WWWForm and UnityEngine.Networking.UnityWebRequest (engine not available): real HTTP through
// HttpClient, plus file:// reads. Setting: env IXVIREX_SERVER (e.g. http://127.0.0.1:8500) - every request to a host ending in
// ".example" or to 203.0.113.10 goes to that base instead (same path and query). Only loopback hosts are ever contacted: any
// other destination (including those hosts when the setting is unset) fails at once with an error, without touching the network.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    internal static partial class HttpRoute
    {
        internal static readonly HttpClient s_Client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };

        /// <summary>The address a request really goes to, or null (with the error) when it must not leave this machine.</summary>
        internal static Uri Resolve(string url, out string error)
        {
            error = null;
            Uri u;
            if (!Uri.TryCreate(url, UriKind.Absolute, out u)) { error = "Malformed URL: " + url; return null; }
            if (u.IsFile) return u;
            string host = u.Host.ToLowerInvariant();
            if (host.EndsWith(".example") || host == "203.0.113.10")
            {
                string server = Environment.GetEnvironmentVariable("IXVIREX_SERVER");
                if (string.IsNullOrEmpty(server)) { error = "Cannot connect to destination host (no IXVIREX_SERVER set)"; return null; }
                u = new Uri(server.TrimEnd('/') + u.PathAndQuery);
                host = u.Host.ToLowerInvariant();
            }
            if (host != "127.0.0.1" && host != "localhost" && host != "[::1]" && host != "::1")
            {
                error = "Cannot resolve destination host";
                return null;
            }
            return u;
        }
    }

    public partial class WWW : CustomYieldInstruction, IDisposable
    {
        private readonly string m_Url;
        private readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
        private volatile bool m_Done;
        private byte[] m_Bytes = new byte[0];
        private string m_Error;
        private Dictionary<string, string> m_Headers = new Dictionary<string, string>();
        private float m_Progress, m_UploadProgress;
        private Texture2D m_Texture;
        private AssetBundle m_Bundle;

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            m_Url = url;
            string error;
            Uri target = HttpRoute.Resolve(url, out error);
            if (target == null) { Finish(null, error); return; }
            Task.Run(() => Fetch(target, postData, headers));
        }

        private async Task Fetch(Uri target, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                if (target.IsFile) { Finish(File.ReadAllBytes(target.LocalPath), null); return; }
                HttpRequestMessage req = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, target);
                if (postData != null)
                {
                    req.Content = new ByteArrayContent(postData);
                    req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                }
                if (headers != null)
                    foreach (KeyValuePair<string, string> h in headers)
                        if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null)
                        {
                            req.Content.Headers.Remove(h.Key);
                            req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                m_UploadProgress = 1f;
                using (HttpResponseMessage resp = await HttpRoute.s_Client.SendAsync(req, m_Cancel.Token))
                {
                    Dictionary<string, string> hs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    hs["STATUS"] = "HTTP/1.1 " + (int)resp.StatusCode + " " + resp.ReasonPhrase;
                    foreach (var h in resp.Headers) hs[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                    foreach (var h in resp.Content.Headers) hs[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
                    m_Headers = hs;
                    byte[] body = await resp.Content.ReadAsByteArrayAsync();
                    Finish(body, resp.IsSuccessStatusCode ? null : (int)resp.StatusCode + " " + resp.ReasonPhrase);
                }
            }
            catch (Exception e)
            {
                Finish(null, e is OperationCanceledException ? "Request aborted" : e.GetBaseException().Message);
            }
        }
        private void Finish(byte[] body, string error)
        {
            if (body != null) m_Bytes = body;
            m_Error = error;
            m_Progress = 1f;
            m_UploadProgress = 1f;
            m_Done = true;
        }

        public string url { get { return m_Url; } }
        public bool isDone { get { return m_Done; } }
        public override bool keepWaiting { get { return !m_Done; } }
        /// <summary>
        /// The progress stays 0 until the download ends and then jumps to 1, unlike Unity, which
        /// reports progress while the data arrives.
        /// </summary>
        public float progress { get { return m_Done ? 1f : m_Progress; } }
        public float uploadProgress { get { return m_UploadProgress; } }
        /// <summary>
        /// Reads 0 until the request has ended, unlike Unity, which counts the bytes as they
        /// arrive.
        /// </summary>
        public int bytesDownloaded { get { return m_Done ? m_Bytes.Length : 0; } }
        /// <summary>
        /// The value is stored but nothing in this stub reads it, so it has no effect on the
        /// request.
        /// </summary>
        public ThreadPriority threadPriority { get; set; }
        public string error { get { return m_Done ? m_Error : null; } }
        public Dictionary<string, string> responseHeaders { get { return m_Headers; } }
        public byte[] bytes { get { return m_Done ? m_Bytes : new byte[0]; } }
        public string text
        {
            get
            {
                if (!m_Done) return "";
                string s = Encoding.UTF8.GetString(m_Bytes);
                return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
            }
        }
        public Texture2D texture
        {
            get
            {
                if (m_Texture == null) { m_Texture = new Texture2D(2, 2); if (m_Done) m_Texture.LoadImage(m_Bytes); }
                return m_Texture;
            }
        }
        /// <summary>
        /// Returns the same readable texture as texture, unlike Unity, which gives a separate
        /// texture whose pixels cannot be read back.
        /// </summary>
        public Texture2D textureNonReadable { get { return texture; } }
        public void LoadImageIntoTexture(Texture2D tex) { if (m_Done) tex.LoadImage(m_Bytes); }
        public AssetBundle assetBundle
        {
            get
            {
                if (m_Bundle == null && m_Done && m_Error == null) m_Bundle = AssetBundle.LoadFromMemory(m_Bytes);
                return m_Bundle;
            }
        }
        public void Dispose() { if (!m_Done) m_Cancel.Cancel(); }

        /// <summary>No download cache here: always a download.</summary>
        public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }
        public static WWW LoadFromCacheOrDownload(string url, int version, uint crc) { return new WWW(url); }
        public static WWW LoadFromCacheOrDownload(string url, Hash128 hash) { return new WWW(url); }
        public static WWW LoadFromCacheOrDownload(string url, Hash128 hash, uint crc) { return new WWW(url); }

        public static string EscapeURL(string s) { return EscapeURL(s, Encoding.UTF8); }
        public static string EscapeURL(string s, Encoding e)
        {
            if (s == null) return null;
            StringBuilder sb = new StringBuilder();
            foreach (byte b in e.GetBytes(s))
            {
                char c = (char)b;
                if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || "-_.!*'()".IndexOf(c) >= 0) sb.Append(c);
                else if (c == ' ') sb.Append('+');
                else sb.Append('%').Append(b.ToString("x2"));
            }
            return sb.ToString();
        }
        public static string UnEscapeURL(string s) { return UnEscapeURL(s, Encoding.UTF8); }
        public static string UnEscapeURL(string s, Encoding e)
        {
            if (s == null) return null;
            List<byte> bytes = new List<byte>();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '+') bytes.Add((byte)' ');
                else if (s[i] == '%' && i + 2 < s.Length && Uri.IsHexDigit(s[i + 1]) && Uri.IsHexDigit(s[i + 2]))
                {
                    bytes.Add(Convert.ToByte(s.Substring(i + 1, 2), 16));
                    i += 2;
                }
                else bytes.AddRange(e.GetBytes(s[i].ToString()));
            }
            return e.GetString(bytes.ToArray());
        }
    }

    /// <summary>Form fields sent as application/x-www-form-urlencoded, or multipart/form-data once binary data is added.</summary>
    public partial class WWWForm
    {
        private readonly List<string> m_Names = new List<string>(), m_Files = new List<string>(), m_Types = new List<string>();
        private readonly List<byte[]> m_Data = new List<byte[]>();
        private readonly string m_Boundary = "----form" + Guid.NewGuid().ToString("N");
        private bool m_Multipart;

        public void AddField(string fieldName, string value) { AddField(fieldName, value, Encoding.UTF8); }
        public void AddField(string fieldName, string value, Encoding e) { Add(fieldName, e.GetBytes(value ?? ""), null, "text/plain; charset=\"utf-8\""); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
        public void AddBinaryData(string fieldName, byte[] contents) { AddBinaryData(fieldName, contents, null, null); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName) { AddBinaryData(fieldName, contents, fileName, null); }
        public void AddBinaryData(string fieldName, byte[] contents, string fileName, string mimeType)
        {
            m_Multipart = true;
            Add(fieldName, contents, fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream");
        }
        private void Add(string n, byte[] d, string f, string t) { m_Names.Add(n); m_Data.Add(d); m_Files.Add(f); m_Types.Add(t); }

        public Dictionary<string, string> headers
        {
            get
            {
                Dictionary<string, string> h = new Dictionary<string, string>();
                h["Content-Type"] = m_Multipart ? "multipart/form-data; boundary=\"" + m_Boundary + "\"" : "application/x-www-form-urlencoded";
                return h;
            }
        }
        public byte[] data
        {
            get
            {
                MemoryStream ms = new MemoryStream();
                for (int i = 0; i < m_Names.Count; i++)
                {
                    if (m_Multipart)
                    {
                        string head = "--" + m_Boundary + "\r\nContent-Type: " + m_Types[i] + "\r\nContent-disposition: form-data; name=\"" + m_Names[i] + "\""
                            + (m_Files[i] != null ? "; filename=\"" + m_Files[i] + "\"" : "") + "\r\n\r\n";
                        Write(ms, Encoding.UTF8.GetBytes(head));
                        Write(ms, m_Data[i]);
                        Write(ms, Encoding.UTF8.GetBytes("\r\n"));
                    }
                    else
                    {
                        if (i > 0) ms.WriteByte((byte)'&');
                        Write(ms, Encoding.UTF8.GetBytes(WWW.EscapeURL(m_Names[i]) + "=" + WWW.EscapeURL(Encoding.UTF8.GetString(m_Data[i]))));
                    }
                }
                if (m_Multipart) Write(ms, Encoding.UTF8.GetBytes("--" + m_Boundary + "--\r\n"));
                return ms.ToArray();
            }
        }
        private static void Write(Stream s, byte[] b) { s.Write(b, 0, b.Length); }
    }
}

namespace UnityEngine.Networking
{
    /// <summary>A request sent through the same route as WWW; Send returns an operation done when the answer is in.</summary>
    public partial class UnityWebRequest : IDisposable
    {
        private WWW m_Www;
        private readonly byte[] m_Body;
        private readonly Dictionary<string, string> m_Headers = new Dictionary<string, string>();
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }
        private UnityWebRequest(string url, string method, byte[] body, string contentType) : this(url, method)
        {
            m_Body = body;
            if (contentType != null) m_Headers["Content-Type"] = contentType;
        }
        public string url { get; set; }
        public string method { get; set; }
        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, "GET"); }
        public static UnityWebRequest Post(string uri, WWWForm form) { return new UnityWebRequest(uri, "POST", form.data, form.headers["Content-Type"]); }
        public static UnityWebRequest Post(string uri, string postData)
        {
            return new UnityWebRequest(uri, "POST", Encoding.UTF8.GetBytes(postData ?? ""), "application/x-www-form-urlencoded");
        }
        public void SetRequestHeader(string name, string value) { m_Headers[name] = value; }
        public AsyncOperation Send() { return SendWebRequest(); }
        public AsyncOperation SendWebRequest()
        {
            // The method property is not passed on: WWW sends a POST whenever there is a body and
            // a GET otherwise, so a PUT or DELETE never goes out as such, unlike Unity, which
            // sends the method that was set.
            m_Www = new WWW(url, m_Body, m_Headers);
            AsyncOperation op = new AsyncOperation();
            PlayerLoopDriver.WhenDone(() => m_Www.isDone, op.Finish);
            return op;
        }
        public bool isDone { get { return m_Www != null && m_Www.isDone; } }
        public string error { get { return m_Www == null ? null : m_Www.error; } }
        public bool isNetworkError { get { return error != null && responseCode == 0; } }
        public bool isHttpError { get { return responseCode >= 400; } }
        public long responseCode
        {
            get
            {
                string s;
                if (m_Www == null || !m_Www.responseHeaders.TryGetValue("STATUS", out s)) return 0;
                string[] p = s.Split(' ');
                long code;
                return p.Length > 1 && long.TryParse(p[1], out code) ? code : 0;
            }
        }
        public string GetResponseHeader(string name) { string v; return m_Www != null && m_Www.responseHeaders.TryGetValue(name.ToUpperInvariant(), out v) ? v : null; }
        /// <summary>
        /// A new handler wrapping the same WWW is built on every read, unlike Unity, which returns
        /// the one handler attached to the request.
        /// </summary>
        public DownloadHandler downloadHandler { get { return new DownloadHandler(m_Www); } }
        public void Dispose() { if (m_Www != null) m_Www.Dispose(); }
    }

    public partial class DownloadHandler
    {
        private readonly WWW m_Www;
        internal DownloadHandler(WWW www) { m_Www = www; }
        public byte[] data { get { return m_Www == null ? null : m_Www.bytes; } }
        public string text { get { return m_Www == null ? null : m_Www.text; } }
        public bool isDone { get { return m_Www != null && m_Www.isDone; } }
    }
}
