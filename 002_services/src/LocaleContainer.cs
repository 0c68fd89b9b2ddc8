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
