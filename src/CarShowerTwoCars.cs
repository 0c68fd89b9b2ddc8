using UnityEngine;

/// <summary>
/// Shows a car twice, the street version at carPlaceLeft and the race version at carPlaceRight.
/// </summary>
public class CarShowerTwoCars : MonoBehaviour {
    public static readonly ComponentHolder<CarShowerTwoCars> holder = new ComponentHolder<CarShowerTwoCars>();

    public Transform carPlaceLeft;
    public Transform carPlaceRight;

    string carName;

    void OnEnable() {
        holder.Add(this);
    }

    void OnDisable() {
        holder.Remove(this);
    }

    /// <summary>
    /// Places the models once per car; the paints are not applied to them.
    /// </summary>
    public void SetCarName(string name, int paintId, int racePaintId) {
        if (name != carName) {
            carName = name;
            CarShower.PlaceCar(carPlaceLeft, name);
            CarShower.PlaceCar(carPlaceRight, name);
        }
    }
}
