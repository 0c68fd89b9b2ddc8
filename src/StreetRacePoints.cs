using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Street race points: each win scores by the level's difficulty; the stages' prizes need
/// needPointsForPrize points each, the last threshold repeating.
/// </summary>
public class StreetRacePoints : MonoBehaviour
{
    [System.Serializable]
    public class PointsByDifficulty : SerializableDictionary<LevelData.Difficulty, float>
    {
    }

    public List<Reward> rewards = new List<Reward>();
    public PointsByDifficulty pointsByDifficulty = new PointsByDifficulty();
    public List<float> needPointsForPrize = new List<float>();
}
