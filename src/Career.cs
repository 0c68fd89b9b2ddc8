using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The career on its prefab: the chapters' level sequences and the progress read from the
/// profile. It lives across scenes and re-reads the progress on every level load.
/// </summary>
public class Career : MonoBehaviour
{
    public static Career instance;

    public static int currentChapter = 1;

    public List<LevelsSequence> sequences = new List<LevelsSequence>();
    /// <summary>
    /// Upgrades open with this chapter; none set means always.
    /// </summary>
    public LevelsSequence unlockUpgrade;

    void Awake()
    {
        instance = this;
        DontDestroyOnLoad(gameObject);
        Restart();
    }

    /// <summary>
    /// The lessons on the career meet each garage's new screens: each starts again from its start, as a
    /// lesson does when enabled, its progress kept in what it saved.
    /// </summary>
    void OnLevelWasLoaded(int level)
    {
        if (SceneManager.GetActiveScene().name != "Garage")
            return;
        foreach (TutorialBase lesson in GetComponents<TutorialBase>())
        {
            if (lesson.enabled)
            {
                lesson.enabled = false;
                lesson.enabled = true;
            }
        }
    }

    void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }

    /// <summary>
    /// The current chapter is the highest one whose story is available.
    /// </summary>
    public void Restart()
    {
        currentChapter = 1;
        foreach (LevelsSequence seq in sequences)
        {
            if (seq.mode == LevelsSequence.RaceEventMode.Story && seq.chapter > currentChapter && seq.ChapterIsAvailable(true))
                currentChapter = seq.chapter;
        }
    }

    public static bool upgradeActive
    {
        get { return instance && (!instance.unlockUpgrade || instance.unlockUpgrade.ChapterIsAvailable(true)); }
    }

    public static bool TipWasShowed(MenuTips.TipType tipType)
    {
        return TipWasShowed(tipType.ToString());
    }

    public static bool TipWasShowed(string tipTypeStr)
    {
        return Settings.Instance.profile.CareerData.TipsShowed.Contains(tipTypeStr);
    }

    /// <summary>
    /// Levels won in the current chapter's sequence of the mode.
    /// </summary>
    public static int CurrentProgressI(LevelsSequence.RaceEventMode mode)
    {
        LevelsSequence seq = instance ? instance.sequences.Find(s => s.chapter == currentChapter && s.mode == mode) : null;
        return seq ? seq.GetCompletedLevels().Count : 0;
    }

    /// <summary>
    /// Number of the level being played in the current chapter, counting from 1.
    /// </summary>
    public static int CurrentProgress(LevelsSequence.RaceEventMode mode)
    {
        return CurrentProgressI(mode) + 1;
    }
}
