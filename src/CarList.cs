using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The cars a menu lists, with one of them selected. A new list keeps the selected car when it is
/// still listed, and selects the first car otherwise. Each listed car is an item to click, named
/// after the car: a click selects it, then tells onClick.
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

        public CarData(string name, int presetId) : this(name) {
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

    public event Action onClick;
    /// <summary>
    /// Run whenever another car gets selected.
    /// </summary>
    public List<EventDelegate> selectedCarDelegates = new List<EventDelegate>();
    /// <summary>
    /// Set when the list was left for the shop, so coming back keeps the list where it was.
    /// </summary>
    [NonSerialized]
    public bool clickedOnShop;
    /// <summary>
    /// The caller's order is kept, as its indices mean something to it.
    /// </summary>
    public bool doNotSort;

    List<CarData> _cars = new List<CarData>();
    CarData _currentCar;

    public List<CarData> cars {
        get { return _cars; }
        set {
            var selected = currentCar == null ? null : value.Find(c => c.name == currentCar.name);
            _cars = value;
            currentCar = selected ?? (value.Count > 0 ? value[0] : null);
            ShowItems();
        }
    }

    public CarData currentCar {
        get { return _currentCar; }
        private set {
            if (value == _currentCar) {
                return;
            }
            _currentCar = value;
            EventDelegate.Execute(selectedCarDelegates);
        }
    }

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
    /// As SelectCar, and the selected car takes the preset unless it is negative.
    /// </summary>
    public void SelectCar(string carName, int presetId) {
        SelectCar(carName);
        if (presetId >= 0 && currentCar != null && currentCar.name == carName) {
            currentCar.presetId = presetId;
        }
    }

    public void MoveCar(int from, int to) {
        var car = _cars[from];
        _cars.RemoveAt(from);
        _cars.Insert(to, car);
        ShowItems();
    }

    public void SetPaintIdx(int idx) {
        if (currentCar == null) {
            return;
        }
        currentCar.presetIdx = idx;
        currentCar.presetId = currentCar.paintData.Presets[idx].Id;
    }

    void ShowItems() {
        foreach (Transform item in transform) {
            Destroy(item.gameObject);
        }
        foreach (var car in _cars) {
            var item = new GameObject(car.name);
            item.transform.SetParent(transform, false);
            item.AddComponent<UILabel>().text = car.info.fullName;
            item.AddComponent<BoxCollider>();
            var clicked = car;
            item.AddComponent<UIButton>().onClick.Add(new EventDelegate(() => OnItemClick(clicked)));
        }
    }

    void OnItemClick(CarData car) {
        currentCar = car;
        if (onClick != null) {
            onClick();
        }
    }
}
