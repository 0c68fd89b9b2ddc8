// Stand-in for the Thrift C# runtime's TProcessor: a service's server-side dispatcher.
using Thrift.Protocol;

namespace Thrift
{
    public interface TProcessor
    {
        bool Process(TProtocol iprot, TProtocol oprot);
    }
}
