/// <summary>
/// Name of a tag manager event; null means nothing is sent.
/// </summary>
public interface ITagEventName
{
    string GetEventName();
}
