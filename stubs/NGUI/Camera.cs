// Stand-in for NGUI's event camera and navigation (UICamera, UIKeyNavigation, UIKeyBinding, UICenterOnChild).
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public enum ControlScheme
    {
        Mouse,
        Touch,
        Controller,
    }

    public static ControlScheme currentScheme = ControlScheme.Mouse;
    public static Camera currentCamera;

    static GameObject mSelected;

    /// <summary>The focused object; changing it sends OnSelect(false) to the old one and OnSelect(true) to the new one.</summary>
    public static GameObject selectedObject
    {
        get { return mSelected; }
        set
        {
            if (mSelected == value) return;
            GameObject old = mSelected;
            mSelected = value;
            if (old != null) old.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
            if (value != null) value.SendMessage("OnSelect", true, SendMessageOptions.DontRequireReceiver);
        }
    }

    void Awake()
    {
        if (currentCamera == null) currentCamera = GetComponent<Camera>();
    }
}

public class UIKeyNavigation : MonoBehaviour
{
    public static void SelectKeyNavigation(UIKeyNavigation nav)
    {
        if (nav != null) UICamera.selectedObject = nav.gameObject;
    }
}

/// <summary>Clicks its object when its key goes down.</summary>
public class UIKeyBinding : MonoBehaviour
{
    public KeyCode keyCode = KeyCode.None;

    void Update()
    {
        if (keyCode != KeyCode.None && Input.GetKeyDown(keyCode))
            SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
    }
}

public class UICenterOnChild : MonoBehaviour
{
    // Set by the game around a centering that must not animate.
    public static bool immediate;
}
