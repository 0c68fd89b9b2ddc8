using UnityEngine;

/// <summary>
/// The championship's tournament: the player's tickets, car and place, its opponents to choose from,
/// and the race button that goes on to the duel with the one chosen when a ticket is there (with none,
/// the lottery screen sells them). Opened with no tournament running, it starts the championship's.
/// </summary>
public class UndergroundScreen : IScreen
{
    public UIButton raceButton;
    public UndergroundOpponentList opponentList;
    [SerializeField] private UILabel ticketsLabel;
    [SerializeField] private UILabel carLabel;
    [SerializeField] private ChampionshipPlaceIcon placeIcon;

    void Awake()
    {
        raceButton.AddOnClick(OnRaceClick);
    }

    public override void OnPush()
    {
        base.OnPush();
        if (!Tournament.current)
            Championship.Instance.tournamentLevel.GetComponent<Tournament>().enabled = true;
        Tournament.PrepareOpponents(Tournament.current, false);
        opponentList.Setup(Tournament.current.opponents);
        Repaint();
    }

    /// <summary>
    /// Leaving the screen leaves the tournament.
    /// </summary>
    public override void OnPop()
    {
        base.OnPop();
        if (Tournament.current)
            Tournament.current.enabled = false;
    }

    public void Repaint()
    {
        ticketsLabel.text = Championship.Instance.TicketsCount.ToString();
        carLabel.text = InfoCarData.instance.CarInfoByName(Settings.Instance.profile.CurrentCar).fullName;
        placeIcon.ShowChampionshipCurrentPlace();
        raceButton.isEnabled = Championship.Instance.Started;
    }

    void OnRaceClick()
    {
        if (Championship.Instance.TicketsCount <= 0)
            ScreenController.instance.PushScreen<GSLotteryInfoScreen>();
        else
        {
            ScreenController.instance.GetScreen<UndergroundVsScreen>().opponent = Tournament.current.opponents[opponentList.selected];
            ScreenController.instance.PushScreen<UndergroundVsScreen>();
        }
    }

    /// <summary>
    /// Called when a booster expires; the screen has no booster widgets in this build.
    /// </summary>
    public void RepaintBoosters()
    {
    }
}
