public static class ExternalMusicPlayer
{
    /// <summary>
    /// Whether another app's music plays over the game; only iOS reports it.
    /// </summary>
    public static bool isPlaying
    {
        get { return false; }
    }
}
