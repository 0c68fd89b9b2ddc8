using UnityEngine;

/// <summary>
/// The paint on a car's body: its colour and the decal set over it. While decals are edited they
/// stay apart from the paint, one of them selected to edit.
/// </summary>
public class CarPaint : MonoBehaviour {
    public Color color = Color.white;
    public CarDecalLayers decals;
    public bool decalsEdit;
    public int editView;
    public int editIndex = -1;

    /// <summary>
    /// A missing paint leaves the colour as it is; a missing decal set leaves the body bare.
    /// </summary>
    public void Paint(CarVisualSettings.CarPaint paint, CarDecalLayers decalSet) {
        if (paint != null && paint.palette.Length > 0) {
            color = paint.palette[0];
        }
        decals = decalSet;
    }

    public void BeginDecalsEdit() {
        decalsEdit = true;
    }

    public void EndDecalsEdit() {
        decalsEdit = false;
        editIndex = -1;
    }

    public void SelectDecalToEdit(int view, int index) {
        if (decalsEdit) {
            editView = view;
            editIndex = index;
        }
    }
}
