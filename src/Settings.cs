using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using NetworkModel;
using Thrift.Transport;
using UnityEngine;

/// <summary>
/// The player's profile and options. The profile is kept as Thrift binary in a file under the data
/// folder and restored at start; it lives across scenes.
/// </summary>
public class Settings : MonoBehaviour
{
    /// <summary>
    /// Format version written into each save; a save from a newer version is not applied.
    /// </summary>
    public const int saverVersion = 1;
    public const string saveName = "profile";
    /// <summary>
    /// Paint preset id of a car's custom design.
    /// </summary>
    public const int customPresetId = 100;

    /// <summary>
    /// The TV build (remote, on-screen keyboard); a host that runs the TV build turns it on.
    /// </summary>
#if UNITY_TVOS
    public static bool TvVersion = true;
#else
    public static bool TvVersion = false;
#endif

    public static bool SplitScreen;
    public static bool Exiting { get; private set; }
    public static bool UnsupportedSave { get; private set; }
    static bool savingDisabled;

    /// <summary>
    /// Model of the car a new profile starts with (set on the Settings prefab).
    /// </summary>
    public string startCar;
    /// <summary>
    /// Whether money packs also give their gas offers.
    /// </summary>
    public bool GasOffer = true;

    [NonSerialized]
    public Profile profile;
    [NonSerialized]
    public LevelData levelData;

    public event Action OnSave;
    /// <summary>
    /// A car came into the profile, or an owned one became its race version; they get its model.
    /// </summary>
    public event Action<string> OnAddCar;
    public event Action<string> OnUpgradeCarToRace;

    /// <summary>
    /// Kinds of a car's drag times, as DragTime.TypeTime lists them.
    /// </summary>
    public enum TimeType
    {
        Basic
    }

    public bool IsRatingUpdating { get; private set; }

    static Settings _instance;

    public static Settings Instance
    {
        get
        {
            if (_instance == null && !Exiting)
            {
                Instantiate(Resources.Load<Settings>("Settings"));
            }
            return _instance;
        }
    }

    public static string DeviceId
    {
        get { return SystemInfo.deviceUniqueIdentifier; }
    }

    static string SavePath
    {
        get { return Path.Combine(Application.persistentDataPath, saveName); }
    }

    void Awake()
    {
        if (_instance != null && _instance != this)
        {
            Destroy(gameObject);
            return;
        }
        _instance = this;
        DontDestroyOnLoad(gameObject);

        Profile loaded = null;
        if (File.Exists(SavePath))
        {
            try
            {
                loaded = TMemoryBuffer.DeSerialize<Profile>(File.ReadAllBytes(SavePath));
            }
            catch (Exception e)
            {
                Debug.LogError("Can't read the saved profile " + e);
            }
        }
        profile = loaded != null ? ConvertProfile(loaded) : NewProfile();
        profile.ProgressEvents.Sessions++;
        SaveProfile();
    }

    void Update()
    {
        profile.ProgressEvents.IngameTime += Time.unscaledDeltaTime;
    }

    void OnApplicationQuit()
    {
        SaveProfile();
        Exiting = true;
    }

    void OnDestroy()
    {
        if (_instance == this)
            _instance = null;
    }

    Profile NewProfile()
    {
        Profile p = ConvertProfile(new Profile());
        p.Version.UniqSaveId = Guid.NewGuid().ToString();
        p.Version.OnlineUid = Guid.NewGuid().ToString();
        p.Version.SaverVersion = saverVersion;
        p.Account.CurrencyConversion = 1; // a new profile counts its premium in today's currency
        p.Options.SoundEnabled = true;
        p.Options.MusicEnabled = true;
        if (!string.IsNullOrEmpty(startCar))
        {
            p.Cars.Add(NewCar(startCar, 0, UpgradeData2.UpgradeGrade.Nothing, false));
            p.CurrentCar = startCar;
        }
        return p;
    }

    /// <summary>
    /// A car with every part of the given grade, rated by them.
    /// </summary>
    static Car NewCar(string model, int presetId, UpgradeData2.UpgradeGrade installUpgrades, bool raceMod)
    {
        Car car = new Car();
        car.Model = model;
        car.PaintId = presetId;
        UpgradeData2.UpgradeList upgrades = new UpgradeData2.UpgradeList();
        upgrades.raceMod = raceMod;
        foreach (UpgradeData2.UpgradeCategory category in Enum.GetValues(typeof(UpgradeData2.UpgradeCategory)))
            upgrades[category] = installUpgrades;
        car.Upgrades = upgrades.ToNetworkModel();
        SetRating(car, CarRating.GetRating(model, upgrades));
        return car;
    }

