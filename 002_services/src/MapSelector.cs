using System.Collections.Generic;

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
}
