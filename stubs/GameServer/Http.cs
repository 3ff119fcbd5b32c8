// Stand-in for the game's web servers (not available): a small HTTP/1.1 responder on 127.0.0.1. The client's
// requests reach it because the engine stand-in sends every "*.example" (and fixed-IP) address here, keeping path
// and query, so requests are told apart by the end of their path, not by host: version_verify.php, param.php,
// serverlist.php, bundles under /bundle/an/<version>/<name>.gs (files in the data folder), pregetdevice.php and
// preget_adID.php, the log uploads .cgi27 and .cgi280, the customer service page report.php, the head icon upload
// upload.ace.php and /uploads/<n>.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace GameServer
{
    internal sealed class Http
    {
        private readonly Server mServer;
        private readonly TcpListener mListener;
        private readonly Dictionary<string, byte[]> mUploadedIcons = new Dictionary<string, byte[]>();

        public int Port { get { return ((IPEndPoint)mListener.LocalEndpoint).Port; } }

        public Http(Server _server, int _port)
        {
            mServer = _server;
            mListener = new TcpListener(IPAddress.Loopback, _port);
            mListener.Start();
            Task.Run(AcceptLoop);
        }

        public void Stop()
        {
            mListener.Stop();
        }

        private async Task AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try { client = await mListener.AcceptTcpClientAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => Serve(client));
            }
        }

        private void Serve(TcpClient _client)
        {
            using (_client)
            {
                try
                {
                    NetworkStream stream = _client.GetStream();
                    string head = ReadHead(stream);
                    if (head == null) return;
                    string[] lines = head.Split("\r\n");
                    string[] first = lines[0].Split(' ');
                    int length = 0;
                    string contentType = string.Empty;
                    foreach (string line in lines)
                    {
                        int colon = line.IndexOf(':');
                        if (colon < 0) continue;
                        string name = line.Substring(0, colon).Trim().ToLowerInvariant();
                        if (name == "content-length") length = int.Parse(line.Substring(colon + 1).Trim());
                        if (name == "content-type") contentType = line.Substring(colon + 1).Trim();
                    }
                    byte[] body = new byte[length];
                    for (int read = 0; read < length;)
                    {
                        int n = stream.Read(body, read, length - read);
                        if (n <= 0) return;
                        read += n;
                    }
                    string target = first.Length > 1 ? first[1] : "/";
                    int q = target.IndexOf('?');
                    string path = q < 0 ? target : target.Substring(0, q);
                    Dictionary<string, string> param = ParseForm(q < 0 ? string.Empty : target.Substring(q + 1));
                    if (!contentType.StartsWith("multipart/"))
                        foreach (var kv in ParseForm(Encoding.UTF8.GetString(body))) param[kv.Key] = kv.Value;

                    int status = 200;
                    byte[] reply = Route(Uri.UnescapeDataString(path), param, body, ref status);
                    string header = string.Format("HTTP/1.1 {0} {1}\r\nContent-Length: {2}\r\nContent-Type: {3}\r\nConnection: close\r\n\r\n",
                        status, status == 200 ? "OK" : "Not Found", reply.Length, path.EndsWith(".gs") ? "application/octet-stream" : "text/plain; charset=utf-8");
                    stream.Write(Encoding.ASCII.GetBytes(header));
                    stream.Write(reply);
                }
                catch (Exception e)
                {
                    Server.Log("http: " + e.Message);
                }
            }
        }

        private static string ReadHead(Stream _stream)
        {
            StringBuilder sb = new StringBuilder();
            int b;
            while ((b = _stream.ReadByte()) >= 0)
            {
                sb.Append((char)b);
                if (sb.Length >= 4 && sb[sb.Length - 1] == '\n' && sb.ToString(sb.Length - 4, 4) == "\r\n\r\n")
                    return sb.ToString(0, sb.Length - 4);
            }
            return null;
        }

        private static Dictionary<string, string> ParseForm(string _text)
        {
            var form = new Dictionary<string, string>();
            foreach (string pair in _text.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string key = eq < 0 ? pair : pair.Substring(0, eq);
                string value = eq < 0 ? string.Empty : pair.Substring(eq + 1);
                form[Uri.UnescapeDataString(key.Replace('+', ' '))] = Uri.UnescapeDataString(value.Replace('+', ' '));
            }
            return form;
        }

        private byte[] Route(string _path, Dictionary<string, string> _param, byte[] _body, ref int _status)
        {
            string text = null;
            if (_path.EndsWith("/version_verify.php"))
                text = VersionVerify(_param);
            else if (_path.EndsWith("/param.php"))
                text = Param().ToJsonString();
            else if (_path.EndsWith("/serverlist.php"))
                text = new JsonArray("127.0.0.1", mServer.TcpPort, mServer.TcpPort, "stand-in", 1, 0, "").ToJsonString();
            else if (_path.EndsWith(".gs") && _path.Contains("/an/"))
                return Bundle(_path.Substring(_path.IndexOf("/an/") + 4), ref _status);
            else if (_path.EndsWith("/pregetdevice.php") || _path.EndsWith("/preget_adID.php"))
            {
                mServer.Record(string.Format("device {0}: uuid={1} ver={2}", _path.Substring(_path.LastIndexOf('/') + 1), Get(_param, "uuid"), Get(_param, "client_ver")));
                text = "OK";
            }
            else if (_path.EndsWith("/.cgi27") || _path.EndsWith("/.cgi280"))
            {
                // FailureHandle sends extra={"log": base64(gzip(text))}, LogSender data=base64(gzip(text))
                string packed = _param.ContainsKey("extra") ? (string)JsonNode.Parse(Get(_param, "extra"))["log"] : Get(_param, "data");
                string log = Unpack(packed);
                mServer.Record(string.Format("log upload {0} act={1} ({2} chars): {3}", _path.Substring(_path.LastIndexOf('/') + 1), Get(_param, "act"),
                    log.Length, log.Replace('\n', '|')));
                text = "1";
            }
            else if (_path.EndsWith("/report.php"))
                text = Report(Get(_param, "PSKEY"));
            else if (_path.EndsWith("/upload.ace.php"))
                text = UploadIcon(_param, _body);
            else if (_path.StartsWith("/uploads/"))
            {
                lock (mUploadedIcons)
                {
                    byte[] icon;
                    if (mUploadedIcons.TryGetValue(_path.Substring(9), out icon)) return icon;
                }
            }
            if (text == null)
            {
                _status = 404;
                return new byte[0];
            }
            return Encoding.UTF8.GetBytes(text);
        }

        /// <summary>The customer service page (report.php): the visit is counted in the record of the session key's player;
        /// [1, visits], or [0] without a session.</summary>
        private string Report(string _sessionKey)
        {
            string account = mServer.Players.AccountOfSession(_sessionKey);
            if (account == null) return new JsonArray(0).ToJsonString();
            int visits = mServer.Players.Change(mServer.Players.Find(account, null), p =>
            {
                p["reports"] = (p["reports"] == null ? 0 : (int)p["reports"]) + 1;
                return (int)p["reports"];
            });
            mServer.Record("report: " + account + " (" + visits + ")");
            return new JsonArray(1, visits).ToJsonString();
        }

        private static string Unpack(string _base64)
        {
            try
            {
                using (var gzip = new System.IO.Compression.GZipStream(new MemoryStream(Convert.FromBase64String(_base64 ?? "")), System.IO.Compression.CompressionMode.Decompress))
                using (var reader = new StreamReader(gzip, Encoding.UTF8))
                    return reader.ReadToEnd();
            }
            catch (Exception) { return _base64 ?? string.Empty; }
        }

        private static string Get(Dictionary<string, string> _param, string _key)
        {
            string v;
            return _param.TryGetValue(_key, out v) ? v : string.Empty;
        }

        /// <summary>[code, {googleplay, apk, title, message, version, url}]: the server setting picks the code.</summary>
        private string VersionVerify(Dictionary<string, string> _param)
        {
            int code = mServer.VersionCode;
            string[] titles = { "Service unavailable", "", "Update required", "Update available", "Notice" };
            var info = new JsonObject
            {
                ["googleplay"] = mServer.BaseUrl + "/store",
                ["apk"] = mServer.BaseUrl + "/app.apk",
                ["title"] = code >= 0 && code < titles.Length ? titles[code] : string.Empty,
                ["message"] = code == 1 ? string.Empty : "Client version " + Get(_param, "ver") + " (" + Get(_param, "lang") + ")",
                ["version"] = "9.9.9",
                ["url"] = mServer.BaseUrl + "/notice",
            };
            return new JsonArray(code, info).ToJsonString();
        }

        /// <summary>The config Param.DecodingParam reads: every address points back at this server.</summary>
        private JsonObject Param()
        {
            string b = mServer.BaseUrl;
            return new JsonObject
            {
                ["bundle"] = new JsonArray(b + "/bundle"),
                ["icon"] = new JsonArray(b + "/icon"),
                ["icon_language"] = new JsonArray(b + "/icon_lang"),
                ["mapList"] = new JsonArray("mp_1002"),
                ["testServer"] = b + "/serverlist.php",
                ["crcCheck"] = 0,
                ["bundle_mapping"] = new JsonArray(new JsonObject { ["ver"] = "0", ["bundle"] = "v1" }),
                ["exerciseMap"] = new JsonObject { ["1"] = new JsonArray("mp_1002", "mp_2001"), ["8"] = new JsonArray("mp_1002") },
            };
        }

        /// <summary>A bundle file: data/&lt;name&gt;.gs, the version folder in front of the name being optional.</summary>
        private byte[] Bundle(string _rest, ref int _status)
        {
            if (!_rest.Contains(".."))
            {
                int slash = _rest.IndexOf('/');
                foreach (string name in new[] { _rest, slash < 0 ? _rest : _rest.Substring(slash + 1) })
                {
                    string file = Path.Combine(mServer.DataDir, name.ToLowerInvariant());
                    if (File.Exists(file)) return File.ReadAllBytes(file);
                }
            }
            // art (models, pictures, sounds) is not shipped: such a bundle is empty and the engine stand-in gives
            // placeholders for what is asked of it; data, language text and the "_ref" lists must exist
            bool isData = ("/" + _rest).Contains("/data/") || ("/" + _rest).Contains("/lang/") || _rest.EndsWith("_ref.gs");
            if (!isData && !_rest.Contains(".."))
                return Encoding.UTF8.GetBytes("{}");
            Server.Log("no bundle " + _rest);
            _status = 404;
            return new byte[0];
        }

        private static int IndexOf(byte[] _data, string _mark, int _from)
        {
            byte[] mark = Encoding.ASCII.GetBytes(_mark);
            for (int i = Math.Max(_from, 0); i + mark.Length <= _data.Length; i++)
                if (_data.AsSpan(i, mark.Length).SequenceEqual(mark)) return i;
            return -1;
        }

        /// <summary>Keeps the uploaded picture and answers where it can be fetched.</summary>
        private string UploadIcon(Dictionary<string, string> _param, byte[] _body)
        {
            string account = mServer.Players.AccountOfSession(Get(_param, "PSKEY"));
            if (account == null)
                return new JsonObject { ["result"] = 0, ["err"] = "E0271" }.ToJsonString();
            string name = account + "_" + DateTime.UtcNow.Ticks + ".jpg";
            int start = IndexOf(_body, "\r\n\r\n", 0) + 4, end = IndexOf(_body, "\r\n--", start);
            byte[] picture = start < 4 || end < 0 ? _body : _body[start..end];
            lock (mUploadedIcons) mUploadedIcons[name] = picture;
            string url = mServer.BaseUrl + "/uploads/" + name;
            mServer.Players.SetMugshot(account, url);
            mServer.Record("icon upload " + account + ": " + picture.Length + " bytes");
            return new JsonObject { ["result"] = 1, ["url"] = url }.ToJsonString();
        }
    }
}
