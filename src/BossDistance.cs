using UnityEngine;

/// <summary>
/// HUD part of the distance between two objects, such as the person's car and the boss ahead.
/// </summary>
public class BossDistance : MonoBehaviour
{
    public GameObject source;
    public GameObject target;
}
