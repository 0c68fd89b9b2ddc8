using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The garage scene's root: its scene variants with their cameras, and whether the free camera
/// view is on. IsInited turns true once the garage has started.
/// </summary>
public class GarageInitializer : MonoBehaviour {
    [Serializable]
    public class SceneData {
        public GameObject scene;
        public List<GarageFreeViewCameraController> cameraControllers = new List<GarageFreeViewCameraController>();
    }

    public static GarageInitializer Instance { get; private set; }

    /// <summary>
    /// Objects made in the garage that live on through a race; they go when the garage loads again.
    /// </summary>
    public static List<GameObject> destroyOnLoad = new List<GameObject>();

    public List<SceneData> sceneData = new List<SceneData>();

    [NonSerialized]
    public bool freeView;

    public bool IsInited { get; private set; }

    void Awake() {
        Instance = this;
        foreach (var go in destroyOnLoad) {
            if (go) {
                Destroy(go);
            }
        }
        destroyOnLoad.Clear();
    }

    // A support solution that came before the garage is offered once the garage's first screen is up.
    IEnumerator Start() {
        IsInited = true;
        yield return null;
        SupportRequest.CheckSolution();
    }

    void OnDestroy() {
        if (Instance == this) {
            Instance = null;
        }
    }
}
