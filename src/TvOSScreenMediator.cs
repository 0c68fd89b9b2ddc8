using UnityEngine;

/// <summary>
/// Links a screen to the TV remote navigation.
/// </summary>
public class TvOSScreenMediator : MonoBehaviour
{
}
