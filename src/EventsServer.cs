using UnityEngine;

/// <summary>
/// The game-wide events object, kept across scenes.
/// </summary>
public class EventsServer : MonoBehaviour {
    static EventsServer instance;

    /// <summary>
    /// Called after each scene load: makes the events object again if the load took it away.
    /// </summary>
    public static void CheckIntegrity() {
        if (instance == null) {
            instance = new GameObject("EventsServer").AddComponent<EventsServer>();
            DontDestroyOnLoad(instance.gameObject);
        }
    }
}
