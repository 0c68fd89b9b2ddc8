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
    }

    public static Tournament current;
    public static Boosters _boosters = new Boosters();

    void OnEnable()
    {
        current = this;
    }

    void OnDisable()
    {
        if (current == this)
            current = null;
    }
}
