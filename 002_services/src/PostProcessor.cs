using UnityEngine;

/// <summary>
/// Camera post effect; instance is the one enabled first while it stays enabled.
/// </summary>
public class PostProcessor : MonoBehaviour {
    public static PostProcessor instance;

    void OnEnable() {
        if (instance == null) {
            instance = this;
        }
    }

    void OnDisable() {
        if (instance == this) {
            instance = null;
        }
    }
}
