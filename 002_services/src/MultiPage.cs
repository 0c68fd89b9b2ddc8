using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pages of which one is shown at a time.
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
}
