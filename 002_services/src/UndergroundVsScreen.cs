public class UndergroundVsScreen : IScreen
{
    /// <summary>
    /// Called when a booster expires; the screen has no booster widgets in this build.
    /// </summary>
    public void RepaintBoosters()
    {
    }
}
