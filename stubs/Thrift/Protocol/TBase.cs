namespace Thrift.Protocol { public interface TBase {} public interface TAbstractBase {} }
