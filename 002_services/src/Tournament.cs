using System;
using System.Collections.Generic;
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
            List<string> running = new List<string>();
            foreach (BoosterData.Type type in new List<BoosterData.Type>(expires.Keys))
            {
                if (!CheckForExpire(type))
                    running.Add(type.ToString());
            }
            foreach (BoosterData.Type type in rounds.Keys)
            {
                if (!running.Contains(type.ToString()))
                    running.Add(type.ToString());
            }
            return string.Join(",", running.ToArray());
        }
    }

    public static Tournament current;

    /// <summary>
    /// The opponents to choose from are made.
    /// </summary>
    [NonSerialized]
    public bool opponentsRedy;
    [NonSerialized]
    public List<NetworkModel.TournamentOpponent> opponents = new List<NetworkModel.TournamentOpponent>();

    public TournamentData tournamentData;
    public static Boosters _boosters = new Boosters();

    public Boosters boosters
    {
        get { return _boosters; }
    }

    void OnEnable()
    {
        current = this;
    }

    void OnDisable()
    {
        if (current == this)
            current = null;
    }

    /// <summary>
    /// The tournament goes once its race is over, and with it a round of the boosters given for rounds.
    /// </summary>
    void OnDestroy()
    {
        boosters.UseRound();
    }

    /// <summary>
    /// The tournament level's opponents, each rated by its time over the quarter mile (as the
    /// team race rates them); made again with force.
    /// </summary>
    public static void PrepareOpponents(Tournament tournament, bool force)
    {
        if (tournament.opponentsRedy && !force)
            return;
        tournament.opponents.Clear();
        foreach (LevelData.OpponentCar car in tournament.tournamentData.tournamentLevel.opponentData)
            tournament.opponents.Add(new NetworkModel.TournamentOpponent { Car = car.car, Name = car.storyName, FakeRating = Opponents.Instance.GetRating(car.car, 1, car.Time), PaintId = car.PresetId });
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
