/*
 * Runs the car shop screen, where the street version of a car is bought with common money on the
 * left and the race version is bought or upgraded with premium money on the right, or either is
 * taken with collected blueprints. A class filter fills carList with cars that have a price.
 * Update polls carList.currentCar each frame, copies a new selection into currentCar, rebuilds the
 * buttons and both rows of preset toggles, and passes the chosen preset ids to the two-car
 * display. UpdateInfo picks one of three button layouts from the car's unlock flag, and each
 * layout drives the same Select helpers, which show or hide every control. Purchases go through
 * BuyIt or UpgradeIt, which spend the money, write and save the profile, leave the screen and push
 * game events, or open the bank when spending fails.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using com.cyrevex.dragracing;
using com.cyrevex.dragracing.protocol.championship;
using UnityEngine;

public class ShopMenu : IScreen {
    /// <summary>
    /// One-shot request from other screens: WaitAndSelectCar selects this car a frame after the
    /// screen is pushed, then clears the field so the request is not repeated.
    /// </summary>
    public static string CarToSelect = string.Empty;

    #region header
    /// <summary>
    /// Pairs one class-filter toggle with a car class; the index of an entry in carClasses is the
    /// index used by classFilter.selected.
    /// </summary>
    [Serializable]
    public class CarClassToggle {
        public UIToggle toggle;
        public InfoCarData.CarClass carClass;
    }

    #endregion

    #region public

    public enum CameraType {
        Center = 0,
        Left = 1,
        Right = 2
    }

    /// <summary>
    /// OnFilter reads the class from the first entry whose toggle is on, and SelectCarClass turns a
    /// class back into an index into this list.
    /// </summary>
    public List<CarClassToggle> carClasses = new List<CarClassToggle>();
    /// <summary>
    /// While true, the street paint row offers only presets flagged Special, or UseInRandom presets
    /// for a car that has no Special preset.
    /// </summary>
    private bool UseOnlySpecialStreetCars = true;
    public CarList carList;
    public ToggleSelector classFilter;

    /// <summary>
    /// Chooses the tvOS or the mobile paint selector from Settings.TvVersion, so the rest of the
    /// class uses one name for either build.
    /// </summary>
    protected ToggleSelector carColor {
        get {
            return !Settings.TvVersion ? carColorMobile : carColorTvOS;
        }
    }

    public ToggleSelector carColorMobile, carColorTvOS;

    protected ToggleSelector carRacePreset {
        get {
            return !Settings.TvVersion ? carRacePresetMobile : carRacePresetTvOS;
        }
    }

    public ToggleSelector carRacePresetMobile, carRacePresetTvOS;
    /// <summary>
    /// True only when a championship status exists and its prize with RankInPercent equal to 1
    /// names the selected car; a missing instance, status or prize gives false.
    /// </summary>
    private bool isChampCar {
        get {
            var c = Championship.Instance;
            if (c != null) {
                var status = c.Status;
                if (status != null) {
                    var prize = status.Prizes.Find(p => p.RankInPercent == 1);
                    if (prize != null) {
                        if (currentCar.name == prize.Car) {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
    }

    [Header("left")]
    public GameObject buyCommonGroup;
    public UIButton buyButtonCommon;
    public UILabel buyCommonPriceLabel;
    public ShopCarParams stockCarParams;
    public UIButton leftTapZone;
    public UILabel ownedLabelCommon;
    public UIButton raceButtonCommon;
    public GameObject comingSoonLeft;
    public GameObject comingSoonChampLeft;
    
    [Header("right")]
    public GameObject buyPremiumGroup;
    public UIButton buyButtonPremium;
    public UILabel buyPremiumPriceLabel;
    public ShopCarParams raceCarParams;
    public UIButton rightTapZone;
    public UILabel ownedLabelPremium;
    public UILabel messageBuyUpgrade;
    public UIButton raceButtonPremium;
    public GameObject comingSoonRight;
    public GameObject comingSoonChampRight;

    [Header("blueprint")]
    public GameObject blueprintPanelStreet;
    public string messageCommon = "BUY RACE TYPE";
    public string messageUpgrade = "Upgrade to RACE TYPE";
    public GameObject blueprintGetStreet;
    public GameObject blackMarketStreet;
    public GameObject blueprintPanelRace;
    public GameObject blueprintGetRace;
    public GameObject blueprintUpgradeRace;
    public GameObject blackMarketRace;
    public GameObject messageStreetTypeNeeded;

    /// <summary>
    /// Street preset ids in toggle order: entry i belongs to paint toggle i, which lets GetPresetId
    /// and OnPaintSetChange turn the selected toggle index into a preset id.
    /// </summary>
    private List<int> specialStreetPresets = new List<int>();
    /// <summary>
    /// Race preset ids in toggle order, rebuilt by UpdatePresetList; OnPresetChange maps the
    /// selected race toggle back through it.
    /// </summary>
    private List<int> presets;

    /// <summary>
    /// The car the panels were last built for; Update compares it with carList.currentCar to detect
    /// a new selection.
    /// </summary>
    [NonSerialized]
    public CarList.CarData currentCar;

    #endregion

    #region private

    private CarShowerTwoCars carShower;
    /// <summary>
    /// Set by UpdateInfo when the car has no Special preset; it stops Update from swapping the
    /// shown paint for the first special preset.
    /// </summary>
    private bool useRandomPresetInstedSpecial = false;

    #endregion

    #region monobehaviour

    /// <summary>
    /// The race-side Get and Upgrade buttons share BuyItPremium, which itself chooses between
    /// upgrading an owned car and buying the race version. Every buy, race and coming-soon control
    /// starts hidden here and is shown later by the UpdateInfo layouts.
    /// </summary>
    void Awake() {
        buyButtonCommon.onClick.Add(new EventDelegate(BuyItCommon));
        buyButtonPremium.onClick.Add(new EventDelegate(BuyItPremium));
        blueprintGetRace.GetComponent<UIButton>().onClick.Add(new EventDelegate(BuyItPremium));
        blueprintUpgradeRace.GetComponent<UIButton>().onClick.Add(new EventDelegate(BuyItPremium));
        blueprintGetStreet.GetComponent<UIButton>().onClick.Add(new EventDelegate(GetIt));
        
        // One delegate serves both race buttons, since both lead to the map with the same car.
        EventDelegate gotoMapDelegate = new EventDelegate(GotoMap);
        raceButtonCommon.onClick.Add(gotoMapDelegate);
        raceButtonPremium.onClick.Add(gotoMapDelegate);

        classFilter.AddListener(() => OnFilter());
        var currentClass = InfoCarData.CurrentCarClass();
        // Preselects the class of the player's current car; FindIndex gives -1 when that class has
        // no toggle.
        classFilter.selected = carClasses.FindIndex(a => a.carClass == currentClass);

        carColor.AddListener(() => OnPaintSetChange());
        carRacePreset.AddListener(() => OnPresetChange());

        leftTapZone.onClick.Add(new EventDelegate(() => { ShowLeftCar(); }));
        rightTapZone.onClick.Add(new EventDelegate(() => { ShowRightCar(); }));

        buyCommonGroup.SetActive(false);
        buyPremiumGroup.SetActive(false);
        raceButtonCommon.gameObject.SetActive(false);
        raceButtonPremium.gameObject.SetActive(false);
        comingSoonChampLeft.SetActive(false);
        comingSoonChampRight.SetActive(false);
        comingSoonLeft.SetActive(false);
        comingSoonRight.SetActive(false);
    }
    /// <summary>
    /// Starts the screen fade and finds the car display, then gives every listed car a default
    /// street preset: its first Special preset, or its first UseInRandom preset when none is
    /// Special. Cars without visual settings keep their preset.
    /// </summary>
    void Start() {
        var fade = Camera.main.GetComponent<ScreenFade>();
        fade.FadeIn();
        
        carShower = CarShowerTwoCars.holder.Resolve("CarShower");

        if (UseOnlySpecialStreetCars) {

            foreach (var car in carList.cars) {
                var carData = CarVisualSettings.LoadSettingsByCarName(car.name, true);
                if (carData == null) {
                    continue;
                }
                var preset = carData.Presets.Find(p => p.Special);
                if (preset == null) {
                    preset = carData.Presets.Find(p => p.UseInRandom);
                }
                car.presetId = preset.Id;
            }
        }
        // Width over height minus 1.6 is above -0.1 when the ratio exceeds 1.5; 1920x1080 gives
        // 1.78 - 1.6 = 0.18 and moves the center camera, while 1024x768 gives 1.33 - 1.6 = -0.27
        // and leaves it.
        float aspect_ratio = ((float)Screen.width / (float)Screen.height) - 1.6f;
        if (aspect_ratio > -0.1f) {
            Transform cameraRoot = GameObject.Find("Root").transform;
            Transform cameraCenter = cameraRoot.GetFirstChildByName("CameraCenter").transform;
            cameraCenter.localPosition = new Vector3(10.91f, 11.13f, -10.24f);
        }
        // On TV builds the black-market buttons also choose which pack that screen opens with:
        // Iron from the street side and Platinum from the race side.
        if (Settings.TvVersion) {
            UIEventListener.Get(blackMarketStreet).onClick += go => { BlackMarketScreen.selectPackOnStart = BlackMarketScreen.PackType.Iron; };
            UIEventListener.Get(blackMarketRace).onClick += go => { BlackMarketScreen.selectPackOnStart = BlackMarketScreen.PackType.Platinum; };
        }
    }
    /// <summary>
    /// Refreshes the car list and returns to the center camera each time the screen is shown.
    /// </summary>
    void OnEnable() {
        OnFilter();
        SetCamera(CameraType.Center);
    }
    #endregion

    /// <summary>
    /// Resets the filter to all classes, then defers the requested car selection by one frame so it
    /// runs after this class change.
    /// </summary>
    public override void OnPush() {
        SelectCarClass(InfoCarData.CarClass.All);
        StartCoroutine(WaitAndSelectCar());
    }

    IEnumerator WaitAndSelectCar() {
        yield return null;
        if (!string.IsNullOrEmpty(CarToSelect)) {
            carList.SelectCar(CarToSelect);
            CarToSelect = string.Empty;
        }
    }

    /// <summary>
    /// Bound to the street-side Get button: buys the street version with common money and unlocks a
    /// blueprint-only car on success.
    /// </summary>
    public void GetIt() {
        BuyIt(Money.Type.Common, false, true);
    }

    public void BuyItCommon() {
        BuyIt(Money.Type.Common, false);
    }

    /// <summary>
    /// An owned car without the race mod is upgraded; any other car goes to BuyIt as a race-version
    /// purchase, which returns at once for a car already owned.
    /// </summary>
    public void BuyItPremium() {
        bool hasCar = currentCar != null && Settings.Instance.HasCar(currentCar.name);
        bool canUpgradeToRace = hasCar && !Settings.Instance.GetMyCar(currentCar.name).Upgrades.RaceMod;
        if (canUpgradeToRace) {
            UpgradeIt();
        } else {
            BuyIt(Money.Type.Premium, true);
        }
    }


    /// <summary>
    /// Charges the premium price for the race mod on an owned car and applies the chosen race
    /// preset. If spending fails, the bank opens with that price instead.
    /// </summary>
    private void UpgradeIt() {
        var car = carList.currentCar;
        if (car == null) {
            return;
        }
        Money price = new Money(0, car.info.pricePremium);
        NetworkModel.Car ownedCar = Settings.Instance.GetMyCar(car.name);
        // A car that is missing or already has the race mod is not upgraded, and nothing is spent.
        if (ownedCar == null || ownedCar.Upgrades.RaceMod) {
            return;
        }
        if (price.SpendIt(Money.SpendType.Car, GetEventPrefixForCar(car.name), 1)) {
            var carData = CarVisualSettings.LoadSettingsByCarName(car.name, true);
            // A negative race preset id falls back to the car's current paint id.
            int raceId = GetPresetId(true);
            if (raceId < 0) {
                raceId = ownedCar.PaintId;
            }
            var visual = carData.GetPresetById(raceId);
            ownedCar.CustomPresetInfo = new NetworkModel.CustomPaintInfo(visual.PaintId, visual.WheelPaintId, visual.DecalSetId, visual.Id);
            // Any race preset other than the custom one resets the custom decal layers and puts
            // the stock rim back, so the chosen preset is not covered by earlier custom work.
            if (raceId != Settings.customPresetId) {
                if (ownedCar.CustomDecals != null) {
                    ownedCar.CustomDecals.LeftLayer.Clear();
                    ownedCar.CustomDecals.RightLayer.Clear();
                    ownedCar.CustomDecals.TopLayer.Clear();
                }
                if (ownedCar.CustomWheelPaint != null) {
                    ownedCar.CustomWheelPaint.RimId = CarWheels.StockRimId;
                }
            }
            // The profile is changed before it is saved, and the panels are refreshed before Exit
            // pops the screen.
            Settings.Instance.UpgradeCarToRace(car.name, raceId);
            
            Settings.Instance.SaveProfile();
            UpdateInfo();
            Exit();
            EmitFlurryEvents();
        } else {
            ScreenController.instance.ShowBank(ScreenController.Transition2Bank.ShopUpgrade, price);
        }
    }

    /// <summary>
    /// Builds the event prefix as class label, underscore, car name; a car named X in a class whose
    /// label is L gives "L_X".
    /// </summary>
    public static string GetEventPrefixForCar(string carName) {
        return string.Format("{0}_{1}", CarClassLabel.classMap[InfoCarData.CarClassByName(carName)], carName);
    }

    /// <summary>
    /// One-shot flag: when set, the next purchase pops one screen and clears it; otherwise Exit
    /// returns to the garage menu.
    /// </summary>
    public static bool PopScreenOnBuy;

    private void Exit() {
        if (PopScreenOnBuy) {
            PopScreenOnBuy = false;
            ScreenController.instance.PopScreen(1);
        } else {
            ScreenController.instance.PopScreenTo<GarageMenu>();
        }
    }

    /// <summary>
    /// Buys the selected car once; an owned car or an empty selection is ignored. raceMod adds the
    /// race version, and unlockCar also unlocks a blueprint-only car after payment.
    /// </summary>
    void BuyIt(Money.Type moneyType, bool raceMod = false, bool unlockCar = false) {
        var car = carList.currentCar;
        if (car == null) {
            return;
        }
        if (Settings.Instance.HasCar(car.name)) {
            return;
        }

        // Before the first purchase the warning popup appears when a track is open, the player
        // owns no Chapter2 car and the chosen car is not Chapter2. A confirmed popup calls BuyIt
        // again with the same arguments and the handler removes itself, while a refusal buys
        // nothing.
        if (!WarningAnotherCarClass.isPopUpShowed) {
            var hasAvailableTrack = ScreenController.instance.GetScreen<MapScreen>(true).mapSelector.maxAvailableMap > 0;
            var hasChapter2Car = (Settings.Instance.profile.Cars.Find(c => InfoCarData.CarClassByName(c.Model) == InfoCarData.CarClass.Chapter2) != null);
            var inChapter2 = (InfoCarData.CarClassByName(car.name) == InfoCarData.CarClass.Chapter2);
            if (hasAvailableTrack && !hasChapter2Car && !inChapter2) {
                var warningPopUp = ScreenController.instance.PushPopup<WarningAnotherCarClass>();
                warningPopUp.OnResult = (result) => {
                    if (result) {
                        BuyIt(moneyType, raceMod, unlockCar);
                    }
                    warningPopUp.OnResult = null;
                };
                return;
            }
        }

        Money price;
        if (moneyType == Money.Type.Premium) {
            price = new Money(0, car.info.pricePremium);
        } else {
            
            price = new Money(car.info.priceCommon, 0);
        }
        // Blueprint-only cars cost nothing in either currency, whatever the price table says.
        if (CarBlueprints.BlueprintsOnlyCar(car.name)) {
            price = new Money(0, 0);
        }

        if (price.SpendIt(Money.SpendType.Car, GetEventPrefixForCar(car.name), 1)) {
            if (unlockCar) {
                CarBlueprints.UnlockGotchaOnlyCar(car.name);
            }
            // The preset is read before AddCar, and CustomPresetInfo is written after it, on the
            // car that has just become current.
            int presetId = GetPresetId(raceMod);
            Settings.Instance.AddCar(car.name, presetId, raceMod: raceMod);
            Settings.Instance.profile.CurrentCar = car.name;


            var carData = CarVisualSettings.LoadSettingsByCarName(car.name, true);
            var currentPreset = carData.GetPresetById(presetId);
            Settings.Instance.currentCar.CustomPresetInfo = new NetworkModel.CustomPaintInfo(currentPreset.PaintId,
                currentPreset.WheelPaintId, currentPreset.DecalSetId, currentPreset.Id);
            Settings.Instance.SaveProfile();
            UpdateInfo();
            Exit();
            EmitFlurryEvents();
        } else {
            // The bank entry point follows the purchase kind: blueprint unlock first, then race
            // version, then street version.
            ScreenController.Transition2Bank bt;

            if (unlockCar) {
                bt = ScreenController.Transition2Bank.ShopBuyWithBlueprintsOnly;
            } else if (raceMod) {
                bt = ScreenController.Transition2Bank.ShopBuyRace;
            } else {
                bt = ScreenController.Transition2Bank.ShopBuyStreet;
            }
            ScreenController.instance.ShowBank(bt, price);
        }
    }

    /// <summary>
    /// Sends a BuyCar event with car, level, story progress and division progress, then a second
    /// event chosen by the car's class. Progress values join chapter and progress with an
    /// underscore, so chapter 2 with progress 5 gives "2_5".
    /// </summary>
    private void EmitFlurryEvents() {
        var eventParams = new List<Tuple<string, string>> {
            new Tuple<string, string>("Car", Settings.Instance.profile.CurrentCar),
            new Tuple<string, string>("Lvl", Fame.instance.level.ToString()),
            new Tuple<string, string>("StoryRace", Career.currentChapter.ToString() + "_" + Career.CurrentProgress(LevelsSequence.RaceEventMode.Story)),
            new Tuple<string, string>("DivisionRace", Career.currentChapter.ToString() + "_" + Career.CurrentProgress(LevelsSequence.RaceEventMode.Division)),
        };
        GameEvents.Push(GameEvents.Event.BuyCar, eventParams);
        eventParams.Clear();

        // The per-class event carries the same fields without division progress; classes other
        // than Chapter1 to Chapter6 get no second event.
        eventParams = new List<Tuple<string, string>> {
            new Tuple<string, string>("Car", Settings.Instance.profile.CurrentCar),
            new Tuple<string, string>("Lvl", Fame.instance.level.ToString()),
            new Tuple<string, string>("StoryRace", Career.currentChapter.ToString() + "_" + Career.CurrentProgress(LevelsSequence.RaceEventMode.Story)),
        };

        if (carList.currentCar.info.carClass == InfoCarData.CarClass.Chapter1) {
            GameEvents.Push(GameEvents.Event.BuyCarC_FT, eventParams, true);
        } else if (carList.currentCar.info.carClass == InfoCarData.CarClass.Chapter2) {
            GameEvents.Push(GameEvents.Event.BuyCarB_FT, eventParams, true);
        } else if (carList.currentCar.info.carClass == InfoCarData.CarClass.Chapter3) {
            GameEvents.Push(GameEvents.Event.BuyCarA_FT, eventParams, true);
        } else if (carList.currentCar.info.carClass == InfoCarData.CarClass.Chapter4) {
            GameEvents.Push(GameEvents.Event.BuyCarM_FT, eventParams, true);
        } else if (carList.currentCar.info.carClass == InfoCarData.CarClass.Chapter5) {
            GameEvents.Push(GameEvents.Event.BuyCarS_FT, eventParams, true);
        } else if (carList.currentCar.info.carClass == InfoCarData.CarClass.Chapter6) {
            GameEvents.Push(GameEvents.Event.BuyCarE_FT, eventParams, true);
        }
    }

    /// <summary>
    /// Makes the selected car the player's current car only when it is owned, then opens the map
    /// either way.
    /// </summary>
    private void GotoMap() {
        bool hasCar = currentCar != null && Settings.Instance.HasCar(currentCar.name);
        if (hasCar) {
            Settings.Instance.profile.CurrentCar = currentCar.name;
        }
        ScreenController.instance.PushScreen<MapScreen>(true);
    }

    /// <summary>
    /// Rebuilds the panels and race presets when the screen becomes active again with a car
    /// selected.
    /// </summary>
    public override void Activate() {
        if (currentCar != null) {
            UpdateInfo();
            UpdatePresetList();
        }
    }

    /// <summary>
    /// Lists the cars of the selected class, or of every class for All, skipping any car with
    /// neither a common nor a premium price.
    /// </summary>
    public void OnFilter() {
        var carClass = carClasses.Find(a => a.toggle.value).carClass;
        var cars = new List<CarList.CarData>();
        foreach (var car in InfoCarData.instance.carInfo) {
            if (car.carClass == carClass || carClass == InfoCarData.CarClass.All) {
                if (car.priceCommon > 0 || car.pricePremium > 0) {
                    cars.Add(new CarList.CarData(car.id));
                }
            }
        }
        // The comparer decides equality. With the same count and no new car, the old list and its
        // CarData objects are kept, so [A,B] against [B,A] changes nothing and [A,B,C] replaces
        // it.
        var hashSet = new HashSet<CarList.CarData>(cars, new CarList.CarDataComparer());
        hashSet.ExceptWith(carList.cars);
        if (cars.Count == carList.cars.Count && hashSet.Count == 0) {
            return;
        }
        carList.cars = cars;
    }

    /// <summary>
    /// A new selection is adopted only once the display's left car slot exists. After that, the
    /// shown cars are refreshed every frame.
    /// </summary>
    void Update() {
        if (currentCar != carList.currentCar) {
            if (carShower.carPlaceLeft) {
                currentCar = carList.currentCar;
                UpdateInfo();
                UpdatePresetList();
                UpdateColorList();
            }
        }
        if (carShower != null && currentCar != null) {
            int paintId = currentCar.presetId;
            int racePaintId = currentCar.racePresetId;
            CarVisualSettings carData = CarVisualSettings.LoadSettingsByCarName(currentCar.name, true);
            // Shows the first special preset when the car's own street preset is not Special, so
            // the display keeps to the same paints the toggles offer.
            if (UseOnlySpecialStreetCars && !carData.GetPresetById(paintId).Special && specialStreetPresets.Count > 0 && !useRandomPresetInstedSpecial) {
                paintId = specialStreetPresets[0];
            }

            carShower.SetCarName(currentCar.name, paintId, racePaintId);
        }
    }

    /// <summary>
    /// Keeps the paint selection inside the preset range; an index of 7 with three presets selects
    /// 2.
    /// </summary>
    private void UpdateColorList() {
        if (currentCar != null) {
            CarVisualSettings carData = CarVisualSettings.LoadSettingsByCarName(currentCar.name, true);
            carColor.selected = Mathf.Clamp(currentCar.presetIdx, 0, carData.Presets.Count - 1);
        }
    }

    /// <summary>
    /// Writes the count as collected/required, for example "3/10", into the first label under the
    /// panel.
    /// </summary>
    private void SetBlueprintCountText(GameObject blueprintPanel, int collected, int required) {
        blueprintPanel.GetComponentInChildren<UILabel>().text = collected + "/" + required;
    }

    /// <summary>
    /// Called without arguments it hides every warning. The championship variants are set first
    /// because each plain coming-soon flag reads their activeSelf, so on each side at most one of
    /// the two shows. On the left the championship variant needs the car not owned, on the right it
    /// needs the car owned.
    /// </summary>
    private void SelectWarningMessage(bool selectMultiplayerOnly = false, bool selectStreetTypeNeeded = false, bool hasCar = false, bool hasRace = false) {
        comingSoonChampLeft.SetActive(selectMultiplayerOnly && !hasCar && Championship.TutorPassed && !HasCurrentCar && isChampCar);
        comingSoonLeft.SetActive(selectMultiplayerOnly && !hasCar && !(comingSoonChampLeft.activeSelf));
        comingSoonChampRight.SetActive(selectMultiplayerOnly && !hasRace && Championship.TutorPassed && HasCurrentCar && isChampCar);
        comingSoonRight.SetActive(selectMultiplayerOnly && !hasRace && !comingSoonChampRight.activeSelf);
        messageStreetTypeNeeded.SetActive(selectStreetTypeNeeded);
    }

    /// <summary>
    /// Both panels show the same collected and required counts; with default arguments both are
    /// hidden.
    /// </summary>
    private void SelectBlueprintPanel(bool selectStreet = false, bool selectRace = false, int collected = 0, int required = 0) {
        blueprintPanelStreet.SetActive(selectStreet);
        if (selectStreet) {
            SetBlueprintCountText(blueprintPanelStreet, collected, required);
        }
        blueprintPanelRace.SetActive(selectRace);
        if (selectRace) {
            SetBlueprintCountText(blueprintPanelRace, collected, required);
        }
    }

    /// <summary>
    /// Every argument defaults to false, so a call shows only the street controls that are named.
    /// The black-market button also needs its shop pin to be available.
    /// </summary>
    private void SelectMainButtonStreet(bool selectBuy = false, bool selectBlackMarket= false, bool selectGet = false, bool selectRace = false) {
        buyButtonCommon.gameObject.SetActive(selectBuy);
        buyCommonGroup.SetActive(selectBuy);
        if (selectBuy) {
            ObscuredFloat price = currentCar.info.priceCommon;
            buyCommonPriceLabel.text = Money.ToStringCommon(price);
        }

        blackMarketStreet.SetActive(selectBlackMarket && blackMarketStreet.GetComponent<MapPinShop>().isAvailable);
        blueprintGetStreet.SetActive(selectGet);
        raceButtonCommon.gameObject.SetActive(selectRace);
    }

    /// <summary>
    /// Works like the street version for the race side; the buy label shows the premium price.
    /// </summary>
    private void SelectMainButtonRace(bool selectBuy = false, bool selectGet = false, bool selectUpgrade = false, bool selectBlackMarket = false, bool selectRace = false) {
        buyButtonPremium.gameObject.SetActive(selectBuy);
        buyPremiumGroup.SetActive(selectBuy);
        if (selectBuy) {
            float price = currentCar.info.pricePremium;
            buyPremiumPriceLabel.text = new Money(0, price).ToStringPremium(true);
        }

        blueprintGetRace.SetActive(selectGet);
        blueprintUpgradeRace.SetActive(selectUpgrade);
        blackMarketRace.SetActive(selectBlackMarket && blackMarketRace.GetComponent<MapPinShop>().isAvailable);
        raceButtonPremium.gameObject.SetActive(selectRace);
    }

    /// <summary>
    /// Reads currentCar without a null check, so callers must make sure a car is selected.
    /// </summary>
    private bool HasCurrentCar {
        get { return Settings.Instance.HasCar(currentCar.name); }
    }

    private bool HasRaceModCurrentCar {
        get { return HasCurrentCar && Settings.Instance.GetMyCar(currentCar.name).Upgrades.RaceMod; }
    }

    /// <summary>
    /// Layout for cars with unlock flag 0. The left side offers Buy, Race or nothing by ownership.
    /// The right side offers blueprints when collected reaches required, otherwise a premium Buy.
    /// Since the test is &gt;=, a car needing 0 blueprints always gets the blueprint button.
    /// </summary>
    private void UpdateInfoCommonCars() {
        string carName = currentCar.name;
        int blueprintCollectedForCar = CarBlueprints.GetBlueprintPartsCollected(carName);
        int blueprintRequiredForCar = CarBlueprints.GetBlueprintPartsRequired(carName);
        if (!HasCurrentCar) { //still don't have the street version
            SelectMainButtonStreet(selectBuy: true);
        } else if (HasRaceModCurrentCar) {
            SelectMainButtonStreet(); // all bought nothing to select
        } else { // !HasRaceModCurrentCar -- can run into the race
            SelectMainButtonStreet(selectRace: true);
        }

        if (!HasRaceModCurrentCar) {
            if (blueprintCollectedForCar >= blueprintRequiredForCar) { // race mod can be taken with blueprints
                if (HasCurrentCar) {
                    SelectMainButtonRace(selectUpgrade: true); // We have a car, just upgrade it to race
                } else {
                    SelectMainButtonRace(selectGet: true); // Don't have a car. USE BLUEPRINTS
                }
            } else { // not enough blueprints
                SelectMainButtonRace(selectBuy: true);
            }
        } else { // HasRaceModCurrentCar -- can run into the race
            SelectMainButtonRace(selectRace: true);
        }
        // The race blueprint counter stays visible until the race mod is owned; the street counter
        // is never shown for these cars.
        bool selectRace = !HasRaceModCurrentCar;
        SelectBlueprintPanel(false, selectRace, blueprintCollectedForCar, blueprintRequiredForCar);
        SelectWarningMessage();
    }

    /// <summary>
    /// Layout for cars unlocked with blueprints: no side shows a Buy button, and the race side
    /// stays empty until the street car is owned.
    /// </summary>
    private void UpdateInfoGotchaOnlyCars() {
        string carName = currentCar.name;
        int blueprintCollectedForCar = CarBlueprints.GetBlueprintPartsCollected(carName);
        int blueprintRequiredForCar = CarBlueprints.GetBlueprintPartsRequired(carName);
        if (!HasCurrentCar) { // Don't have a car
            if (blueprintCollectedForCar >= blueprintRequiredForCar) { // We can use blueprints to buy
                SelectMainButtonStreet(selectGet: true); // USE BLUEPRINTS
            } else { // We don't have enough blueprints
                SelectMainButtonStreet(selectBlackMarket: true); // Take us to unpack blueprints
            }
        } else if (!HasRaceModCurrentCar) {
            SelectMainButtonStreet(selectRace: true); // the car is here, let's go to race preset
        } else {
            SelectMainButtonStreet(); // the car is bought with race mod. Nothing to do
        }

        if (HasCurrentCar) { // We have car
            if (!HasRaceModCurrentCar) { // Don't have race mod
                if (blueprintCollectedForCar >= blueprintRequiredForCar) { // We can use blueprints to upgrade the car
                    SelectMainButtonRace(selectUpgrade: true); // USE BLUEPRINTS
                } else {
                    SelectMainButtonRace(selectBlackMarket: true); // We don't have enough blueprints -> go to BlackMarket
                }
            } else {
                SelectMainButtonRace(selectRace: true); // The car is fully bought
            }
        } else {
            SelectMainButtonRace(); // We can't buy a race till we buy a car 
        }

        if (!HasCurrentCar) { // Don't have the car
            SelectBlueprintPanel(selectStreet: true, collected: blueprintCollectedForCar, required: blueprintRequiredForCar); // we show ones to bye
        } else if (!HasRaceModCurrentCar) { // We have the car and don't have a race mod
            SelectBlueprintPanel(selectRace: true, collected: blueprintCollectedForCar, required: blueprintRequiredForCar); // we show ones to upgrade
        } else {
            SelectBlueprintPanel(); // nothing to show
        }

        if (!HasCurrentCar) {
            SelectWarningMessage(selectStreetTypeNeeded: true);
        } else {
            SelectWarningMessage();
        }
    }

    /// <summary>
    /// Layout for multiplayer-only cars: neither side ever shows a Buy button, only blueprint
    /// trades or the race button. A side that shows the blueprint button counts as covered, so its
    /// coming-soon warning stays hidden.
    /// </summary>
    private void UpdateInfoMultiplayerOnlyCars() {
        string carName = currentCar.name;
        int blueprintCollectedForCar = CarBlueprints.GetBlueprintPartsCollected(carName);
        int blueprintRequiredForCar = CarBlueprints.GetBlueprintPartsRequired(carName);
        bool hasCar = HasCurrentCar;
        bool hasRace = HasRaceModCurrentCar;
        bool selectTradeCollectedForStreet = false;
        bool selectTradeCollectedForRace = false;
        if (hasRace) { //hasCar &&  hasRace
            SelectMainButtonStreet(); // ALL BOUGHT
        } else if (hasCar) { //hasCar && !hasRace
            SelectMainButtonStreet(selectRace: true); // Go to race mode sale
        } else {
            if (blueprintCollectedForCar >= blueprintRequiredForCar) {
                selectTradeCollectedForStreet = true;
                SelectMainButtonStreet(selectGet: true); // USE BLUEPRINTS
            } else {
                SelectMainButtonStreet(); // NOTHING TO CHOOSE
            }
        }

        if (hasRace) { // ALL BOUGHT
            SelectMainButtonRace(selectRace: true);
        } else {
            if (hasCar) {
                if (blueprintCollectedForCar >= blueprintRequiredForCar) {
                    selectTradeCollectedForRace = true;
                    SelectMainButtonRace(selectUpgrade: true);
                } else {
                    SelectMainButtonRace();
                }
            } else {
                SelectMainButtonRace();
            }
        }

        SelectBlueprintPanel(selectTradeCollectedForStreet, selectTradeCollectedForRace, blueprintCollectedForCar, blueprintRequiredForCar);

        // With no car and 5 of 5 blueprints, the left warning is hidden under the Get button,
        // while the right side has no trade and shows coming soon.
        bool hasStreetCarForWarning = hasCar || selectTradeCollectedForStreet;
        bool hasRaceForWarning = hasRace || selectTradeCollectedForRace;

        SelectWarningMessage(selectMultiplayerOnly: true, selectStreetTypeNeeded: false, hasCar: hasStreetCarForWarning, hasRace: hasRaceForWarning);
    }

    /// <summary>
    /// Builds the panels for currentCar: the button layout from its unlock flag, the owned labels,
    /// the street paint toggles and both parameter cards. With no car every control is hidden.
    /// Unlock flags other than the three handled leave the buttons as they were.
    /// </summary>
    private void UpdateInfo() {
        bool hasSelectedCar = !(currentCar == null);
        bool hasCar = hasSelectedCar && HasCurrentCar;
        bool lacksRaceMod = hasCar && !HasRaceModCurrentCar;

        carColor.gameObject.SetActive(hasSelectedCar);
        
        if (hasSelectedCar) {

            if (currentCar.info.unlockFlag == 0) {
                UpdateInfoCommonCars();

            } else if (currentCar.info.unlockFlag == InfoCarData.UnlockFlag.UsingBlueprints) {
                UpdateInfoGotchaOnlyCars();

            } else if (currentCar.info.unlockFlag == InfoCarData.UnlockFlag.InMultiplayerOnly) {
                UpdateInfoMultiplayerOnlyCars();
            }

            // The common label marks an owned car without the race mod, and the premium label
            // marks one with it.
            if (ownedLabelCommon) {
                ownedLabelCommon.gameObject.SetActive(hasCar && lacksRaceMod);
            }
            if (ownedLabelPremium) {
                ownedLabelPremium.gameObject.SetActive(hasCar && !lacksRaceMod);
            }

            var presetsData = CarVisualSettings.LoadSettingsByCarName(currentCar.name, true);
            int presetIdx = 0;
            specialStreetPresets.Clear();

            for (int i = 0; i < carColor.toggles.Count; i++) {

                var tog = carColor.toggles[i];

                if (!UseOnlySpecialStreetCars && i < presetsData.Presets.Count && presetsData.Presets[presetIdx].PaintId != Settings.customPresetId) {
                    tog.gameObject.SetActive(true);
                    tog.GetComponent<AnimatedColor>().color = presetsData.GetCarPaintById(presetsData.Presets[i].PaintId).palette[0];
                } else if (UseOnlySpecialStreetCars) {
                    useRandomPresetInstedSpecial = false;

                    // Uses Special presets when the car has any, otherwise UseInRandom ones; the
                    // same choice is made for every toggle of one car.
                    Func<CarVisualPreset, bool> useType = (p) => p.Special;
                    if (presetsData.Presets.Find((p) => p.Special) == null) {
                        useRandomPresetInstedSpecial = true;
                        useType = (p) => p.UseInRandom;
                    }

                    while (presetIdx < presetsData.Presets.Count && !useType(presetsData.Presets[presetIdx])) {
                        presetIdx++;
                    }

                    if (presetIdx < presetsData.Presets.Count && useType(presetsData.Presets[presetIdx])) {
                        tog.gameObject.SetActive(true);
                        tog.GetComponent<AnimatedColor>().color = presetsData.GetCarPaintById(presetsData.Presets[presetIdx].PaintId).palette[0];
                        specialStreetPresets.Add(presetsData.Presets[presetIdx].Id);
                        Debug.Log("Preset " + presetsData.Presets[presetIdx].Id + " has been added");
                        presetIdx++;
                    } else {
                        tog.gameObject.SetActive(false);
                    }
                } else {
                    tog.gameObject.SetActive(false);
                }
            }

            stockCarParams.SetCar(currentCar.name);
            raceCarParams.SetCar(currentCar.name);
            stockCarParams.gameObject.SetActive(true);
            raceCarParams.gameObject.SetActive(true);
        } else {
            SelectMainButtonRace();
            SelectMainButtonStreet();
            SelectBlueprintPanel();
            SelectWarningMessage();
        }
    }

    /// <summary>
    /// Fills the race preset toggles from the car's race-only presets and selects the one matching
    /// the car's race preset id.
    /// </summary>
    private void UpdatePresetList() {
        if (presets == null) {
            presets = new List<int>();
        }
        if (carList.currentCar == null) {
            return;
        }

        var presetData = CarVisualSettings.LoadSettingsByCarName(carList.currentCar.name, true);

        presets.Clear();
        int n_presets = 0;

        // At most five race-only presets get toggles; the custom preset is added after them for an
        // owned car without the race mod, so the toggle list needs a sixth entry when five race
        // presets exist; every toggle is hidden first.
        for (int i = 0; i < carRacePreset.toggles.Count; ++i) {
            carRacePreset.toggles[i].gameObject.SetActive(false);
        }
        foreach (var p in carList.currentCar.paintData.Presets) {
            if (p.RaceOnly) {
                presets.Add(p.Id);
                var tog = carRacePreset.toggles[n_presets++];
                tog.GetComponent<AnimatedColor>().color = presetData.GetCarPaintById(presetData.GetPresetById(p.Id).PaintId).palette[0];
                // Race-only toggle colors are made fully opaque.
                tog.GetComponent<AnimatedColor>().color.a = 1;
                tog.gameObject.SetActive(true);

                if (n_presets >= 5) {
                    break;
                }
            }
        }
        // For an owned car without the race mod the custom preset is offered after the race-only
        // ones, taking the next free toggle.
        if (HasCurrentCar && !HasRaceModCurrentCar) {

            presets.Add(Settings.customPresetId);
            carRacePreset.toggles[n_presets].gameObject.SetActive(true);
            carRacePreset.toggles[n_presets].GetComponent<AnimatedColor>().color = presetData.GetCarPaintById(presetData.GetPresetById(Settings.customPresetId).PaintId).palette[0];
        }

        // A race preset id of 0 means none was chosen yet, and the first listed preset becomes the
        // default. FindIndex gives -1 when the id is not in the list.
        if (currentCar.racePresetId == 0) {
            currentCar.racePresetId = presets[0];
        }
        carRacePreset.selected = presets.FindIndex((p) => p == currentCar.racePresetId);
    }

    /// <summary>
    /// Race purchases use the selected race preset. Street purchases map the paint toggle index
    /// through specialStreetPresets; an index beyond that list, for example 2 in a list of two, is
    /// logged and the car's stored presetId is used.
    /// </summary>
    private int GetPresetId(bool raceOnly) {
        if (raceOnly) {
            return carList.currentCar.racePresetId;
        }
        try {
            if (UseOnlySpecialStreetCars) {
                return specialStreetPresets[carColor.selected];
            }
        } catch (Exception e) {
            Debug.LogError("Shop " + e.Message);
        }
        return carList.currentCar.presetId;
    }

    /// <summary>
    /// Stores the chosen special preset id on the selected car, ignoring indices beyond the list.
    /// Update then shows it on the next frame.
    /// </summary>
    private void OnPaintSetChange() {
        if (UseOnlySpecialStreetCars) {
            if (carList.currentCar != null && carColor.selected < specialStreetPresets.Count) {
                carList.currentCar.presetId = specialStreetPresets[carColor.selected];
                Debug.Log("Selected Preset " + specialStreetPresets[carColor.selected]);
            }
        } else {
            carList.SetPaintIdx(carColor.selected);
        }
    }

    /// <summary>
    /// Accepts only indices inside presets, so a -1 selection leaves the car's race preset
    /// unchanged.
    /// </summary>
    private void OnPresetChange() {
        if (carList.currentCar != null && carRacePreset.selected >= 0 && carRacePreset.selected < presets.Count) {
            carList.currentCar.racePresetId = presets[carRacePreset.selected];
        }
    }

    /// <summary>
    /// A class without a toggle gives index -1.
    /// </summary>
    public void SelectCarClass(InfoCarData.CarClass carClass) {
        classFilter.selected = carClasses.FindIndex(a => a.carClass == carClass);
    }


    /// <summary>
    /// In the first active garage scene, enables only the camera controller whose index equals the
    /// enum value (Center 0, Left 1, Right 2) and disables the others.
    /// </summary>
    private void SetCamera(CameraType camType) {
        GarageInitializer gi = GarageInitializer.Instance;
        if (gi) {
            var sceneData = gi.sceneData.Find(a => a.scene.activeSelf);
            if (sceneData != null) {
                for (int i = 0; i < sceneData.cameraControllers.Count; i++) {
                    sceneData.cameraControllers[i].gameObject.SetActive(i == (int)camType);
                }
            }
        }
    }
    /// <summary>
    /// Does nothing until a car model sits in the left slot; otherwise it turns the camera to the
    /// chosen side and opens the car view screen.
    /// </summary>
    private void ShowCar(bool isLeft) {
        if (carShower.carPlaceLeft.GetAllChildren().Count == 0) {
            return;
        }
        SetCamera(isLeft ? CameraType.Left : CameraType.Right);
        ScreenController.instance.PushScreen<CarViewMenu>(true);
    }

    public void ShowLeftCar() {
        ShowCar(true);
    }

    public void ShowRightCar() {
        ShowCar(false);
    }
}
