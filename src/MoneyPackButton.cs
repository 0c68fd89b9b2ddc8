using UnityEngine;

/// <summary>
/// A money pack in the bank with its amount and market price. A click runs the button's listeners and
/// buys the pack when the store sells it.
/// </summary>
public class MoneyPackButton : UIButton
{
    [SerializeField]
    private UILabel amountLabel;
    [SerializeField]
    private UILabel priceLabel;

    private MoneyPack _moneyPack;

    public MoneyPack MoneyPack
    {
        get { return _moneyPack; }
        set
        {
            _moneyPack = value;
            amountLabel.text = _moneyPack.currencyType == Money.Type.Common
                ? Money.ToStringCommon(_moneyPack.currencyAmount)
                : Money.ToStringPremium(_moneyPack.currencyAmount);
            priceLabel.text = ShopDescription.GetPriceByItem(ShopDescription.Get(_moneyPack));
        }
    }

    protected override void OnClick()
    {
        base.OnClick();
        var item = ShopDescription.Get(_moneyPack);
        if (isEnabled && item != null)
        {
            GetComponentInParent<BankScreen>().Buy(item);
        }
    }
}
