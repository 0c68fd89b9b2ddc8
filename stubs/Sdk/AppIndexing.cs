// Stand-in for the Firebase App Indexing plugin: the game only imports its namespace.
namespace TelneDex.Firebase.AppIndexing {
    internal static class AppIndexing {
    }
}
