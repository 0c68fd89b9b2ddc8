using UnityEngine;

/// <summary>
/// Counts the number of the label on its object from one value to another over the tween's
/// duration.
/// </summary>
public class TextTweener : UITweener
{
    public int from;
    public int to;

    private int _value;
    private UILabel _label;

    public int value
    {
        get { return _value; }
        set
        {
            _value = value;
            if (_label == null)
                _label = GetComponent<UILabel>();
            if (_label != null)
                _label.text = value.ToString("#,0");
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = Mathf.RoundToInt(Mathf.Lerp(from, to, factor));
    }
}
