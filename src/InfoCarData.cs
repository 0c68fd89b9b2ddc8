using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The car table (Resources/InfoCarData): every car's name, class, prices and unlock rule, plus the
/// fuel settings.
/// </summary>
public class InfoCarData : ScriptableObject {
    // Chapter1..Chapter6 are the protocol's championship classes (11..16), cast both ways.
    public enum CarClass {
        Unknown = 0,
        Exam = 1,
        Chapter1 = 11,
        Chapter2 = 12,
        Chapter3 = 13,
        Chapter4 = 14,
        Chapter5 = 15,
        Chapter6 = 16,
        Last = 17,
        All = 100
    }

    public enum CarModification {
        Street,
        Race
    }

    public enum UnlockFlag {
        None = 0,
        UsingBlueprints = 1,
        InMultiplayerOnly = 2
    }

    [Serializable]
    public class CarInfo {
        public string id;
        public string fullName;
        public CarClass carClass;
        public float priceCommon;
        public float pricePremium;
        public UnlockFlag unlockFlag;
        public int blueprintParts;
        // Rating of the stock car, before upgrades.
        public float rating;
    }

    /// <summary>
    /// The drivers' names: the person's and the story's fixed team mates.
    /// </summary>
    [Serializable]
    public class DriverNames {
        public string playerName;
        public List<string> fixedNames = new List<string>();
    }

    /// <summary>
    /// Car thumbnails made during a scene; they are dropped when the scene unloads.
    /// </summary>
    public class CarThumbnails {
        const int width = 256, height = 128;

        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        /// <summary>
        /// The picture of a car in a paint preset, made once per car and preset; it is blank, as no
        /// camera draws the car into it.
        /// </summary>
        public void GetThumbnailForCar(string carId, int presetId, Action<Texture> onReady) {
            var key = carId + "_" + presetId;
            Texture texture;
            if (!textures.TryGetValue(key, out texture)) {
                texture = new Texture2D(width, height);
                texture.name = key;
                textures[key] = texture;
            }
            onReady(texture);
        }

        public void OnLevelUnload() {
            foreach (var texture in textures.Values) {
                Destroy(texture);
            }
            textures.Clear();
        }
    }

    static InfoCarData _instance;

    public static InfoCarData instance {
        get {
            if (_instance == null) {
                _instance = Resources.Load<InfoCarData>("InfoCarData");
            }
            return _instance;
        }
    }

    public List<CarInfo> carInfo = new List<CarInfo>();
    public GasData gasData = new GasData();
    public DriverNames driverNames = new DriverNames();
    [NonSerialized]
    public CarThumbnails carThumbnails = new CarThumbnails();

    /// <summary>
    /// Null for a name the table does not hold.
    /// </summary>
    public CarInfo CarInfoByName(string name) {
        return carInfo.Find(c => c.id == name);
    }

    public static CarClass CarClassByName(string name) {
        var info = instance.CarInfoByName(name);
        return info == null ? CarClass.Unknown : info.carClass;
    }

    /// <summary>
    /// The car's picture (its race look with race) into the widget.
    /// </summary>
    public static void LoadCarTextureAsync(string carID, UITexture target, bool race) {
        target.mainTexture = Resources.Load<Texture>("CarTextures/" + carID + (race ? "_race" : ""));
    }

    /// <summary>
    /// A car the shop does not sell for money: blueprints or multiplayer unlock it.
    /// </summary>
    public static bool IsLocked(string name) {
        var info = instance.CarInfoByName(name);
        return info == null || info.unlockFlag != UnlockFlag.None;
    }

    public static CarClass CurrentCarClass() {
        return CarClassByName(Settings.Instance.profile.CurrentCar);
    }
}
