// Stand-in for the Thrift C# runtime's TProtocolUtil: skipping a value is ApacheThrift's.
extern alias apache;
using System.Threading;

namespace Thrift.Protocol
{
    public static class TProtocolUtil
    {
        public static void Skip(TProtocol prot, TType type)
        {
            TProtocol.Run(apache::Thrift.Protocol.Utilities.TProtocolUtil.SkipAsync(prot.inner, (apache::Thrift.Protocol.Entities.TType)type, CancellationToken.None));
        }
    }
}
