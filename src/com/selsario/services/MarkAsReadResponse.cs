/*
 * Holds a single required mail-service result code, which is read from and written to a Thrift
 * protocol as an i32 in field 1. Read fails with INVALID_DATA when field 1 is absent or has
 * another type, and Write always emits it.
 */
using System.Linq;
namespace com.selsario.services {
  [System.SerializableAttribute()]
  public class MarkAsReadResponse : Thrift.Protocol.TAbstractBase, Thrift.Protocol.TBase  {
    public MarkAsReadResponse() {
    }
    
    public MarkAsReadResponse(MailServiceResult Result) : this() {
        this.Result = Result;
    }
    
    public MailServiceResult Result { get; set; }
    
    public void Read (Thrift.Protocol.TProtocol iprot)
    {
      Thrift.Protocol.TField field;
      bool isset_Result = false;
      iprot.ReadStructBegin();
      while (true)
      {
        field = iprot.ReadFieldBegin();
        if (field.Type == Thrift.Protocol.TType.Stop) { 
          break;
        }
        switch (field.ID)
        {
          case 1:
            if (field.Type == Thrift.Protocol.TType.I32) {
              // The wire integer is cast directly to the enum, so a value with no named member is
              // kept as it is rather than rejected.
              Result = (MailServiceResult)iprot.ReadI32();
              isset_Result = true;
            } else { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          default: 
            // Unknown field IDs are skipped, so extra fields from a peer do not stop the read.
            Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
      if (!isset_Result)
        throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
    }
    
    public void Write(Thrift.Protocol.TProtocol oprot) {
      Thrift.Protocol.TStruct struc = new Thrift.Protocol.TStruct("MarkAsReadResponse");
      oprot.WriteStructBegin(struc);
      Thrift.Protocol.TField field = new Thrift.Protocol.TField();
      field.Name = "Result";
      field.Type = Thrift.Protocol.TType.I32;
      field.ID = 1;
      oprot.WriteFieldBegin(field);
      // Result is a value type, so a response whose Result was never assigned writes the enum's
      // zero value.
      oprot.WriteI32((int)Result);
      oprot.WriteFieldEnd();
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }
    
    public override string ToString() {
      System.Text.StringBuilder __sb = new System.Text.StringBuilder("MarkAsReadResponse(");
      __sb.Append(", Result: ");
      __sb.Append(Result);
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
