using System;
using UnityEngine;

/// <summary>
/// The lure: for durationHours after it runs, a market product gives a car the parts in modsList,
/// and addMoney besides; it ends once the car has them.
/// </summary>
[Serializable]
public class OfferUpgradeCarLure {
    public class OfferData {
        public string CarName;
        public int PresetId;
        // UTC ticks.
        public long EndDate;
    }

    public ShopProduct product;
    public Money addMoney = new Money();
    public float durationHours = 24f;
    // Share of the full price the offer takes off.
    public float discount = 0.5f;

    [NonSerialized]
    public UpgradeData2.UpgradeList modsList;
    // Set once the popup showed the running offer.
    [NonSerialized]
    public bool wasShowed;

    public event Action<OfferUpgradeCarLure> OnUpdateOfferLure;

    OfferData data;

    public OfferData GetOfferData() {
        return data;
    }

    /// <summary>
    /// This offer while it runs and its car lacks a part of it; null otherwise.
    /// </summary>
    public OfferUpgradeCarLure GetRunningLure() {
        if (data == null || UnbiasedTime.Instance.Now().ToUniversalTime().Ticks >= data.EndDate) {
            return null;
        }
        var parts = new UpgradeData2.UpgradeList(Settings.Instance.GetMyCar(data.CarName).Upgrades);
        foreach (UpgradeData2.UpgradeCategory category in Enum.GetValues(typeof(UpgradeData2.UpgradeCategory))) {
            if (parts[category] < modsList[category]) {
                return this;
            }
        }
        return null;
    }

    public void Run(string carName, int presetId, UpgradeData2.UpgradeList mods) {
        data = new OfferData();
        data.CarName = carName;
        data.PresetId = presetId;
        data.EndDate = UnbiasedTime.Instance.Now().ToUniversalTime().AddHours(durationHours).Ticks;
        modsList = mods;
        wasShowed = false;
        Updated();
    }

    /// <summary>
    /// What the offer saves on the price without the discount, in the market's currency; null while
    /// the market has no price for the product.
    /// </summary>
    public string GetSavingPrice() {
        string currency;
        float price = ShopDescription.GetPriceByItemFloat(product.GetItem(), out currency);
        if (price <= 0f) {
            return null;
        }
        return string.Format("{0:F2} {1}", price / (1f - discount) - price, currency);
    }

    /// <summary>
    /// Starts the market purchase of the running offer; once paid, the car gets the parts and the
    /// money is added. False when the store does not sell the product.
    /// </summary>
    public bool TryBuyOffer() {
        var item = product.GetItem();
        if (item == null || GetRunningLure() == null) {
            return false;
        }
        var offer = data;
        var mods = modsList;
        return ShopDescription.Purchase(item, offer.CarName, good => Give(offer, mods), null);
    }

    void Give(OfferData offer, UpgradeData2.UpgradeList mods) {
        var car = Settings.Instance.GetMyCar(offer.CarName);
        car.Upgrades = mods.ToNetworkModel();
        Settings.SetRating(car, CarRating.GetRating(car.Model, mods));
        addMoney.AddIt();
        Settings.Instance.SaveProfile();
        Updated();
    }

    void Updated() {
        if (OnUpdateOfferLure != null) {
            OnUpdateOfferLure(this);
        }
    }
}
