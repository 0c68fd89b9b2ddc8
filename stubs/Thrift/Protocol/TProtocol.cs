// Stand-in for the Thrift C# runtime's synchronous TProtocol; each call is handed to an ApacheThrift protocol.
extern alias apache;
using System;
using System.Threading;
using System.Threading.Tasks;
using Thrift.Transport;
using A = apache::Thrift.Protocol.Entities;

namespace Thrift.Protocol
{
    public abstract class TProtocol : IDisposable
    {
        protected TTransport trans;
        internal readonly apache::Thrift.Protocol.TProtocol inner;

        /// <summary>
        /// Unlike the library's protected constructor, which takes only a transport, this one is
        /// internal and also takes a factory, so only classes in this assembly can derive from
        /// TProtocol here.
        /// </summary>
        internal TProtocol(TTransport trans, Func<apache::Thrift.Transport.TTransport, apache::Thrift.Protocol.TProtocol> create)
        {
            this.trans = trans;
            inner = create(new ApacheTransport(trans));
        }

        public TTransport Transport { get { return trans; } }

        public void Dispose()
        {
            trans.Dispose();
        }

        public void WriteMessageBegin(TMessage message) { Run(inner.WriteMessageBeginAsync(new A.TMessage(message.Name, (A.TMessageType)message.Type, message.SeqID), None)); }
        public void WriteMessageEnd() { Run(inner.WriteMessageEndAsync(None)); }
        public void WriteStructBegin(TStruct struc) { Run(inner.WriteStructBeginAsync(new A.TStruct(struc.Name), None)); }
        public void WriteStructEnd() { Run(inner.WriteStructEndAsync(None)); }
        public void WriteFieldBegin(TField field) { Run(inner.WriteFieldBeginAsync(new A.TField(field.Name, (A.TType)field.Type, field.ID), None)); }
        public void WriteFieldEnd() { Run(inner.WriteFieldEndAsync(None)); }
        public void WriteFieldStop() { Run(inner.WriteFieldStopAsync(None)); }
        public void WriteMapBegin(TMap map) { Run(inner.WriteMapBeginAsync(new A.TMap((A.TType)map.KeyType, (A.TType)map.ValueType, map.Count), None)); }
        public void WriteMapEnd() { Run(inner.WriteMapEndAsync(None)); }
        public void WriteListBegin(TList list) { Run(inner.WriteListBeginAsync(new A.TList((A.TType)list.ElementType, list.Count), None)); }
        public void WriteListEnd() { Run(inner.WriteListEndAsync(None)); }
        public void WriteSetBegin(TSet set) { Run(inner.WriteSetBeginAsync(new A.TSet((A.TType)set.ElementType, set.Count), None)); }
        public void WriteSetEnd() { Run(inner.WriteSetEndAsync(None)); }
        public void WriteBool(bool b) { Run(inner.WriteBoolAsync(b, None)); }
        public void WriteByte(sbyte b) { Run(inner.WriteByteAsync(b, None)); }
        public void WriteI16(short i16) { Run(inner.WriteI16Async(i16, None)); }
        public void WriteI32(int i32) { Run(inner.WriteI32Async(i32, None)); }
        public void WriteI64(long i64) { Run(inner.WriteI64Async(i64, None)); }
        public void WriteDouble(double d) { Run(inner.WriteDoubleAsync(d, None)); }
        public void WriteString(string s) { Run(inner.WriteStringAsync(s, None)); }
        public void WriteBinary(byte[] b) { Run(inner.WriteBinaryAsync(b, None)); }

        public TMessage ReadMessageBegin()
        {
            var m = Run(inner.ReadMessageBeginAsync(None));
            return new TMessage(m.Name, (TMessageType)m.Type, m.SeqID);
        }
        public void ReadMessageEnd() { Run(inner.ReadMessageEndAsync(None)); }
        public TStruct ReadStructBegin() { return new TStruct(Run(inner.ReadStructBeginAsync(None)).Name); }
        public void ReadStructEnd() { Run(inner.ReadStructEndAsync(None)); }
        public TField ReadFieldBegin()
        {
            var f = Run(inner.ReadFieldBeginAsync(None));
            return new TField(f.Name, (TType)f.Type, f.ID);
        }
        public void ReadFieldEnd() { Run(inner.ReadFieldEndAsync(None)); }
        public TMap ReadMapBegin()
        {
            var m = Run(inner.ReadMapBeginAsync(None));
            return new TMap((TType)m.KeyType, (TType)m.ValueType, m.Count);
        }
        public void ReadMapEnd() { Run(inner.ReadMapEndAsync(None)); }
        public TList ReadListBegin()
        {
            var l = Run(inner.ReadListBeginAsync(None));
            return new TList((TType)l.ElementType, l.Count);
        }
        public void ReadListEnd() { Run(inner.ReadListEndAsync(None)); }
        public TSet ReadSetBegin()
        {
            var s = Run(inner.ReadSetBeginAsync(None));
            return new TSet((TType)s.ElementType, s.Count);
        }
        public void ReadSetEnd() { Run(inner.ReadSetEndAsync(None)); }
        public bool ReadBool() { return Run(inner.ReadBoolAsync(None)); }
        public sbyte ReadByte() { return Run(inner.ReadByteAsync(None)); }
        public short ReadI16() { return Run(inner.ReadI16Async(None)); }
        public int ReadI32() { return Run(inner.ReadI32Async(None)); }
        public long ReadI64() { return Run(inner.ReadI64Async(None)); }
        public double ReadDouble() { return Run(inner.ReadDoubleAsync(None)); }
        public string ReadString() { return Run(inner.ReadStringAsync(None)); }
        public byte[] ReadBinary() { return Run(inner.ReadBinaryAsync(None)); }

        private static CancellationToken None { get { return CancellationToken.None; } }

        // Our transports finish every call at once, so waiting here never blocks on another thread.
        internal static void Run(Task task)
        {
            try { task.ConfigureAwait(false).GetAwaiter().GetResult(); }
            catch (apache::Thrift.Transport.TTransportException e) { throw new TTransportException((TTransportException.ExceptionType)(int)e.Type, e.Message); }
            catch (apache::Thrift.Protocol.TProtocolException e) { throw new TProtocolException(e.GetExceptionType(), e.Message); }
        }

        internal static T Run<T>(ValueTask<T> task)
        {
            try { return task.ConfigureAwait(false).GetAwaiter().GetResult(); }
            catch (apache::Thrift.Transport.TTransportException e) { throw new TTransportException((TTransportException.ExceptionType)(int)e.Type, e.Message); }
            catch (apache::Thrift.Protocol.TProtocolException e) { throw new TProtocolException(e.GetExceptionType(), e.Message); }
        }
    }
}
