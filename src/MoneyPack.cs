using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using Soomla.Store;
using UnityEngine;

/// <summary>
/// A currency pack sold on the market: its product, the currency and amount it gives, and the offers
/// that come with it.
/// </summary>
public class MoneyPack : MonoBehaviour
{
    public enum Offer
    {
        GasRefill,
        AdditionalGas
    }

    public string productMarketId;
    public Money.Type currencyType;
    public ObscuredInt currencyAmount;
    public string packName;
    public string description;
    public double defaultPrice;
    public int uniqItemId;
    public List<Offer> offers = new List<Offer>();
    public GameEvents.Event packEvent = GameEvents.Event.Last;
    public GameEvents.Event packGroupEvent = GameEvents.Event.Last;

    // A bought pack gives the unchecked currency until the purchase is verified.
    public string CurrencyIdInternal
    {
        get
        {
            return currencyType == Money.Type.Premium ? ShopDescription.PREMIUM_CURRENCY_ITEM_ID_INTERNAL : ShopDescription.COMMON_CURRENCY_ITEM_ID_INTERNAL;
        }
    }

    // The currency the pack gives.
    public Money money
    {
        get { return currencyType == Money.Type.Premium ? new Money(0, currencyAmount) : new Money(currencyAmount, 0); }
    }

    // The store item ShopDescription made for this pack (same id as there).
    public PurchasableVirtualItem GetItem()
    {
        return ShopDescription.findProduct(string.Format("{0}_{1}_{2}", productMarketId, currencyType, currencyAmount));
    }
}
