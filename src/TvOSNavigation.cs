using UnityEngine;

/// <summary>
/// Marks a control the TV remote can move focus to.
/// </summary>
public class TvOSNavigation : MonoBehaviour
{
}
