using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// While active, puts the main camera at its first point: Distance away from the car (at the
/// origin) along direction, looking at it.
/// </summary>
public class CameraPlacer : MonoBehaviour {
    [Serializable]
    public class CameraPoint {
        public Vector3 direction = Vector3.left;
        public float Distance = 4f;
    }

    public List<CameraPoint> CameraPoints = new List<CameraPoint>();

    void OnEnable() {
        Camera camera = Camera.main;
        if (camera != null && CameraPoints.Count > 0) {
            Vector3 direction = CameraPoints[0].direction.normalized;
            camera.transform.position = direction * CameraPoints[0].Distance;
            camera.transform.rotation = Quaternion.LookRotation(direction * -1f, direction.y > 0.9f ? Vector3.forward : Vector3.up);
        }
    }
}
