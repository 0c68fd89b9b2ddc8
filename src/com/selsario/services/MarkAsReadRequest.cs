/*
 * Carries an access token and a message ID as a Thrift struct. Read fills both string properties
 * from a protocol, and Write emits them as fields 1 and 2. Both fields are required: Read rejects
 * input that lacks either one, and Write always emits both. Read and Write are independent, and
 * each brackets its work in matching struct begin and end calls on the protocol passed in.
 */
using System.Linq;
namespace com.selsario.services {
  [System.SerializableAttribute()]
  public class MarkAsReadRequest : Thrift.Protocol.TAbstractBase, Thrift.Protocol.TBase  {
    public MarkAsReadRequest() {
    }
    
    /// <summary>
    /// Sets both required values; the parameterless constructor leaves them null until they are
    /// assigned or read.
    /// </summary>
    public MarkAsReadRequest(string AccessToken, string MessageId) : this() {
        this.AccessToken = AccessToken;
        this.MessageId = MessageId;
    }
    
    public string AccessToken { get; set; }
    
    public string MessageId { get; set; }
    
    public void Read (Thrift.Protocol.TProtocol iprot)
    {
      Thrift.Protocol.TField field;
      // These local flags record which required fields appeared on the wire, and they are checked
      // only after the whole struct has been consumed.
      bool isset_AccessToken = false;
      bool isset_MessageId = false;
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
            // A field with the expected ID but a non-string type is skipped rather than read, so
            // its flag stays false and the later check throws.
            if (field.Type == Thrift.Protocol.TType.String) {
              AccessToken = iprot.ReadString();
              isset_AccessToken = true;
            } else { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == Thrift.Protocol.TType.String) {
              MessageId = iprot.ReadString();
              isset_MessageId = true;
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
      if (!isset_AccessToken)
        throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
      if (!isset_MessageId)
        throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
    }
    
    public void Write(Thrift.Protocol.TProtocol oprot) {
      Thrift.Protocol.TStruct struc = new Thrift.Protocol.TStruct("MarkAsReadRequest");
      oprot.WriteStructBegin(struc);
      // One TField is reused for every field; each field overwrites Name, Type and ID before
      // WriteFieldBegin.
      Thrift.Protocol.TField field = new Thrift.Protocol.TField();
      field.Name = "AccessToken";
      field.Type = Thrift.Protocol.TType.String;
      field.ID = 1;
      oprot.WriteFieldBegin(field);
      oprot.WriteString(AccessToken);
      oprot.WriteFieldEnd();
      field.Name = "MessageId";
      field.Type = Thrift.Protocol.TType.String;
      field.ID = 2;
      oprot.WriteFieldBegin(field);
      oprot.WriteString(MessageId);
      oprot.WriteFieldEnd();
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }
    
    public override string ToString() {
      System.Text.StringBuilder __sb = new System.Text.StringBuilder("MarkAsReadRequest(");
      __sb.Append(", AccessToken: ");
      __sb.Append(AccessToken);
      __sb.Append(", MessageId: ");
      __sb.Append(MessageId);
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
