/*
 * Reports the outcome of a send as a required result code plus an optional message ID. The
 * MessageId setter marks __isset.MessageId. Write and ToString include field 2 only when that flag
 * is set and the value is non-null. Read requires field 1 and accepts field 2 when it is present.
 */
using System.Linq;
namespace com.selsario.services {
  [System.SerializableAttribute()]
  public class MessageToResult : Thrift.Protocol.TAbstractBase, Thrift.Protocol.TBase  {

    /// <summary>
    /// Tracks whether the one optional field is present; the required Result has no flag because
    /// Write always emits it.
    /// </summary>
    [System.SerializableAttribute()]
    public struct  Isset {
      public bool MessageId;
    }

    public MessageToResult() {
    }
    
    /// <summary>
    /// Takes only the required code; MessageId stays absent until it is assigned, so a result built
    /// this way writes just field 1.
    /// </summary>
    public MessageToResult(MailServiceResult Result) : this() {
        this.Result = Result;
    }
    
    public MailServiceResult Result { get; set; }
    
    private string _MessageId;
    public string MessageId {
      get {
        return _MessageId;
      }
      set {
        __isset.MessageId = true;
        this._MessageId = value;
      }
    }
    
    public Isset __isset;
    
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
              // The int is cast straight to the enum, which keeps values that match no named
              // member.
              Result = (MailServiceResult)iprot.ReadI32();
              isset_Result = true;
            } else { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == Thrift.Protocol.TType.String) {
              // Assigning through the property sets the presence flag, so a result read with field
              // 2 writes field 2 back out.
              MessageId = iprot.ReadString();
            } else { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          default: 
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
      Thrift.Protocol.TStruct struc = new Thrift.Protocol.TStruct("MessageToResult");
      oprot.WriteStructBegin(struc);
      Thrift.Protocol.TField field = new Thrift.Protocol.TField();
      field.Name = "Result";
      field.Type = Thrift.Protocol.TType.I32;
      field.ID = 1;
      oprot.WriteFieldBegin(field);
      oprot.WriteI32((int)Result);
      oprot.WriteFieldEnd();
      // For example, setting MessageId to "abc" writes fields 1 and 2, while setting MessageId to
      // null sets the flag but writes only field 1.
      if (MessageId != null && __isset.MessageId) {
        field.Name = "MessageId";
        field.Type = Thrift.Protocol.TType.String;
        field.ID = 2;
        oprot.WriteFieldBegin(field);
        oprot.WriteString(MessageId);
        oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }
    
    public override string ToString() {
      System.Text.StringBuilder __sb = new System.Text.StringBuilder("MessageToResult(");
      __sb.Append(", Result: ");
      __sb.Append(Result);
      if (MessageId != null && __isset.MessageId) {
        __sb.Append(", MessageId: ");
        __sb.Append(MessageId);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
