using UnityEngine;

/// <summary>
/// What a race car's upgrades give it in a race: its nitro charges and how long each burns.
/// </summary>
public class CarUpgradeData : MonoBehaviour
{
    public int nitroCount;
    public float nitroDuration = 2f;
}
