using UnityEngine;

/// <summary>
/// The duel before a tournament race: the opponent chosen, how hard the race is for the current car
/// and the boosters it races with; the booster button opens the boosters, the race button starts the
/// race.
/// </summary>
public class UndergroundVsScreen : IScreen
{
    public UIButton boosterButton;
    public UIButton raceButton;
    [SerializeField] private UndergroundOpponentList.OpponentIcon opponentIcon;
    [SerializeField] private UILabel difficultyLabel;
    [SerializeField] private UILabel boostersLabel;

    public NetworkModel.TournamentOpponent opponent { get; set; }

    public LevelData currentLevelData
    {
        get { return Tournament.current.tournamentData.tournamentLevel; }
    }

    void Awake()
    {
        boosterButton.AddOnClick(() => ScreenController.instance.PushScreen<UndergroundBoosterScreen>());
        raceButton.AddOnClick(() => Tournament.current.StartRace());
    }

    public override void Activate()
    {
        Repaint();
    }

    public void Repaint()
    {
        if (opponent != null)
            opponentIcon.Setup(opponent);
        difficultyLabel.text = currentLevelData.GetRaceDifficulty().ToString();
        boostersLabel.text = Tournament.current.boosters.AsString();
    }

    /// <summary>
    /// Called when a booster expires.
    /// </summary>
    public void RepaintBoosters()
    {
        Repaint();
    }
}
