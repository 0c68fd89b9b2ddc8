using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A pack of upgrade cards for a car class, sold in the upgrade shop.
/// </summary>
public class UpgradePack : MonoBehaviour
{
    public InfoCarData.CarClass carClass;
    public Money price = new Money();
    public List<Reward> rewards = new List<Reward>();
}
