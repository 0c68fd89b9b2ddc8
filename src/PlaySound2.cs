using UnityEngine;

/// <summary>
/// Plays its clip when the widget is pressed, while sound is on.
/// </summary>
public class PlaySound2 : MonoBehaviour
{
    public AudioClip audioClip;
    public float volume = 1f;

    public void OnPress(bool isPressed)
    {
        if (!isPressed || audioClip == null || !Settings.Instance.soundEnabled)
            return;
        var source = GetComponent<AudioSource>();
        if (source == null)
            source = gameObject.AddComponent<AudioSource>();
        source.clip = audioClip;
        source.volume = volume;
        source.Play();
    }

    /// <summary>
    /// Plays the clip for a press made from code, such as an on-screen keyboard key.
    /// </summary>
    public void OnClick()
    {
        OnPress(true);
    }
}
