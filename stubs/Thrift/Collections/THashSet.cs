// Stand-in for the Thrift C# runtime's THashSet: the collection of a Thrift set field.
using System.Collections.Generic;

namespace Thrift.Collections
{
    public class THashSet<T> : HashSet<T>
    {
    }
}
