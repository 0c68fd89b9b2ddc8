using JcClasses;
using UnityEngine;

/// <summary>
/// Coroutine front for the blocking socket client; each call runs Init and hands the blocking call
/// to SendBaseThroughTsocket.
/// </summary>
public class JcMailServiceWorker : JcServiceWorkerAbstract
{
    #region=syncFunc

    public static void Init()
    {
        JcMailServiceManage.Init();
    }

    private static System.Collections.IEnumerator Send<TResponse>(System.Func<TResponse> sendFunction, System.Action<TResponse> onComplete)
    {
        // Init on every call so the address is set even if nothing initialized the service first.
        Init();

        yield return SendBaseThroughTsocket(sendFunction, onComplete);
    }

    #endregion=syncFunc

    #region=send

    public static System.Collections.IEnumerator GetUnreadedCount(string accessToken, System.Action<com.selsario.services.GetUnreadCountResponse> onComplete)
    {
        yield return Send(() => JcMailServiceManage.GetUnreadedCount(accessToken), onComplete);
    }

    public static System.Collections.IEnumerator GetIds(string accessToken, int offset, long count, System.Action<com.selsario.services.GetIdsResponse> onComplete)
    {
        yield return Send(() => JcMailServiceManage.GetIds(accessToken, offset, count), onComplete);
    }

    public static System.Collections.IEnumerator MarkAsRead(string accessToken, string messageId, System.Action<com.selsario.services.MarkAsReadResponse> onComplete)
    {
        yield return Send(() => JcMailServiceManage.MarkAsRead(accessToken, messageId), onComplete);
    }

    public static System.Collections.IEnumerator Remove(string accessToken, string messageId, System.Action<com.selsario.services.RemoveResponse> onComplete)
    {
        yield return Send(() => JcMailServiceManage.Remove(accessToken, messageId), onComplete);
    }

    public static System.Collections.IEnumerator GetMessageFull(string accessToken, string messageId, System.Action<com.selsario.services.GetMessageFullResponse> onComplete)
    {
        yield return Send(() => JcMailServiceManage.GetMessageFull(accessToken, messageId), onComplete);
    }

    public static System.Collections.IEnumerator SendTo(string accessToken, System.Collections.Generic.List<string> reciversUserIds, string header, string message, System.Action<com.selsario.services.SendToResponse> onComplete)
    {
        yield return Send(() => JcMailServiceManage.SendTo(accessToken, reciversUserIds, header, message), onComplete);
    }

    #endregion=send
}
