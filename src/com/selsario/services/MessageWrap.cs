/*
 * Wraps a request as a Thrift struct with two required fields, a binary uid and a ServiceOpp
 * operation code. It also has five optional parts: a request uid string, a session, a user
 * profile, an environment integer and a championship record. Each optional property marks its own
 * flag in __isset when assigned. Write and ToString emit an optional field only when its flag is
 * set and, for reference types, its value is non-null. Read fills nested structs by creating a
 * fresh instance and calling its Read, and it requires fields 1 and 2 once the stop marker is
 * reached.
 */
using System.Linq;
namespace com.selsario.services {
  [System.SerializableAttribute()]
  public class MessageWrap : Thrift.Protocol.TAbstractBase, Thrift.Protocol.TBase  {

    /// <summary>
    /// The flag names follow the lowercase wire names rather than the property names, and each flag
    /// becomes true on any assignment to the matching property.
    /// </summary>
    [System.SerializableAttribute()]
    public struct  Isset {
      public bool requestUid;
      public bool session;
      public bool profile;
      public bool env;
      public bool supportChampionship;
    }

    public MessageWrap() {
    }
    
    /// <summary>
    /// Sets the two required fields; every optional part stays unflagged and Write leaves it out
    /// until it is assigned.
    /// </summary>
    public MessageWrap(byte[] uid, ServiceOpp opp) : this() {
      this.Uid = uid;
      this.Opp = opp;
    }
    
    /// <summary>
    /// Required, and written with WriteBinary as field 1. It is typed String on the wire because
    /// Thrift carries binary data under the string type.
    /// </summary>
    public byte[] Uid { get; set; }
    
    public ServiceOpp Opp { get; set; }
    
    private string _requestUid;
    public string RequestUid {
      get {
        return _requestUid;
      }
      set {
        __isset.requestUid = true;
        this._requestUid = value;
      }
    }
    
    private SessionId _session;
    public SessionId Session {
      get {
        return _session;
      }
      set {
        __isset.session = true;
        this._session = value;
      }
    }
    
    private UserProfile _profile;
    public UserProfile Profile {
      get {
        return _profile;
      }
      set {
        __isset.profile = true;
        this._profile = value;
      }
    }
    
    /// <summary>
    /// Env is an int, so only its flag decides output: Env = 0 still emits field 6, while an Env
    /// that was never set emits nothing.
    /// </summary>
    private int _env;
    public int Env {
      get {
        return _env;
      }
      set {
        __isset.env = true;
        this._env = value;
      }
    }
    
    private SupportChampionship _supportChampionship;
    public SupportChampionship SupportChampionship {
      get {
        return _supportChampionship;
      }
      set {
        __isset.supportChampionship = true;
        this._supportChampionship = value;
      }
    }
    
    public Isset __isset;
    
