/*
 * Shows an unread mail badge. On enable it shows the current count and subscribes to count
 * changes, and on disable it unsubscribes, so only enabled widgets react.
 */
using UnityEngine;

public class MailWidget : MonoBehaviour
{
    [SerializeField]
    private UILabel _unreadedMailCounterLablel;
    [SerializeField]
    private GameObject _unreadedMailCounterContainer;
    [SerializeField]
    private int _maxMailCountInCounter = 99;
    [SerializeField]
    private string _counterOverflowText = "99+";

    private void OnEnable()
    {
        SetUnreadedMailCount(JcMailServiceHelper.UnreadedMessageCount);
        JcMailServiceHelper.OnUnreadedMailCountChange.AddListener(OnUnreadedMailCountChange);
    }

    private void SetUnreadedMailCount(long count)
    {
        // Zero or negative hides the badge; counts above the cap show the overflow text, so 150
        // becomes "99+" while 99 shows as is.
        if (count > 0)
        {
            _unreadedMailCounterContainer.SetActive(true);
            _unreadedMailCounterLablel.text = count <= _maxMailCountInCounter
                ? count.ToString()
                : _counterOverflowText;
        }
        else {
            _unreadedMailCounterContainer.SetActive(false);
        }
    }

    private void OnUnreadedMailCountChange(long count)
    {
        SetUnreadedMailCount(count);
    }


    private void OnDisable()
    {
        JcMailServiceHelper.OnUnreadedMailCountChange.RemoveListener(OnUnreadedMailCountChange);
    }
}
