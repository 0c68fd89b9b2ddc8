/*
 * Bridges blocking work and Unity coroutines: one helper moves a call onto the thread pool, the
 * other nests an enumerator.
 */
using System;
using System.Collections;
using System.Threading;

public abstract class JcServiceWorkerAbstract
{
    /// <summary>
    /// The work item runs sendFunction off the main thread and then clears loading. The coroutine
    /// checks that flag once per frame and passes result to onComplete. If sendFunction throws,
    /// loading is never cleared and the loop keeps yielding.
    /// </summary>
    protected static IEnumerator SendBaseThroughTsocket<TResponse>(Func<TResponse> sendFunction, Action<TResponse> onComplete)
    {
        bool loading = true;
        TResponse result = default(TResponse);

        ThreadPool.QueueUserWorkItem(threadContext =>
        {
            result = sendFunction();
            loading = false;
        });

        while (loading)
        {
            yield return null;
        }

        onComplete?.SafetyInvoke(result);
    }

    /// <summary>
    /// Yields the enumerator from sendFunction as a nested coroutine, finishing when it does.
    /// </summary>
    protected static IEnumerator SendThroughTWebGLHttp(Func<IEnumerator> sendFunction)
    {
        yield return sendFunction();
    }
}
