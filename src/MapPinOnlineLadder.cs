/*
 * Online ladder pin that always reports itself unavailable. It is locked until unclockLevel is
 * complete, and it shows its prize widget when a daily reward is possible and the day timer has
 * run out.
 */
using UnityEngine;

public class MapPinOnlineLadder : MapPin
{
    #region MapPin
    public override bool isAvailable
    {
        get { return false; }
    }

    public override bool isLocked
    {
        get
        {
            return !LevelsSequence.LevelIsComplete(unclockLevel.name);
        }
    }
    #endregion

    public UIWidget prize;
    bool showReward;
    TimerEventsContainer.TimerAction dayTimer;

    [SerializeField]
    LevelData unclockLevel;

    #region MonoBehaviours
    protected override void Awake()
    {
        base.Awake();

        dayTimer = TimerEventsContainer.Get(TimerEvents.OnlineLadder);
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        var olData = Settings.Instance.profile.ProgressEvents.OnlineLadder;
        showReward = false;
        // With no OnlineLadder data in the profile, no reward is shown.
        if (olData != null)
        {
            showReward = olData.PossibleDailyReward > 0;
        }
    }

    void Update()
    {
        if (prize)
            prize.cachedGameObject.SetActive(showReward && dayTimer.value <= Mathf.Epsilon);
    }
    #endregion
}
