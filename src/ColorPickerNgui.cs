using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A colour picker of swatches: a click on one makes its colour the one picked.
/// </summary>
public class ColorPickerNgui : MonoBehaviour {
    public Color color = Color.white;
    public List<UIWidget> swatches = new List<UIWidget>();

    void Awake() {
        foreach (var swatch in swatches) {
            var picked = swatch;
            UIEventListener.Get(picked.gameObject).onClick = go => color = picked.color;
        }
    }
}
