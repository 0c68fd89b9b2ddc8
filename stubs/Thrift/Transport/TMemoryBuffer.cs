// Stand-in for the Thrift C# runtime's TMemoryBuffer, with the (de)serialize helpers the game calls.
using System.IO;
using Thrift.Protocol;

namespace Thrift.Transport
{
    public class TMemoryBuffer : TTransport
    {
        private readonly MemoryStream byteStream;

        public TMemoryBuffer()
        {
            byteStream = new MemoryStream();
        }

        public TMemoryBuffer(byte[] buf)
        {
            byteStream = new MemoryStream(buf);
        }

        public override bool IsOpen { get { return true; } }

        public override void Open()
        {
        }

        public override void Close()
        {
        }

        public override int Read(byte[] buf, int off, int len)
        {
            return byteStream.Read(buf, off, len);
        }

        public override void Write(byte[] buf, int off, int len)
        {
            byteStream.Write(buf, off, len);
        }

        public byte[] GetBuffer()
        {
            return byteStream.ToArray();
        }

        public static byte[] Serialize(TAbstractBase s)
        {
            var trans = new TMemoryBuffer();
            s.Write(new TBinaryProtocol(trans));
            return trans.GetBuffer();
        }

        public static T DeSerialize<T>(byte[] buf) where T : TBase, new()
        {
            var t = new T();
            t.Read(new TBinaryProtocol(new TMemoryBuffer(buf)));
            return t;
        }

        public static byte[] SerializeCompact(TAbstractBase s)
        {
            var trans = new TMemoryBuffer();
            s.Write(new TCompactProtocol(trans));
            return trans.GetBuffer();
        }

        public static T DeSerializeCompact<T>(byte[] buf) where T : TBase, new()
        {
            var t = new T();
            t.Read(new TCompactProtocol(new TMemoryBuffer(buf)));
            return t;
        }
    }
}
