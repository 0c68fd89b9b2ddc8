using Soomla.Store;
using UnityEngine;

/// <summary>
/// A good sold on the market; special money products also give common or premium money.
/// </summary>
public class ShopProduct : MonoBehaviour
{
    public string productMarketId;
    public string packName;
    public string description;
    public float defaultPrice;
    public int uniqItemId;
    public int common;
    public int premium;
    public GameEvents.Event packEvent = GameEvents.Event.Last;

    public PurchasableVirtualItem GetItem()
    {
        return ShopDescription.findProduct(productMarketId);
    }
}
