// Stand-in for Unity's WWW, UnityWebRequest and Ping: requests run over WebRequest on a worker thread; the frame loop sees them finish.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using UnityEngine.Networking;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] bytes;
        public byte[] data { get { return bytes; } }
        public string text { get { return bytes == null ? null : System.Text.Encoding.UTF8.GetString(bytes); } }
    }

    public class UnityWebRequest : IDisposable
    {
        volatile bool done;
        byte[] body;

        public string url { get; set; }
        public string method { get; set; }
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; } = new DownloadHandler();
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isDone { get { return done; } }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get { return responseCode >= 400; } }
        internal readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>();
        internal Dictionary<string, string> responseHeaders = new Dictionary<string, string>();

        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, "GET"); }
        public static UnityWebRequest Post(string uri, byte[] data) { return new UnityWebRequest(uri, "POST") { body = data }; }

        public void SetRequestHeader(string name, string value) { requestHeaders[name] = value; }

        public AsyncOperation SendWebRequest()
        {
            var op = new RequestOperation { request = this };
            new Thread(Run) { IsBackground = true, Name = "UnityWebRequest" }.Start();
            return op;
        }

        sealed class RequestOperation : AsyncOperation
        {
            public UnityWebRequest request;
            public override bool isDone { get { return request.done; } }
        }

        void Run()
        {
            try
            {
                var req = WebRequest.Create(url);
                req.Method = method;
                if (timeout > 0) req.Timeout = timeout * 1000;
                var http = req as HttpWebRequest;
                foreach (var h in requestHeaders)
                {
                    if (http != null && h.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)) http.ContentType = h.Value;
                    else req.Headers[h.Key] = h.Value;
                }
                if (body != null)
                {
                    if (http != null && http.ContentType == null) http.ContentType = "application/x-www-form-urlencoded";
                    using (var s = req.GetRequestStream()) s.Write(body, 0, body.Length);
                }
                WebResponse resp;
                try { resp = req.GetResponse(); }
                catch (WebException e) when (e.Response is HttpWebResponse) { resp = e.Response; }
                using (resp)
                {
                    var hr = resp as HttpWebResponse;
                    responseCode = hr != null ? (long)hr.StatusCode : 200;
                    foreach (string k in resp.Headers.Keys) responseHeaders[k.ToUpperInvariant()] = resp.Headers[k];
                    var ms = new MemoryStream();
                    using (var s = resp.GetResponseStream()) s.CopyTo(ms);
                    downloadHandler.bytes = ms.ToArray();
                    if (responseCode >= 400) error = "HTTP/1.1 " + responseCode + " " + hr.StatusDescription;
                }
            }
            catch (Exception e)
            {
                isNetworkError = true;
                error = e.Message;
            }
            done = true;
        }

        public void Dispose() { }
    }
}

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly UnityWebRequest request;

        public WWW(string url) { request = UnityWebRequest.Get(url); request.SendWebRequest(); }
        public WWW(string url, byte[] postData) { request = UnityWebRequest.Post(url, postData); request.SendWebRequest(); }

        // Nothing is cached here: the asset is read from its url.
        public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }
        public static string EscapeURL(string s) { return s == null ? null : Uri.EscapeDataString(s).Replace("%20", "+"); }

        public override bool keepWaiting { get { return !request.isDone; } }
        public bool isDone { get { return request.isDone; } }
        public string error { get { return request.isDone ? request.error : null; } }
        public string text { get { return request.isDone ? request.downloadHandler.text ?? "" : ""; } }
        public byte[] bytes { get { return request.isDone ? request.downloadHandler.data ?? new byte[0] : new byte[0]; } }
        public Dictionary<string, string> responseHeaders { get { return request.responseHeaders; } }
        public void Dispose() { request.Dispose(); }
    }

    // No packets are sent: an address of this machine answers at once, any other never does.
    public sealed class Ping
    {
        readonly bool local;
        public Ping(string address)
        {
            IPAddress ip;
            local = IPAddress.TryParse(address, out ip) && IPAddress.IsLoopback(ip);
        }
        public bool isDone { get { return local; } }
        public int time { get { return local ? 0 : -1; } }
    }
}
