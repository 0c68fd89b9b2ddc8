/// <summary>
/// Facts about this client as the game's services see it.
/// </summary>
public class JCSystemInfo
{
    public static readonly JCSystemInfo SystemInfo = new JCSystemInfo();

    /// <summary>
    /// The client version the login service is told.
    /// </summary>
    public string Version
    {
        get { return JcLoginServiceSettings.ProductionClientVersion.ToString(); }
    }
}
