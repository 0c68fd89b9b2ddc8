/*
 * Street race pin whose bar shows progress toward the next prize. Points are each level's wins
 * times a per-difficulty weight. The thresholds of stages already collected are subtracted from
 * these points. OnCollected moves the stage on, and the stage is stored in the profile under the
 * levels name.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapPinStreetRace : MapPin, IHaveRewards
{
    public UISprite rewardBar;

    public StreetRacePoints streetRaceData;

    #region MapPin
    public override float progress01
    {
        get
        {
            // Clamped, because the points can exceed the current stage's threshold or fall below
            // zero.
            return Mathf.Clamp01(GetProgress());
        }
    }
    #endregion

    #region properties
    public List<Reward> rewards
    {
        get { return streetRaceData.rewards.Copy(); }
    }

    int streetRaceStage
    {
        get
        {
            // A levels name with no stored stage is at stage 0.
            var srsPos = Settings.Instance.profile.CareerData.StreetRaceStages;
            if (srsPos.ContainsKey(levels.name))
                return srsPos[levels.name];

            return 0;
        }
        set
        {
            var srsPos = Settings.Instance.profile.CareerData.StreetRaceStages;
            if (srsPos.ContainsKey(levels.name))
                srsPos[levels.name] = value;
            else
                srsPos.Add(levels.name, value);
        }
    }
    #endregion

    #region MonoBehaviours
    protected override void OnEnable()
    {
        base.OnEnable();

        rewardBar.fillAmount = progress01;
    }
    #endregion

    #region tournament progress
    float GetPoints()
    {
        var stats = Settings.Instance.profile.Stats;
        var points = 0f;

        foreach (var ld in levels.levelsSequence)
        {
            // Levels without stats, or with difficulty Nothing, add no points.
            if (stats.ContainsKey(ld.name) && ld.difficulty != LevelData.Difficulty.Nothing)
            {
                var levelStats = stats[ld.name];
                points += levelStats.WinCount * streetRaceData.pointsByDifficulty[ld.difficulty];
            }
        }
        return points;
    }

    /// <summary>
    /// Example: thresholds [10,20], stage 2 and 45 points give 45-10-20 = 15, divided by
    /// thresholds[1] = 20, so 0.75. Stages past the end of the list reuse the last threshold, so
    /// stage 3 subtracts 10, 20 and 20.
    /// </summary>
    float GetProgress()
    {
        var points = GetPoints();
        var needPoints = streetRaceData.needPointsForPrize;
        var i = 0;

        for (int stage = 0; stage < streetRaceStage; stage++)
        {
            i = Mathf.Min(stage, needPoints.Count - 1);
            points -= needPoints[i];
        }

        i = Mathf.Min(streetRaceStage, needPoints.Count - 1);

        return points / needPoints[i];
    }
    #endregion

    public void OnCollected()
    {
        streetRaceStage++;
    }
}
