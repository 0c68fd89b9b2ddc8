using NetworkModel;

/// <summary>
/// The player's fame: every winsPerLevel race wins recorded in the profile make one level.
/// </summary>
public class Fame
{
    const int winsPerLevel = 3;

    public static readonly Fame instance = new Fame();

    int wins
    {
        get
        {
            int count = 0;
            foreach (LevelStats stats in Settings.Instance.profile.Stats.Values)
                count += stats.WinCount;
            return count;
        }
    }

    public int level
    {
        get { return 1 + wins / winsPerLevel; }
    }

    /// <summary>
    /// Share of the next level reached, from 0 to 1.
    /// </summary>
    public float GetFameProgress()
    {
        return (wins % winsPerLevel) / (float)winsPerLevel;
    }
}
