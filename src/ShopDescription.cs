using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using com.cyrevex.dragracing.protocol.store;
using com.selsario.analytics;
using Firebase.Analytics;
using TelneDex.Firebase.AppIndexing;
using Soomla;
using Soomla.Store;
using UnityEngine;

public class ShopDescription : MonoBehaviour {
  public List<MoneyPack> MoneyPacks {
    get { return moneyPacks; }
  }

  [SerializeField] private List<MoneyPack> moneyPacks;

  [SerializeField] private List<ShopProduct> products;

  public List<ShopProduct> Products {
    get { return products; }
  }

  [SerializeField] private List<ShopProduct> specialMoneyProducts;

  public static string ServiceAddr { get; private set; }

  public string serviceAddr_live;
  public string serviceAddr_test;

  public string serviceAddr {
    get { return serviceAddr_live; }
  }

  public class StoreAssetsImpl : IStoreAssets {
    public StoreAssetsImpl(VirtualCurrencyPack[] currencyPacks, VirtualGood[] goods) {
      this.currencyPacks = currencyPacks;
      this.goods = goods;
    }

    public int GetVersion() {
      return 10;
    }

    public VirtualCurrency[] GetCurrencies() {
      return new VirtualCurrency[]
          { PREMIUM_CURRENCY_INGAME, PREMIUM_CURRENCY_BOUGHT, PREMIUM_CURRENCY_INTERNAL, COMMON_CURRENCY_INGAME, COMMON_CURRENCY_BOUGHT, COMMON_CURRENCY_INTERNAL, OLD_PREMIUM_CURRENCY_BOUGHT, OLD_PREMIUM_CURRENCY_INGAME };
    }

    public VirtualGood[] GetGoods() {
      return goods;
    }

    public VirtualCurrencyPack[] GetCurrencyPacks() {
      return currencyPacks;
    }

    public VirtualCategory[] GetCategories() {
      return new VirtualCategory[] { GENERAL_CATEGORY };
    }

    // PREMIUM
    public static VirtualCurrency PREMIUM_CURRENCY_INGAME = new VirtualCurrency(
        "Gold",
        string.Empty,
        PREMIUM_INGAME_CURRENCY_ITEM_ID
    );

    public static VirtualCurrency PREMIUM_CURRENCY_BOUGHT = new VirtualCurrency(
        "Gold_bought",
        string.Empty,
        PREMIUM_BOUGHT_CURRENCY_ITEM_ID
    );

    public static VirtualCurrency OLD_PREMIUM_CURRENCY_INGAME = new VirtualCurrency(
        "Old Gold",
        string.Empty,
        PREMIUM_OLD_INGAME_CURRENCY_ITEM_ID
    );

    public static VirtualCurrency OLD_PREMIUM_CURRENCY_BOUGHT = new VirtualCurrency(
        "Old Gold_bought",
        string.Empty,
        PREMIUM_OLD_BOUGHT_CURRENCY_ITEM_ID
    );

    public static VirtualCurrency PREMIUM_CURRENCY_INTERNAL = new VirtualCurrency(
        "Gold_internal",
        string.Empty,
        PREMIUM_CURRENCY_ITEM_ID_INTERNAL
    );

    // COMMON
    public static VirtualCurrency COMMON_CURRENCY_INGAME = new VirtualCurrency(
        "Dollars",
        string.Empty,
        COMMON_INGAME_CURRENCY_ITEM_ID
    );

    public static VirtualCurrency COMMON_CURRENCY_BOUGHT = new VirtualCurrency(
        "Dollars_bought",
        string.Empty,
        COMMON_BOUGHT_CURRENCY_ITEM_ID
    );

    public static VirtualCurrency COMMON_CURRENCY_INTERNAL = new VirtualCurrency(
        "Dollars_internal",
        string.Empty,
        COMMON_CURRENCY_ITEM_ID_INTERNAL
    );

