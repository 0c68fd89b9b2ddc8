/*
 * A two-state toggle: a click flips value, which swaps the on and off objects, then raises
 * OnBtnClick; setting value from code swaps the objects without raising the event.
 */
using UnityEngine;

public class HUDSoundButton : MonoBehaviour {

    [SerializeField]
    private GameObject on, off;

    private bool _value;
    public bool value {
        get { return _value; }
        set {
            Activate(value);
            _value = value;
        }
    }

    public event System.Action OnBtnClick;

    void Awake()
    {
        GetComponent<UIEventListener>().onClick += onBtnClick;
    }

    private void onBtnClick(GameObject go)
    {
        value = !value;
        if (OnBtnClick != null)
            OnBtnClick();
    }

    private void Activate(bool activate)
    {
        on.SetActive(activate);
        off.SetActive(!activate);
    }
}
