using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A car's paints and paint presets (Resources/CarVisualSettings/&lt;car&gt;).
/// </summary>
public class CarVisualSettings : ScriptableObject {
    const string Folder = "CarVisualSettings/";

    [Serializable]
    public class CarPaint {
        public int id;
        public Color[] palette;
    }

    public List<CarVisualPreset> Presets = new List<CarVisualPreset>();
    public List<CarPaint> paints = new List<CarPaint>();

    /// <summary>
    /// With useDefault, a car that has no settings of its own gets the Default ones; otherwise it
    /// gets null.
    /// </summary>
    public static CarVisualSettings LoadSettingsByCarName(string carName, bool useDefault = false) {
        var settings = Resources.Load<CarVisualSettings>(Folder + carName);
        if (settings == null && useDefault) {
            settings = Resources.Load<CarVisualSettings>(Folder + "Default");
        }
        return settings;
    }

    public CarVisualPreset GetPresetById(int id) {
        return Presets.Find(p => p.Id == id);
    }

    public CarPaint GetCarPaintById(int id) {
        return paints.Find(p => p.id == id);
    }
}
