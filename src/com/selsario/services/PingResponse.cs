/*
 * Answers a ping with a required PingResult code and three optional details: a confirmed login, a
 * confirmed nick name and ban information. Each optional setter marks its flag in __isset. Write
 * and ToString include an optional field only when its flag is set and its value is non-null. Read
 * fills the optional fields through those setters, reads a fresh BanInfo for field 4, and throws
 * INVALID_DATA only when the result code is missing.
 */
using System.Linq;
namespace com.selsario.services {
  [System.SerializableAttribute()]
  public class PingResponse : Thrift.Protocol.TAbstractBase, Thrift.Protocol.TBase  {

    /// <summary>
    /// The flags use the lowercase wire names. Assigning a property, even to null, turns its flag
    /// on, and nothing here turns it off.
    /// </summary>
    [System.SerializableAttribute()]
    public struct  Isset {
      public bool confirmedLogin;
      public bool confirmedNickName;
      public bool banInfo;
    }

    public PingResponse() {
    }
    
    /// <summary>
    /// Sets only the required code, so a response built this way writes just field 1 until its
    /// optional properties are assigned.
    /// </summary>
    public PingResponse(PingResult result) : this() {
      this.Result = result;
    }
    
    public PingResult Result { get; set; }
    
    private string _confirmedLogin;
    public string ConfirmedLogin {
      get {
        return _confirmedLogin;
      }
      set {
        __isset.confirmedLogin = true;
        this._confirmedLogin = value;
      }
    }
    
    private string _confirmedNickName;
    public string ConfirmedNickName {
      get {
        return _confirmedNickName;
      }
      set {
        __isset.confirmedNickName = true;
        this._confirmedNickName = value;
      }
    }
    
    private BanInfo _banInfo;
    public BanInfo BanInfo {
      get {
        return _banInfo;
      }
      set {
        __isset.banInfo = true;
        this._banInfo = value;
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
              // The int is cast to PingResult without a check, so codes with no named member pass
              // through.
              Result = (PingResult)iprot.ReadI32();
              isset_Result = true;
            } else { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == Thrift.Protocol.TType.String) {
              // A field 2 of the wrong type is skipped, which leaves ConfirmedLogin null and
              // unflagged rather than failing the read.
              ConfirmedLogin = iprot.ReadString();
            } else { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 3:
            if (field.Type == Thrift.Protocol.TType.String) {
              ConfirmedNickName = iprot.ReadString();
            } else { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 4:
            if (field.Type == Thrift.Protocol.TType.Struct) {
              // A new BanInfo replaces any earlier one and reads its own fields from the stream;
              // the property setter marks it present.
              BanInfo = new BanInfo();
              BanInfo.Read(iprot);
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
      Thrift.Protocol.TStruct struc = new Thrift.Protocol.TStruct("PingResponse");
      oprot.WriteStructBegin(struc);
      Thrift.Protocol.TField field = new Thrift.Protocol.TField();
      // Result is a value type and is always written, so an unassigned Result goes out as the
      // enum's zero value.
      field.Name = "result";
      field.Type = Thrift.Protocol.TType.I32;
      field.ID = 1;
      oprot.WriteFieldBegin(field);
      oprot.WriteI32((int)Result);
      oprot.WriteFieldEnd();
      // For example, if ConfirmedLogin is set to a name and BanInfo is never assigned, Write sends
      // fields 1 and 2 only; setting BanInfo to null would flag it but still omit field 4.
      if (ConfirmedLogin != null && __isset.confirmedLogin) {
        field.Name = "confirmedLogin";
        field.Type = Thrift.Protocol.TType.String;
        field.ID = 2;
        oprot.WriteFieldBegin(field);
        oprot.WriteString(ConfirmedLogin);
        oprot.WriteFieldEnd();
      }
      if (ConfirmedNickName != null && __isset.confirmedNickName) {
        field.Name = "confirmedNickName";
        field.Type = Thrift.Protocol.TType.String;
        field.ID = 3;
        oprot.WriteFieldBegin(field);
        oprot.WriteString(ConfirmedNickName);
        oprot.WriteFieldEnd();
      }
      if (BanInfo != null && __isset.banInfo) {
        field.Name = "banInfo";
        field.Type = Thrift.Protocol.TType.Struct;
        field.ID = 4;
        oprot.WriteFieldBegin(field);
        BanInfo.Write(oprot);
        oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }
    
    public override string ToString() {
      System.Text.StringBuilder __sb = new System.Text.StringBuilder("PingResponse(");
      __sb.Append(", Result: ");
      __sb.Append(Result);
      // Uses the same conditions as Write, so the printed fields are the ones Write would send.
      if (ConfirmedLogin != null && __isset.confirmedLogin) {
        __sb.Append(", ConfirmedLogin: ");
        __sb.Append(ConfirmedLogin);
      }
      if (ConfirmedNickName != null && __isset.confirmedNickName) {
        __sb.Append(", ConfirmedNickName: ");
        __sb.Append(ConfirmedNickName);
      }
      if (BanInfo != null && __isset.banInfo) {
        __sb.Append(", BanInfo: ");
        __sb.Append(BanInfo== null ? "<null>" : BanInfo.ToString());
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
