using UnityEngine;

/// <summary>
/// The current car's parts: a tab per category shows the part's grade and sells the next grade for
/// common money; a part bought raises the car's rating.
/// </summary>
public class UpgradeScreen : IScreen
{
    const float ratingUpdateSeconds = 0.5f;

    public UpgradeCategorySelector upgradeCategorySelector;
    public UILabel gradeLabel;
    public UILabel priceLabel;
    public UIButton buyButton;

    UpgradeData2.UpgradeCategory category
    {
        get { return upgradeCategorySelector.categories[Mathf.Max(0, upgradeCategorySelector.selected)]; }
    }

    void Awake()
    {
        upgradeCategorySelector.AddListener(Repaint);
        buyButton.onClick.Add(new EventDelegate(Buy));
    }

    public override void Activate()
    {
        base.Activate();
        Repaint();
    }

    /// <summary>
    /// The car's parts with the category's part a grade up; null when it is of the top grade.
    /// </summary>
    UpgradeData2.UpgradeList NextParts()
    {
        var parts = new UpgradeData2.UpgradeList(Settings.Instance.currentCar.Upgrades);
        if (parts[category] == UpgradeData2.UpgradeGrade.Race)
            return null;
        parts[category]++;
        return parts;
    }

    Money PriceOfPart(UpgradeData2.UpgradeList parts)
    {
        var part = new UpgradeData2.UpgradeList();
        part[category] = parts[category];
        return UpgradeData2.GetPartsInstallPriceFull(part, Settings.Instance.currentCar.Model, parts.raceMod);
    }

    void Repaint()
    {
        var next = NextParts();
        gradeLabel.text = new UpgradeData2.UpgradeList(Settings.Instance.currentCar.Upgrades)[category].ToString();
        priceLabel.text = next == null ? string.Empty : PriceOfPart(next).ToStringCommon();
        buyButton.isEnabled = next != null;
    }

    /// <summary>
    /// Without the money, the bank opens.
    /// </summary>
    void Buy()
    {
        var car = Settings.Instance.currentCar;
        var next = NextParts();
        if (next == null)
            return;
        var price = PriceOfPart(next);
        if (price.SpendIt(Money.SpendType.InstallParts, ShopMenu.GetEventPrefixForCar(car.Model)))
        {
            car.Upgrades = next.ToNetworkModel();
            Settings.Instance.UpdateRating(car, Settings.TimeType.Basic, CarRating.GetRating(car.Model, next), true, ratingUpdateSeconds);
            Repaint();
        }
        else
        {
            ScreenController.instance.ShowBank(name, Money.Type.Common);
        }
    }
}
