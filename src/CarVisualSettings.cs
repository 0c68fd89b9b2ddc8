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
    /// The decal set of the custom preset: the design of the car InitCustomForCar was last given.
    /// The stock presets' decal sets are art this build does not have.
    /// </summary>
    [NonSerialized]
    public CarDecalLayers DecalSet = new CarDecalLayers();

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

    /// <summary>
    /// Null for any set but the custom preset's.
    /// </summary>
    public CarDecalLayers GetDecalSetById(int id) {
        return id == Settings.customPresetId ? DecalSet : null;
    }

    /// <summary>
    /// The custom preset as the named car keeps it in the profile: the paints of the preset it was
    /// customised from, and its decals. A car without that paint info is given it from its
    /// current preset.
    /// </summary>
    public void InitCustomForCar(string carName) {
        var car = Settings.Instance.GetMyCar(carName);
        var custom = GetPresetById(Settings.customPresetId);
        if (car == null || custom == null) {
            return;
        }
        if (car.CustomPresetInfo == null) {
            var current = GetPresetById(car.PaintId) ?? Presets[0];
            car.CustomPresetInfo = new NetworkModel.CustomPaintInfo(current.PaintId, current.WheelPaintId, current.DecalSetId, current.Id);
        }
        custom.PaintId = car.CustomPresetInfo.PaintId;
        custom.WheelPaintId = car.CustomPresetInfo.WheelPaintId;
        custom.DecalSetId = Settings.customPresetId;
        var decals = car.CustomDecals;
        DecalSet.SetLayersForView(0, decals == null ? new List<CarDecalDesc>() : FromNetwork(decals.LeftLayer));
        DecalSet.SetLayersForView(2, decals == null ? new List<CarDecalDesc>() : FromNetwork(decals.RightLayer));
        DecalSet.SetLayersForView(1, decals == null ? new List<CarDecalDesc>() : FromNetwork(decals.TopLayer));
    }

    /// <summary>
    /// The profile's packing undone (angle x90, scale and place x1000); decals the library does not
    /// have are left out.
    /// </summary>
    static List<CarDecalDesc> FromNetwork(List<NetworkModel.Decal> layer) {
        var list = new List<CarDecalDesc>();
        foreach (var decal in layer) {
            var desc = DecalLibrary.instance.NewDecal(decal.ShortDecalId);
            if (desc == null) {
                continue;
            }
            desc.angle = decal.Angle / 90f;
            desc.scale = decal.Scale / 1000f;
            desc.x = decal.X / 1000f;
            desc.y = decal.Y / 1000f;
            desc.flipped = decal.Flipped;
            desc.color = new Color32((byte)decal.R, (byte)decal.G, (byte)decal.B, 255);
            list.Add(desc);
        }
        return list;
    }
}
