using System;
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

    public List<SceneData> sceneData = new List<SceneData>();

    [NonSerialized]
    public bool freeView;

    public bool IsInited { get; private set; }

    void Awake() {
        Instance = this;
    }

    void Start() {
        IsInited = true;
    }

    void OnDestroy() {
        if (Instance == this) {
            Instance = null;
        }
    }
}
