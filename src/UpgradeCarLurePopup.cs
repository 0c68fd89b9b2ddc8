/*
 * Presents the running upgrade offer: bonus money, the count of race-grade parts, the car
 * thumbnail, countdown timers, the store price and a saving text. OnPush fetches the offer and
 * closes at once if none is running. Every get button buys through the offer, and the screen
 * closes only when the purchase succeeds. Opening the popup marks the offer as shown and logs an
 * event.
 */
using UnityEngine;
using System.Linq;
using System;

public class UpgradeCarLurePopup : IScreen {
    public UITexture icon;
    public UILabel dollar;
    public UILabel gold;
    public UILabel upgradeNum;
    public Animator rewardAnimator;
    public UILabelLegacy savingLbl;
    public UILabelLegacy priceRealLbl;

    public TimerContainer[] timers;
    public UIButton[] getButtons;
    public UIButton laterButton;

    OfferUpgradeCarLure data;
	
	void Awake()
    {
        for (int i = 0; i < getButtons.Length; i++)
        {
            var b = getButtons[i];
            b.onClick.Add(new EventDelegate(ByuOffer));
        }

        laterButton.onClick.Add(new EventDelegate(onLaterClick));
    }

	public override void OnPush()
    {
        data = OfferManager.instance.offerUpgradeCarLure.GetRunningLure();
        if (data == null)
        {
            PopMe();
            return;
        }

		var car = Settings.Instance.profile.Cars.Find(a => a.Model == data.GetOfferData().CarName);
        
        dollar.text = data.addMoney.ToStringCommon(false);
        gold.text = data.addMoney.ToStringPremium(true);

        int count = 0;
		// Counts race-grade mods in every category from Engine through Turbo, relying on the enum
		// order between those two values.
		for (var i = UpgradeData2.UpgradeCategory.Engine; i <= UpgradeData2.UpgradeCategory.Turbo; i++)	
			count += data.modsList.Count(i, UpgradeData2.UpgradeGrade.Race);

        upgradeNum.text = "x" + count;
        // The chapter is 3 when the offer has no race part and 4 when it has one or more.
        rewardAnimator.SetInteger("Chapter", 3 + Mathf.Clamp(count, 0, 1));

        int currId = data.GetOfferData().PresetId;

        var cs = CarVisualSettings.LoadSettingsByCarName(car.Model);
        // Falls back to the car's own paint when the offer's preset does not exist in that car's
        // visual settings.
        if (cs == null || cs.GetPresetById(currId) == null)
        {
            currId = car.PaintId;
        }

        icon.gameObject.SetActive(false);
		InfoCarData.instance.carThumbnails.GetThumbnailForCar(car.Model, currId,
			res =>
			{
				icon.mainTexture = res;
				icon.gameObject.SetActive(true);
			});

        var date = new DateTime(data.GetOfferData().EndDate);
        foreach (var timer in timers)
        {
            timer.StartTimer(() =>
            {
                var now = UnbiasedTime.Instance.Now().ToUniversalTime();
                double sec = (date - now).TotalSeconds;
                return (int)sec;
            }, false);
        }

        float priceF = 0;
        string currency;

        priceF = ShopDescription.GetPriceByItemFloat(expectedItem : data.product.GetItem(), out currency);
        // A store price below float.Epsilon counts as unavailable, and the product's default price
        // is used instead; it is shown with two decimals and the currency returned by the lookup.
        if (priceF < float.Epsilon)
            priceF = data.product.defaultPrice;

        priceRealLbl.text = string.Format("{0} {1}", priceF.ToString("F2"), currency);

        string saving = data.GetSavingPrice();
        // A null or empty saving text falls back to a fixed string.
        if (saving == null || saving.Length == 0)
            saving = "1.00$";
        savingLbl.text = saving;

		data.wasShowed = true;
		NorviDexGameEvents.LogEvent("OfferShow", true);
	}

    void ByuOffer()
    {
        if(data.TryBuyOffer())
        {
            NorviDexGameEvents.LogEvent("OfferBuy", true);
            PopMe();
        }
    }

    private void onLaterClick() {
        NorviDexGameEvents.LogEvent("OfferCloseNotBuy", true);
    }
}