    public static VirtualCategory GENERAL_CATEGORY = new VirtualCategory("General", new List<string>());

    private VirtualCurrencyPack[] currencyPacks;
    private VirtualGood[] goods;
  }

  private static Dictionary<Tuple<string, Money.Type, ObscuredInt>, VirtualCurrencyPack> vCurrencyPacks =
      new Dictionary<Tuple<string, Money.Type, ObscuredInt>, VirtualCurrencyPack>();

  private static Dictionary<string, PurchasableVirtualItem> vProducts =
      new Dictionary<string, PurchasableVirtualItem>();

  private static Dictionary<string, int> product_2_uid = new Dictionary<string, int>();

  private static Dictionary<string, MoneyPack> purchaseId2pack = new Dictionary<string, MoneyPack>();
  private static Dictionary<string, ShopProduct> purchaseId2product = new Dictionary<string, ShopProduct>();

  public const string PREMIUM_INGAME_CURRENCY_ITEM_ID = "currency_premium10";
  public const string PREMIUM_BOUGHT_CURRENCY_ITEM_ID = "currency_premium10_bought";
  public const string PREMIUM_OLD_INGAME_CURRENCY_ITEM_ID = "currency_premium";
  public const string PREMIUM_OLD_BOUGHT_CURRENCY_ITEM_ID = "currency_premium_bought";

  public const string COMMON_INGAME_CURRENCY_ITEM_ID = "currency_common";
  public const string COMMON_BOUGHT_CURRENCY_ITEM_ID = "currency_common_bought";

  public static VirtualCurrencyPack Get(MoneyPack pack) {
    VirtualCurrencyPack result = null;
    vCurrencyPacks.TryGetValue(Tuple.Create(pack.productMarketId, pack.currencyType, pack.currencyAmount), out result);
    return result;
  }

  public static PurchasableVirtualItem findProduct(string productId) {
    PurchasableVirtualItem result;
    vProducts.TryGetValue(productId, out result);
    return result;
  }

  private static PurchaseWithMarket GetPWM(string id) {
    try {
      var pvi = (PurchasableVirtualItem) StoreInfo.GetItemByItemId(id);
      return pvi.PurchaseType as PurchaseWithMarket;
    }
    catch (Exception e) {
      Debug.LogException(e);
    }
    return null;
  }

  public static MarketItem GetMarketByItem(PurchasableVirtualItem item) {
    if (item == null) {
      Debug.LogError("Item == null");
      return null;
    }
    PurchaseWithMarket pwm = GetPWM(item.ID);
    if (pwm == null) {
      pwm = GetPWM(item.ID + checkSuffix);
    }

    if (pwm == null) {
      return null;
    }

    return pwm.MarketItem;
  }

  public const string PREMIUM_CURRENCY_ITEM_ID_INTERNAL = "currency_premium_unchecked";
  public const string COMMON_CURRENCY_ITEM_ID_INTERNAL = "currency_common_unchecked";

  private static string checkSuffix = "_unchecked";

  private static IStoreAssets storeAssets;

  public static IStoreAssets StoreAssets {
    get { return storeAssets; }
  }

  private static PurchaseCheck checker;

  private static Action<LogGooglePlayPurchaseResponse> processPurchaseGooglePlayRequest;
  private static Action<LogIOSPurchaseResponse> processPurchaseIosRequest;

  private static bool fetched = false;

  public static void OnLoaded() {
    if (!fetched) {
      fetched = true;
    }
  }

  public static float GetPriceByItemFloat(PurchasableVirtualItem expectedItem, out string currency) {
    MarketItem marketItem = GetMarketByItem(expectedItem);
    if (marketItem == null) {
      currency = string.Empty;
      return 0f;
    }
    float priceF = marketItem.MarketPriceMicros / 1000000F;
    currency = marketItem.MarketCurrencyCode;
    return priceF;
  }

