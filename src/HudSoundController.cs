/*
 * Sound and music toggle panel: Start loads both buttons from the settings and subscribes to their
 * clicks, and each click writes the new value back, saves the profile and applies the settings.
 */
using UnityEngine;

public class HudSoundController : MonoBehaviour {

    [SerializeField]
    private HUDSoundButton sound;
    [SerializeField]
    private HUDSoundButton music;

    public static bool isTutor;

	// Use this for initialization
	void Start () {
        // The panel shows only if isTutor was set before Start, and the flag is cleared so it
        // applies once.
        gameObject.SetActive(isTutor);
        isTutor = false;

        sound.OnBtnClick += UpdateSound;
        music.OnBtnClick += UpdateMusic;

        sound.value = Settings.Instance.soundEnabled;
        music.value = Settings.Instance.MusicEnabled;
	}

    protected void UpdateSound()
    {
        var prev = Settings.Instance.soundEnabled;
        Settings.Instance.soundEnabled = sound.value;

        Settings.Instance.SaveProfile();
        Settings.Instance.Apply();

        if(sound.value && !prev)
        {
            sound.GetComponent<PlaySound2>().OnPress(true);
        }
    }

    protected void UpdateMusic()
    {
        if (!ExternalMusicPlayer.isPlaying)
            Settings.Instance.musicEnabled = music.value;
        Settings.Instance.SaveProfile();
        Settings.Instance.Apply();
    }
}
