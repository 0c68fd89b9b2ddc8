using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What all levels share (Resources/LevelDataCommon): the time margins that rate a race's
/// difficulty, for each race type and distance.
/// </summary>
public class LevelDataCommon : ScriptableObject
{
    /// <summary>
    /// A race is easy when the person's time is more than "to" seconds better than the opponents',
    /// hard when it is between "from" and "to" better, extreme otherwise.
    /// </summary>
    [Serializable]
    public class DifficultyInfo
    {
        public LevelData.RaceType type;
        public float distance;
        public float from;
        public float to;
    }

    static LevelDataCommon _instance;

    public static LevelDataCommon Instance
    {
        get
        {
            if (_instance == null)
                _instance = Resources.Load<LevelDataCommon>("LevelDataCommon");
            return _instance;
        }
    }

    public List<DifficultyInfo> difficulties = new List<DifficultyInfo>();

    public DifficultyInfo Get(LevelData.RaceType type, float distance)
    {
        return difficulties.Find(d => d.type == type && d.distance == distance);
    }
}
