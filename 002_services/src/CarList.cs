using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The cars a menu lists, with one of them selected. A new list keeps the selected car when it is
/// still listed, and selects the first car otherwise.
/// </summary>
public class CarList : MonoBehaviour {
    public class CarData {
        public string name;
        public int presetId;
        public int racePresetId;
        public int presetIdx;
        /// <summary>
        /// The rating shown for a car the list does not rate itself (a shop or a rented car).
        /// </summary>
        public float forcedRating;

        public CarData(string name) {
            this.name = name;
        }

        public CarData(string name, int presetId) {
            this.name = name;
            this.presetId = presetId;
        }

        public bool SameCar(string carName, int carPresetId) {
            return name == carName && presetId == carPresetId;
        }

        public InfoCarData.CarInfo info {
            get { return InfoCarData.instance.CarInfoByName(name); }
        }

        public CarVisualSettings paintData {
            get { return CarVisualSettings.LoadSettingsByCarName(name, true); }
        }
    }

    public class CarDataComparer : IEqualityComparer<CarData> {
        public bool Equals(CarData a, CarData b) {
            return a.name == b.name;
        }

        public int GetHashCode(CarData car) {
            return car.name.GetHashCode();
        }
    }

    List<CarData> _cars = new List<CarData>();

    /// <summary>
    /// Run when SelectCar chooses another car.
    /// </summary>
    public List<EventDelegate> selectedCarDelegates = new List<EventDelegate>();

    /// <summary>
    /// The caller's order is kept, as its indices mean something to it.
    /// </summary>
    public bool doNotSort;

    public List<CarData> cars {
        get { return _cars; }
        set {
            var selected = currentCar == null ? null : value.Find(c => c.name == currentCar.name);
            _cars = value;
            currentCar = selected ?? (value.Count > 0 ? value[0] : null);
        }
    }

    public CarData currentCar { get; private set; }

    public int currentIdx {
        get { return _cars.IndexOf(currentCar); }
    }

    /// <summary>
    /// Keeps the selection when no listed car has that name.
    /// </summary>
    public void SelectCar(string carName) {
        var car = _cars.Find(c => c.name == carName);
        if (car != null) {
            currentCar = car;
        }
    }

    /// <summary>
    /// The car of that name and paint preset (any preset for -1); the selection stays when none is
    /// listed.
    /// </summary>
    public void SelectCar(string carName, int presetId) {
        var car = _cars.Find(c => c.name == carName && (presetId < 0 || c.presetId == presetId));
        if (car != null && car != currentCar) {
            currentCar = car;
            EventDelegate.Execute(selectedCarDelegates);
        }
    }

    public void MoveCar(int from, int to) {
        var car = _cars[from];
        _cars.RemoveAt(from);
        _cars.Insert(to, car);
    }

    public void SetPaintIdx(int idx) {
        if (currentCar == null) {
            return;
        }
        currentCar.presetIdx = idx;
        currentCar.presetId = currentCar.paintData.Presets[idx].Id;
    }
}
