// Stand-in for the Thrift C# runtime's TTransportException.
namespace Thrift.Transport
{
    public class TTransportException : TException
    {
        public enum ExceptionType
        {
            Unknown,
            NotOpen,
            AlreadyOpen,
            TimedOut,
            EndOfFile,
            Interrupted
        }

        protected ExceptionType type;

        public TTransportException() { }

        public TTransportException(ExceptionType type)
        {
            this.type = type;
        }

        public TTransportException(ExceptionType type, string message) : base(message)
        {
            this.type = type;
        }

        public TTransportException(string message) : base(message) { }

        public ExceptionType Type { get { return type; } }
    }
}
