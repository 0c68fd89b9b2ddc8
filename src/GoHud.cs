using UnityEngine;

/// <summary>
/// HUD part of the start message; the HUD registers it for the race to find.
/// </summary>
public class GoHud : MonoBehaviour
{
}
