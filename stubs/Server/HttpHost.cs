// Stand-in for the game's server: an HTTP listener on 127.0.0.1; a POST to a service URL is one Thrift call in the protocol its bytes are in, a GET is a page.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Thrift;
using Thrift.Protocol;
using Thrift.Transport;

namespace ServerStandIn
{
    public class HttpHost
    {
        readonly HttpListener listener = new HttpListener();
        readonly Dictionary<string, Func<TProcessor>> services = new Dictionary<string, Func<TProcessor>>();
        readonly Dictionary<string, Func<NameValueCollection, string>> pages = new Dictionary<string, Func<NameValueCollection, string>>();

        static string Key(Uri url)
        {
            return url.Port + url.AbsolutePath.TrimEnd('/');
        }

        // Listens on the URL's port, whatever its host: only 127.0.0.1 is bound.
        void Listen(Uri url)
        {
            string prefix = "http://127.0.0.1:" + url.Port + "/";
            if (!listener.Prefixes.Contains(prefix)) listener.Prefixes.Add(prefix);
        }

        public void AddService(string url, Func<TProcessor> newProcessor)
        {
            Uri uri = new Uri(url);
            services[Key(uri)] = newProcessor;
            Listen(uri);
        }

        public void AddPage(string url, Func<NameValueCollection, string> page)
        {
            Uri uri = new Uri(url);
            pages[Key(uri)] = page;
            Listen(uri);
        }

        public void Start()
        {
            listener.Start();
            new Thread(Accept) { IsBackground = true, Name = "http" }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        void Accept()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;  // stopped
                }
                ThreadPool.QueueUserWorkItem(_ => Serve(context));
            }
        }

        void Serve(HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            try
            {
                string key = Key(context.Request.Url);
                Func<TProcessor> service;
                Func<NameValueCollection, string> page;
                byte[] body;
                if (context.Request.HttpMethod == "POST" && services.TryGetValue(key, out service))
                {
                    body = Call(service(), ReadBody(context.Request));
                    response.ContentType = "application/x-thrift";
                }
                else if (pages.TryGetValue(key, out page))
                {
                    body = Encoding.UTF8.GetBytes(page(context.Request.QueryString) + "\n");
                    response.ContentType = "text/plain; charset=utf-8";
                }
                else
                {
                    response.StatusCode = 404;
                    body = Encoding.UTF8.GetBytes("not found\n");
                }
                response.ContentLength64 = body.Length;
                response.OutputStream.Write(body, 0, body.Length);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                response.StatusCode = 500;
            }
            finally
            {
                response.Close();
            }
        }

        static byte[] ReadBody(HttpListenerRequest request)
        {
            MemoryStream body = new MemoryStream();
            request.InputStream.CopyTo(body);
            return body.ToArray();
        }

        // JSON messages start with '[', compact ones with 0x82, binary ones with 0x80.
        static byte[] Call(TProcessor processor, byte[] request)
        {
            TMemoryBuffer input = new TMemoryBuffer(request);
            TMemoryBuffer output = new TMemoryBuffer();
            TProtocol iprot, oprot;
            if (request.Length > 0 && request[0] == (byte)'[')
            {
                iprot = new TJSONProtocol(input);
                oprot = new TJSONProtocol(output);
            }
            else if (request.Length > 0 && request[0] == 0x82)
            {
                iprot = new TCompactProtocol(input);
                oprot = new TCompactProtocol(output);
            }
            else
            {
                iprot = new TBinaryProtocol(input);
                oprot = new TBinaryProtocol(output);
            }
            processor.Process(iprot, oprot);
            return output.GetBuffer();
        }
    }
}
