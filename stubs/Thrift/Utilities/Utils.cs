// Stand-in for the Thrift.Utilities.Utils class the game aliases (it calls no member of it).
namespace Thrift.Utilities
{
    public static class Utils
    {
    }
}
