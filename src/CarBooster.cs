using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The boosters a car has, by name; hidden with none unless showEmpty.
/// </summary>
public class CarBooster : MonoBehaviour
{
    [SerializeField] private UILabel boostersLabel;

    public void SetBoosters(BoosterData.BoostersContainer boosters, bool showEmpty)
    {
        List<string> names = new List<string>();
        foreach (BoosterData.BoostersContainer.Booster booster in boosters.boosters)
            names.Add(booster.type.ToString());
        boostersLabel.text = string.Join(", ", names.ToArray());
        gameObject.SetActive(showEmpty || names.Count > 0);
    }
}
