using UnityEngine;

/// <summary>
/// Links the on-screen keyboard to the TV remote focus of its screen.
/// </summary>
public class TvOSKeyboardMediator : MonoBehaviour
{
    public TvOSInputController GetInputController()
    {
        return GetComponent<TvOSInputController>();
    }
}
