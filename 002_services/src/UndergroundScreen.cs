/// <summary>
/// The tournament: its opponents to choose from, and the race button that goes on to the duel with
/// the one chosen. Opened with no tournament running, it starts the map's.
/// </summary>
public class UndergroundScreen : IScreen
{
    public UIButton raceButton;
    public UndergroundOpponentList opponentList;

    void Awake()
    {
        raceButton.AddOnClick(OnRace);
    }

    public override void OnPush()
    {
        Tournament tournament = ScreenController.instance.GetScreen<MapScreen>().OpenTournament();
        Tournament.PrepareOpponents(tournament, false);
        opponentList.Setup(tournament.opponents);
    }

    void OnRace()
    {
        ScreenController.instance.GetScreen<UndergroundVsScreen>().opponent = Tournament.current.opponents[opponentList.selected];
        ScreenController.instance.PushScreen<UndergroundVsScreen>();
    }

    /// <summary>
    /// Called when a booster expires; the screen has no booster widgets in this build.
    /// </summary>
    public void RepaintBoosters()
    {
    }
}
