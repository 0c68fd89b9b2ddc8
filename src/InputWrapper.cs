using UnityEngine;

/// <summary>
/// The input devices in use.
/// </summary>
public static class InputWrapper
{
    public static bool isJoystickConnected
    {
        get { return System.Array.Exists(Input.GetJoystickNames(), n => !string.IsNullOrEmpty(n)); }
    }
}
