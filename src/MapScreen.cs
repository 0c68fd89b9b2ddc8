using System.Collections;
using com.cyrevex.dragracing.protocol.championship;
using UnityEngine;

/// <summary>
/// The career map: the chapters' maps of pins, the race button that starts the chosen pin's race,
/// and the tournament bar.
/// </summary>
public class MapScreen : IScreen
{
    /// <summary>
    /// Set while the map opens with its first swipe, when the default pin is chosen instead of the
    /// last one.
    /// </summary>
    public static bool initialSwipe;

    public MapSelector mapSelector;
    public UIButton raceButton;
    public TournamentBar tournamentBar;
    public MapPinBlackMarket blackMarketPin;
    /// <summary>
    /// The slalom's difficulty: the first toggle races its easy level, the next ones harder.
    /// </summary>
    public ToggleSelector difficultySelector;

    public MapPin currentPin
    {
        get { return mapSelector.currentMap.currentPin; }
    }

    /// <summary>
    /// The current car may race on the current map: it is of the map's class, or the map takes any.
    /// </summary>
    public bool carClassCheck
    {
        get
        {
            var carClass = mapSelector.currentMap.carClass;
            return carClass == InfoCarData.CarClass.All || carClass == InfoCarData.CurrentCarClass();
        }
    }

    void Awake()
    {
        tournamentBar.mapScreen = this;
        raceButton.onClick.Add(new EventDelegate(OnRace));
    }

    public override void OnPush()
    {
        mapSelector.GotoPage(mapSelector.maxAvailableMap);
    }

    private ChampionshipPrize collectedPrize;

    public override void Activate()
    {
        base.Activate();
        StopAllCoroutines();
        StartCoroutine(ShowChampionshipPopups());
    }

    /// <summary>
    /// A finished championship's result comes first, then a lottery winner's personal prize code;
    /// otherwise the announce of the championship running.
    /// </summary>
    IEnumerator ShowChampionshipPopups()
    {
        yield return null;
        if (GSChampionshipEndScreen.isValid)
        {
            collectedPrize = Championship.Instance.LastResult.Prize;
            ScreenController.instance.PushPopup<GSChampionshipEndScreen>();
        }
        else if (collectedPrize != null)
        {
            if (collectedPrize.IsLotteryWinner)
                ScreenController.instance.PushPopup<ChampionshipPersonalPrizeScreen>().SetCode(SessionInfo.Instance.GetPlayerId().Uuid);
            collectedPrize = null;
        }
        else
        {
            yield return StartCoroutine(ChampionshipAnnounceManager.ShowEnumerator());
        }
    }

    void Update()
    {
        // The race button goes first: the bar shows it again only as it was last set.
        raceButton.gameObject.SetActive(tournamentBar.UpdateRaceButton(CanRace(currentPin)));
        tournamentBar.UpdateBar(raceButton);
    }

    /// <summary>
    /// The upgrade shop's pin opens its shop, not a race.
    /// </summary>
    bool CanRace(MapPin pin)
    {
        return pin != null && pin.gameMode != MapPin.GameMode.UpgradeShop && pin.isAvailable && !pin.isLocked && !pin.isCompleted && carClassCheck;
    }

    /// <summary>
    /// A team race (two opponents) opens the car select, which spends the fuel; any other level spends
    /// it and loads its race scene, or without fuel offers the gas popup.
    /// </summary>
    void OnRace()
    {
        var pin = currentPin;
        if (!CanRace(pin))
            return;

        if (pin.gameMode == MapPin.GameMode.Tournament)
        {
            OpenTournament();
            ScreenController.instance.PushScreen<UndergroundScreen>();
            return;
        }

        var difficulty = pin.gameMode == MapPin.GameMode.Slalom ? (LevelData.Difficulty)(difficultySelector.selected + 1) : LevelData.Difficulty.Nothing;
        var level = pin.levels.LastAvailableLevel(difficulty);
        Settings.Instance.levelData = level;
        if (level.opponentData.Count > 1)
        {
            SecondCarSelect.currentLevel = level;
            ScreenController.instance.PushScreen<SecondCarSelect>();
        }
        else if (GasData.SpendGasForRace())
            ActionButton.LoadScene(level.sceneName, level);
        else
            GasPopup.Show(OnRace);
    }

    /// <summary>
    /// Races the current map's tournament; an entry paid for takes no ticket.
    /// </summary>
    public void StartTournament(bool paid)
    {
        OpenTournament().StartRace(paid);
    }

    /// <summary>
    /// The current map's tournament, started if none runs. It lives through its race and goes when
    /// the garage loads again.
    /// </summary>
    public Tournament OpenTournament()
    {
        if (Tournament.current)
            return Tournament.current;
        var data = mapSelector.currentMap.GetCurrentTournament();
        var tournament = new GameObject(data.name).AddComponent<Tournament>();
        tournament.tournamentData = data;
        DontDestroyOnLoad(tournament.gameObject);
        GarageInitializer.destroyOnLoad.Add(tournament.gameObject);
        return tournament;
    }

    public GameObject raceButtonFX;

    public void EnableRaceButtonFX(bool enable)
    {
        raceButtonFX.SetActive(enable);
    }
}
