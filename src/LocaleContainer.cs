using UnityEngine;

/// <summary>
/// The game's language: the one saved in the profile, switched from the options.
/// </summary>
public class LocaleContainer : MonoBehaviour {
    public enum Lang {
        English,
        Russian,
        German,
        French,
        Spanish
    }

    public static LocaleContainer Instance { get; private set; }

    public Lang Current { get; private set; }

    void Awake() {
        Instance = this;
        if (Settings.Instance) {
            Current = (Lang)Settings.Instance.profile.LangSelected;
        }
    }

    void OnDestroy() {
        if (Instance == this) {
            Instance = null;
        }
    }

    /// <summary>
    /// The text of a name or key in the current language; the game's texts and names are kept in
    /// English only, so it is the text itself.
    /// </summary>
    public static string Process(string text) {
        return text;
    }

    /// <summary>
    /// False when that language is already the current one.
    /// </summary>
    public bool SelectLang(Lang lang) {
        if (lang == Current) {
            return false;
        }
        Current = lang;
        return true;
    }
}
