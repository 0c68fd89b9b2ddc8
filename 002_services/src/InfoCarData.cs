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
    }

    /// <summary>
    /// Car thumbnails made during a scene; they are dropped when the scene unloads.
    /// </summary>
    public class CarThumbnails {
        readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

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

    public static CarClass CurrentCarClass() {
        return CarClassByName(Settings.Instance.profile.CurrentCar);
    }
}
