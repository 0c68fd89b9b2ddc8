using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds a race's stages as children; the active ones are the current stages.
/// </summary>
public class StagesManager : MonoBehaviour
{
    public static StagesManager instance;

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }

    public static List<StageBase> CurrentStages()
    {
        return instance ? new List<StageBase>(instance.GetComponentsInChildren<StageBase>()) : new List<StageBase>();
    }
}
