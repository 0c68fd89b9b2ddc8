/*
 * Shop pin for one car class; it counts as completed, which disables it, when its class is not All
 * and differs from the current car class.
 */
using UnityEngine;

public class MapPinShop : MapPin
{
    #region properties
    public InfoCarData.CarClass carClass;
    #endregion

    #region map pin
    public override bool isCompleted
    {
        get
        {
            return InfoCarData.CurrentCarClass() != carClass && carClass != InfoCarData.CarClass.All;
        }
    }
    #endregion
}
