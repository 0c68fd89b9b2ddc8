/*
 * Extension helpers for NGUI buttons and Unity transforms. AddOnPressed attaches one PressListener
 * per button object on first use, and that listener forwards NGUI press-down messages to its own
 * delegate list. The child lookups recurse depth-first over the transform hierarchy.
 */
using System.Collections.Generic;
using UnityEngine;

public static class ObjectExtensions
{
    /// <summary>
    /// Receives NGUI's OnPress message for AddOnPressed.
    /// </summary>
    public class PressListener : MonoBehaviour
    {
        public List<EventDelegate> onPressed = new List<EventDelegate>();

        void OnPress(bool pressed)
        {
            // Only the press going down runs the delegates; the release is ignored.
            if (pressed)
                EventDelegate.Execute(onPressed);
        }
    }

    /// <summary>
    /// Does nothing for a missing or destroyed component.
    /// </summary>
    public static void SetActiveSafe(this Component component, bool active)
    {
        // Unity's bool conversion is false for null and for destroyed objects alike.
        if (component)
            component.gameObject.SetActive(active);
    }

    public static void AddOnClick(this UIButton button, EventDelegate del)
    {
        button.onClick.Add(del);
    }

    public static void AddOnClick(this UIButton button, EventDelegate.Callback callback)
    {
        button.onClick.Add(new EventDelegate(callback));
    }

    public static void RemoveOnClick(this UIButton button, EventDelegate del)
    {
        button.onClick.Remove(del);
    }

    public static void AddOnPressed(this UIButton button, EventDelegate del)
    {
        // An existing listener is reused, so repeated calls add to one shared list.
        var listener = button.GetComponent<PressListener>();
        if (listener == null)
            listener = button.gameObject.AddComponent<PressListener>();
        listener.onPressed.Add(del);
    }

    /// <summary>
    /// Depth-first search of the descendants; null when none has the name.
    /// </summary>
    public static Transform GetFirstChildByName(this Transform transform, string name)
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            var child = transform.GetChild(i);
            if (child.name == name)
                return child;
            // The whole subtree of a child is searched before its next sibling. If child A holds a
            // descendant named "x" and the later child C is also named "x", A's descendant is
            // returned.
            var found = child.GetFirstChildByName(name);
            if (found != null)
                return found;
        }
        return null;
    }

    /// <summary>
    /// Every descendant, depth-first.
    /// </summary>
    public static List<Transform> GetAllChildren(this Transform transform)
    {
        var result = new List<Transform>();
        for (int i = 0; i < transform.childCount; i++)
        {
            var child = transform.GetChild(i);
            result.Add(child);
            // Pre-order: each child comes just before its own descendants.
            result.AddRange(child.GetAllChildren());
        }
        return result;
    }

    /// <summary>
    /// Returns null when no descendant has the name.
    /// </summary>
    public static GameObject GetFirstChildByName(this GameObject go, string name)
    {
        var found = go.transform.GetFirstChildByName(name);
        return found != null ? found.gameObject : null;
    }
}
