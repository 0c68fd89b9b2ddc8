// Stand-in for the Thrift C# runtime's THttpClient: Flush POSTs the buffered request and buffers the reply.
using System;
using System.IO;
using System.Net;

namespace Thrift.Transport
{
    public class THttpClient : TTransport
    {
        private readonly Uri uri;
        private MemoryStream outputStream = new MemoryStream();
        private Stream inputStream;

        public THttpClient(Uri u)
        {
            uri = u;
        }

        public override bool IsOpen { get { return true; } }

        public override void Open()
        {
        }

        public override void Close()
        {
            if (inputStream != null)
            {
                inputStream.Close();
                inputStream = null;
            }
            outputStream = new MemoryStream();
        }

        public override int Read(byte[] buf, int off, int len)
        {
            if (inputStream == null)
                throw new TTransportException(TTransportException.ExceptionType.NotOpen, "No request has been sent");
            return inputStream.Read(buf, off, len);
        }

        public override void Write(byte[] buf, int off, int len)
        {
            outputStream.Write(buf, off, len);
        }

        public override void Flush()
        {
            byte[] data = outputStream.ToArray();
            outputStream = new MemoryStream();
            try
            {
                // Unlike the Thrift runtime's THttpClient, which also sends a "C#/THttpClient"
                // User-Agent and asks for HTTP/1.0, this stub sets only the method, content type,
                // accept header and length, and leaves the library's default protocol version.
                var request = (HttpWebRequest)WebRequest.Create(uri);
                request.Method = "POST";
                request.ContentType = "application/x-thrift";
                request.Accept = "application/x-thrift";
                request.ContentLength = data.Length;
                using (Stream body = request.GetRequestStream())
                    body.Write(data, 0, data.Length);

                var reply = new MemoryStream();
                using (WebResponse response = request.GetResponse())
                using (Stream stream = response.GetResponseStream())
                    stream.CopyTo(reply);
                reply.Position = 0;
                inputStream = reply;
            }
            catch (WebException e)
            {
                throw new TTransportException(TTransportException.ExceptionType.Unknown, "Couldn't connect to server: " + e.Message);
            }
        }
    }
}
