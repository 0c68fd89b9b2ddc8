using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The black market's crates, each giving an upgrade card for the current car's class: iron ones
/// silver cards, platinum ones race cards. A crate is free once its timer has run out (the timer
/// then starts again), a platinum one also while the daily quest holds one; else it is paid.
/// </summary>
public class BlackMarketScreen : IScreen
{
    public enum PackType
    {
        Iron,
        Platinum,
    }

    [Serializable]
    public class Pack
    {
        public PackType type;
        public GameObject button;
        public UILabel priceLabel;
        public Money price = new Money();
    }

    public static PackType selectPackOnStart;

    public Pack ironX1Pack;
    public Pack platinumX1Pack;
    [SerializeField] private string freeText = "FREE";

    /// <summary>
    /// The lesson's crate is free.
    /// </summary>
    [NonSerialized]
    public bool forTutor;

    void Awake()
    {
        UIEventListener.Get(ironX1Pack.button).onClick += go => OnPack(ironX1Pack);
        UIEventListener.Get(platinumX1Pack.button).onClick += go => OnPack(platinumX1Pack);
    }

    public override void Activate()
    {
        Repaint();
    }

    public void Repaint()
    {
        ironX1Pack.priceLabel.text = forTutor || BlackMarketTimer.instance.IsIronTimerComplete ? freeText : ironX1Pack.price.ToString();
        platinumX1Pack.priceLabel.text = BlackMarketTimer.instance.IsPlatinumTimerComplete || Settings.Instance.profile.CareerData.DailyQuest.PlatinumCrates > 0
            ? freeText : platinumX1Pack.price.ToString();
    }

    /// <summary>
    /// The free crates' timers start with the lesson.
    /// </summary>
    public void StartTimersFromTutor()
    {
        TimerEventsContainer.Get(TimerEvents.IronCrate).PreemptiveCheck();
        TimerEventsContainer.Get(TimerEvents.PlatinumCrate).PreemptiveCheck();
    }

    void OnPack(Pack pack)
    {
        Reward card = Open(pack.type, forTutor && pack == ironX1Pack);
        if (card != null)
        {
            ScreenController.instance.GetScreen<BlackMarketRewardScreen>().Show(pack.type, card);
            ScreenController.instance.PushScreen<BlackMarketRewardScreen>();
        }
    }

    /// <summary>
    /// Opens a crate of the type, free or else free by its timer or paid; the card is in the profile.
    /// Null when it could not be paid: the bank opens.
    /// </summary>
    public Reward Open(PackType type, bool free)
    {
        Pack pack = type == PackType.Iron ? ironX1Pack : platinumX1Pack;
        if (!free && !TakeFree(type) && !pack.price.SpendIt(Money.SpendType.BlackMarketPack1, type.ToString()))
        {
            ScreenController.instance.ShowBank("BlackMarket", Money.Type.Premium);
            return null;
        }
        Reward crate = new Reward(Reward.Type.UpgradeCardRandomCategory);
        crate.carClass = InfoCarData.CurrentCarClass();
        crate.upgradeGrade = type == PackType.Iron ? UpgradeData2.UpgradeGrade.Silver : UpgradeData2.UpgradeGrade.Race;
        Reward card = crate.randomUpgradeCard;
        LevelData.ApplyRewards(new List<Reward> { card });
        Repaint();
        return card;
    }

    bool TakeFree(PackType type)
    {
        NetworkModel.DailyQuest quest = Settings.Instance.profile.CareerData.DailyQuest;
        if (type == PackType.Platinum && quest.PlatinumCrates > 0)
        {
            quest.PlatinumCrates--;
            return true;
        }
        bool timerOut = type == PackType.Iron ? BlackMarketTimer.instance.IsIronTimerComplete : BlackMarketTimer.instance.IsPlatinumTimerComplete;
        if (timerOut)
            TimerEventsContainer.Get(type == PackType.Iron ? TimerEvents.IronCrate : TimerEvents.PlatinumCrate).PreemptiveCheck();
        return timerOut;
    }
}
