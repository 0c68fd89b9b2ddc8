/*
 * Black market pin that is never completed. Each frame it shows freeGroup when the iron or
 * platinum timer has finished, or when the daily quest holds at least one platinum crate.
 */
using UnityEngine;

public class MapPinBlackMarket : MapPin
{
    [SerializeField] private GameObject freeGroup;

    #region map pin override
    public override bool isCompleted
    {
        get { return false; }
    }
    #endregion

    BlackMarketTimer blackMarketTimer
    {
        get
        {
            return BlackMarketTimer.instance;
        }
    }

    private void Update()
    {
        if (freeGroup)
        {
            var value = false;
            value |= blackMarketTimer.IsIronTimerComplete;
            value |= blackMarketTimer.IsPlatinumTimerComplete;
            value |= Settings.Instance.profile.CareerData.DailyQuest.PlatinumCrates > 0;
            freeGroup.SetActive(value);
        }
    }
}
