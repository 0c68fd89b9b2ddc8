// Stand-in for the Thrift C# runtime's TApplicationException; its struct is read and written by ApacheThrift.
extern alias apache;
using System.Threading;
using Thrift.Protocol;

namespace Thrift
{
    public class TApplicationException : TException
    {
        public enum ExceptionType
        {
            Unknown,
            UnknownMethod,
            InvalidMessageType,
            WrongMethodName,
            BadSequenceID,
            MissingResult,
            InternalError,
            ProtocolError,
            InvalidTransform,
            InvalidProtocol,
            UnsupportedClientType
        }

        protected ExceptionType type;

        public TApplicationException() { }

        public TApplicationException(ExceptionType type)
        {
            this.type = type;
        }

        public TApplicationException(ExceptionType type, string message) : base(message)
        {
            this.type = type;
        }

        public ExceptionType Type { get { return type; } }

        public static TApplicationException Read(TProtocol iprot)
        {
            var x = TProtocol.Run(apache::Thrift.TApplicationException.ReadAsync(iprot.inner, CancellationToken.None));
            return new TApplicationException((ExceptionType)(int)x.Type, x.Message);
        }

        public void Write(TProtocol oprot)
        {
            var x = new apache::Thrift.TApplicationException((apache::Thrift.TApplicationException.ExceptionType)(int)type, Message);
            TProtocol.Run(x.WriteAsync(oprot.inner, CancellationToken.None));
        }
    }
}