    /// <summary>
    /// Brings a profile of an older format up to this one: every part a caller reads is created
    /// when missing, and the event counters cover every event.
    /// </summary>
    public static Profile ConvertProfile(Profile p)
    {
        if (p.Cars == null) p.Cars = new List<Car>();
        foreach (Car car in p.Cars)
            if (car.DragTimes == null || car.DragTimes.Count == 0) SetRating(car, (float)car.Rating);
        if (p.ProgressEvents == null) p.ProgressEvents = new ProgressEvents();
        ProgressEvents pe = p.ProgressEvents;
        if (pe.Tutorial == null) pe.Tutorial = new List<int>();
        while (pe.Tutorial.Count <= (int)GameEvents.Event.Last) pe.Tutorial.Add(0);
        if (pe.ChampResult == null) pe.ChampResult = new ChampionshipResultInfo { CurrentAnnounceDay = -1 }; // no day announced yet
        if (pe.ChampResult.ChampID == null) pe.ChampResult.ChampID = new byte[0];
        if (pe.VirtualGoods == null) pe.VirtualGoods = new Dictionary<string, VirtualGood>();
        if (pe.CareerProCollectedRewards == null) pe.CareerProCollectedRewards = new Dictionary<string, bool>();
        if (pe.DailyRace == null) pe.DailyRace = new DailyRaceInfo();
        if (pe.OnlineLadder == null) pe.OnlineLadder = new OnlineLadderInfo();
        if (p.CareerData == null) p.CareerData = new CareerData();
        if (p.CareerData.TipsShowed == null) p.CareerData.TipsShowed = new List<string>();
        if (p.CareerData.StreetRaceStages == null) p.CareerData.StreetRaceStages = new Dictionary<string, int>();
        if (p.CareerData.DailyQuest == null) p.CareerData.DailyQuest = new DailyQuest();
        if (p.Stats == null) p.Stats = new Dictionary<string, LevelStats>();
        if (p.Tournaments == null) p.Tournaments = new Dictionary<string, TournamentStats>();
        if (p.Account == null) p.Account = new AccountInfo();
        if (p.Version == null) p.Version = new VersionInfo();
        if (p.ServiceData == null) p.ServiceData = new ServiceData();
        if (p.Options == null) p.Options = new Options();
        if (p.Inventory == null) p.Inventory = new Inventory();
        if (p.Analytics == null) p.Analytics = new com.selsario.analytics.ProfileAnalytics();
        if (p.Analytics.ExtProfile == null) p.Analytics.ExtProfile = new com.selsario.analytics.ExtProfile();
        com.selsario.analytics.ExtProfile ext = p.Analytics.ExtProfile;
        if (ext.Spend_premium == null) ext.Spend_premium = new List<com.selsario.analytics.SpendInfo>();
        if (ext.Spend_common == null) ext.Spend_common = new List<com.selsario.analytics.SpendInfo>();
        if (ext.Total_premium == null) ext.Total_premium = new com.selsario.analytics.CurrencyTotal();
        if (ext.Total_common == null) ext.Total_common = new com.selsario.analytics.CurrencyTotal();
        if (p.Analytics.PaymentBase == null) p.Analytics.PaymentBase = new com.selsario.analytics.BasePaymentInfo();
        if (p.TimeStamp == null) p.TimeStamp = DateTime.UtcNow.ToString("o");
        return p;
    }

    /// <summary>
    /// Replaces the profile, e.g. by one restored from a cloud save; a converted one is stamped with
    /// this format version.
    /// </summary>
    public void SetProfile(Profile newProfile, bool wasConverted)
    {
        profile = ConvertProfile(newProfile);
        if (wasConverted)
            profile.Version.SaverVersion = saverVersion;
        SaveProfile();
    }

    public void ClearProfile()
    {
        profile = NewProfile();
        SaveProfile();
    }

    /// <summary>
    /// A story boss was beaten: the career may go on to the next chapter.
    /// </summary>
    public void OnBossWin()
    {
        if (Career.instance)
            Career.instance.Restart();
    }

    public void SaveProfile()
    {
        if (savingDisabled || profile == null)
            return;
        profile.TimeStamp = DateTime.UtcNow.ToString("o");
        File.WriteAllBytes(SavePath, TMemoryBuffer.Serialize(profile));
        if (OnSave != null)
            OnSave();
    }

    public void DisableSaving()
    {
        savingDisabled = true;
    }

    public static void EnableSaving()
    {
        savingDisabled = false;
    }

    public static void SetUnsupportedSave()
    {
        UnsupportedSave = true;
    }

    /// <summary>
    /// A profile written by an older version goes to the cloud stamped with this format version.
    /// </summary>
    public void CheckOldVersionBeforeCloudSave()
    {
        if (profile.Version.SaverVersion < saverVersion)
            profile.Version.SaverVersion = saverVersion;
    }

