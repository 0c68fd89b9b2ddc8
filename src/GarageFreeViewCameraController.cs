using UnityEngine;

/// <summary>
/// Garage camera orbiting the car; its polar angle limits can be changed and put back.
/// </summary>
public class GarageFreeViewCameraController : MonoBehaviour {
    public float polarMin = 10f;
    public float polarMax = 80f;

    float initPolarMin, initPolarMax;

    void Awake() {
        initPolarMin = polarMin;
        initPolarMax = polarMax;
    }

    public void ResetPolarMinMaxValueToInit() {
        polarMin = initPolarMin;
        polarMax = initPolarMax;
    }
}
