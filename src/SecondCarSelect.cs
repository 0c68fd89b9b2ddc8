/*
 * Sets up a two-driver race for the static currentLevel: car1 is the player's current car and car2
 * is picked from a list that BuildCarList fills with the player's own Chapter1/Chapter2 cars
 * first, then one fixed rental car, then unowned shop cars. OnEnable picks the starting pair and
 * opponents, list selection and the buy and rent buttons change car2, and Repaint refreshes icons,
 * buttons and a difficulty estimate from combined race times. OnRace copies the level, writes both
 * cars into its playerData and loads the race scene. List indices below ownCarsNum are owned cars
 * and index ownCarsNum is the rental car.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class SecondCarSelect : IScreen
{
    public static LevelData currentLevel;
    public UndergroundOpponentList.OpponentIcon playerCar1Icon;
    public UndergroundOpponentList.OpponentIcon playerCar2Icon;
    public UILabel playerCars;

    public UndergroundOpponentList.OpponentIcon opponentCar1Icon;
    public UndergroundOpponentList.OpponentIcon opponentCar2Icon;
    public UILabel opponentCars;

    public UIButton switchCars;

    public CarList availableCars;
    public UILabel price;
    public UILabel kristiPriceLabel;
    public UILabel saveOnUpgradesLabed;
    public GameObject buyCarGroup;
    public GameObject buyRaceGroup;
    public GameObject raceGroup;
    public UIButton buyButton;
    public UIButton raceButton;
    public UIButton oneRaceButton;

    private string playerName1;
    private string playerName2;

    public CarInfoPrecache precache;
    public CarInfoPrecache kristiPrecache;
    public string kristiCar = "mini_jcv";
    public int kristiPaint = 6;
    public ObscuredInt kristiCarPrice = 20;
    /// <summary>
    /// Precached shop entries keyed by car id, filled once in Awake and used for the ratings of
    /// unowned cars.
    /// </summary>
    Dictionary<string, CarInfoPrecache.Item> shopCarRatings = new Dictionary<string, CarInfoPrecache.Item>();
    /// <summary>
    /// Per unowned car id, the formatted install price of the reference upgrades, shown in the
    /// savings label when that car is picked.
    /// </summary>
    Dictionary<string, string> saveOnUpgrades = new Dictionary<string, string>();
    UpgradeData2.UpgradeGrade installUpgrades;

    public List<UIWidget> diffiIcons;

    /// <summary>
    /// One of the player's two race cars. playerCar is set only for a car taken from the profile;
    /// other cars are built from model, paint and rating. convertedInfo is the opponent-style
    /// record the icons and list selection compare against.
    /// </summary>
    struct SelectedCar
    {
        public NetworkModel.Car playerCar;
        public bool isKristi;
        public InfoCarData.CarClass cls;
        public NetworkModel.TournamentOpponent convertedInfo;

        public SelectedCar(NetworkModel.Car r)
        {
            playerCar = r;
            cls = InfoCarData.instance.CarInfoByName(r.Model).carClass;
            convertedInfo = Create(r, "player", cls);
            isKristi = false;
        }
        public SelectedCar(string model, int paintId, float rating, bool isCristi)
        {
            playerCar = null;
            isKristi = isCristi;
            cls = InfoCarData.instance.CarInfoByName(model).carClass;
            convertedInfo = SecondCarSelect.Create(model, paintId, rating, "player", cls);
        }
    }

    SelectedCar car1;
    SelectedCar car2;

    NetworkModel.TournamentOpponent oppCar1;
    NetworkModel.TournamentOpponent oppCar2;
    int ownCarsNum;

    bool selectedKristi;
    bool selectedOwn;

    /// <summary>
    /// Kept in profile progress events, so a paid rental survives restarts until OnRace clears it.
    /// </summary>
    bool kristiCarOwned { get { return Settings.Instance.profile.ProgressEvents.KristiCarOwned; } set { Settings.Instance.profile.ProgressEvents.KristiCarOwned = value; } }

    /// <summary>
    /// Fixed index into the per-distance time tables used by Time and by opponent ratings.
    /// </summary>
    private static int CurrentDistance
    {
        get { return 1; }
    }
    /// <summary>
    /// The three Create overloads build the same TournamentOpponent shape and differ only in where
    /// model, rating, paint and class come from.
    /// </summary>
    private static NetworkModel.TournamentOpponent Create(NetworkModel.Car car, string name, InfoCarData.CarClass cls)
    {
        return new NetworkModel.TournamentOpponent(
            car.Model,
            name,
            false,
            false,
            0,
            car.Rating,
            null,
            car.PaintId,
            0,
            0,
            (int)cls);
    }

    private static NetworkModel.TournamentOpponent Create(string model, int paintId, float rating, string name, InfoCarData.CarClass cls)
    {
        return new NetworkModel.TournamentOpponent(
            model,
            name,
            false,
            false,
            0,
            rating,
            null,
            paintId,
            0,
            0,
            (int)cls);
    }
    /// <summary>
    /// The rating comes from Opponents for the level's recorded time at CurrentDistance, and the
    /// class is the current car class rather than the opponent model's own.
    /// </summary>
    private static NetworkModel.TournamentOpponent Create(LevelData.OpponentCar car, string name)
    {
        return new NetworkModel.TournamentOpponent(
            car.car,
            name,
            false,
            false,
            0,
            Opponents.Instance.GetRating(car.car, CurrentDistance, car.Time),
            null,
            car.PresetId,
            0,
            0,
            (int)InfoCarData.CurrentCarClass());
    }

    /// <summary>
    /// Wires buttons and list callbacks once, then switches the object off; per-showing setup
    /// happens in OnEnable.
    /// </summary>
    private void Awake()
    {
        playerName1 = InfoCarData.instance.driverNames.playerName;
        playerName2 = InfoCarData.instance.driverNames.fixedNames[0];
        switchCars.AddOnClick(new EventDelegate(SwitchCars));
        availableCars.selectedCarDelegates.Add(new EventDelegate(OnSelectCar));
        gameObject.SetActive(false);

        foreach (var item in precache.cache)
            shopCarRatings[item.carId] = item;

        installUpgrades = precache.installUpgrades;
        kristiPriceLabel.text = kristiCarPrice.ToString();
        buyButton.onClick.Add(new EventDelegate(BuyCar));
        oneRaceButton.onClick.Add(new EventDelegate(GetKristi));


        raceButton.onClick.Add(new EventDelegate(OnRace));
    }

    /// <summary>
    /// Builds three blocks: owned chapter cars with their own ratings, the rental car, then
    /// unlocked chapter cars not owned, in paint 1 with precached ratings. Owned models are removed
    /// from the shop block, so each appears once. E.g. 3 owned cars put the rental car at index 3
    /// and shop cars from index 4.
    /// </summary>
    IEnumerator BuildCarList()
    {
        List<InfoCarData.CarInfo> chapterCars = InfoCarData.instance.carInfo.FindAll(c => !InfoCarData.IsLocked(c.id) && (c.carClass == InfoCarData.CarClass.Chapter1 || c.carClass == InfoCarData.CarClass.Chapter2));
        List<NetworkModel.Car> playerCars = Settings.Instance.profile.Cars.FindAll(c =>
        {
            var cls = InfoCarData.instance.CarInfoByName(c.Model).carClass;
            return cls == InfoCarData.CarClass.Chapter1 || cls == InfoCarData.CarClass.Chapter2;
        });
        
        List<CarList.CarData> availableCars = new List<CarList.CarData>(chapterCars.Count + playerCars.Count + 1);

        foreach (var c in playerCars)
        {
            var data = new CarList.CarData(c.Model, c.PaintId);
            data.forcedRating = (float)c.Rating;
            availableCars.Add(data);
            chapterCars.RemoveAll(cc => cc.id == c.Model);
        }

        {
            var data = new CarList.CarData(kristiCar, kristiPaint);
            data.forcedRating = kristiPrecache.cache.Find(c => c.carId == kristiCar).rating;
            availableCars.Add(data);
        }
        // The savings figure is priced against the race-mod flag of the player's current car.
        bool playerCarIsRace = Settings.Instance.currentCar.Upgrades.RaceMod;
        NetworkModel.Upgrades refUpgrades = UpgradeData2.UpgradeList.CreateUpgrades(precache.installUpgrades);

        for (int i = 0; i < chapterCars.Count; ++i)
        {
            var data = new CarList.CarData(chapterCars[i].id, 1);
            CarInfoPrecache.Item pre;
            if (shopCarRatings.TryGetValue(chapterCars[i].id, out pre))
                data.forcedRating = pre.rating;
            availableCars.Add(data);
            saveOnUpgrades[chapterCars[i].id] = string.Format("{0}$", (int)UpgradeData2.GetPartsInstallPrice(refUpgrades, chapterCars[i].id, playerCarIsRace).common);
        }
        ownCarsNum = playerCars.Count;
        // Sorting is turned off because positions encode ownership.
        this.availableCars.doNotSort = true;
        this.availableCars.cars = availableCars;

        yield return null;
        yield return null;
        Repaint(true);
    }

    /// <summary>
    /// If the pick is already car1 or car2 only the buttons update, and a pick equal to car1 hides
    /// both buy groups. Otherwise the pick becomes car2: a profile car below ownCarsNum, otherwise
    /// a car built from list data, flagged as rental at index ownCarsNum.
    /// </summary>
    void OnSelectCar()
    {
        bool isSameAsFirst = availableCars.currentCar.SameCar(car1.convertedInfo.Car, car1.convertedInfo.PaintId);
        bool isSameAsSecond = availableCars.currentCar.SameCar(car2.convertedInfo.Car, car2.convertedInfo.PaintId);

        if (isSameAsFirst || isSameAsSecond)
        {
            UpdateButtons(false, isSameAsFirst);
            return;
        }


        bool isKristiCar = availableCars.currentIdx == ownCarsNum;
        // A paid rental counts as owned, yet it has no profile entry and is still built from list
        // data.
        bool isPlayerOwnCar = availableCars.currentIdx < ownCarsNum || (isKristiCar && kristiCarOwned);

        if (isPlayerOwnCar && !isKristiCar)
            car2 = new SelectedCar(Settings.Instance.GetMyCar(availableCars.currentCar.name));
        else
            car2 = new SelectedCar(availableCars.currentCar.name, availableCars.currentCar.presetId, availableCars.currentCar.forcedRating, isKristiCar);

        // Price and savings are filled only for shop cars; BuildCarList added a saveOnUpgrades
        // entry for every one of them.
        if (!isPlayerOwnCar && !car2.isKristi)
        {
            price.text = ((int)InfoCarData.instance.CarInfoByName(availableCars.currentCar.name).pricePremium).ToString();
            saveOnUpgradesLabed.text = saveOnUpgrades[car2.convertedInfo.Car];
        }


        // Passing false hides the swap button while car2 isn't usable yet.
        Repaint(isPlayerOwnCar);
    }

    /// <summary>
    /// Charges premium currency only when the rental isn't held and is the selected entry; a failed
    /// payment opens the bank with this price.
    /// </summary>
    void GetKristi()
    {
        if (kristiCarOwned)
            return;

        if (availableCars.currentIdx != ownCarsNum)
            return;

        Money price = new Money(0, kristiCarPrice);

        if (price.SpendIt(Money.SpendType.Car))
        {
            kristiCarOwned = true;
            Repaint(true);
        }
        else
            ScreenController.instance.ShowBank(ScreenController.Transition2Bank.GetKristi, price);
    }

    /// <summary>
    /// Ignores owned entries and cars without a premium price. After purchase the car is added with
    /// the reference upgrades and moved to position ownCarsNum, right after the owned block, and
    /// the count is raised to include it.
    /// </summary>
    void BuyCar()
    {
        int carPrice = (int)InfoCarData.instance.CarInfoByName(availableCars.currentCar.name).pricePremium;
        if (availableCars.currentIdx < ownCarsNum || carPrice <= 0)
            return;

        Money price = new Money(0, carPrice);

        if (price.SpendIt(Money.SpendType.Car))
        {
            string newModel = availableCars.currentCar.name;
            int newPresetId = availableCars.currentCar.presetId;
            Settings.Instance.AddCar(newModel, availableCars.currentCar.presetId, installUpgrades, false);
            Settings.Instance.SaveProfile();

            availableCars.MoveCar(availableCars.currentIdx, ownCarsNum);
            ownCarsNum++;

            // Reselects by model and paint because the car's index has changed.
            availableCars.SelectCar(newModel, newPresetId);

            car2 = new SelectedCar(Settings.Instance.GetMyCar(availableCars.currentCar.name));


            Repaint(true);
        }
        else
            ScreenController.instance.ShowBank(ScreenController.Transition2Bank.EstafetaBuyCar, price);
    }

    /// <summary>
    /// Adds one player entry to currentLevel; the rental car has no profile upgrades, so it gets
    /// the rental precache's install upgrades.
    /// </summary>
    private void AddCar(SelectedCar car, string driverName)
    {
        LevelData.OpponentCar c = new LevelData.OpponentCar("player", car.convertedInfo.Car, driverName);
        c.DefinePaint = true;
        c.PresetId = car.convertedInfo.PaintId;
        c.upgrades = new UpgradeData2.UpgradeList(!car.isKristi ? car.playerCar.Upgrades : UpgradeData2.UpgradeList.CreateUpgrades(kristiPrecache.installUpgrades));
        c.RuntimeRating = (float)car.convertedInfo.FakeRating;
        currentLevel.playerData.Add(c);
    }

    /// <summary>
    /// Without gas it shows the gas popup, which retries OnRace. Otherwise it races on an
    /// instantiated copy of currentLevel, so clearing and refilling playerData leaves the original
    /// level object untouched; the copy survives the scene load and is listed in
    /// GarageInitializer.destroyOnLoad.
    /// </summary>
    void OnRace()
    {
        if (!GasData.SpendGasForRace())
        {
            GasPopup.Show(() => OnRace());
            return;
        }

        LevelData level = Instantiate<LevelData>(currentLevel);
        GarageInitializer.destroyOnLoad.Add(level.gameObject);
        level.name = currentLevel.name;
        currentLevel = level;
        DontDestroyOnLoad(currentLevel.gameObject);
        currentLevel.levelsSequence = Settings.Instance.levelData.levelsSequence;
        Settings.Instance.levelData = currentLevel;
        PlaySoundCarStarter.Play("");
        currentLevel.playerData.Clear();

        // car1 gets playerName1 and car2 playerName2, swapped when car1 is the rental, so the
        // rental car gets playerName2 in either slot.
        AddCar(car1, !car1.isKristi ? playerName1 : playerName2);
        AddCar(car2, !car1.isKristi ? playerName2 : playerName1);

        // A rental covers one race: entering it clears the owned flag.
        if (car1.isKristi || car2.isKristi)
            Settings.Instance.profile.ProgressEvents.KristiCarOwned = false;

        Settings.Instance.SaveProfile();

        ActionButton.LoadScene(currentLevel.sceneName, currentLevel);
    }

    /// <summary>
    /// Swapping slots also swaps the driver names OnRace assigns.
    /// </summary>
    void SwitchCars()
    {
        var temp = car1;
        car1 = car2;
        car2 = temp;
        Repaint(true);
    }

    /// <summary>
    /// Does nothing until a level is set. car1 is the profile's current car if it is a chapter car,
    /// else the first chapter car; car2 is the rental when held or when no other chapter car
    /// exists, else the highest rated remaining car. Needs at least one chapter car in the profile
    /// and two level opponents.
    /// </summary>
    void OnEnable()
    {
        if (!currentLevel)
            return;

        List<NetworkModel.Car> myCars = new List<NetworkModel.Car>(Settings.Instance.profile.Cars.FindAll(c =>
        {
            InfoCarData.CarClass cls = InfoCarData.instance.CarInfoByName(c.Model).carClass;
            return cls == InfoCarData.CarClass.Chapter1 || cls == InfoCarData.CarClass.Chapter2;
        }));
        List<NetworkModel.Car> carSorted = new List<NetworkModel.Car>(myCars);
        int selectedIdx = carSorted.FindIndex(c => c.Model == Settings.Instance.profile.CurrentCar);
        selectedIdx = selectedIdx <= -1 ? 0 : selectedIdx;
        car1 = new SelectedCar(carSorted[selectedIdx]);
        carSorted.RemoveAt(selectedIdx);
        // Sorts by rating from high to low, in steps of 0.1. With no other chapter car the rental
        // car is the second one, to be paid for before the race.
        carSorted.Sort((c1, c2) => (int)(10 * (c2.Rating - c1.Rating)));

        if (kristiCarOwned || carSorted.Count == 0)
            car2 = new SelectedCar(kristiCar, kristiPaint, kristiPrecache.cache.Find(c => c.carId == kristiCar).rating, true);
        else
            car2 = new SelectedCar(carSorted[0]);

        oppCar1 = Create(currentLevel.opponentData[0], currentLevel.opponentData[0].storyName);
        oppCar2 = Create(currentLevel.opponentData[1], currentLevel.opponentData[1].storyName);

        // The labels' current text is the format template holding the two name placeholders.
        playerCars.text = string.Format(playerCars.text, LocaleContainer.Process(playerName1), LocaleContainer.Process(playerName2));
        opponentCars.text = string.Format(opponentCars.text, LocaleContainer.Process(currentLevel.opponentData[0].storyName), LocaleContainer.Process(currentLevel.opponentData[1].storyName));

        Repaint(true);
        
        StartCoroutine(BuildCarList());
    }

    public override void Activate()
    {
        Repaint(true);
    }

    /// <summary>
    /// Skips Setup when the icon already shows the same car, so repaints don't rebuild unchanged
    /// icons.
    /// </summary>
    void Set(UndergroundOpponentList.OpponentIcon icon, NetworkModel.TournamentOpponent opData)
    {
        if (icon.SameCar(opData))
            return;
        icon.Setup(opData);
    }

    /// <summary>
    /// ownCar shows or hides the swap button's parent; each repaint also moves the list selection
    /// to car2 and restarts the difficulty estimate.
    /// </summary>
    private void Repaint(bool ownCar)
    {
        switchCars.transform.parent.gameObject.SetActive(ownCar);

        Set(playerCar1Icon, car1.convertedInfo);
        Set(playerCar2Icon, car2.convertedInfo);
        availableCars.SelectCar(car2.convertedInfo.Car, car2.convertedInfo.PaintId);

        Set(opponentCar1Icon, oppCar1);
        Set(opponentCar2Icon, oppCar2);

        UpdateButtons();
        StartCoroutine(SetRaceDifficulty());
    }

    /// <summary>
    /// With newCar the owned and rental flags are recomputed from the list index, otherwise the
    /// last ones are kept. The buy group shows for unowned shop cars, the rent group for an unpaid
    /// rental, the race group for anything owned.
    /// </summary>
    void UpdateButtons(bool newCar = true, bool sameAsFirst = false)
    {
        if (newCar)
        {
            selectedKristi = availableCars.currentIdx == ownCarsNum;
            selectedOwn = availableCars.currentIdx < ownCarsNum || (selectedKristi && kristiCarOwned);
        };
        if(!newCar && sameAsFirst == true)
        {
            buyCarGroup.SetActive(false);
            buyRaceGroup.SetActive(false);
        }
        else
        {
            buyCarGroup.SetActive(!selectedOwn && !selectedKristi);
            buyRaceGroup.SetActive(!selectedOwn && selectedKristi);
        }
        raceGroup.SetActive(selectedOwn);
        
    }

    /// <summary>
    /// A profile car uses the first type time of its stored drag times; other cars use their
    /// precache entry, the rental precache for the rental car.
    /// </summary>
    float Time(SelectedCar car)
    {
        if (car.playerCar != null)
            return (float)car.playerCar.DragTimes[CurrentDistance].TypeTime[0];
        CarInfoPrecache precache = !car.isKristi ? this.precache : kristiPrecache;
        var info = precache.cache.Find(c => c.carId == car.convertedInfo.Car);
        return info.raceTimes[CurrentDistance];
    }

    /// <summary>
    /// Waits until ratings finish updating, then compares summed player times with summed opponent
    /// times using the drag step range for the level distance. With players at 20, from 1 and to 3:
    /// opponents at 24 give Easy (23 &lt; 24), at 22 give Hard (21 &lt; 22 &lt;= 23), at 20.5 give
    /// Extreme. Only the icon whose index equals the difficulty value is shown.
    /// </summary>
    IEnumerator SetRaceDifficulty()
    {
        // Select Race Difficulty
        while (Settings.Instance.IsRatingUpdating)
            yield return null;

        float oppTime = 0;
        foreach (var opCar in currentLevel.opponentData)
            oppTime += opCar.Time;

        float time = Time(car1) + Time(car2);

        LevelDataCommon.DifficultyInfo timeStep = LevelDataCommon.Instance.Get(LevelData.RaceType.Drag, currentLevel.RaceDistance);

        LevelData.RaceDifficulty diff = LevelData.RaceDifficulty.Easy;

        if (time + timeStep.to < oppTime)
            diff = LevelData.RaceDifficulty.Easy;
        else if (time + timeStep.from < oppTime && oppTime <= time + timeStep.to)
            diff = LevelData.RaceDifficulty.Hard;
        else
            diff = LevelData.RaceDifficulty.Extreme;

        for (int i = 0; i < diffiIcons.Count; ++i)
            diffiIcons[i].gameObject.SetActive(i == (int)diff);
    }
}
