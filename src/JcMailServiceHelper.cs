using System;
using System.Collections;
using com.selsario.services;

/// <summary>
/// The logged-in player's mailbox for the screens: the mail worker's calls with the session's access
/// token, and the unread count that the mail badges follow.
/// </summary>
public static class JcMailServiceHelper
{
    public static JcMailCountUpdateEvent OnUnreadedMailCountChange = new JcMailCountUpdateEvent();

    public static long UnreadedMessageCount { get; private set; }

    private static string AccessToken
    {
        get { return JcLoginServiceWorker.GetAccessToken(); }
    }

    public static IEnumerator GetIds(int count, int offset, Action<GetIdsResponse> onResult)
    {
        yield return JcMailServiceWorker.GetIds(AccessToken, offset, count, onResult);
    }

    public static IEnumerator GetMessageFull(string messageId, Action<GetMessageFullResponse> onResult)
    {
        yield return JcMailServiceWorker.GetMessageFull(AccessToken, messageId, onResult);
    }

    public static IEnumerator MarkAsRead(string messageId, Action<MarkAsReadResponse> onResult)
    {
        yield return JcMailServiceWorker.MarkAsRead(AccessToken, messageId, onResult);
    }

    /// <summary>
    /// Asks the server for the unread count; listeners hear of it only when it changed, and a failed
    /// request keeps the old count.
    /// </summary>
    public static void Refresh()
    {
        CoroutineStarter.StartCoroutine(JcMailServiceWorker.GetUnreadedCount(AccessToken, response =>
        {
            if (response == null || response.Result != MailServiceResult.Success || response.Count == UnreadedMessageCount)
                return;
            UnreadedMessageCount = response.Count;
            OnUnreadedMailCountChange.Invoke(UnreadedMessageCount);
        }));
    }
}
