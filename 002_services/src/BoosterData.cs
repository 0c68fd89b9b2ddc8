public class BoosterData
{
    /// <summary>
    /// Values are sent as the protocol's BoosterType, so Nitromethane and VPBooster keep 0 and 1.
    /// </summary>
    public enum Type
    {
        Nitromethane = 0,
        VPBooster = 1,
        SuperNitro = 2,
        Insurance = 3,
        Protection = 4
    }
}
