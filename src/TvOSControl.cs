using UnityEngine;

/// <summary>
/// The TV remote's on-screen control.
/// </summary>
public class TvOSControl : MonoBehaviour
{
    public static TvOSControl Instance;

    void Awake()
    {
        Instance = this;
    }

    public void SetActive(bool active)
    {
        gameObject.SetActive(active);
    }
}
