using System.Collections.Generic;
using NetworkModel;
using UnityEngine;

/// <summary>
/// The player's fame: every winsPerLevel race wins recorded in the profile make one level. Each new
/// level pays premiumPerLevel premium money and fills the tank; the last level paid is kept in
/// PlayerPrefs.
/// </summary>
public class Fame
{
    const int winsPerLevel = 3;
    const int premiumPerLevel = 10;
    const string rewardedLevelKey = "FameRewardedLevel";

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
    /// Whether a level was reached that has not paid its rewards yet.
    /// </summary>
    public bool HasRewards
    {
        get { return level > PlayerPrefs.GetInt(rewardedLevelKey, 1); }
    }

    /// <summary>
    /// Gives the rewards of every level reached since the last paid one, and lists them (one per
    /// level, none when there is no new level).
    /// </summary>
    public List<Reward> TakeAllRewards()
    {
        List<Reward> rewards = new List<Reward>();
        for (int l = PlayerPrefs.GetInt(rewardedLevelKey, 1) + 1; l <= level; l++)
        {
            Reward reward = new Reward(Reward.Type.Money);
            reward.money = new Money(0, premiumPerLevel);
            rewards.Add(reward);
        }
        if (rewards.Count > 0)
        {
            PlayerPrefs.SetInt(rewardedLevelKey, level);
            PlayerPrefs.Save();
            Money.AddIt(Reward.GetSumReward(rewards));
            InfoCarData.instance.gasData.RefillGas();
        }
        return rewards;
    }

    /// <summary>
    /// Share of the next level reached, from 0 to 1.
    /// </summary>
    public float GetFameProgress()
    {
        return (wins % winsPerLevel) / (float)winsPerLevel;
    }
}
