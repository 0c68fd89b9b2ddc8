using System;
using UnityEngine;

/// <summary>
/// The car's tap zone on the decals screen: a drag over it moves the selected decal across the side
/// shown (the screen's width or height is the whole side), unless blocked. editState is the TV
/// remote's edit mode of the selected decal.
/// </summary>
public class DecalPlacer : MonoBehaviour {
    public enum TvOSEditState {
        Nothing,
        Move,
        Rotate,
        Scale
    }

    public static TvOSEditState editState;

    public DecalsList decalsList;

    [NonSerialized]
    public bool blocked;

    void Start() {
        decalsList.Placer = this;
    }

    void OnDrag(Vector2 delta) {
        var selected = decalsList.selectedDecal;
        if (blocked || selected == null) {
            return;
        }
        selected.decalDesc.x = Mathf.Clamp01(selected.decalDesc.x + delta.x / Screen.width);
        selected.decalDesc.y = Mathf.Clamp01(selected.decalDesc.y + delta.y / Screen.height);
        decalsList.isChanged = true;
    }
}
