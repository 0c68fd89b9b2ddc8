using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A named point in the scene that widgets anchor to, with the angle they take there.
/// </summary>
public class AttachPoint : MonoBehaviour {
    static readonly Dictionary<string, AttachPoint> points = new Dictionary<string, AttachPoint>();

    public float angle;

    void OnEnable() {
        points[name] = this;
    }

    void OnDisable() {
        if (points.ContainsKey(name) && points[name] == this) {
            points.Remove(name);
        }
    }

    /// <summary>
    /// Null when no active point has that name.
    /// </summary>
    public static Transform GetTransformByName(string pointName) {
        AttachPoint point;
        return points.TryGetValue(pointName, out point) ? point.transform : null;
    }

    public static float GetAngle(string pointName) {
        AttachPoint point;
        return points.TryGetValue(pointName, out point) ? point.angle : 0f;
    }
}
