using UnityEngine;

/// <summary>
/// Shows a car model (Resources/Cars/&lt;car&gt;) at carPlace, the current car after Reset.
/// </summary>
public class CarShower : MonoBehaviour {
    public static readonly ComponentHolder<CarShower> holder = new ComponentHolder<CarShower>();

    public Transform carPlace;

    public string carName { get; private set; }
    public CarVisual carVisual { get; private set; }

    void OnEnable() {
        holder.Add(this);
    }

    void OnDisable() {
        holder.Remove(this);
    }

    public void Reset() {
        var car = Settings.Instance.currentCar;
        if (car != null) {
            SetCarName(car.Model, car.PaintId);
        }
    }

    /// <summary>
    /// Places the model once per car; the preset paints it, the custom one as the profile keeps it.
    /// </summary>
    public void SetCarName(string name, int paintId) {
        if (name != carName) {
            carName = name;
            carVisual = PlaceCar(carPlace ? carPlace : transform, name).GetComponent<CarVisual>();
        }
        carVisual.settings.InitCustomForCar(name);
        carVisual.ApplyPreset(paintId);
    }

    /// <summary>
    /// Replaces whatever stands at the place with the named car's model.
    /// </summary>
    public static GameObject PlaceCar(Transform place, string name) {
        foreach (Transform child in place) {
            Destroy(child.gameObject);
        }
        var model = Instantiate(Resources.Load<GameObject>("Cars/" + name), place);
        model.name = name;
        return model;
    }
}
