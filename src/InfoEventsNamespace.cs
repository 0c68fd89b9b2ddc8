// LoadingScreen imports this namespace; none of the types it uses live in it.
namespace InfoEventsNamespace
{
}
