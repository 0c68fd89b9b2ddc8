using System.Collections.Generic;

namespace ThriftGen
{
    // A type as written in the IDL: a base type, a container or a named (possibly prefixed) type.
    public class TypeRef
    {
        public string Name;          // bool, i32, list, set, map, or the type's name
        public string Prefix;        // include prefix of a named type, or null
        public TypeRef Elem, Key, Val;
        public string File;
        public int Line;
    }

    public class Field
    {
        public int Id;
        public string Name;
        public TypeRef Type;
        public bool Required;
    }

    public class EnumDef
    {
        public string Name;
        public List<KeyValuePair<string, int>> Members = new List<KeyValuePair<string, int>>();
    }

    public class StructDef
    {
        public string Name;
        public bool IsException;
        public List<Field> Fields = new List<Field>();
    }

    public class Method
    {
        public string Name;
        public TypeRef Returns;      // null for void
        public bool Oneway;
        public List<Field> Args = new List<Field>();
        public List<Field> Throws = new List<Field>();
    }

    public class ServiceDef
    {
        public string Name;
        public List<Method> Methods = new List<Method>();
    }

    public class Document
    {
        public string Path;
        public string Prefix;        // file name without .thrift
        public string Namespace;
        public Dictionary<string, Document> Includes = new Dictionary<string, Document>();
        public List<EnumDef> Enums = new List<EnumDef>();
        public List<StructDef> Structs = new List<StructDef>();
        public List<ServiceDef> Services = new List<ServiceDef>();
    }
}
