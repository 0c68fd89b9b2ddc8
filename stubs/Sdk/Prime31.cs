// Stand-in for the Prime31 plugins: the game only imports their namespace.
namespace Prime31 {
    internal static class Prime31Plugins {
    }
}
