using System;
using System.Collections.Generic;
using UnityEngine;

public class CarClassLabel : MonoBehaviour
{
    /// <summary>
    /// Short name of each car class, as event names use it.
    /// </summary>
    public static readonly Dictionary<InfoCarData.CarClass, string> classMap = new Dictionary<InfoCarData.CarClass, string>();

    public UILabel label;

    InfoCarData.CarClass _carClass;

    static CarClassLabel()
    {
        foreach (InfoCarData.CarClass c in Enum.GetValues(typeof(InfoCarData.CarClass)))
            classMap[c] = c.ToString();
    }

    /// <summary>
    /// The class shown, by its short name.
    /// </summary>
    public InfoCarData.CarClass carClass
    {
        get { return _carClass; }
        set
        {
            _carClass = value;
            label.text = classMap[value];
        }
    }
}
