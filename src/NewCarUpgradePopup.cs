/*
 * Shows a paid offer to bring one owned car up to an upgrade set and rating given by the caller,
 * who must fill carName and upgradeData before the screen is pushed. OnPush reads them to fill the
 * class and rating labels, computes a premium-only price and loads the car thumbnail. Upgrade
 * spends that stored price and then writes the upgrades, makes the car current, saves the profile
 * and animates the rating; if the spend fails, it opens the bank with the same price.
 */
using UnityEngine;

public class NewCarUpgradePopup : IScreen
{
    public CarClassLabel carClass;
    public CarRaitingLabel currentRaiting;
    public CarRaitingLabel nextUpgradedRaiting;
    public UITexture icon;
    public UILabel goodPrince;
    public UIButton upgradeBtn;
	public UIButton cancelBtn;

	[HideInInspector] public string carName;
	[HideInInspector] public CarRating.UpgradesLikeBestCarAnswer upgradeData;
	private Money price = new Money();
	
    void Start()
    {
        upgradeBtn.onClick.Add(new EventDelegate(Upgrade));
    }

    public override void OnPush()
    {
		var car = Settings.Instance.profile.Cars.Find(a => a.Model == carName);
        carClass.carClass = InfoCarData.CarClassByName(carName);

		currentRaiting.rating = (float) car.Rating;
		nextUpgradedRaiting.rating = (float) upgradeData.raiting;

		price = UpgradeData2.GetPartsInstallPriceFull(upgradeData.list, carName, upgradeData.list.raceMod);
		// Common currency is folded into premium at 200 common per premium unit, rounded down,
		// then cleared so only premium is charged; e.g. 1,050 common adds floor(5.25) = 5 premium.
		price.premium += Mathf.Floor((float) price.common / 2f / 100f);
		price.common = 0;
		goodPrince.text = price.ToStringPremium(true);

		icon.gameObject.SetActive(false);
		InfoCarData.instance.carThumbnails.GetThumbnailForCar(carName, car.PaintId,
			res =>
			{
				icon.mainTexture = res;
				icon.gameObject.SetActive(true);
			});
    }

    void Upgrade()
    {
        if(price.SpendIt(Money.SpendType.OfferUpgradeCarLikeBestCar, ShopMenu.GetEventPrefixForCar(carName)))
        {
			var car = Settings.Instance.profile.Cars.Find(a => a.Model == carName);

			car.Upgrades = upgradeData.list.ToNetworkModel();
            car.Rating = 0;
			Settings.Instance.profile.CurrentCar = carName;
		    Settings.Instance.SaveProfile();

            PopMe();
            Settings.Instance.UpdateRating(car, Settings.TimeType.Basic, (float) upgradeData.raiting, true, 0.02f);

        }
        else
            ScreenController.instance.ShowBank(ScreenController.Transition2Bank.OfferUpgradeCarLikeBestCar, price);
    }
}
