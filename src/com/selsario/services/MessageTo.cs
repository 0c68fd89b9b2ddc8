/*
 * Pairs a nested Message struct with a recipient user name, and both are required. For field 1,
 * Read builds a fresh Message and delegates to its Read, so the nested struct's own required-Id
 * check applies inside this struct. Write likewise delegates to Message.Write. A missing field 1
 * or 2 raises INVALID_DATA after the struct ends.
 */
using System.Linq;
namespace com.selsario.services {
  [System.SerializableAttribute()]
  public class MessageTo : Thrift.Protocol.TAbstractBase, Thrift.Protocol.TBase  {
    public MessageTo() {
    }
    
    /// <summary>
    /// Both arguments fill required fields; the parameterless constructor leaves them null.
    /// </summary>
    public MessageTo(Message Message, string MessageReciverUserName) : this() {
        this.Message = Message;
        this.MessageReciverUserName = MessageReciverUserName;
    }
    
    public Message Message { get; set; }
    
    public string MessageReciverUserName { get; set; }
    
    public void Read (Thrift.Protocol.TProtocol iprot)
    {
      Thrift.Protocol.TField field;
      bool isset_Message = false;
      bool isset_MessageReciverUserName = false;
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
            if (field.Type == Thrift.Protocol.TType.Struct) {
              // A new instance is created on each read, so any Message held before is replaced
              // rather than updated.
              Message = new Message();
              Message.Read(iprot);
              isset_Message = true;
            } else { 
              // If field 1 arrives with a non-struct type, it is skipped; isset_Message stays
              // false and the check below throws.
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == Thrift.Protocol.TType.String) {
              MessageReciverUserName = iprot.ReadString();
              isset_MessageReciverUserName = true;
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
      if (!isset_Message)
        throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
      if (!isset_MessageReciverUserName)
        throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
    }
    
    public void Write(Thrift.Protocol.TProtocol oprot) {
      Thrift.Protocol.TStruct struc = new Thrift.Protocol.TStruct("MessageTo");
      oprot.WriteStructBegin(struc);
      Thrift.Protocol.TField field = new Thrift.Protocol.TField();
      field.Name = "Message";
      field.Type = Thrift.Protocol.TType.Struct;
      field.ID = 1;
      oprot.WriteFieldBegin(field);
      // The nested struct writes its own begin, fields, stop and end between this field's begin
      // and end calls.
      Message.Write(oprot);
      oprot.WriteFieldEnd();
      field.Name = "MessageReciverUserName";
      field.Type = Thrift.Protocol.TType.String;
      field.ID = 2;
      oprot.WriteFieldBegin(field);
      oprot.WriteString(MessageReciverUserName);
      oprot.WriteFieldEnd();
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }
    
    public override string ToString() {
      System.Text.StringBuilder __sb = new System.Text.StringBuilder("MessageTo(");
      __sb.Append(", Message: ");
      // A null Message prints as <null>.
      __sb.Append(Message== null ? "<null>" : Message.ToString());
      __sb.Append(", MessageReciverUserName: ");
      __sb.Append(MessageReciverUserName);
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
