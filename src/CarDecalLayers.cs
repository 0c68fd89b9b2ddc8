using System;
using System.Collections.Generic;

/// <summary>
/// A decal set: the decals of each view of the car in layer order, the last one on top. Views are
/// 0 for the left side, 1 for the top and 2 for the right side.
/// </summary>
[Serializable]
public class CarDecalLayers {
    public List<CarDecalDesc> left = new List<CarDecalDesc>();
    public List<CarDecalDesc> top = new List<CarDecalDesc>();
    public List<CarDecalDesc> right = new List<CarDecalDesc>();

    public List<CarDecalDesc> GetLayersForView(int view) {
        return view == 0 ? left : view == 1 ? top : right;
    }

    /// <summary>
    /// The view keeps a list of its own with the given decals.
    /// </summary>
    public void SetLayersForView(int view, List<CarDecalDesc> layers) {
        var copy = new List<CarDecalDesc>(layers);
        if (view == 0) {
            left = copy;
        } else if (view == 1) {
            top = copy;
        } else {
            right = copy;
        }
    }
}
