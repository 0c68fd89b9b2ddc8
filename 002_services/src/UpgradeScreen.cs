public class UpgradeScreen : IScreen
{
    public UpgradeCategorySelector upgradeCategorySelector;
}
