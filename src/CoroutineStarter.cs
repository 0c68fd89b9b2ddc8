using System.Collections;
using UnityEngine;

/// <summary>
/// Runs coroutines for static code on a hidden object that lives across scene loads.
/// </summary>
public class CoroutineStarter : MonoBehaviour
{
    private static CoroutineStarter _instance;

    private static MonoBehaviour runner
    {
        get
        {
            if (_instance == null)
            {
                var go = new GameObject("CoroutineStarter");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<CoroutineStarter>();
            }
            return _instance;
        }
    }

    public new static Coroutine StartCoroutine(IEnumerator routine)
    {
        return runner.StartCoroutine(routine);
    }

    public new static void StopCoroutine(Coroutine routine)
    {
        if (routine != null)
            runner.StopCoroutine(routine);
    }
}