  public static string GetPriceByItem(PurchasableVirtualItem item) {
    MarketItem marketItem = GetMarketByItem(item);
    if (marketItem == null) {
      return null;
    }
    string price = marketItem.MarketPriceAndCurrency;
    return price;
  }

  private static List<string> productIds = new List<string>();

  public static bool IsInited() {
    return storeAssets != null;
  }

  private void Awake() {
    if (storeAssets == null) {
      DontDestroyOnLoad(gameObject);

      if (checker == null) {
        checker = GetComponent<PurchaseCheck>();
        if (checker == null) {
          checker = gameObject.AddComponent<PurchaseCheck>();
        }
      }

      ServiceAddr = serviceAddr;
      purchaseId2pack.Clear();
      purchaseId2product.Clear();
      vProducts.Clear();
      var cpacks = new VirtualCurrencyPack[moneyPacks.Count];
      string cpurchaseId;
      string cpname;
      for (var i = 0; i < cpacks.Length; i++) {
        cpurchaseId = string.Format("{0}_{1}_{2}", moneyPacks[i].productMarketId, moneyPacks[i].currencyType, moneyPacks[i].currencyAmount);
        cpname = moneyPacks[i].packName;
        purchaseId2pack[cpurchaseId] = moneyPacks[i];
        cpacks[i] = new VirtualCurrencyPack(cpname, moneyPacks[i].description, cpurchaseId, moneyPacks[i].currencyAmount,
            moneyPacks[i].CurrencyIdInternal, new PurchaseWithMarket(moneyPacks[i].productMarketId, moneyPacks[i].defaultPrice));
        productIds.Add(moneyPacks[i].productMarketId);
        vProducts[cpurchaseId] = cpacks[i];
        product_2_uid[cpurchaseId] = moneyPacks[i].uniqItemId;

        vCurrencyPacks[Tuple.Create(moneyPacks[i].productMarketId, moneyPacks[i].currencyType,
            moneyPacks[i].currencyAmount)] = cpacks[i];
      }

      var goods = new List<VirtualGood>();
      foreach (ShopProduct product in products) {
        var purchaseId = product.productMarketId;

        productIds.Add(purchaseId);
        purchaseId2product[purchaseId] = product;

        var vgoodId = purchaseId;
        vgoodId += checkSuffix;

        var unchecked_vgood = new SingleUseVG(product.packName, product.description, vgoodId,
            new PurchaseWithMarket(purchaseId, product.defaultPrice));

        goods.Add(unchecked_vgood);
        vProducts[vgoodId] = unchecked_vgood;

        product_2_uid[vgoodId] = product.uniqItemId;

        var currency_vgood = new SingleUseVG(product.packName, product.description, purchaseId,
            new PurchaseWithVirtualItem(vgoodId, 1));

        goods.Add(currency_vgood);
        vProducts[purchaseId] = currency_vgood;

        if (specialMoneyProducts.Contains(product)) {
          specialMoneyVirtProducts.Add(currency_vgood);
        }
      }

      storeAssets = new StoreAssetsImpl(cpacks, goods.ToArray());

      SoomlaStore.Initialize(storeAssets, Settings.DeviceId);
      StoreEvents.OnMarketPurchase += OnMarketPurchase;
      StoreEvents.OnMarketPurchaseCancelled += OnMarketPurchaseCanceled;
      SoomlaStore.OnAndroidPurchaseValidated += OnAndroidPurchaseValidated;
      SoomlaStore.OnItunesPurchaseValidated += OnItunesPurchaseValidated;
    }
  }

  private static void OnAndroidPurchaseValidated(JcPurchaseValidationAndroidRequest request) {
    var uuId = SessionInfo.Instance.GetPlayerId().Uuid;
    var productId = request.productId;
    var token = request.token;

    if (processPurchaseGooglePlayRequest == null) {
      processPurchaseGooglePlayRequest = delegate(LogGooglePlayPurchaseResponse result) {
        if (result == null || result.Result != LogPurchaseResult.SUCCESS) {
          Debug.LogError("Can't send android purchase log to the server");
        }
      };
    }
    CoroutineStarter.StartCoroutine(
        LogStoreRequest.LogGooglePlayPurchaseRequest(uuId, productId, token, processPurchaseGooglePlayRequest));
  }

