// Stand-in for NGUI's buttons and click listener (UIButton, UIImageButton, UIEventListener): clicks arrive as the OnClick message.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
    public static UIButton current;

    public List<EventDelegate> onClick = new List<EventDelegate>();

    bool mIsEnabled = true;

    /// <summary>A disabled button ignores clicks; its collider, if any, follows the state.</summary>
    public bool isEnabled
    {
        get { return enabled && mIsEnabled; }
        set
        {
            mIsEnabled = value;
            Collider col = GetComponent<Collider>();
            if (col != null) col.enabled = value;
        }
    }

    protected virtual void OnClick()
    {
        if (current == null && isEnabled)
        {
            current = this;
            EventDelegate.Execute(onClick);
            current = null;
        }
    }
}

public class UIImageButton : MonoBehaviour
{
}

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);

    public VoidDelegate onClick;

    void OnClick()
    {
        if (onClick != null) onClick(gameObject);
    }

    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        if (listener == null) listener = go.AddComponent<UIEventListener>();
        return listener;
    }
}
