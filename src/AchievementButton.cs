/*
 * Shows the achievements button only while the social helper reports a signed-in user, checking
 * each frame, and opens the achievements UI on click.
 */
using UnityEngine;

public class AchievementButton : MonoBehaviour
{
    [SerializeField] private UIButton button;

    private GameObject cachedButtonGO;

    void Start()
    {
        button.onClick.Add(new EventDelegate(OpenAchievements));
        cachedButtonGO = button.gameObject;
        cachedButtonGO.SetActive(true);
    }

    void Update()
    {
        // Skips work while the cached button object is missing or destroyed.
        if (!cachedButtonGO) return;

        var isSignedIn = SocialHelper.instance != null && SocialHelper.instance.isSignIn;
        if (isSignedIn != cachedButtonGO.activeSelf)
            cachedButtonGO.SetActive(isSignedIn);
    }

    void OpenAchievements()
    {
        SocialHelper.instance.ShowAchievementsUI();
    }
}
