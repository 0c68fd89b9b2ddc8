// The namespaces the mail service clients import; the classes they use are in the global namespace.
namespace JcClasses.Threads
{
}
