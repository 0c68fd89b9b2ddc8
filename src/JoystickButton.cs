/*
 * Switches two groups of objects on and off depending on whether a joystick is connected: one
 * group shows when connected, the other when not. It runs at Start and again only when Execute is
 * called, and null lists and entries are skipped.
 */
using System.Collections.Generic;
using UnityEngine;

public class JoystickButton : MonoBehaviour
{
    [SerializeField]
    private List<GameObject> whenJoystickActive;
    [SerializeField]
    private List<GameObject> whenJoystickNotActive;

    void Start()
    {
        Execute();
    }

    [ContextMenu("Execute")]
    public void Execute() {
        if (whenJoystickActive != null) {
            foreach (var v in whenJoystickActive) {
                if (v != null) {
                    v.SetActive(InputWrapper.isJoystickConnected);
                }
            }
        }

        if (whenJoystickNotActive != null) {
            foreach (var v in whenJoystickNotActive) {
                if (v != null) {
                    v.SetActive(!InputWrapper.isJoystickConnected);
                }
            }
        }
    }
}
