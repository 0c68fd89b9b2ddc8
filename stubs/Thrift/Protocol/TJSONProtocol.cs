// Stand-in for the Thrift C# runtime's TJSONProtocol; the encoding is ApacheThrift's TJsonProtocol.
extern alias apache;
using Thrift.Transport;

namespace Thrift.Protocol
{
    public class TJSONProtocol : TProtocol
    {
        public TJSONProtocol(TTransport trans)
            : base(trans, t => new apache::Thrift.Protocol.TJsonProtocol(t)) { }
    }
}
