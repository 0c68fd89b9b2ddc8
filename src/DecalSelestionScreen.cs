using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The decal library over the decals screen: an icon per decal of every pack, made from
/// iconPrefab. A click on one goes back to the decals screen with a new decal of it on the car.
/// </summary>
public class DecalSelestionScreen : IScreen {
    public DecalsListElement iconPrefab;
    public List<DecalsListElement> decalIcons = new List<DecalsListElement>();

    void Awake() {
        iconPrefab.gameObject.SetActive(false);
        foreach (var pack in DecalLibrary.instance.packs) {
            foreach (var decal in pack.decals) {
                var icon = Instantiate(iconPrefab, iconPrefab.transform.parent);
                icon.name = decal.decalId;
                icon.decalDesc = new CarDecalDesc { packId = pack.packId, decalId = decal.decalId };
                icon.icon.spriteName = decal.decalId;
                icon.OnClickElement += OnSelect;
                icon.gameObject.SetActive(true);
                decalIcons.Add(icon);
            }
        }
    }

    void OnSelect(DecalsListElement icon) {
        var decal = new CarDecalDesc();
        decal.CopyFrom(icon.decalDesc);
        ScreenController.instance.PopScreenTo<CustomizationDecalsScreen>();
        ScreenController.instance.GetScreen<CustomizationDecalsScreen>().AddDecal(decal);
    }
}
