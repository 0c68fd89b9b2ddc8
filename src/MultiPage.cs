using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pages of which one is shown at a time; a person's drag across them turns to the neighbouring page.
/// </summary>
public class MultiPage : MonoBehaviour
{
    public List<GameObject> pages = new List<GameObject>();

    public event Action OnMapChaged;

    private int _currentIdx;

    public int currentIdx
    {
        get { return _currentIdx; }
        set
        {
            _currentIdx = value;
            for (int i = 0; i < pages.Count; i++)
                pages[i].SetActive(i == value);
            if (OnMapChaged != null)
                OnMapChaged();
        }
    }

    /// <summary>
    /// A drag longer than this, in screen pixels, turns the page when the touch is let go.
    /// </summary>
    const float swipeDistance = 50f;

    private float dragged;

    void OnPress(bool pressed)
    {
        if (pressed)
        {
            dragged = 0f;
            return;
        }
        // A drag to the left shows the next page, to the right the one before.
        int index = currentIdx - Math.Sign(dragged);
        if (Mathf.Abs(dragged) > swipeDistance && index >= 0 && index < pages.Count)
            currentIdx = index;
    }

    void OnDrag(Vector2 delta)
    {
        dragged += delta.x;
    }
}
