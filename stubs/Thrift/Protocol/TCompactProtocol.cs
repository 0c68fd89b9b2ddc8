// Stand-in for the Thrift C# runtime's TCompactProtocol; the encoding is ApacheThrift's.
extern alias apache;
using Thrift.Transport;

namespace Thrift.Protocol
{
    public class TCompactProtocol : TProtocol
    {
        public TCompactProtocol(TTransport trans)
            : base(trans, t => new apache::Thrift.Protocol.TCompactProtocol(t)) { }
    }
}
