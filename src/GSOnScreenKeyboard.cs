/*
 * Runs a single on-screen keyboard screen that is driven by separate key components. Show pushes
 * the screen and sets password mode, the starting text and a callback. The static instance is set
 * in OnPush and cleared in OnPop; it blocks a second Show and routes presses from keys through
 * OnButtonPressed. Three key layouts are toggled so that only the chosen one is active. When a
 * tvOS mediator with an input controller is present, focus moves to a matching key. Enter pops the
 * screen and passes the typed text to the callback, while Hide passes null instead.
 */
using System;
using UnityEngine;

public class GSOnScreenKeyboard : IScreen
{
    [SerializeField] private UIInput input;

    [Header("Keyboards")]
    [SerializeField] private GameObject keyboardAlphabetLowerCase;
    [SerializeField] private GameObject keyboardAlphabetUpperCase;
    [SerializeField] private GameObject keyboardSymbols;

    /// <summary>
    /// Set only while the keyboard screen is pushed; both the static entry points and the
    /// single-keyboard rule depend on it.
    /// </summary>
    private static GSOnScreenKeyboard instance;
    private PlaySound2 playSoundInstance;
    /// <summary>
    /// Receives the result once and is cleared right after the call.
    /// </summary>
    private Action<string> OnInputFinished;

    public static void Show(Action<string> onInputFinished, bool passwordMode = false, string initialText = "")
    {
        // While a keyboard is open, another Show is ignored, and its callback is dropped rather
        // than queued.
        if (instance != null)
        {
            Debug.LogWarning("Only one on-screen keyboard is allowed");
            return;
        }

        var screen = ScreenController.instance.PushScreen<GSOnScreenKeyboard>(false, true);
        if (screen == null)
        {
            Debug.LogError("On screen keyboard screen is not created");
            return;
        }

        // Password mode is applied to the keyboard's own field, so the text is masked here the
        // same way as in the field being edited.
        screen.input.inputType = passwordMode ? UIInput.InputType.Password : UIInput.InputType.Standard;
        screen.input.value = initialText;
        screen.OnInputFinished = onInputFinished;
    }

    public static void Hide()
    {
        if (instance != null)
        {
            instance.HideImpl(null);
        }
    }

    public override void OnPush()
    {
        instance = this;
        playSoundInstance = GetComponent<PlaySound2>();
        // Each push starts on the lower-case layout with focus on the letter key labelled "1".
        SetActiveKeyboard(keyboardAlphabetLowerCase, GSOnScreenKeyboardKey.Code.FromLabel, "1");

        // Мигать курсором.
        input.gameObject.SendMessage("OnSelect", true, SendMessageOptions.DontRequireReceiver);
    }

    public override void OnPop()
    {
        // Перестать мигать курсором.
        input.gameObject.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
        instance = null;
    }

    /// <summary>
    /// Exactly one layout ends up active. With desiredText null, the first key with desiredCode
    /// gets focus; otherwise both code and text must match. Without a mediator or controller, only
    /// the layout changes.
    /// </summary>
    private void SetActiveKeyboard(GameObject keyboard, GSOnScreenKeyboardKey.Code desiredCode, string desiredText = null)
    {
        keyboardAlphabetLowerCase.SetActive(keyboard == keyboardAlphabetLowerCase);
        keyboardAlphabetUpperCase.SetActive(keyboard == keyboardAlphabetUpperCase);
        keyboardSymbols.SetActive(keyboard == keyboardSymbols);

        var mediator = GetComponent<TvOSKeyboardMediator>();
        if (mediator != null)
        {
            var inputController = mediator.GetInputController();
            if (inputController != null)
            {
                // GetComponentsInChildren skips inactive objects by default, which works here only
                // because the target layout was activated just above.
                var keys = keyboard.GetComponentsInChildren<GSOnScreenKeyboardKey>();
                foreach (var key in keys)
                {
                    if (key.code == desiredCode)
                    {
                        if (desiredText == null || key.text == desiredText)
                        {
                            key.Select(inputController);
                            break;
                        }
                    }
                }
            }
        }
    }
    private void HideImpl(string result)
    {
        // The screen is popped before the callback runs, so the callback sees the keyboard already
        // closed.
        input.Cleanup();
        ScreenController.instance.PopScreen(1);
        
        if(OnInputFinished != null)
        {
            OnInputFinished(result);
            OnInputFinished = null;
        }
    }

    private void OnButtonPressedImpl(GSOnScreenKeyboardKey key)
    {
        if (playSoundInstance != null)
        {
            playSoundInstance.OnClick();
        }

        if (key.code == GSOnScreenKeyboardKey.Code.FromLabel)
        {
            input.Insert(key.text);
        }
        else if (key.code == GSOnScreenKeyboardKey.Code.Shift)
        {
            // Shift flips between the two letter layouts and keeps focus on the Shift key. With
            // symbols showing, the lower-case layout is inactive, so Shift goes to upper case.
            if (keyboardAlphabetLowerCase.activeSelf)
            {
                SetActiveKeyboard(keyboardAlphabetUpperCase, GSOnScreenKeyboardKey.Code.Shift);
            }
            else
            {
                SetActiveKeyboard(keyboardAlphabetLowerCase, GSOnScreenKeyboardKey.Code.Shift);
            }
        }
        else if (key.code == GSOnScreenKeyboardKey.Code.SwitchToSymbols)
        {
            // Focus lands on the key that switches back, so pressing it again returns to the
            // previous layout.
            SetActiveKeyboard(keyboardSymbols, desiredCode: GSOnScreenKeyboardKey.Code.SwitchToAlphabet);
        }
        else if (key.code == GSOnScreenKeyboardKey.Code.SwitchToAlphabet)
        {
            SetActiveKeyboard(keyboardAlphabetLowerCase, desiredCode: GSOnScreenKeyboardKey.Code.SwitchToSymbols);
        }
        else if (key.code == GSOnScreenKeyboardKey.Code.ArrowLeft)
        {
            input.ProcessLeftArrow(shift: false);
        }
        else if (key.code == GSOnScreenKeyboardKey.Code.ArrowRight)
        {
            input.ProcessRightArrow(shift: false);
        }
        else if (key.code == GSOnScreenKeyboardKey.Code.Backspace)
        {
            input.ProcessBackspace();
        }
        else if (key.code == GSOnScreenKeyboardKey.Code.Space)
        {
            input.Insert(" ");
        }
        else if (key.code == GSOnScreenKeyboardKey.Code.Enter)
        {
            // Enter is the only key that ends input with text; Hide ends it with null.
            HideImpl(input.value);
        }
    }

    public static void OnButtonPressed(GSOnScreenKeyboardKey key)
    {
        // Presses that arrive while no keyboard is open are ignored.
        if (instance != null)
        {
            instance.OnButtonPressedImpl(key);
        }
    }
}
