/*
 * Maps each comic person to the texture used on map pins. GetTexNameForPin returns the first
 * matching entry's texture, or null when that person has no entry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MapPaintData : MonoBehaviour
{
    [Serializable]
    public class PersonData
    {
        public LevelData.Comics.PersonList person;
        public Texture2D pinTexture;
    }
    public List<PersonData> personDatas = new List<PersonData>();

    public Texture2D GetTexNameForPin(LevelData.Comics.PersonList person)
    {
        var source = personDatas.Find((a) => a.person == person);
        return source == null ? null : source.pinTexture;
    }
}
