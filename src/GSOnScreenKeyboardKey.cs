/*
 * One key of the on-screen keyboard: its code is set in the inspector, and letter keys take their
 * text from a child label once in Awake. Clicks are forwarded to the open keyboard screen, and
 * Select gives the key's TvOSNavigation to the tvOS input controller to move focus.
 */
using UnityEngine;

public class GSOnScreenKeyboardKey : MonoBehaviour
{
    public enum Code
    {
        FromLabel,
        Shift,
        Backspace,
        Space,
        SwitchToAlphabet,
        SwitchToSymbols,
        ArrowLeft,
        ArrowRight,
        Enter,
    }

    [SerializeField] private Code _code;

    /// <summary>
    /// Stays empty for non-letter keys and for letter keys without a label; later label changes are
    /// not picked up.
    /// </summary>
    private string _text = string.Empty;

    void Awake()
    {
        if (_code == Code.FromLabel)
        {
            var label = GetComponentInChildren<UILabel>(true);
            if (label != null)
            {
                _text = label.text;
            }
        }
    }

    public void OnClick()
    {
        GSOnScreenKeyboard.OnButtonPressed(this);
    }

    public void Select(TvOSInputController inputController)
    {
        var navigation = GetComponentInChildren<TvOSNavigation>(true);
        if(navigation != null)
        {
            inputController.Select(navigation, false);
        }
    }

    public Code code
    {
        get
        {
            return _code;
        }
    }

    public string text
    {
        get
        {
            return _text;
        }
    }    
}