  private static void OnItunesPurchaseValidated(JcPurchaseValidationItunesRequest request) {
    var uuId = SessionInfo.Instance.GetPlayerId().Uuid;
    var productId = request.productId;
    var receipt = request.receiptData;

    if (processPurchaseIosRequest == null) {
      processPurchaseIosRequest = delegate(LogIOSPurchaseResponse result) {
        if (result == null || result.Result != LogPurchaseResult.SUCCESS) {
          Debug.LogError("Can't send android purchase log to the server");
        }
      };
    }
    CoroutineStarter.StartCoroutine(
        LogStoreRequest.LogIOSPurchaseRequest(uuId, productId, receipt, processPurchaseIosRequest));
  }

  public static void OnBankOpen() {
    if (!iabStarted) {
      iabStarted = true;
      SoomlaStore.StartIabServiceInBg();
    }
  }

  public static void OnBankClose() {
    if (iabStarted) {
      iabStarted = false;
      SoomlaStore.StopIabServiceInBg();
    }
  }

  private void OnDestroy() {
    OnBankClose();
  }

  public delegate void OnPurchaseGood(NetworkModel.VirtualGood vg);

  public enum ErrorReason {
    Canceled,
    VerificationError,
    NetworkError,
    Last
  }

  public delegate void OnPurchaseError(string pductId, ErrorReason reason);

  private static bool iabStarted = false;
  private static Dictionary<string, Tuple<OnPurchaseGood, OnPurchaseError>> actions =
      new Dictionary<string, Tuple<OnPurchaseGood, OnPurchaseError>>();

  public static bool PurchaseVirtualGood(string id, string payload, OnPurchaseGood onPurchase,
      OnPurchaseError onError) {
    PurchasableVirtualItem item;
    if (!vProducts.TryGetValue(id, out item)) {
      Debug.LogError("No such product " + id);
      return false;
    }

    return Purchase(item, payload, onPurchase, onError);
  }

  public static bool Purchase(PurchasableVirtualItem item, string payload, OnPurchaseGood onPurchase,
      OnPurchaseError onError) {
    if (item.PurchaseType is PurchaseWithVirtualItem) {
      var id = item.ID + checkSuffix;
      if (!vProducts.TryGetValue(id, out item)) {
        Debug.LogError("No such uncheked product " + id);
        return false;
      }
    }

    actions[item.ID] = Tuple.Create(onPurchase, onError);
    item.Buy(payload);
    return true;
  }

  public static void ClearListeners() {
    actions.Clear();
  }

  public static void OnMarketPurchase(PurchasableVirtualItem item, string payload, Dictionary<string, string> extra) {
    PurchaseWithMarket marketPayment = item.PurchaseType as PurchaseWithMarket;
    foreach (KeyValuePair<string, string> pair in extra) {
      Debug.LogWarning(string.Format("Extras {0} = {1}", pair.Key, pair.Value));
    }

    string OrderId = string.Empty;
    string store = string.Empty;
    extra.TryGetValue("orderId", out OrderId);
    store = "GooglePlay";

    if (!string.IsNullOrEmpty(OrderId)) {
      string priceCurrency;
      float price = GetPriceByItemFloat(item, out priceCurrency);
      GoogleAnalyticsEvents.LogTransaction(OrderId, store, price, priceCurrency);
      GoogleAnalyticsEvents.LogItem(OrderId, item.ID, item.ID, "money", price, 1, priceCurrency);
    }

    if (marketPayment != null) {
      Debug.Log("AfterPurchaseCheck: OnMarketPurchase");
      checker.AfterPurchaseCheck(item.ID, payload, extra);

#if !IOS
      if (item as VirtualCurrencyPack != null) {
        Settings.Instance.StartCoroutine(ForcedMoneyUpdate());
      }
#endif
    }
  }

