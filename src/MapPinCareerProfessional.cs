/*
 * Career pin whose rewards come from a CareerProfReward on the levels object. It counts as
 * completed only when the chapter is completed and its reward has been collected. Collection is
 * stored in the profile's CareerProCollectedRewards under the levels name. On enable,
 * HideOnComplete is hidden once the pin is completed.
 */
using UnityEngine;

public class MapPinCareerProfessional : MapPin, IHaveRewards
{
    [SerializeField] private GameObject HideOnComplete;

    #region properties
    public CareerProfReward rewardData
    {
        get { return levels.GetComponent<CareerProfReward>(); }
    }

    public System.Collections.Generic.List<Reward> rewards
    {
        get { return rewardData.rewards.Copy(); }
    }

    public override bool isCompleted
    {
        get { return base.isCompleted && collected; }
    }

    bool collected
    {
        get
        {
            var pp = Settings.Instance.profile.ProgressEvents;
            var cr = pp.CareerProCollectedRewards;
            // A missing entry means the reward has not been collected.
            return cr.ContainsKey(levels.name) && cr[levels.name];
        }
        set
        {
            var pp = Settings.Instance.profile.ProgressEvents;
            var cr = pp.CareerProCollectedRewards;
            // Overwrites an existing entry or adds a new one, so the dictionary never gets a
            // duplicate key.
            if(cr.ContainsKey(levels.name))
                cr[levels.name] = value;
            else
                cr.Add(levels.name, value);
        }
    }
    #endregion

    public void OnCollected()
    {
        collected = true;
    }

    #region MonoBehaviours
    protected override void OnEnable()
    {
        base.OnEnable();
        if(HideOnComplete)
            HideOnComplete.SetActive(!isCompleted);
    }
    #endregion
}
