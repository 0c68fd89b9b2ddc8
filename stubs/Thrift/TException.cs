// Stand-in for the Thrift C# runtime's TException: base of every Thrift error.
using System;

namespace Thrift
{
    public class TException : Exception
    {
        public TException() { }

        public TException(string message) : base(message) { }
    }
}