  private static void SendError(string id, ErrorReason reason) {
    Tuple<OnPurchaseGood, OnPurchaseError> callbacks;
    if (actions.TryGetValue(id, out callbacks)) {
      if (callbacks._2 != null) {
        callbacks._2(id, reason);
      }
    }
  }

  public static void OnMarketPurchaseCanceled(PurchasableVirtualItem item) {
    if (item != null)
      SendError(item.ID, ErrorReason.Canceled);
    GameEvents.Push(GameEvents.Event.АddMoneyPackFail, "Package", item != null ? item.Name : "unknown", "Reason", "canceled", "Transition", BankScreen.Transition);
    Dictionary<string, string> gsData = new Dictionary<string, string>();
    gsData["Package"] = item != null ? item.Name : "unknown";
    gsData["Reason"] = "canceled";
    gsData["Transition"] = BankScreen.Transition;
    NorviDexGameEvents.LogEventRich(GameEvents.Event.АddMoneyPackFail.ToString(), gsData);
  }

  private static IEnumerator ForcedMoneyUpdate() {
#if UNITY_ANDROID
    Money fund = Settings.Instance.fund;
    int t = 0;
    while (t < MoneyCheckTimes.Length) {
      yield return new WaitForSeconds(MoneyCheckTimes[t]);
      Money uf = Settings.Instance.UpdateAndGetFund();
      if (uf.premium != fund.premium || uf.common != fund.common) {
        yield break;
      }
      t++;
    }
#else
    yield break;
#endif
  }

  static float[] MoneyCheckTimes = new float[] {
    1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 2f, 2f, 2f, 2f, 2f, 5f, 3f, 5f, 5f, 5f, 5f
  };

