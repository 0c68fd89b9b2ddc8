using System.Collections;
using UnityEngine;

/// <summary>
/// Camera fade: alpha is how much of the picture the fade covers.
/// </summary>
public class ScreenFade : MonoBehaviour
{
    public float duration = 0.5f;

    public float alpha { get; private set; }

    public void FadeIn()
    {
        StopAllCoroutines();
        StartCoroutine(Fade(1f, 0f));
    }

    IEnumerator Fade(float from, float to)
    {
        for (float t = 0f; t < duration; t += Time.unscaledDeltaTime)
        {
            alpha = Mathf.Lerp(from, to, t / duration);
            yield return null;
        }
        alpha = to;
    }
}
