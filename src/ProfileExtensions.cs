using NetworkModel;

public static class ProfileExtensions
{
    /// <summary>
    /// A profile value by its name in analytics events; empty for an unknown name.
    /// </summary>
    public static string GetInfo(this Profile profile, string name)
    {
        switch (name)
        {
            case "Session":
                return profile.ProgressEvents.Sessions.ToString();
        }
        return string.Empty;
    }
}
