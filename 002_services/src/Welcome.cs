using System.Collections;
using UnityEngine;

/// <summary>
/// Race stage before the countdown: the cars stand at the start while the scene is shown.
/// </summary>
public class Welcome : StageBase
{
    public float duration = 2f;

    void OnEnable()
    {
        StartCoroutine(Show());
    }

    IEnumerator Show()
    {
        while (LoadingScreen.loadingInProgress)
            yield return null;
        yield return new WaitForSeconds(duration);
        Next();
    }
}
