using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every decal the game offers, in packs (Resources/DecalLibrary).
/// </summary>
public class DecalLibrary : ScriptableObject {
    [Serializable]
    public class DecalPack {
        public string packId;
        public List<DecalDesc> decals = new List<DecalDesc>();
    }

    static DecalLibrary library;

    public List<DecalPack> packs = new List<DecalPack>();

    public static DecalLibrary instance {
        get {
            if (library == null) {
                library = Resources.Load<DecalLibrary>("DecalLibrary");
            }
            return library;
        }
    }

    /// <summary>
    /// Null when the pack has no such decal.
    /// </summary>
    public DecalDesc FindDecal(string packId, string decalId) {
        var pack = packs.Find(p => p.packId == packId);
        return pack == null ? null : pack.decals.Find(d => d.decalId == decalId);
    }

    /// <summary>
    /// A new car decal of the library decal with that short id; null when none has it.
    /// </summary>
    public CarDecalDesc NewDecal(int shortDecalId) {
        foreach (var pack in packs) {
            var decal = pack.decals.Find(d => Decal.GetShortDecalId(d.decalId) == shortDecalId);
            if (decal != null) {
                return new CarDecalDesc { packId = pack.packId, decalId = decal.decalId };
            }
        }
        return null;
    }
}
