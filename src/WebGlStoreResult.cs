/// <summary>
/// Pairs a message string with a typed data payload.
/// </summary>
public class WebGlStoreResult<T>
{
	public string message;

	public T data;
}
