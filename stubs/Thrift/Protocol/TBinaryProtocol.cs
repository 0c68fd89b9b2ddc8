// Stand-in for the Thrift C# runtime's TBinaryProtocol; the encoding is ApacheThrift's.
extern alias apache;
using Thrift.Transport;

namespace Thrift.Protocol
{
    public class TBinaryProtocol : TProtocol
    {
        public TBinaryProtocol(TTransport trans)
            : base(trans, t => new apache::Thrift.Protocol.TBinaryProtocol(t)) { }
    }
}
