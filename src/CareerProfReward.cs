using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The one-time reward of a professional career chapter, on its level sequence.
/// </summary>
public class CareerProfReward : MonoBehaviour
{
    public List<Reward> rewards = new List<Reward>();
}
