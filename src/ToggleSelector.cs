using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A choice of one of several toggles; selected is the index of the toggle that is on, -1 for none.
/// </summary>
public class ToggleSelector : MonoBehaviour
{
    public List<UIToggle> toggles = new List<UIToggle>();

    private readonly List<Action> listeners = new List<Action>();
    // The selection when the selector was last hidden, for RestoreSelection.
    private int savedSelection = -1;

    public int selected
    {
        get { return toggles.FindIndex(t => t != null && t.value); }
        set
        {
            for (int i = 0; i < toggles.Count; i++)
            {
                if (i != value)
                    toggles[i].value = false;
            }
            if (value >= 0 && value < toggles.Count)
                toggles[value].value = true;
        }
    }

    /// <summary>
    /// Whether the toggles take touches.
    /// </summary>
    public bool enableInput
    {
        get { return _enableInput; }
        set
        {
            _enableInput = value;
            foreach (var toggle in toggles)
                toggle.SetInput(value);
        }
    }
    private bool _enableInput = true;

    /// <summary>
    /// The listener runs whenever a toggle of the selector turns on.
    /// </summary>
    public void AddListener(Action listener)
    {
        listeners.Add(listener);
    }

    protected virtual void Awake()
    {
        foreach (var toggle in toggles)
        {
            var t = toggle;
            t.onChange.Add(new EventDelegate(() => OnToggleChange(t)));
        }
    }

    protected virtual void OnEnable()
    {
        RestoreSelection();
    }

    void OnDisable()
    {
        savedSelection = selected;
    }

    void OnToggleChange(UIToggle toggle)
    {
        if (!toggle.value)
            return;
        foreach (var listener in listeners.ToArray())
            listener();
    }

    protected void RestoreSelection()
    {
        if (savedSelection >= 0)
            selected = savedSelection;
    }

    public void SelectFirstActive()
    {
        selected = toggles.FindIndex(t => t.gameObject.activeSelf);
    }
}
