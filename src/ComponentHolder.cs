using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The live components of one kind, found by their object's name.
/// </summary>
public class ComponentHolder<T> where T : Component {
    readonly List<T> items = new List<T>();

    public void Add(T item) {
        if (!items.Contains(item)) {
            items.Add(item);
        }
    }

    public void Remove(T item) {
        items.Remove(item);
    }

    /// <summary>
    /// A null name takes the first one; null when none matches.
    /// </summary>
    public T Resolve(string name = null) {
        return items.Find(a => name == null || a.name == name);
    }
}
