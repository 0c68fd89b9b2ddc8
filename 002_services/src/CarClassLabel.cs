using System;
using System.Collections.Generic;
using UnityEngine;

public class CarClassLabel : MonoBehaviour
{
    /// <summary>
    /// Short name of each car class, as event names use it.
    /// </summary>
    public static readonly Dictionary<InfoCarData.CarClass, string> classMap = new Dictionary<InfoCarData.CarClass, string>();

    static CarClassLabel()
    {
        foreach (InfoCarData.CarClass c in Enum.GetValues(typeof(InfoCarData.CarClass)))
            classMap[c] = c.ToString();
    }
}
