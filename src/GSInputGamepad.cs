/*
 * On the TV build this lets a UIInput be edited with the on-screen keyboard: a click opens it with
 * the current text and password mode, then writes the result back and runs the input's onChange
 * handlers.
 */
using UnityEngine;

[RequireComponent(typeof(UIInput))]
public class GSInputGamepad : MonoBehaviour
{
    private UIInput _uiInput;

    void Start()
    {
        // The component disables itself outside the TV build, so OnClick returns without opening
        // anything.
        enabled = Settings.TvVersion;
        if (!enabled)
        {
            return;
        }

        _uiInput = GetComponent<UIInput>();
    }

    void OnClick()
    {
        if (!enabled)
        {
            return;
        }

        string currentValue = _uiInput.value;
        GSOnScreenKeyboard.Show(
            (value) =>
            {
                _uiInput.value = value;
                EventDelegate.Execute(_uiInput.onChange);
            },
            _uiInput.inputType == UIInput.InputType.Password,
            currentValue);
    }
}
