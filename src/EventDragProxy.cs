/*
 * Forwards every OnDrag and OnPress message this object receives, with the same argument, to each
 * listener by SendMessage; listeners without a handler are skipped without error.
 */
using UnityEngine;

public class EventDragProxy : MonoBehaviour
{
    public System.Collections.Generic.List<GameObject> listeners = new System.Collections.Generic.List<GameObject>();

    private void OnDrag(Vector2 delta)
    {
        foreach (var item in listeners)
            if (item)
                item.SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver);
    }

    private void OnPress(bool isDown)
    {
        foreach (var item in listeners)
            if (item)
                item.SendMessage("OnPress", isDown, SendMessageOptions.DontRequireReceiver);
    }
}
