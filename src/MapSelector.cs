using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The map screen's pages, one map of level pins each.
/// </summary>
public class MapSelector : MultiPage
{
    public List<MapLevelSelector> maps = new List<MapLevelSelector>();

    void Awake()
    {
        pages = maps.ConvertAll(m => m.gameObject);
    }

    public MapLevelSelector currentMap
    {
        get { return maps[currentIdx]; }
    }

    /// <summary>
    /// Index of the last map with an available pin; 0 when none has one.
    /// </summary>
    public int maxAvailableMap
    {
        get
        {
            int index = maps.FindLastIndex(m => m.isAvailable);
            return index < 0 ? 0 : index;
        }
    }

    /// <summary>
    /// Shows the map at index after delay seconds, at once for none.
    /// </summary>
    public void GotoPage(int index, float delay = 0f)
    {
        if (delay <= 0f)
            currentIdx = index;
        else
            StartCoroutine(GotoPageAfter(index, delay));
    }

    /// <summary>
    /// A swipe after a delay is the map's first swipe to a new map: once over, the map keeps its pins
    /// as chosen again.
    /// </summary>
    IEnumerator GotoPageAfter(int index, float delay)
    {
        yield return new WaitForSeconds(delay);
        currentIdx = index;
        MapScreen.initialSwipe = false;
    }
}
