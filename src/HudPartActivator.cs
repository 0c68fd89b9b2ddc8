/*
 * While enabled, shows the HUD part registered under partName, and aims any BossDistance on that
 * part from the carOwner car to this object; disabling hides the part.
 */
using UnityEngine;
using dependency;

public class HudPartActivator : MonoBehaviour {
    public string partName;
    HudParts.HudUIPart part;
    public string carOwner = "player";

    void OnEnable()
    {
        part = this.ResolveType<HudParts.HudUIPart>(partName);
        var boss = part.part.GetComponent<BossDistance>();
        if (boss)
        {
            boss.target = gameObject;
            boss.source = CarDragRace.holder.Resolve(carOwner).gameObject;
        }
        part.part.SetActive(true);
    }

    void OnDisable()
    {
        if (part != null && part.part)
            part.part.SetActive(false);
    }
}
