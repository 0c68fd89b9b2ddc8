using UnityEngine;

/// <summary>
/// A car model's wheels.
/// </summary>
public class CarWheels : MonoBehaviour {
    // The rim a car comes with.
    public const int StockRimId = 0;
}
