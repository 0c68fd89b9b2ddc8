// Stand-in for the Thrift C# runtime's TBase/TAbstractBase: what every generated struct implements.
namespace Thrift.Protocol
{
    public interface TAbstractBase
    {
        void Write(TProtocol oprot);
    }

    public interface TBase : TAbstractBase
    {
        void Read(TProtocol iprot);
    }
}
