using UnityEngine;

/// <summary>
/// Keys of the keyboard, remote or gamepad.
/// </summary>
public static class Joystick
{
    public static bool GetKeyDown(KeyCode key)
    {
        return Input.GetKeyDown(key);
    }
}
