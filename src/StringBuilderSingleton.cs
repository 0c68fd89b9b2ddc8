using System.Text;

/// <summary>
/// One builder shared by the main thread; each NewString clears it, so a string must be taken
/// out before the next call.
/// </summary>
public static class StringBuilderSingleton
{
    private static readonly StringBuilder builder = new StringBuilder();

    public static StringBuilder NewString()
    {
        builder.Length = 0;
        return builder;
    }
}
