// Stand-in for Unity's WWW, UnityWebRequest and Ping: a request runs over WebRequest on a worker thread; the frame loop sees it finish.
using System;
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

    public class DownloadHandlerBuffer : DownloadHandler
    {
    }

    public class UploadHandler
    {
        internal byte[] bytes;
    }

    public class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data) { bytes = data; }
    }

    public class UnityWebRequest
    {
        readonly string url;
        readonly string method = "GET";
        readonly UploadHandler uploadHandler;
        volatile bool done;

        UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
        {
            this.url = url;
            this.method = method;
            // A null download handler is swapped for an empty one that still receives the response
            // body. In Unity the handler stays null and the body is dropped.
            this.downloadHandler = downloadHandler ?? new DownloadHandler();
            this.uploadHandler = uploadHandler;
        }
        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri); }

        public DownloadHandler downloadHandler { get; } = new DownloadHandler();
        public string error { get; private set; }
        public bool isDone { get { return done; } }

        public AsyncOperation SendWebRequest()
        {
            // Every call starts another thread, so sending the same request twice runs it twice.
            // Unity throws an InvalidOperationException on a second SendWebRequest.
            new Thread(Run) { IsBackground = true, Name = "UnityWebRequest" }.Start();
            return new RequestOperation { request = this };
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
                WebResponse resp;
                var req = WebRequest.Create(url);
                req.Method = method;
                if (uploadHandler != null && uploadHandler.bytes != null)
                {
                    req.ContentType = "application/octet-stream";
                    using (var body = req.GetRequestStream()) body.Write(uploadHandler.bytes, 0, uploadHandler.bytes.Length);
                }
                try { resp = req.GetResponse(); }
                catch (WebException e) when (e.Response is HttpWebResponse) { resp = e.Response; }
                using (resp)
                {
                    var ms = new MemoryStream();
                    using (var s = resp.GetResponseStream()) s.CopyTo(ms);
                    downloadHandler.bytes = ms.ToArray();
                    var http = resp as HttpWebResponse;
                    if (http != null && (int)http.StatusCode >= 400) error = "HTTP/1.1 " + (int)http.StatusCode + " " + http.StatusDescription;
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            done = true;
        }
    }
}

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        readonly UnityWebRequest request;

        public WWW(string url) { request = UnityWebRequest.Get(url); request.SendWebRequest(); }

        // Nothing is cached here: the asset is read from its url.
        public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }
        public static string EscapeURL(string s) { return s == null ? null : Uri.EscapeDataString(s).Replace("%20", "+"); }

        public override bool keepWaiting { get { return !request.isDone; } }
        public bool isDone { get { return request.isDone; } }
        public string error { get { return request.isDone ? request.error : null; } }
        public string text { get { return request.isDone ? request.downloadHandler.text ?? "" : ""; } }
    }

    // No packets are sent: a loopback address answers at once, any other never does.
    public sealed class Ping
    {
        readonly bool local;
        public Ping(string address)
        {
            IPAddress ip;
            local = IPAddress.TryParse(address, out ip) && IPAddress.IsLoopback(ip);
        }
        public bool isDone { get { return local; } }
    }
}