    public void Read (Thrift.Protocol.TProtocol iprot)
    {
      Thrift.Protocol.TField field;
      bool isset_Uid = false;
      bool isset_Opp = false;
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
              // Field 1 is read as binary to match the WriteBinary call in Write, even though the
              // type check is for String.
              Uid = iprot.ReadBinary();
              isset_Uid = true;
            } else { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == Thrift.Protocol.TType.I32) {
              // Any int is cast to ServiceOpp with no range check, so unnamed values are kept.
              Opp = (ServiceOpp)iprot.ReadI32();
              isset_Opp = true;
            } else { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 3:
            if (field.Type == Thrift.Protocol.TType.String) {
              RequestUid = iprot.ReadString();
            } else { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 4:
            if (field.Type == Thrift.Protocol.TType.Struct) {
              // Each nested struct is freshly allocated before its own Read consumes it from the
              // stream, and assigning through the property sets its flag.
              Session = new SessionId();
              Session.Read(iprot);
            } else { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 5:
            if (field.Type == Thrift.Protocol.TType.Struct) {
              Profile = new UserProfile();
              Profile.Read(iprot);
            } else { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 6:
            if (field.Type == Thrift.Protocol.TType.I32) {
              Env = iprot.ReadI32();
            } else { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 7:
            if (field.Type == Thrift.Protocol.TType.Struct) {
              SupportChampionship = new SupportChampionship();
              SupportChampionship.Read(iprot);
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
      // The required checks run after ReadStructEnd, so the stream is fully consumed before a
      // missing uid or opp raises INVALID_DATA.
      if (!isset_Uid)
        throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
      if (!isset_Opp)
        throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
    }
    
    public void Write(Thrift.Protocol.TProtocol oprot) {
      Thrift.Protocol.TStruct struc = new Thrift.Protocol.TStruct("MessageWrap");
      oprot.WriteStructBegin(struc);
      Thrift.Protocol.TField field = new Thrift.Protocol.TField();
      // The wire field names are lowercase. Read matches only on field IDs, so these names do not
      // affect reading here.
      field.Name = "uid";
      field.Type = Thrift.Protocol.TType.String;
      field.ID = 1;
      oprot.WriteFieldBegin(field);
      oprot.WriteBinary(Uid);
      oprot.WriteFieldEnd();
      field.Name = "opp";
      field.Type = Thrift.Protocol.TType.I32;
      field.ID = 2;
      oprot.WriteFieldBegin(field);
      oprot.WriteI32((int)Opp);
      oprot.WriteFieldEnd();
      if (RequestUid != null && __isset.requestUid) {
        field.Name = "requestUid";
        field.Type = Thrift.Protocol.TType.String;
        field.ID = 3;
        oprot.WriteFieldBegin(field);
        oprot.WriteString(RequestUid);
        oprot.WriteFieldEnd();
      }
      // A nested optional struct is written by its own Write, between this field's begin and end
      // calls.
      if (Session != null && __isset.session) {
        field.Name = "session";
        field.Type = Thrift.Protocol.TType.Struct;
        field.ID = 4;
        oprot.WriteFieldBegin(field);
        Session.Write(oprot);
        oprot.WriteFieldEnd();
      }
      if (Profile != null && __isset.profile) {
        field.Name = "profile";
        field.Type = Thrift.Protocol.TType.Struct;
        field.ID = 5;
        oprot.WriteFieldBegin(field);
        Profile.Write(oprot);
        oprot.WriteFieldEnd();
      }
      if (__isset.env) {
        field.Name = "env";
        field.Type = Thrift.Protocol.TType.I32;
        field.ID = 6;
        oprot.WriteFieldBegin(field);
        oprot.WriteI32(Env);
        oprot.WriteFieldEnd();
      }
      if (SupportChampionship != null && __isset.supportChampionship) {
        field.Name = "supportChampionship";
        field.Type = Thrift.Protocol.TType.Struct;
        field.ID = 7;
        oprot.WriteFieldBegin(field);
        SupportChampionship.Write(oprot);
        oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }
    
    public override string ToString() {
      System.Text.StringBuilder __sb = new System.Text.StringBuilder("MessageWrap(");
      __sb.Append(", Uid: ");
      // Uid goes through Append(object), which prints the array's type name rather than its bytes.
      __sb.Append(Uid);
      __sb.Append(", Opp: ");
      __sb.Append(Opp);
      // Optional parts appear only under the same conditions Write uses, so the text matches what
      // would be sent.
      if (RequestUid != null && __isset.requestUid) {
        __sb.Append(", RequestUid: ");
        __sb.Append(RequestUid);
      }
      if (Session != null && __isset.session) {
        __sb.Append(", Session: ");
        __sb.Append(Session== null ? "<null>" : Session.ToString());
      }
      if (Profile != null && __isset.profile) {
        __sb.Append(", Profile: ");
        __sb.Append(Profile== null ? "<null>" : Profile.ToString());
      }
      if (__isset.env) {
        __sb.Append(", Env: ");
        __sb.Append(Env);
      }
      if (SupportChampionship != null && __isset.supportChampionship) {
        __sb.Append(", SupportChampionship: ");
        __sb.Append(SupportChampionship== null ? "<null>" : SupportChampionship.ToString());
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
