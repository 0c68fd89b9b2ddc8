/*
 * Runs the blocking socket calls of JcSaveServiceManager as coroutines. Each public method wraps
 * its manager call in a lambda and hands it to Send. Send calls Init and then the base helper,
 * which runs the lambda on the thread pool and waits for it frame by frame. Callers start the
 * returned enumerator with StartCoroutine, and the callback receives the result on the coroutine
 * side.
 */
using System;
using System.Collections;
using com.selsario.services;
using Thrift.Transport;

public class JcSaveServiceWorker : JcServiceWorkerAbstract
{
    public static void Init()
    {
        JcSaveServiceManager.Init();
    }

    static IEnumerator Send<TResponse>(Func<TResponse> sendFunction, Action<TResponse> onComplete)
    {
        // Init runs before every request; it only assigns values that are still missing.
        Init();
        yield return SendBaseThroughTsocket(sendFunction, onComplete);
    }

    public static IEnumerator PushSaveData(byte[] saveData, string accessToken, Action<SaveServiceResult> onPush)
    {
        Func<SaveServiceResult> sendFunction = () => JcSaveServiceManager.PushSaveData(saveData, accessToken);
        yield return Send<SaveServiceResult>(sendFunction, onPush);
    }

    public static IEnumerator PullSaveData(string accessToken, Action<PullSaveResponse> onPull)
    {
        Func<PullSaveResponse> sendFunction = () => JcSaveServiceManager.PullSaveData(accessToken);
        yield return Send<PullSaveResponse>(sendFunction, onPull);
    }

    public static IEnumerator GetMD5lastSave(string accessToken, Action<GetMD5Response> onComplete)
    {
        Func<GetMD5Response> sendFunction = () => JcSaveServiceManager.GetMD5lastSave(accessToken);
        yield return Send<GetMD5Response>(sendFunction, onComplete);
    }
}
