using System.Collections.Generic;
using UnityEngine;

public static class ListExtensions
{
    /// <summary>
    /// A shuffled copy; the list itself is left as it is.
    /// </summary>
    public static List<T> Shuffle<T>(this List<T> list)
    {
        var result = new List<T>(list);
        for (int i = result.Count - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            T tmp = result[i];
            result[i] = result[j];
            result[j] = tmp;
        }
        return result;
    }

    public static T Last<T>(this List<T> list)
    {
        return list[list.Count - 1];
    }

    /// <summary>
    /// A new list of the same items.
    /// </summary>
    public static List<T> Copy<T>(this List<T> list)
    {
        return new List<T>(list);
    }
}
