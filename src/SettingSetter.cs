/*
 * Binds one toggle to either the music or the sound option: Start copies the option into the
 * toggle, and OnStateChanged writes the toggle back.
 */
using UnityEngine;

public class SettingSetter : MonoBehaviour
{
    public enum SettingType
    {
        MusicEnabled,
        SoundEnabled
    }

    public UIToggle toggle;

    public SettingType settingType;

    void Start()
    {
        if (toggle)
            toggle.value = settingValue;
    }

    public void OnStateChanged()
    {
        if (toggle)
            settingValue = toggle.value;
    }

    /// <summary>
    /// Reads from profile.Options but writes through Settings setters followed by Apply; an unknown
    /// type reads as false, and writing it changes nothing but still calls Apply.
    /// </summary>
    public bool settingValue
    {
        get
        {
            switch (settingType)
            {
                case SettingType.MusicEnabled:
                    return Settings.Instance.profile.Options.MusicEnabled;

                case SettingType.SoundEnabled:
                    return Settings.Instance.profile.Options.SoundEnabled;

                default:
                    return false;
            }
        }
        set
        {
            switch (settingType)
            {
                case SettingType.MusicEnabled:
                    Settings.Instance.musicEnabled = value;
                    break;

                case SettingType.SoundEnabled:
                    Settings.Instance.soundEnabled = value;
                    break;

                default:
                    break;
            }
            Settings.Instance.Apply();
        }
    }
}
