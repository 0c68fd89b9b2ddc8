public class MapScreen : IScreen
{
    /// <summary>
    /// Set while the map opens with its first swipe, when the default pin is chosen instead of the
    /// last one.
    /// </summary>
    public static bool initialSwipe;

    public MapSelector mapSelector;
    public UnityEngine.GameObject raceButtonFX;

    public void EnableRaceButtonFX(bool enable)
    {
        raceButtonFX.SetActive(enable);
    }
}
