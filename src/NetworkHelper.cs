/*
 * Tracks internet access by combining Unity's reachability flag with a ping that must finish
 * within maxPingTime seconds. Both public calls start the same coroutine, which stores its outcome
 * in the static flag and passes it to the handler if one is given.
 */
using UnityEngine;
using System.Collections;

public class NetworkHelper : MonoBehaviour
{
    private static float maxPingTime = 2.0f;
    private static string pingAddress = "8.8.8.8";

    private static bool _internetReachability;

    /// <summary>
    /// False until a check completes, and false whenever Unity reports no reachability, whatever
    /// the last ping said.
    /// </summary>
    public static bool internetReachability
    {
        get
        {
            return Application.internetReachability != NetworkReachability.NotReachable && _internetReachability;
        }
        private set
        {
            _internetReachability = value;
        }
    }

    public static void UpdateStatus() 
    {
        CoroutineStarter.StartCoroutine(_InternetCheck(null));
    }

    public static void InternetCheck(System.Action<bool> resultHandler)
    {
        CoroutineStarter.StartCoroutine(_InternetCheck(resultHandler));
    }

    static IEnumerator _InternetCheck(System.Action<bool> resultHandler)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            internetReachability = false;
            if (resultHandler != null)
            {
                resultHandler(false);
            }
            yield break;
        }

        float elapsed = 0.0f;
        Ping ping = new Ping(pingAddress);

        // Unscaled time keeps the limit at real seconds even when Time.timeScale changes.
        while (!ping.isDone && elapsed < maxPingTime)
        {
            elapsed += Time.unscaledDeltaTime;
            yield return null;
        }

        internetReachability = ping.isDone;
        if (resultHandler != null)
        {
            resultHandler(ping.isDone);
        }
    }
}
