/*
 * Represents a message with a required string Id and four optional fields: Header, Body,
 * DateTimeStamp and IsReaded. Each optional property's setter marks its flag in __isset, and Write
 * and ToString check those flags to decide which optional fields to include. Read assigns through
 * the same setters, so an object read from the wire writes back the same optional fields it
 * received. Read validates only Id.
 */
using System.Linq;
namespace com.selsario.services {
  [System.SerializableAttribute()]
  public class Message : Thrift.Protocol.TAbstractBase, Thrift.Protocol.TBase  {

    /// <summary>
    /// There is one flag per optional field. A flag becomes true on any assignment, including null
    /// or a default value, and nothing in this class resets it.
    /// </summary>
    [System.SerializableAttribute()]
    public struct  Isset {
      public bool Header;
      public bool Body;
      public bool DateTimeStamp;
      public bool IsReaded;
    }

    public Message() {
    }
    
    /// <summary>
    /// Sets only the required Id; the optional fields stay unflagged and Write omits them until
    /// they are assigned.
    /// </summary>
    public Message(string Id) : this() {
        this.Id = Id;
    }
    
    public string Id { get; set; }
    
    private string _Header;
    public string Header {
      get {
        return _Header;
      }
      set {
        __isset.Header = true;
        this._Header = value;
      }
    }
    
    private string _Body;
    public string Body {
      get {
        return _Body;
      }
      set {
        __isset.Body = true;
        this._Body = value;
      }
    }
    
    private long _DateTimeStamp;
    public long DateTimeStamp {
      get {
        return _DateTimeStamp;
      }
      set {
        __isset.DateTimeStamp = true;
        this._DateTimeStamp = value;
      }
    }
    
    private bool _IsReaded;
    public bool IsReaded {
      get {
        return _IsReaded;
      }
      set {
        __isset.IsReaded = true;
        this._IsReaded = value;
      }
    }
    
    /// <summary>
    /// This is a public struct field, so it can be read or changed from outside the class, and any
    /// change alters what Write emits.
    /// </summary>
    public Isset __isset;
    
    public void Read (Thrift.Protocol.TProtocol iprot)
    {
      Thrift.Protocol.TField field;
      bool isset_Id = false;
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
            if (field.Type == Thrift.Protocol.TType.String) {
              Id = iprot.ReadString();
              isset_Id = true;
            } else { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == Thrift.Protocol.TType.String) {
              // Assigning through the property rather than the backing field also sets
              // __isset.Header.
              Header = iprot.ReadString();
            } else { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 3:
            if (field.Type == Thrift.Protocol.TType.String) {
              Body = iprot.ReadString();
            } else { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 4:
            if (field.Type == Thrift.Protocol.TType.I64) {
              DateTimeStamp = iprot.ReadI64();
            } else { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 5:
            if (field.Type == Thrift.Protocol.TType.Bool) {
              IsReaded = iprot.ReadBool();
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
      // Only Id is enforced; a missing optional field leaves its flag false and its property at
      // the default value.
      if (!isset_Id)
        throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
    }
    
    public void Write(Thrift.Protocol.TProtocol oprot) {
      Thrift.Protocol.TStruct struc = new Thrift.Protocol.TStruct("Message");
      oprot.WriteStructBegin(struc);
      Thrift.Protocol.TField field = new Thrift.Protocol.TField();
      field.Name = "Id";
      field.Type = Thrift.Protocol.TType.String;
      field.ID = 1;
      oprot.WriteFieldBegin(field);
      oprot.WriteString(Id);
      oprot.WriteFieldEnd();
      // A reference-typed optional field needs both a true flag and a non-null value; assigning
      // null sets the flag but still leaves the field out.
      if (Header != null && __isset.Header) {
        field.Name = "Header";
        field.Type = Thrift.Protocol.TType.String;
        field.ID = 2;
        oprot.WriteFieldBegin(field);
        oprot.WriteString(Header);
        oprot.WriteFieldEnd();
      }
      if (Body != null && __isset.Body) {
        field.Name = "Body";
        field.Type = Thrift.Protocol.TType.String;
        field.ID = 3;
        oprot.WriteFieldBegin(field);
        oprot.WriteString(Body);
        oprot.WriteFieldEnd();
      }
      // A value-typed optional field depends on the flag alone: setting DateTimeStamp to 0 still
      // makes Write emit field 4 with 0, while a never-assigned DateTimeStamp emits nothing.
      if (__isset.DateTimeStamp) {
        field.Name = "DateTimeStamp";
        field.Type = Thrift.Protocol.TType.I64;
        field.ID = 4;
        oprot.WriteFieldBegin(field);
        oprot.WriteI64(DateTimeStamp);
        oprot.WriteFieldEnd();
      }
      if (__isset.IsReaded) {
        field.Name = "IsReaded";
        field.Type = Thrift.Protocol.TType.Bool;
        field.ID = 5;
        oprot.WriteFieldBegin(field);
        oprot.WriteBool(IsReaded);
        oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }
    
    /// <summary>
    /// Uses the same inclusion rules as Write, so the text lists exactly the fields Write would
    /// emit.
    /// </summary>
    public override string ToString() {
      System.Text.StringBuilder __sb = new System.Text.StringBuilder("Message(");
      __sb.Append(", Id: ");
      __sb.Append(Id);
      if (Header != null && __isset.Header) {
        __sb.Append(", Header: ");
        __sb.Append(Header);
      }
      if (Body != null && __isset.Body) {
        __sb.Append(", Body: ");
        __sb.Append(Body);
      }
      if (__isset.DateTimeStamp) {
        __sb.Append(", DateTimeStamp: ");
        __sb.Append(DateTimeStamp);
      }
      if (__isset.IsReaded) {
        __sb.Append(", IsReaded: ");
        __sb.Append(IsReaded);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
