using UnityEngine;

/// <summary>
/// HUD part of the sight on a target; the HUD registers it for the race to find.
/// </summary>
public class TargetSight : MonoBehaviour
{
}
