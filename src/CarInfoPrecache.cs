using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Ratings and race times worked out in advance for cars the player does not own, each with the
/// parts of installUpgrades installed.
/// </summary>
public class CarInfoPrecache : MonoBehaviour
{
    [Serializable]
    public class Item
    {
        public string carId;
        public float rating;
        /// <summary>
        /// Seconds over each race distance, indexed as a car's DragTimes.
        /// </summary>
        public List<float> raceTimes = new List<float>();
    }

    public UpgradeData2.UpgradeGrade installUpgrades;
    public List<Item> cache = new List<Item>();
}
