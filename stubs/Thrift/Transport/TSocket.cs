// Stand-in for the Thrift C# runtime's TSocket: a TCP client; a failed or timed-out connect throws SocketException.
using System.IO;
using System.Net.Sockets;

namespace Thrift.Transport
{
    public class TSocket : TStreamTransport
    {
        private TcpClient client;
        private readonly string host;
        private readonly int port;
        private readonly int timeout;

        public TSocket(string host, int port, int timeout)
        {
            this.host = host;
            this.port = port;
            this.timeout = timeout;
        }

        public override bool IsOpen { get { return client != null && client.Connected; } }

        public override void Open()
        {
            if (IsOpen)
                throw new TTransportException(TTransportException.ExceptionType.AlreadyOpen, "Socket already connected");
            if (string.IsNullOrEmpty(host))
                throw new TTransportException(TTransportException.ExceptionType.NotOpen, "Cannot open null host");

            // Unlike the library's TSocket, a port of zero or less is not rejected here with
            // NotOpen. It is passed straight on to the connect call.
            var tcp = new TcpClient();
            tcp.ReceiveTimeout = tcp.SendTimeout = timeout;
            try
            {
                if (timeout > 0)
                {
                    var ar = tcp.BeginConnect(host, port, null, null);
                    if (!ar.AsyncWaitHandle.WaitOne(timeout))
                        throw new SocketException((int)SocketError.TimedOut);
                    tcp.EndConnect(ar);
                }
                else
                    tcp.Connect(host, port);
            }
            catch
            {
                tcp.Close();
                throw;
            }
            client = tcp;
            // Separate buffers for each direction; the client flushes after each message.
            inputStream = new BufferedStream(client.GetStream());
            outputStream = new BufferedStream(client.GetStream());
        }

        public override void Close()
        {
            if (client != null)
            {
                client.Close();
                client = null;
            }
            inputStream = null;
            outputStream = null;
        }
    }
}
