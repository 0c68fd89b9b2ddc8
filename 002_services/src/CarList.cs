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

        public CarData(string name) {
            this.name = name;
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

    public List<CarData> cars {
        get { return _cars; }
        set {
            var selected = currentCar == null ? null : value.Find(c => c.name == currentCar.name);
            _cars = value;
            currentCar = selected ?? (value.Count > 0 ? value[0] : null);
        }
    }

    public CarData currentCar { get; private set; }

    /// <summary>
    /// Keeps the selection when no listed car has that name.
    /// </summary>
    public void SelectCar(string carName) {
        var car = _cars.Find(c => c.name == carName);
        if (car != null) {
            currentCar = car;
        }
    }

    public void SetPaintIdx(int idx) {
        if (currentCar == null) {
            return;
        }
        currentCar.presetIdx = idx;
        currentCar.presetId = currentCar.paintData.Presets[idx].Id;
    }
}
