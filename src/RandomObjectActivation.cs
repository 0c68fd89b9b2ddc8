/*
 * Activates a random subset of objectsToActivate children at start and deactivates the rest.
 */
using UnityEngine;
using System.Collections.Generic;

public class RandomObjectActivation : MonoBehaviour
{
    public int objectsToActivate = 1;

    void Start()
    {
        List<int> indicies = new List<int>();
        for (int i = 0; i < transform.childCount; ++i)
        {
            indicies.Add(i);
        }

        HashSet<int> final = new HashSet<int>();
        // Partial shuffle: each pick takes a random remaining index and moves the last one into
        // its slot, so picks never repeat, e.g. 5 children and objectsToActivate 2 activate
        // exactly 2.
        for (int i = 0; i < Mathf.Min(objectsToActivate, transform.childCount); ++i)
        {
            int rnd = UnityEngine.Random.Range(0, indicies.Count);
            final.Add(indicies[rnd]);
            indicies[rnd] = indicies[indicies.Count - 1];
            indicies.RemoveAt(indicies.Count - 1);
        }

        for (int i = 0; i < transform.childCount; ++i)
        {
            transform.GetChild(i).gameObject.SetActive(final.Contains(i));
        }
    }
}
