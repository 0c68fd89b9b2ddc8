using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The levels of one chapter and mode in play order. The chapter opens once the required sequence
/// is completed.
/// </summary>
public class LevelsSequence : MonoBehaviour
{
    /// <summary>
    /// In the order of the rows of GameEvents.modeEvents.
    /// </summary>
    public enum RaceEventMode
    {
        Story,
        Division,
        StreetRaces,
        ProStreet,
        Underground,
        DailyRaces,
        StoryBoss,
        OnlineLadder
    }

    public RaceEventMode mode;
    public int chapter = 1;
    public string chapterName;
    public string description;
    public List<LevelData> levelsSequence = new List<LevelData>();
    /// <summary>
    /// Levels open from the start, whatever comes before them.
    /// </summary>
    public List<LevelData> defaultOpened = new List<LevelData>();
    public LevelsSequence requiredSequence;
    public bool hidden;
    /// <summary>
    /// Keeps the last level playable after the chapter is completed.
    /// </summary>
    public bool enableLastLevel;
    public GameEvents.Event onComplete = GameEvents.Event.Last;
    public List<RaceEventMode> reportProgressOnComplete = new List<RaceEventMode>();

    static bool IsWon(LevelData level)
    {
        return LevelIsComplete(level.name);
    }

    /// <summary>
    /// A level is complete once it has been won.
    /// </summary>
    public static bool LevelIsComplete(string levelName)
    {
        NetworkModel.LevelStats stats;
        return Settings.Instance.profile.Stats.TryGetValue(levelName, out stats) && stats.IsWon;
    }

    /// <summary>
    /// A level is played once a race of it has ended, won or lost.
    /// </summary>
    public static bool LevelIsPlayed(string levelName)
    {
        return Settings.Instance.profile.Stats.ContainsKey(levelName);
    }

    public List<LevelData> GetCompletedLevels()
    {
        return levelsSequence.FindAll(IsWon);
    }

    public bool ChapterIsCompleted()
    {
        return levelsSequence.TrueForAll(IsWon);
    }

    public bool ChapterIsAvailable(bool ignoreHiddenState = false)
    {
        return (ignoreHiddenState || !hidden) && (requiredSequence == null || requiredSequence.ChapterIsCompleted());
    }

    /// <summary>
    /// The first level not won yet of the difficulty (Nothing: any); once all are won, the last one.
    /// </summary>
    public LevelData LastAvailableLevel(LevelData.Difficulty difficulty)
    {
        List<LevelData> levels = levelsSequence.FindAll(l => difficulty == LevelData.Difficulty.Nothing || l.difficulty == difficulty);
        LevelData level = levels.Find(l => !IsWon(l));
        return level != null || levels.Count == 0 ? level : levels[levels.Count - 1];
    }
}
