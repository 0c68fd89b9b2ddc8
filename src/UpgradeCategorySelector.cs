using System.Collections.Generic;

/// <summary>
/// Upgrade screen tabs: toggle i stands for categories[i].
/// </summary>
public class UpgradeCategorySelector : ToggleSelector
{
    public List<UpgradeData2.UpgradeCategory> categories = new List<UpgradeData2.UpgradeCategory>();
}
