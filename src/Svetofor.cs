using UnityEngine;

/// <summary>
/// HUD part of the start lights; the HUD registers it for the race to find.
/// </summary>
public class Svetofor : MonoBehaviour
{
}
