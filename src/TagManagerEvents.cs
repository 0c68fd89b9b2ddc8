/// <summary>
/// Screen views for the tag manager.
/// </summary>
public class TagManagerEvents : SingletonMonoBehaviour<TagManagerEvents>
{
    public static void LogScreen(string screenEvent)
    {
        TagManager.PushEvent(screenEvent);
    }
}
