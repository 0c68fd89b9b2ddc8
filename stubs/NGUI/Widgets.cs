// Stand-in for NGUI's widgets and bars (UIWidget, UILabel, UILabelLegacy, UISprite, UITexture, UIPanel, AnimatedColor, UIProgressBar, UISlider): they keep their state; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public Color color = Color.white;
    public int width = 100;
    public int height = 100;

    public float alpha
    {
        get { return color.a; }
        set { color.a = value; }
    }

    public GameObject cachedGameObject { get { return gameObject; } }

    Transform mAnchor;

    /// <summary>Anchors the widget on a target it then follows each frame; null clears the anchor.</summary>
    public void SetAnchor(Transform t)
    {
        mAnchor = t;
    }

    protected virtual void LateUpdate()
    {
        if (mAnchor != null) transform.position = mAnchor.position;
    }
}

public class UILabel : UIWidget
{
    public string text = "";
}

// The older label kind some prefabs still carry: a label like any other.
public class UILabelLegacy : UILabel
{
}

public class UISprite : UIWidget
{
    public string spriteName;
    public float fillAmount = 1f;
}

public class UITexture : UIWidget
{
    public Texture mainTexture;
}

public class UIPanel : MonoBehaviour
{
}

// NGUI's helper that keeps its widget tinted with its own color field.
public class AnimatedColor : MonoBehaviour
{
    public Color color = Color.white;

    void OnEnable() { LateUpdate(); }

    void LateUpdate()
    {
        UIWidget widget = GetComponent<UIWidget>();
        if (widget != null) widget.color = color;
    }
}

public class UIProgressBar : MonoBehaviour
{
    public static UIProgressBar current;

    public List<EventDelegate> onChange = new List<EventDelegate>();

    float mValue = 1f;

    public float value
    {
        get { return mValue; }
        set
        {
            float v = Mathf.Clamp01(value);
            if (mValue == v) return;
            mValue = v;
            UIProgressBar prev = current;
            current = this;
            EventDelegate.Execute(onChange);
            current = prev;
        }
    }
}

public class UISlider : UIProgressBar
{
}
