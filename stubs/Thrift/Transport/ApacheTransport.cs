// Stand-in plumbing: lets an ApacheThrift protocol read and write through one of our synchronous transports.
extern alias apache;
using System.Threading;
using System.Threading.Tasks;

namespace Thrift.Transport
{
    internal sealed class ApacheTransport : apache::Thrift.Transport.TEndpointTransport
    {
        private readonly TTransport trans;

        public ApacheTransport(TTransport trans) : base(new apache::Thrift.TConfiguration())
        {
            this.trans = trans;
        }

        public override bool IsOpen { get { return trans.IsOpen; } }

        public override Task OpenAsync(CancellationToken cancellationToken)
        {
            trans.Open();
            return Task.CompletedTask;
        }

        public override void Close()
        {
            trans.Close();
        }

        public override ValueTask<int> ReadAsync(byte[] buffer, int offset, int length, CancellationToken cancellationToken)
        {
            return new ValueTask<int>(trans.Read(buffer, offset, length));
        }

        public override Task WriteAsync(byte[] buffer, int offset, int length, CancellationToken cancellationToken)
        {
            trans.Write(buffer, offset, length);
            return Task.CompletedTask;
        }

        public override Task FlushAsync(CancellationToken cancellationToken)
        {
            trans.Flush();
            return Task.CompletedTask;
        }

        /// <summary>
        /// This body is empty, so disposing the Apache-side protocol never closes the wrapped
        /// transport. TProtocol.Dispose disposes that transport itself.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
        }
    }
}
