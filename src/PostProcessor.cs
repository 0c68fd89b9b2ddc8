using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Camera post effect; instance is the one enabled last that is still enabled. The effect is that of
/// the parameters pushed last.
/// </summary>
public class PostProcessor : MonoBehaviour {
    public static PostProcessor instance;

    public readonly List<PostProcessorParams> pushed = new List<PostProcessorParams>();

    void OnEnable() {
        instance = this;
    }

    void OnDisable() {
        if (instance == this) {
            instance = null;
            foreach (PostProcessor other in FindObjectsOfType<PostProcessor>()) {
                if (other != this && other.enabled) {
                    instance = other;
                }
            }
        }
    }
}
