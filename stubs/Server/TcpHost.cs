// Stand-in for the game's server: a TCP listener on 127.0.0.1, one thread per connection.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Thrift;
using Thrift.Protocol;
using Thrift.Transport;

namespace ServerStandIn
{
    public class TcpHost
    {
        readonly TcpListener listener;
        readonly Action<Stream> serve;
        readonly List<TcpClient> clients = new List<TcpClient>();

        public TcpHost(int port, Action<Stream> serve)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            this.serve = serve;
        }

        // A Thrift binary-protocol connection; newProcessor runs once per connection (the login service keeps its session there).
        public static Action<Stream> Thrift(Func<TProcessor> newProcessor)
        {
            return stream =>
            {
                TProtocol protocol = new TBinaryProtocol(new TStreamTransport(new BufferedStream(stream), new BufferedStream(stream)));
                TProcessor processor = newProcessor();
                try
                {
                    while (processor.Process(protocol, protocol))
                    {
                    }
                }
                catch (TException)
                {
                    // the client left
                }
            };
        }

        public void Start()
        {
            listener.Start();
            new Thread(Accept) { IsBackground = true, Name = "accept " + listener.LocalEndpoint }.Start();
        }

        void Accept()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;  // stopped
                }
                client.NoDelay = true;
                lock (clients) clients.Add(client);
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        void Serve(TcpClient client)
        {
            try
            {
                serve(client.GetStream());
            }
            catch (Exception e)
            {
                if (!(e is IOException || e is ObjectDisposedException)) Console.Error.WriteLine(e);
            }
            finally
            {
                lock (clients) clients.Remove(client);
                client.Close();
            }
        }

        public void Stop()
        {
            listener.Stop();
            lock (clients)
                foreach (TcpClient client in clients.ToArray())
                    client.Close();
        }
    }
}
