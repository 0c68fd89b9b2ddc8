using UnityEngine;

/// <summary>
/// HUD part of the ammunition left; the HUD registers it for the race to find.
/// </summary>
public class AmmoClip : MonoBehaviour
{
}
