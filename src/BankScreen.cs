using System.Collections.Generic;
using Soomla.Store;
using UnityEngine;

/// <summary>
/// Money packs of one money type and the shop's products, each bought on the market; the message
/// label tells how a purchase ended. Transition names why the bank was opened, for the purchase
/// analytics.
/// </summary>
public class BankScreen : IScreen
{
    public static string Transition;

    [SerializeField]
    private MoneyPackButton packButton;
    [SerializeField]
    private UIButton productButton;
    [SerializeField]
    private UILabel messageLabel;
    [SerializeField]
    private string paidText = "{0}: thank you for the purchase";
    [SerializeField]
    private string notPaidText = "{0}: the purchase did not go through ({1})";

    private Money.Type _moneyType = Money.Type.Premium;
    private readonly List<GameObject> _elements = new List<GameObject>();
    private string _buying;

    /// <summary>
    /// Setting another type while the bank is open lists the packs of that money type.
    /// </summary>
    public Money.Type moneyType
    {
        get { return _moneyType; }
        set
        {
            bool changed = _moneyType != value;
            _moneyType = value;
            if (changed && gameObject.activeInHierarchy)
            {
                Fill();
            }
        }
    }

    public GameObject FirstBankElement
    {
        get { return _elements.Count > 0 ? _elements[0] : null; }
    }

    private void OnEnable()
    {
        ShopDescription.OnBankOpen();
        messageLabel.text = string.Empty;
        Fill();
    }

    private void OnDisable()
    {
        ShopDescription.OnBankClose();
    }

    /// <summary>
    /// The templates stay hidden; each pack and product gets a copy of its template.
    /// </summary>
    private void Fill()
    {
        foreach (GameObject element in _elements)
        {
            Destroy(element);
        }
        _elements.Clear();
        packButton.gameObject.SetActive(false);
        productButton.gameObject.SetActive(false);

        ShopDescription shop = FindObjectOfType<ShopDescription>();
        if (shop == null)
        {
            return;
        }
        foreach (MoneyPack pack in shop.MoneyPacks)
        {
            if (pack.currencyType != _moneyType)
            {
                continue;
            }
            MoneyPackButton button = Instantiate(packButton, packButton.transform.parent);
            button.name = pack.productMarketId;
            button.MoneyPack = pack;
            button.gameObject.SetActive(true);
            _elements.Add(button.gameObject);
        }
        foreach (ShopProduct product in shop.Products)
        {
            PurchasableVirtualItem item = product.GetItem();
            UIButton button = Instantiate(productButton, productButton.transform.parent);
            button.name = product.productMarketId;
            button.GetComponent<UILabel>().text = product.packName + " " + ShopDescription.GetPriceByItem(item);
            button.onClick.Add(new EventDelegate(() => Buy(item)));
            button.gameObject.SetActive(true);
            _elements.Add(button.gameObject);
        }
    }

    public void Buy(PurchasableVirtualItem item)
    {
        _buying = item.Name;
        messageLabel.text = string.Empty;
        ShopDescription.Purchase(item, string.Empty, OnPurchase, OnPurchaseError);
    }

    private void OnPurchase(NetworkModel.VirtualGood vg)
    {
        messageLabel.text = string.Format(paidText, _buying);
    }

    private void OnPurchaseError(string productId, ShopDescription.ErrorReason reason)
    {
        messageLabel.text = string.Format(notPaidText, _buying, reason);
    }
}
