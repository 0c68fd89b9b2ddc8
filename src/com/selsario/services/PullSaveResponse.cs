/*
 * Returns the result of pulling saved data: a required SaveServiceResult code and an optional
 * binary save payload. Assigning SaveData sets __isset.SaveData, and Write emits field 2 with
 * WriteBinary only when that flag is set and the array is non-null. Read requires field 1 and
 * accepts field 2 if it is present.
 */
using System.Linq;
namespace com.selsario.services {
  [System.SerializableAttribute()]
  public class PullSaveResponse : Thrift.Protocol.TAbstractBase, Thrift.Protocol.TBase  {

    [System.SerializableAttribute()]
    public struct  Isset {
      public bool SaveData;
    }

    public PullSaveResponse() {
    }
    
    /// <summary>
    /// Sets only the code; SaveData stays unflagged and is omitted until it is assigned.
    /// </summary>
    public PullSaveResponse(SaveServiceResult Result) : this() {
        this.Result = Result;
    }
    
    public SaveServiceResult Result { get; set; }
    
    private byte[] _SaveData;
    public byte[] SaveData {
      get {
        return _SaveData;
      }
      set {
        __isset.SaveData = true;
        this._SaveData = value;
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
              // Cast from the wire int without a check, so an unnamed code is kept.
              Result = (SaveServiceResult)iprot.ReadI32();
              isset_Result = true;
            } else { 
              Thrift.Protocol.TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == Thrift.Protocol.TType.String) {
              // Binary data travels under Thrift's string type, so the String type check guards a
              // ReadBinary call; the setter marks the payload as present.
              SaveData = iprot.ReadBinary();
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
      // Checked after ReadStructEnd, once every field has been consumed.
      if (!isset_Result)
        throw new Thrift.Protocol.TProtocolException(Thrift.Protocol.TProtocolException.INVALID_DATA);
    }
    
    public void Write(Thrift.Protocol.TProtocol oprot) {
      Thrift.Protocol.TStruct struc = new Thrift.Protocol.TStruct("PullSaveResponse");
      oprot.WriteStructBegin(struc);
      Thrift.Protocol.TField field = new Thrift.Protocol.TField();
      field.Name = "Result";
      field.Type = Thrift.Protocol.TType.I32;
      field.ID = 1;
      oprot.WriteFieldBegin(field);
      oprot.WriteI32((int)Result);
      oprot.WriteFieldEnd();
      // An empty array is non-null, so assigning new byte[0] still writes field 2 with zero
      // length.
      if (SaveData != null && __isset.SaveData) {
        field.Name = "SaveData";
        field.Type = Thrift.Protocol.TType.String;
        field.ID = 2;
        oprot.WriteFieldBegin(field);
        oprot.WriteBinary(SaveData);
        oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }
    
    public override string ToString() {
      System.Text.StringBuilder __sb = new System.Text.StringBuilder("PullSaveResponse(");
      __sb.Append(", Result: ");
      __sb.Append(Result);
      if (SaveData != null && __isset.SaveData) {
        __sb.Append(", SaveData: ");
        // The array goes through Append(object), which prints its type name rather than its
        // contents.
        __sb.Append(SaveData);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