    public DateTime GetTimeStamp()
    {
        return DateTime.Parse(profile.TimeStamp, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
    }

    public GoogleSave CreateNetworkSave()
    {
        Money f = UpdateAndGetFund();
        GoogleSave save = new GoogleSave(DeviceId, f.common_ingame_part, f.premium_ingame_part, profile);
        save.CommonMoney_bought = f.common - f.common_ingame_part;
        save.PremiumMoney_bought = f.premium - f.premium_ingame_part;
        return save;
    }

    public static byte[] CreateNetworkId()
    {
        return Guid.NewGuid().ToByteArray();
    }

    // Money

    Money _fund;

    /// <summary>
    /// The balance as last read from the store; UpdateAndGetFund reads it again.
    /// </summary>
    public Money fund
    {
        get { return _fund ?? UpdateAndGetFund(); }
    }

    /// <summary>
    /// Bought and in-game balances of each currency, summed into one Money.
    /// </summary>
    public Money UpdateAndGetFund()
    {
        _fund = new Money(Balance("currency_common_bought"), Balance("currency_premium10_bought"),
            Balance("currency_common"), Balance("currency_premium10"));
        return _fund;
    }

    static int Balance(string itemId)
    {
        return Soomla.Store.StoreInfo.GetItemByItemId(itemId).GetBalance();
    }

    // Cars

    public Car currentCar
    {
        get { return GetMyCar(profile.CurrentCar); }
    }

    public Car GetMyCar(string model)
    {
        return profile.Cars.Find(c => c.Model == model);
    }

    public bool HasCar(string model)
    {
        return GetMyCar(model) != null;
    }

    /// <summary>
    /// Adds an owned car unless it is owned already; the first car also becomes the current one.
    /// </summary>
    public void AddCar(string model, int presetId, UpgradeData2.UpgradeGrade installUpgrades = UpgradeData2.UpgradeGrade.Nothing, bool raceMod = false)
    {
        if (HasCar(model))
            return;
        profile.Cars.Add(NewCar(model, presetId, installUpgrades, raceMod));
        if (string.IsNullOrEmpty(profile.CurrentCar))
            profile.CurrentCar = model;
        if (OnAddCar != null)
            OnAddCar(model);
    }

    public void UpgradeCarToRace(string model, int presetId)
    {
        Car car = GetMyCar(model);
        car.Upgrades.RaceMod = true;
        car.PaintId = presetId;
        SetRating(car, CarRating.GetRating(model, new UpgradeData2.UpgradeList(car.Upgrades)));
        if (OnUpgradeCarToRace != null)
            OnUpgradeCarToRace(model);
    }

    /// <summary>
    /// The car takes the rating after delay seconds, IsRatingUpdating meanwhile; the profile is saved
    /// then when save is set.
    /// </summary>
    public void UpdateRating(Car car, TimeType timeType, float rating, bool save, float delay)
    {
        StartCoroutine(UpdatingRating(car, rating, save, delay));
    }

    IEnumerator UpdatingRating(Car car, float rating, bool save, float delay)
    {
        IsRatingUpdating = true;
        yield return new WaitForSeconds(delay);
        SetRating(car, rating);
        IsRatingUpdating = false;
        if (save)
            SaveProfile();
    }

    /// <summary>
    /// A car's rating, and its drag times over each distance: those a car of that rating runs.
    /// </summary>
    public static void SetRating(Car car, float rating)
    {
        car.Rating = rating;
        car.DragTimes = new List<DragTime>();
        for (int distance = 0; distance < Opponents.Instance.distances.Count; distance++)
            car.DragTimes.Add(new DragTime { TypeTime = new List<double> { Opponents.Instance.GetTime(distance, rating) } });
    }

    public void AddUpgradeCard(InfoCarData.CarClass carClass, UpgradeData2.UpgradeCategory category, UpgradeData2.UpgradeGrade grade)
    {
        UpgradeCard card = new UpgradeCard();
        card.CarClass = (int)carClass;
        card.Category = (int)category;
        card.Grade = (int)grade;
        if (profile.Inventory.UpgradeCards == null)
            profile.Inventory.UpgradeCards = new List<UpgradeCard>();
        profile.Inventory.UpgradeCards.Add(card);
    }

    /// <summary>
    /// Clears what a scene left behind once the next one has loaded.
    /// </summary>
    public void ClearStuff()
    {
        GC.Collect();
    }

    /// <summary>
    /// The daily race opens once it has been activated on the map.
    /// </summary>
    public bool IsDailyRaceActive()
    {
        return profile.ProgressEvents.DailyRace.Activated;
    }

    // Options

    public bool soundEnabled
    {
        get { return profile.Options.SoundEnabled; }
        set { profile.Options.SoundEnabled = value; }
    }

    public bool musicEnabled
    {
        get { return profile.Options.MusicEnabled; }
        set { profile.Options.MusicEnabled = value; }
    }

    /// <summary>
    /// Our music is off while another player's music plays.
    /// </summary>
    public bool MusicEnabled
    {
        get { return musicEnabled && !ExternalMusicPlayer.isPlaying; }
    }

    public bool vibraEnabled
    {
        get { return PlayerPrefs.GetInt("vibraEnabled", 1) == 1; }
        set { PlayerPrefs.SetInt("vibraEnabled", value ? 1 : 0); }
    }

    public bool metric
    {
        get { return PlayerPrefs.GetInt("metric", 1) == 1; }
        set { PlayerPrefs.SetInt("metric", value ? 1 : 0); }
    }

    public void Apply()
    {
        AudioListener.volume = soundEnabled ? 1f : 0f;
    }
}