  private static void SetupPaymentInfo(MoneyPack product) {
    NetworkModel.Profile p = Settings.Instance.profile;
    BasePaymentInfo bpi = p.Analytics.PaymentBase;
    bpi.Pay_date = (long) (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds;
    bpi.Pay_number++;
    bpi.Pay_amount += product != null ? product.defaultPrice : 0;

    if (bpi.First_pay_date == 0) {
      bpi.First_pay_date = bpi.Pay_date;
      bpi.First_pay_session = p.ProgressEvents.Sessions;
      bpi.First_pay_ingametime = (int) p.ProgressEvents.IngameTime;
      bpi.First_pay_screen = BankScreen.Transition == null ? "Unknown" : BankScreen.Transition;
      bpi.First_pay_product = product != null ? product.productMarketId : "Unknown";
    }
    Settings.Instance.SaveProfile();
  }

  public static bool ConsumeInternal(string purchase, string payload, PurchasableVirtualItem product) {
    int uniq_item_id = 0;
    if (!product_2_uid.TryGetValue(product.ID, out uniq_item_id)) {
      Debug.LogError("Unable get uid for product " + product.ID);
    }

    try {
#if !IOS
      AdvertisingInfo.UpdateInfo(uniq_item_id);
#endif
    }
    catch (Exception) {
    }

    try {
      PurchaseWithMarket marketPayment = product.PurchaseType as PurchaseWithMarket;
      if (FacebookManager.instance && marketPayment != null && marketPayment.MarketItem != null) {
        string priceCurrency = string.Empty;
        float price = GetPriceByItemFloat(product, out priceCurrency);
        FacebookManager.instance.NotifyTransaction(marketPayment.MarketItem.ProductId, price, priceCurrency);
      }
    }
    catch (Exception) {
    }

    SingleUseVG singleUseVG = product as SingleUseVG;
    if (singleUseVG != null) {
      return ConsumeInternal(purchase, payload, singleUseVG);
    }
    else {
      return ConsumeInternal(purchase, payload, product as VirtualCurrencyPack);
    }
  }

  private static bool ConsumeInternal(string purchase, string payload, SingleUseVG vgood) {
    var source_id = vgood.ID;
    var id = vgood.ID;
    if (vgood.ID.EndsWith(checkSuffix)) {
      id = vgood.ID.Substring(0, (vgood.ID.Length - checkSuffix.Length));
    }

    PurchasableVirtualItem item = null;
    if (!vProducts.TryGetValue(id, out item)) {
      Debug.LogError("No such virtual product " + id);
      return false;
    }

    vgood = item as SingleUseVG;
    if (vgood == null) {
      Debug.LogError("No such virtual good  " + id);
      return false;
    }

    try {
      vgood.Buy(payload);
    }
    catch (Exception) {
      return false;
    }

    var virtual_goods = Settings.Instance.profile.ProgressEvents.VirtualGoods;
    NetworkModel.VirtualGood result_vg = null;
    if (!virtual_goods.TryGetValue(vgood.ID, out result_vg)) {
      result_vg = new NetworkModel.VirtualGood(vgood.ID, new List<string>());
      virtual_goods[vgood.ID] = result_vg;
    }

    result_vg.Payloads.Add(payload);

    ShopProduct product;
    if (purchaseId2product.TryGetValue(id, out product) && product.packEvent != GameEvents.Event.Last) {
      var purchaseEvents = GetPurchaseEvent();
      GameEvents.Push(product.packEvent, purchaseEvents, false);
      string priceCurrency;
      float price = GetPriceByItemFloat(product.GetItem(), out priceCurrency);
      SaveSpendedMoneyForCurrentLevel(price);

      int amount = (product.common > 0) ? product.common : product.premium;
      var pGs = GetPurchaseEvenGS(amount, price);
      NorviDexGameEvents.LogEventRich(product.packEvent.ToString(), pGs);
    }

    Tuple<OnPurchaseGood, OnPurchaseError> callbacks = null;
    if (actions.TryGetValue(source_id, out callbacks)) {
      if (callbacks._1 != null) {
        callbacks._1(result_vg);
      }
    }

    return true;
  }

  public static void OnFailPurchase(PurchasableVirtualItem product, ErrorReason reason) {
    SingleUseVG singleUseVG = product as SingleUseVG;
    if (singleUseVG != null) {
      SendError(singleUseVG.ID, reason);
    }
  }

  private static bool ConsumeInternal(string purchase, string payload, VirtualCurrencyPack pack) {
    if (pack == null) {
      GameEvents.Push(GameEvents.Event.АddMoneyPackFail, "Package", "unknown", "Reason", "invalid_entry");
      Debug.LogError("Store: Unable consume " + purchase + " purchase, no corresponding currency pack");
      var uGsData = new Dictionary<string, string>();
      uGsData["Package"] = "unknown";
      uGsData["Reason"] = "invalid_entry";
      NorviDexGameEvents.LogEventRich(GameEvents.Event.АddMoneyPackFail.ToString(), uGsData);
      return false;
    }

    try {
      Tuple<OnPurchaseGood, OnPurchaseError> callbacks = null;
      if (actions.TryGetValue(pack.ID, out callbacks)) {
        if (callbacks._1 != null) {
          callbacks._1(null);
        }
      }
    }
    catch (Exception e) {
      Debug.LogException(e);
    }

    MoneyPack mpack = null;

    var p = Settings.Instance.profile;

    if (purchaseId2pack.TryGetValue(pack.ID, out mpack)) {
      if (Settings.Instance.GasOffer) {
        for (int i = 0; i < mpack.offers.Count; i++) {
          switch (mpack.offers[i]) {
            case MoneyPack.Offer.GasRefill:
              InfoCarData.instance.gasData.RefillGas();
              break;
            case MoneyPack.Offer.AdditionalGas:
              p.Inventory.AdditionalGasSlots += 1;
              Settings.Instance.SaveProfile();
              break;
          }
        }
      }

      string priceCurrency;
      float price = GetPriceByItemFloat(mpack.GetItem(), out priceCurrency);
      SaveSpendedMoneyForCurrentLevel(price);

      var purchaseEvents = GetPurchaseEvent();

      var gs = GetPurchaseEvenGS((int)mpack.currencyAmount, price);
      GameEvents.Push(mpack.packEvent, purchaseEvents, false);
      NorviDexGameEvents.LogEventRich(mpack.packEvent.ToString(), gs);

      var uniq_event = GameEvents.CanPushUniq(GameEvents.Event.AddMoneyPack_1T, GameEvents.Event.AddMoneyPack_2T);
      if (uniq_event != GameEvents.Event.Last) {
        var packageId = purchaseEvents[0];
        purchaseEvents[0] = Tuple.Create("Package", mpack.packName);
        GameEvents.Push(uniq_event, purchaseEvents, false);
        purchaseEvents[0] = packageId;
      }

      purchaseEvents.Insert(0, Tuple.Create("Pack", mpack.packName));
      GameEvents.Push(mpack.packGroupEvent, purchaseEvents, false);
    }
    else {
      Debug.Log("Unbale to find pack description, packId " + pack.ID);
    }

    SetupPaymentInfo(mpack);

    VirtualCurrency checkCurrency = (VirtualCurrency) StoreInfo.GetItemByItemId(pack.CurrencyItemId);
    if (checkCurrency.GetBalance() < pack.CurrencyAmount || pack.CurrencyAmount < 0) {
      Debug.LogError("Store: Unable consume " + purchase + " purchase, invalid pack amount.");
      return false;
    }

    string uCurrencyItemId = null;
    if (pack.CurrencyItemId == COMMON_CURRENCY_ITEM_ID_INTERNAL) {
      uCurrencyItemId = COMMON_BOUGHT_CURRENCY_ITEM_ID;
      Money.OnCommonPurchase((int) pack.CurrencyAmount);
    }
    else if (pack.CurrencyItemId == PREMIUM_CURRENCY_ITEM_ID_INTERNAL) {
      uCurrencyItemId = PREMIUM_BOUGHT_CURRENCY_ITEM_ID;
      Money.OnPremiumPurchase((int) pack.CurrencyAmount);
    }

    if (uCurrencyItemId == null) {
      Debug.LogError("Store: Unable consume " + purchase + " purchase, invalid currency.");
      return false;
    }

    var vcAccepted = (VirtualCurrency) StoreInfo.GetItemByItemId(uCurrencyItemId);
    checkCurrency.Take(pack.CurrencyAmount);
    vcAccepted.Give(pack.CurrencyAmount, true);

    return true;
  }

  private static void SaveSpendedMoneyForCurrentLevel(float price) {
    var mapScreen = ScreenController.instance.GetScreen<MapScreen>(true);
    var map = mapScreen.mapSelector.maps[mapScreen.mapSelector.maxAvailableMap];
    var mapPin = map.GetPinByMode(MapPin.GameMode.Story);
    LevelsSequence sequence = mapPin.levels;

    var levelName = sequence.LastAvailableLevel(LevelData.Difficulty.Nothing).name;
    var profileStats = Settings.Instance.profile.Stats;
    NetworkModel.LevelStats stat;
    if (profileStats.ContainsKey(levelName)) {
      stat = profileStats[levelName];
    }
    else {
      stat = new NetworkModel.LevelStats();
      stat.LevelName = levelName;
      profileStats.Add(levelName, stat);
    }

    stat.MoneySpended += price;
    Settings.Instance.SaveProfile();
  }

  // info for log stat
  private static List<Tuple<string, string>> GetPurchaseEvent() {
    var purchaseNumber = Settings.Instance.profile.ProgressEvents.PurchaseNumber + 1;
    var p = Settings.Instance.profile;
    p.ProgressEvents.PurchaseNumber = purchaseNumber;

    var storyProgress = Career.CurrentProgressI(LevelsSequence.RaceEventMode.Story);
    var divisionProgress = Career.CurrentProgressI(LevelsSequence.RaceEventMode.Division);
    var l = new List<Tuple<string, string>>();
    l.Add(Tuple.Create("PurchaseNumber", purchaseNumber.ToString()));
    l.Add(Tuple.Create("Lvl", Fame.instance.level.ToString()));
    l.Add(Tuple.Create("StoryRace", string.Format("{0}_{1}", Career.currentChapter, storyProgress + 1)));
    l.Add(Tuple.Create("DivisionRace", string.Format("{0}_{1}", Career.currentChapter, divisionProgress + 1)));
    l.Add(Tuple.Create("Transition", BankScreen.Transition));

    return l;
  }

  private static Dictionary<string, string> GetPurchaseEvenGS(int amount, float price) {
    Dictionary<string, string> evenGs = new Dictionary<string, string>();
    evenGs["type"] = "rub";
    evenGs["amount"] = amount.ToString();
    evenGs["priceRub"] = price.ToString();
    return evenGs;
  }

  public static void ConsumeOne(PurchasableVirtualItem item) {
    ShopProduct product;
    if (purchaseId2product.TryGetValue(item.ID, out product)) {
      var balance = item.GetBalance();
      if (balance > 0) {
        item.Take(1);
        OnPurchase(product.common, product.premium);
      }
    }
  }

  private static void OnPurchase(int common, int premium) {
    if (premium > 0) {
      Money.OnPremiumPurchase(premium);

      string currencyItemId = PREMIUM_BOUGHT_CURRENCY_ITEM_ID;
      VirtualCurrency checkCurrency = (VirtualCurrency) StoreInfo.GetItemByItemId(currencyItemId);
      checkCurrency.Give(premium, true);
    }

    if (common > 0) {
      Money.OnCommonPurchase(common);

      string currencyItemId = COMMON_BOUGHT_CURRENCY_ITEM_ID;
      VirtualCurrency checkCurrency = (VirtualCurrency) StoreInfo.GetItemByItemId(currencyItemId);
      checkCurrency.Give(common, true);
    }
  }

  public static void ConvertObsoleteCurrencies(string currency, string obsolete_currency) {
    VirtualCurrency to = (VirtualCurrency) StoreInfo.GetItemByItemId(currency);
    VirtualCurrency from = (VirtualCurrency) StoreInfo.GetItemByItemId(obsolete_currency);
    Debug.Log(string.Format("convertig currencies {0} to {1}, balance {2}", obsolete_currency, currency,
        from.GetBalance()));
    to.Give(from.GetBalance() * 10, false);
    from.ResetBalance(0, false);
  }

  public static void ClearCurrency(string obsolete_currency) {
    VirtualCurrency from = (VirtualCurrency) StoreInfo.GetItemByItemId(obsolete_currency);
    from.ResetBalance(0, false);
  }

  public static void ConvertObsoleteCurrencies() {
    ConvertObsoleteCurrencies(PREMIUM_INGAME_CURRENCY_ITEM_ID, PREMIUM_OLD_INGAME_CURRENCY_ITEM_ID);
    ConvertObsoleteCurrencies(PREMIUM_BOUGHT_CURRENCY_ITEM_ID, PREMIUM_OLD_BOUGHT_CURRENCY_ITEM_ID);
  }

  public static void ClearObsoleteCurrencies() {
    ClearCurrency(PREMIUM_OLD_INGAME_CURRENCY_ITEM_ID);
    ClearCurrency(PREMIUM_OLD_BOUGHT_CURRENCY_ITEM_ID);
  }

  private static List<PurchasableVirtualItem> specialMoneyVirtProducts = new List<PurchasableVirtualItem>();

  public static void StartDelayedCheck() {
    Settings.Instance.StartCoroutine(PurchaseCheck.DelayedCheck(specialMoneyVirtProducts));
  }
}
