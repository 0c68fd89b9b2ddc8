/// <summary>
/// Carries a call's reply in data and any error text in message.
/// </summary>
public class LogStoreResult<T> {
    public string message;
    public T data;
}
