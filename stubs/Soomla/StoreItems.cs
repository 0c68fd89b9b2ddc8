// Stand-in for Soomla's store model (virtual items, purchase types, market items): balances kept in KeyValueStorage.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Soomla.Store {
    public abstract class VirtualItem {
        public string Name;
        public string Description;

        protected VirtualItem(string name, string description, string itemId) {
            Name = name;
            Description = description;
            ID = itemId;
        }

        public string ID { get; private set; }
        public string ItemId { get { return ID; } }

        public virtual int GetBalance() {
            int balance;
            int.TryParse(KeyValueStorage.GetValue("balance." + ID), out balance);
            return balance;
        }

        public virtual int Give(int amount, bool notify = true) {
            return ResetBalance(GetBalance() + amount, notify);
        }

        // A balance never goes below zero.
        public virtual int Take(int amount, bool notify = true) {
            return ResetBalance(Math.Max(0, GetBalance() - amount), notify);
        }

        public virtual int ResetBalance(int balance, bool notify = true) {
            int before = GetBalance();
            KeyValueStorage.SetValue("balance." + ID, balance.ToString(CultureInfo.InvariantCulture));
            if (notify) {
                StoreEvents.RaiseBalanceChanged(this, balance, balance - before);
            }
            return balance;
        }
    }

    public class VirtualCurrency : VirtualItem {
        public VirtualCurrency(string name, string description, string itemId) : base(name, description, itemId) {
        }
    }

    public abstract class PurchasableVirtualItem : VirtualItem {
        protected PurchasableVirtualItem(string name, string description, string itemId, PurchaseType purchaseType)
            : base(name, description, itemId) {
            PurchaseType = purchaseType;
            purchaseType.AssociatedItem = this;
        }

        public PurchaseType PurchaseType { get; private set; }

        public void Buy(string payload) {
            PurchaseType.Buy(payload);
        }
    }

    public abstract class VirtualGood : PurchasableVirtualItem {
        protected VirtualGood(string name, string description, string itemId, PurchaseType purchaseType)
            : base(name, description, itemId, purchaseType) {
        }
    }

    public class SingleUseVG : VirtualGood {
        public SingleUseVG(string name, string description, string itemId, PurchaseType purchaseType)
            : base(name, description, itemId, purchaseType) {
        }
    }

    // A pack holds no balance: giving packs gives their amount of the currency.
    public class VirtualCurrencyPack : PurchasableVirtualItem {
        public VirtualCurrencyPack(string name, string description, string itemId, int currencyAmount,
            string currencyItemId, PurchaseType purchaseType) : base(name, description, itemId, purchaseType) {
            CurrencyAmount = currencyAmount;
            CurrencyItemId = currencyItemId;
        }

        public int CurrencyAmount { get; private set; }
        public string CurrencyItemId { get; private set; }

        public override int GetBalance() {
            return 0;
        }

        public override int Give(int amount, bool notify = true) {
            return StoreInfo.GetItemByItemId(CurrencyItemId).Give(amount * CurrencyAmount, notify);
        }

        public override int Take(int amount, bool notify = true) {
            return StoreInfo.GetItemByItemId(CurrencyItemId).Take(amount * CurrencyAmount, notify);
        }

        public override int ResetBalance(int balance, bool notify = true) {
            return 0;
        }
    }

    public class VirtualCategory {
        public string Name;
        public List<string> GoodItemIds;

        public VirtualCategory(string name, List<string> goodItemIds) {
            Name = name;
            GoodItemIds = goodItemIds;
        }
    }

    public abstract class PurchaseType {
        public PurchasableVirtualItem AssociatedItem;

        public abstract void Buy(string payload);
    }

    public class PurchaseWithMarket : PurchaseType {
        public PurchaseWithMarket(string productId, double price) {
            MarketItem = new MarketItem(productId, price);
        }

        public MarketItem MarketItem { get; private set; }

        public override void Buy(string payload) {
            SoomlaStore.BuyMarketItem(MarketItem.ProductId, payload);
        }
    }

    public class PurchaseWithVirtualItem : PurchaseType {
        public PurchaseWithVirtualItem(string targetItemId, int amount) {
            TargetItemId = targetItemId;
            Amount = amount;
        }

        public string TargetItemId { get; private set; }
        public int Amount { get; private set; }

        // Takes the price from the target item and gives one associated item.
        public override void Buy(string payload) {
            VirtualItem price = StoreInfo.GetItemByItemId(TargetItemId);
            if (price.GetBalance() < Amount) {
                throw new InsufficientFundsException(TargetItemId);
            }
            price.Take(Amount);
            AssociatedItem.Give(1);
            StoreEvents.RaiseItemPurchased(AssociatedItem, payload);
        }
    }

    public class MarketItem {
        public MarketItem(string productId, double price) {
            ProductId = productId;
            Price = price;
            // The display price and micros are built here from the asset price, for example 0.99
            // gives "0.99" and 990000, and the currency code stays empty; in Soomla the
            // constructor keeps only the product id and price, and these display fields come from
            // the store's own details.
            MarketPriceMicros = (long) Math.Round(price * 1000000);
            MarketPriceAndCurrency = price.ToString("0.00", CultureInfo.InvariantCulture);
            MarketCurrencyCode = string.Empty;
        }

        public string ProductId { get; set; }
        public double Price { get; set; }
        public string MarketPriceAndCurrency { get; set; }
        public string MarketTitle { get; set; }
        public string MarketDescription { get; set; }
        public string MarketCurrencyCode { get; set; }
        public long MarketPriceMicros { get; set; }
    }

    public class InsufficientFundsException : Exception {
        public InsufficientFundsException(string itemId) : base("Not enough " + itemId) {
        }
    }

    public class VirtualItemNotFoundException : Exception {
        public VirtualItemNotFoundException(string by, string id) : base("No virtual item with " + by + " " + id) {
        }
    }
}
