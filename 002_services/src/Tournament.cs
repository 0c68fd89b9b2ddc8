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
            return string.Join(",", running.ToArray());
        }
    }

    public static Tournament current;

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
    /// The rounds of this tournament played through: its wins recorded in the profile.
    /// </summary>
    public int RoundPlayed()
    {
        NetworkModel.TournamentStats stats;
        return Settings.Instance.profile.Tournaments.TryGetValue(name, out stats) ? stats.Wins : 0;
    }
}
