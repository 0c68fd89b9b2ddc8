using System;
using System.Collections;
using System.Collections.Generic;
using com.cyrevex.dragracing.protocol.championship;
using UnityEngine;

/// <summary>
/// A running tournament; current is the enabled one. The bought boosters and their expiry times are
/// shared by every tournament.
/// </summary>
public class Tournament : MonoBehaviour
{
    public class Boosters
    {
        readonly Dictionary<BoosterData.Type, DateTime> expires = new Dictionary<BoosterData.Type, DateTime>();
        // Boosters given for the next rounds rather than for a time, by the rounds left.
        readonly Dictionary<BoosterData.Type, int> rounds = new Dictionary<BoosterData.Type, int>();

        /// <summary>
        /// One more round with the booster.
        /// </summary>
        public void AddRound(BoosterData.Type type)
        {
            rounds[type] = RoundsLeft(type) + 1;
        }

        public int RoundsLeft(BoosterData.Type type)
        {
            int left;
            return rounds.TryGetValue(type, out left) ? left : 0;
        }

        /// <summary>
        /// A round was raced: each booster given for rounds has one less.
        /// </summary>
        public void UseRound()
        {
            foreach (BoosterData.Type type in new List<BoosterData.Type>(rounds.Keys))
            {
                if (--rounds[type] <= 0)
                    rounds.Remove(type);
            }
        }

        /// <summary>
        /// True when no booster of the type is running any more; an expired one is dropped.
        /// </summary>
        public bool CheckForExpire(BoosterData.Type type)
        {
            DateTime end;
            if (expires.TryGetValue(type, out end) && end > UnbiasedTime.Instance.Now())
                return false;
            expires.Remove(type);
            return true;
        }

        /// <summary>
        /// The boosters still running, e.g. "Nitromethane,VPBooster"; empty with none.
        /// </summary>
        public string AsString()
        {
            return string.Join(",", Running().ConvertAll(type => type.ToString()).ToArray());
        }

        /// <summary>
        /// The boosters still running: those bought for a time, then those given for rounds.
        /// </summary>
        public List<BoosterData.Type> Running()
        {
            List<BoosterData.Type> running = new List<BoosterData.Type>(expires.Keys).FindAll(type => !CheckForExpire(type));
            foreach (BoosterData.Type type in rounds.Keys)
            {
                if (!running.Contains(type))
                    running.Add(type);
            }
            return running;
        }
    }

    public static Tournament current;

    /// <summary>
    /// The player's victory points and place in the championship after the last tournament race.
    /// </summary>
    public static int vpCount;
    public static int vpRank;

    /// <summary>
    /// The opponent of the next race is chosen for the current car.
    /// </summary>
    [NonSerialized]
    public bool opponentsRedy;
    [NonSerialized]
    public List<NetworkModel.TournamentOpponent> opponents = new List<NetworkModel.TournamentOpponent>();
    private double opponentRating;
    private int roundsWon;
    private bool raceEnded;
    private bool raceWon;
    private bool resultAwaited;

    public TournamentData tournamentData;
    public static Boosters _boosters = new Boosters();

    public Boosters boosters
    {
        get { return _boosters; }
    }

    void OnEnable()
    {
        current = this;
        roundsWon = 0;
        raceEnded = false;
        resultAwaited = false;
        opponentsRedy = false;
        Championship.Instance.onRaceUpdate += OnRaceUpdate;
    }

    void OnDisable()
    {
        if (current == this)
            current = null;
        if (Championship.NonsafeInstance)
            Championship.NonsafeInstance.onRaceUpdate -= OnRaceUpdate;
    }

    /// <summary>
    /// The tournament ends once the scene after its race loads.
    /// </summary>
    void OnLevelWasLoaded(int level)
    {
        if (raceEnded)
            enabled = false;
    }

    /// <summary>
    /// A race of the tournament: a ticket enters the championship (an entry paid for takes none), the
    /// championship is told the race with the running boosters, and the tournament level's scene loads.
    /// </summary>
    public void StartRace(bool paid = false)
    {
        PrepareOpponents(this, false);
        if (!paid)
            Championship.Instance.SendUseTickets();
        Championship.Instance.SetupRace(RoundPlayed(), (int)opponentRating, Settings.Instance.currentCar, boosters.Running());
        ActionButton.LoadScene(tournamentData.tournamentLevel.sceneName, tournamentData.tournamentLevel);
    }

    /// <summary>
    /// A win is recorded in the profile's wins of this tournament; the championship gets the result, its
    /// answer moves the player's score and place, and the win screen shows them over the race's result.
    /// </summary>
    public void OnRaceEnd(bool win)
    {
        raceEnded = true;
        raceWon = win;
        boosters.UseRound();
        if (win)
        {
            roundsWon++;
            NetworkModel.TournamentStats stats;
            if (!Settings.Instance.profile.Tournaments.TryGetValue(name, out stats))
                Settings.Instance.profile.Tournaments[name] = stats = new NetworkModel.TournamentStats();
            stats.Wins++;
            Settings.Instance.SaveProfile();
        }
        resultAwaited = true;
        Championship.Instance.OnRaceResult(win);
    }

    void OnRaceUpdate(ChampionshipRaceResponse response)
    {
        if (response != null)
        {
            vpCount = response.ScoreTotal;
            vpRank = response.Rank;
            Championship.Instance.UpdateCurrentStatus(response.Rank, response.ScoreTotal, response.Participants);
        }
        if (resultAwaited && ScreenController.instance)
        {
            resultAwaited = false;
            GSUndergroundWinScreen.isWin = raceWon;
            StartCoroutine(PushWinScreen());
        }
    }

    /// <summary>
    /// The win screen comes over the race's result once a lesson's tip on it is closed.
    /// </summary>
    IEnumerator PushWinScreen()
    {
        while (ScreenController.instance && ScreenController.instance.IsTop<MenuTips>())
            yield return null;
        if (ScreenController.instance)
            ScreenController.instance.PushPopup<GSUndergroundWinScreen>();
    }

    /// <summary>
    /// Rounds won since the tournament started.
    /// </summary>
    public int RoundWon()
    {
        return roundsWon;
    }

    /// <summary>
    /// The money a won race of the tournament pays: its level's prize.
    /// </summary>
    public int GetMoneyReward()
    {
        return (int)tournamentData.tournamentLevel.prize;
    }

    /// <summary>
    /// The tournament level's opponents, each rated by its time over the quarter mile (as the
    /// team race rates them), and the race's opponent as strong as the current car; made again with force.
    /// </summary>
    public static void PrepareOpponents(Tournament tournament, bool force)
    {
        if (tournament.opponentsRedy && !force)
            return;
        tournament.opponents.Clear();
        foreach (LevelData.OpponentCar car in tournament.tournamentData.tournamentLevel.opponentData)
            tournament.opponents.Add(new NetworkModel.TournamentOpponent { Car = car.car, Name = car.storyName, FakeRating = Opponents.Instance.GetRating(car.car, 1, car.Time), PaintId = car.PresetId });
        tournament.opponentRating = Settings.Instance.currentCar.Rating;
        tournament.opponentsRedy = true;
    }

    /// <summary>
    /// The rounds of this tournament played through: its wins recorded in the profile.
    /// </summary>
    public int RoundPlayed()
    {
        NetworkModel.TournamentStats stats;
        return Settings.Instance.profile.Tournaments.TryGetValue(name, out stats) ? stats.Wins : 0;
    }
}
