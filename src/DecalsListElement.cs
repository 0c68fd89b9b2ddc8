using System;
using UnityEngine;

/// <summary>
/// One decal in a list, shown by its icon; a click on it is handed to the list's listeners.
/// </summary>
public class DecalsListElement : MonoBehaviour {
    public UISprite icon;
    public CarDecalDesc decalDesc = new CarDecalDesc();

    public event Action<DecalsListElement> OnClickElement;

    void OnClick() {
        if (OnClickElement != null) {
            OnClickElement(this);
        }
    }
}
