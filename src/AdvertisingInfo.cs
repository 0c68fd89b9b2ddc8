using System.Collections.Generic;

/// <summary>
/// Tells the attribution service which store item the player bought.
/// </summary>
public static class AdvertisingInfo
{
    public static void UpdateInfo(int uniqItemId)
    {
        AppsFlyer.trackRichEvent("purchase", new Dictionary<string, string> { { "uniq_item_id", uniqItemId.ToString() } });
    }
}
