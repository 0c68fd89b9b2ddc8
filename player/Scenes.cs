// The host's table of scene and prefab content: what each scene or prefab name that the game loads
// carries (which game components on which objects, and only the field values a job needs). In Unity
// this comes from the scene and prefab files; everything else is a blank placeholder.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Player
{
    public static partial class Scenes
    {
        public static readonly string[] Names = { "ConnectToServer", "Loading", "Tutorial", "Garage", "download", "ODR", "Start", "Drag", "Underground" };
        static readonly List<GameObject> roots = new List<GameObject>();

        // Builds the named scene's root objects: inactive, placeholders filled, then activated.
        public static bool Build(string scene)
        {
            switch (scene)
            {
                // The mobile builds' gates before the connect scene: the expansion files (Android) and the
                // on-demand resources (iOS), whose loader lives on to fetch the bundles of later scenes.
                case "download":
                    Camera();
                    Set(Root("ObbDownload", typeof(ObbDownloadImpl)).GetComponent<ObbDownloadImpl>(), "nextScene", "ConnectToServer");
                    break;
                case "ODR":
                    Camera();
                    var odr = Root("ODRLoader", typeof(AssetBundleLoader), typeof(ODRLoader)).transform;
                    odr.Find("msgTxt").SetParent(odr.Find("errorRoot"), false);
                    odr.Find("retryBtn").SetParent(odr.Find("errorRoot"), false);
                    break;
                case "Start": // the first scene, and the on-demand resources' next: goes on to the connect scene as the download gate does
                    Camera();
                    ActionButton.LoadScene("ConnectToServer");
                    break;
                case "ConnectToServer":
                    Camera();
                    Root("UIRoot", typeof(ScreenController));
                    var shop = Shop();
                    roots.Add(shop);
                    Root("Social", typeof(SocialHelper), typeof(AllAchievements)).GetComponent<AllAchievements>().spendAchievements.AddRange(new[] {
                        new AllAchievements.SpendAchievement { id = "spend_cash", amount = 100000 },
                        new AllAchievements.SpendAchievement { id = "spend_gold", premium = true, amount = 1000 } });
                    Offers(shop);
                    var manager = Root("ConnectToServer", typeof(GSServerConnectionSceneManager));
                    Set(manager.GetComponent<GSServerConnectionSceneManager>(), "CareerPrefab", CareerPrefab());
                    Set(manager.GetComponent<GSServerConnectionSceneManager>(), "ClientVersionExpiredMsg", "This version of the game is out of date. Please update it.");
                    break;
                case "Loading":
                    Camera();
                    break;
                case "Tutorial":
                case "Drag":
                case "Underground":
                    Camera().AddComponent<PostProcessor>();
                    var ui = Root("UIRoot", typeof(ScreenController));
                    ui.GetComponent<ScreenController>().startScreen = "HudParts";
                    // The info desk comes through its link, as the Tricolor one.
                    var desk = Child(ui, "TopInfoDesk", typeof(PrefabLink)).GetComponent<PrefabLink>();
                    Set(desk, "AlternativePrefabs", new List<PrefabLinkByAlternativeEvent> { new PrefabLinkByAlternativeEvent { AlternativeEvent = AlternativeEvent.Tricolor, PrefabLink = Resources.Load<GameObject>("TRICOLOR_TopInfoDesk") } });
                    Engine.FillPlaceholders(ui);
                    RaceScene();
                    break;
                case "Garage":
                    Camera().AddComponent<ScreenFade>();
                    // The info desk starts before the screens, so it sees the first one pushed.
                    var garageUi = Root("UIRoot");
                    InfoDesk(Child(garageUi, "CarInfoDesk"));
                    garageUi.AddComponent<ScreenController>().startScreen = "GarageMenu";
                    // The screens that show the scene's car, or whose buttons the scene wires, are the scene's own.
                    var menu = Child(garageUi, "GarageMenu");
                    menu.SetActive(false);
                    GarageMenu(menu, Garage());
                    var decals = Child(garageUi, "CustomizationDecalsScreen");
                    decals.SetActive(false);
                    CustomizationDecalsScreen(decals);
                    // Backing out of unsaved decals: leaving drops them.
                    var exit = Child(garageUi, "Customisation_exit_popup", typeof(IScreen));
                    exit.SetActive(false);
                    Child(exit, "leaveButton", typeof(UIButton), typeof(BoxCollider)).GetComponent<UIButton>().onClick.Add(new EventDelegate(() => ScreenController.instance.PopScreen(2)));
                    SecondCarSelect(garageUi);
                    break;
                default:
                    return false;
            }
            foreach (var go in roots)
                go.SetActive(true);
            roots.Clear();
            return true;
        }

        // Prefabs the game loads by name that carry a component of another name.
        public static GameObject Prefab(string path)
        {
            var prefab = Engine.NewPrefab(path);
            // A car's model carries its look, with its car's paint settings.
            if (path.StartsWith("Cars/"))
            {
                prefab.AddComponent<CarVisual>().settings = CarVisualSettings.LoadSettingsByCarName(path.Substring(5), true);
                return prefab;
            }
            switch (path)
            {
                case "LoadingScreen2":
                    prefab.AddComponent<LoadingScreen>();
                    return prefab;
                case "Settings":
                    prefab.AddComponent<Settings>().startCar = "hatch_s1";
                    // The analytics, on the object that lasts across scenes.
                    prefab.AddComponent<GoogleAnalyticsEvents>();
                    prefab.AddComponent<FirebaseEvents>();
                    prefab.AddComponent<InfoEvents>();
                    prefab.AddComponent<FacebookManager>();
                    return prefab;
                case "TRICOLOR_TopInfoDesk":
                    InfoDesk(prefab);
                    ChampionshipDesk(prefab.GetComponent<CarInfoDesk>());
                    return prefab;
                case "HudParts":
                    Hud(prefab);
                    return prefab;
                case "PauseScreen":
                    PauseScreen(prefab);
                    return prefab;
                case "MenuTips":
                    MenuTips(prefab);
                    return prefab;
                case "OptionsScreen":
                case "GSOptionsScreen":
                    Options(prefab);
                    return prefab;
                case "GSChangeAccountScreen":
                    ChangeAccount(prefab);
                    return prefab;
                case "GSRestorePasswordScreen":
                    RestorePassword(prefab);
                    return prefab;
                case "DialogBox":
                    Set(prefab.AddComponent<DialogBox>(), "_doneButtonTextDefault", "OK");
                    Set(prefab.GetComponent<DialogBox>(), "_cancelButtonTextDefault", "CANCEL");
                    return prefab;
                case "GSRegistrationCompleteScreen":
                case "GSMessageOnLogin":
                    Closable(prefab, Type.GetType(path + ", Assembly-CSharp"));
                    return prefab;
                case "GSConfirmMailScreen":
                    ConfirmMail(prefab);
                    return prefab;
                case "SaveDataConflictScreen":
                    SaveConflict(prefab);
                    return prefab;
                case "GSOnScreenKeyboard":
                    Keyboard(prefab);
                    return prefab;
                case "ShopMenu":
                    ShopMenu(prefab);
                    return prefab;
                case "UpgradeScreen":
                    UpgradeScreen(prefab);
                    return prefab;
                case "NewCarUpgradePopup":
                case "GetRaceTypeCarScreen":
                case "UpgradeCarLurePopup":
                    Popup(prefab, path);
                    return prefab;
                case "BankScreen":
                    BankScreen(prefab);
                    return prefab;
                case "SupportRequest":
                    SupportRequest(prefab);
                    return prefab;
                case "CustomizationMainScreen":
                    CustomizationMainScreen(prefab);
                    return prefab;
                case "CustomizationStockScreen":
                    CustomizationStockScreen(prefab);
                    return prefab;
                case "Customisation_decals_select":
                    DecalSelection(prefab);
                    return prefab;
                case "MapScreen":
                    MapScreen(prefab);
                    return prefab;
                case "UndergroundScreen":
                    UndergroundScreen(prefab);
                    return prefab;
                case "GSResultTableScreen":
                    ResultTable(prefab);
                    return prefab;
                case "GSChampionshipEndScreen":
                    ChampionshipEnd(prefab);
                    return prefab;
                case "JackpotScreen":
                    var jackpot = Child(prefab, "_jackpotLabel", typeof(UILabel), typeof(TextTweener));
                    Set(prefab.AddComponent<JackpotScreen>(), "_jackpotLabel", jackpot.GetComponent<UILabel>());
                    Set(prefab.GetComponent<JackpotScreen>(), "_labelTweener", jackpot.GetComponent<TextTweener>());
                    return Popup(prefab);
                case "GSLotteryInfoScreen":
                    var description = Child(prefab, "descriptionLabel", typeof(UILabel)).GetComponent<UILabel>();
                    description.text = "The lottery of the championship: {0} to win";
                    Set(prefab.AddComponent<GSLotteryInfoScreen>(), "descriptionLabel", description);
                    return Popup(prefab);
                case "GSEnterAbonentIDScreen":
                    var enter = prefab.AddComponent<GSEnterAbonentIDScreen>();
                    foreach (var status in new[] { "okStatusGO:the code is accepted", "failStatusGO:the code is wrong", "alreadyActivatedStatusGO:the code is used already", "againButton:", "getPrizeButton:" })
                    {
                        var parts = status.Split(':');
                        var go = Child(prefab, parts[0]);
                        go.SetActive(false);
                        if (parts[1] == "")
                            Set(enter, parts[0], go.AddComponent<UIButton>());
                        else
                        {
                            Child(go, "text", typeof(UILabel)).GetComponent<UILabel>().text = parts[1];
                            Set(enter, parts[0], go);
                        }
                    }
                    return Popup(prefab);
                case "GSUndergroundWinScreen":
                case "ChampionshipRulesScreen":
                case "ChampionshipAnnounceScreen":
                case "ChampionshipCarPopUP":
                case "ChampionshipPersonalPrizeScreen":
                case "GSResourcesGettingScreen":
                case "GSVPScreen":
                    var screen = prefab.AddComponent(Type.GetType(path + ", Assembly-CSharp"));
                    if (path == "GSUndergroundWinScreen")
                        WinScreen(screen);
                    return Popup(prefab);
                default:
                    return LessonPrefab(prefab, path) ? prefab : null;
            }
        }

        // A popup of the championship: its widgets' parts, and a button back to the screen below.
        static GameObject Popup(GameObject screen)
        {
            Engine.FillPlaceholders(screen);
            Engine.FillPlaceholders(screen);
            Action(Child(screen, "backButton"), ActionButton.ActionType.PopScreen, null);
            return screen;
        }

        static GameObject Action(GameObject button, ActionButton.ActionType action, string argument)
        {
            button.AddComponent<UIButton>();
            var actionButton = button.AddComponent<ActionButton>();
            actionButton.action = action;
            actionButton.actionArgument = argument;
            return button;
        }

        [Serializable]
        class ServerStandIn
        {
            public string championshipUrl = "";
        }

        // The championship's tournament: the chapter it opens with (after the first tutorial), its race
        // level in the Underground scene, the VP booster's price; and the championship on the career,
        // its address the one the settings give the server stand-in.
        static LevelsSequence Championship(GameObject career, LevelData firstTutorial)
        {
            var tournament = Child(career, "Underground", typeof(LevelsSequence), typeof(TournamentData), typeof(Tournament));
            var sequence = tournament.GetComponent<LevelsSequence>();
            sequence.mode = LevelsSequence.RaceEventMode.Underground;
            var story = Child(career, "Story1", typeof(LevelsSequence)).GetComponent<LevelsSequence>();
            story.levelsSequence.Add(firstTutorial);
            sequence.requiredSequence = story;

            var level = Child(tournament, "Championship1", typeof(LevelData)).GetComponent<LevelData>();
            level.levelsSequence = sequence;
            sequence.levelsSequence.Add(level);
            level.sceneName = "Underground";
            level.opponentData.Add(new LevelData.OpponentCar { car = "coupe_s2", Time = 17f });
            level.prize = 2000f;
            var data = tournament.GetComponent<TournamentData>();
            data.tournamentLevel = level;
            data.boosterPrices.Add(new TournamentData.BoosterPrice { type = BoosterData.Type.VPBooster, price = new Money(0, 5) });
            tournament.GetComponent<Tournament>().tournamentData = data;
            tournament.GetComponent<Tournament>().enabled = false;
            var championship = career.AddComponent<global::Championship>();
            championship.productionAddr = JsonUtility.FromJson<ServerStandIn>(Resources.Load<TextAsset>("ServerStandIn").text).championshipUrl;
            championship.tournamentLevel = sequence;
            return story;
        }

        // The race's top desk: the championship's place and its rules button.
        static void ChampionshipDesk(CarInfoDesk desk)
        {
            var root = desk.transform.Find("champRoot").gameObject;
            var place = Child(root, "place", typeof(ChampionshipTopInfoDeskPlace));
            Engine.FillPlaceholders(place);
            Set(desk, "champPlaces", new[] { place.GetComponent<ChampionshipTopInfoDeskPlace>() });
            var rules = desk.transform.Find("champBtnRules").gameObject.AddComponent<ActionButton>();
            rules.action = ActionButton.ActionType.PushScreen;
            rules.actionArgument = "ChampionshipRulesScreen";
        }

        // The win and the lose part each with the championship's place; a button to the VP screen.
        static void WinScreen(Component screen)
        {
            foreach (var part in new[] { "Win", "Lose" })
            {
                var root = Child(screen.gameObject, part.ToLower() + "GO");
                Set(screen, part.ToLower() + "GO", root);
                Set(screen, "champPlaceResult" + part, Child(root, "champPlaceResult", typeof(ChampionshipPlaceResult)).GetComponent<ChampionshipPlaceResult>());
            }
            Action(Child(screen.gameObject, "vpButton"), ActionButton.ActionType.PushScreen, "GSVPScreen");
        }

        // The championship's tournament screen: its tickets, car, place, the jackpot, the date and the prize
        // pin; its opponents (two cards, a toggle each); its buttons to the rules, the results, the lottery and the jackpot.
        static void UndergroundScreen(GameObject screen)
        {
            var list = screen.AddComponent<global::UndergroundScreen>();
            Child(screen, "date", typeof(ChampionshipActualInfo));
            var jackpot = Child(screen, "jackpot", typeof(JackpotWidget));
            var jackpotLabel = Child(jackpot, "_jackpotLabel", typeof(UILabel), typeof(TextTweener));
            Set(jackpot.GetComponent<JackpotWidget>(), "_jackpotLabel", jackpotLabel.GetComponent<UILabel>());
            Set(jackpot.GetComponent<JackpotWidget>(), "_labelTweener", jackpotLabel.GetComponent<TextTweener>());
            var pin = Child(screen, "prizePin", typeof(GSPrizePin));
            var pinRoot = Child(pin, "pinRoot", typeof(UILabel));
            pinRoot.GetComponent<UILabel>().text = "a championship prize waits";
            Set(pin.GetComponent<GSPrizePin>(), "pinRoot", pinRoot);
            Engine.FillPlaceholders(screen);
            for (int i = 0; i < 2; i++)
            {
                var icon = Child(list.opponentList.gameObject, "opponent" + i, typeof(UndergroundOpponentList.OpponentIcon), typeof(UIToggle)).GetComponent<UndergroundOpponentList.OpponentIcon>();
                icon.toggle = icon.GetComponent<UIToggle>();
                icon.toggle.group = 5;
                list.opponentList.icons.Add(icon);
            }
            foreach (var target in new[] { "ChampionshipRulesScreen", "GSResultTableScreen", "GSLotteryInfoScreen", "JackpotScreen" })
                Action(Child(screen, target + "Button"), ActionButton.ActionType.PushScreen, target);
            Action(Child(screen, "backButton"), ActionButton.ActionType.PopScreen, null);
        }

        // The leaderboard: the player's rows and five rows of the top.
        static void ResultTable(GameObject screen)
        {
            var table = screen.AddComponent<GSResultTableScreen>();
            var items = new GSResultTableItem[5];
            for (int i = 0; i < items.Length; i++)
                items[i] = Child(screen, "item" + (i + 1), typeof(GSResultTableItem)).GetComponent<GSResultTableItem>();
            Set(table, "items", items);
            Set(table, "lastTournamentDatePattern", "{0} - {1}");
            Popup(screen);
            Engine.FillPlaceholders(screen);
        }

        // The end of a championship: three winner rows by race and one by lottery; the winner's place
        // label holds the format of the place.
        static void ChampionshipEnd(GameObject screen)
        {
            var end = screen.AddComponent<GSChampionshipEndScreen>();
            var winnerType = typeof(GSChampionshipEndScreen).GetNestedType("WinnerInfo", System.Reflection.BindingFlags.NonPublic);
            foreach (var list in new[] { "champWinnerList", "lotteryWinnerList" })
            {
                var rows = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(winnerType));
                for (int i = 0; i < (list == "champWinnerList" ? 3 : 1); i++)
                {
                    var row = Activator.CreateInstance(winnerType);
                    var go = Child(screen, list + (i + 1));
                    Set(row, "nicknameLabel", Child(go, "nickname", typeof(UILabel)).GetComponent<UILabel>());
                    Set(row, "prizeLabel", Child(go, "prize", typeof(UILabel)).GetComponent<UILabel>());
                    rows.Add(row);
                }
                Set(end, list, rows);
            }
            var place = Child(screen, "champWinnerPlaceLabel", typeof(UILabel)).GetComponent<UILabel>();
            place.text = "place {0}";
            Set(end, "champWinnerPlaceLabel", place);
            Popup(screen);
        }

        // The career: the game's progress object, whose first tutorial loads once it is active. The prefab
        // is saved inactive: the connect scene activates it after login.
        public static GameObject CareerPrefab()
        {
            var career = Engine.NewPrefab("Career");
            career.SetActive(false);
            career.AddComponent<Career>();
            var firstTutorial = Engine.NewPrefab("Tutorial1");
            firstTutorial.transform.SetParent(career.transform);
            var level = firstTutorial.AddComponent<LevelData>();
            level.sceneName = "Tutorial";
            level.startType = LevelData.StartType.Launch;
            level.opponentData.Add(new LevelData.OpponentCar { car = "coupe_s2", Time = 17f });
            level.prize = 5000f;
            career.AddComponent<TutorialFirst>().firstTutorial = level;
            career.AddComponent<TutorialBurnout>();
            career.AddComponent<TutorialLaunch>().blackWhitePostProcess = new PostProcessorParams { saturation = 0f };
            career.AddComponent<TutorialReactionTime>();
            Set(career.AddComponent<TutorialCustomization>(), "completedLevel", level);
            var story = Championship(career, level);
            Engine.FillPlaceholders(career);
            level.levelsSequence = null; // the first tutorial is in no sequence
            story.requiredSequence = null;
            MapChapter(career.GetComponent<Career>());
            Lessons(career);
            return career;
        }

        // The offers, across scenes: the upgrade offer for a car that comes in, whose lure is a product of
        // the shop; the popup of a car won or bought.
        static void Offers(GameObject shop)
        {
            var product = Child(shop, "OfferUpgradeCarLure", typeof(ShopProduct)).GetComponent<ShopProduct>();
            product.productMarketId = "offer_upgrade_car_lure";
            product.packName = "Upgrade like the best car";
            product.defaultPrice = 4.99f;
            shop.GetComponent<ShopDescription>().Products.Add(product);
            var offers = Root("Offers", typeof(OfferManager), typeof(GetRaceTypeCarListener));
            var lure = offers.GetComponent<OfferManager>().offerUpgradeCarLure;
            lure.product = product;
            lure.addMoney = new Money(10000, 20);
        }

        // The garage: its scene with the three cameras the shop switches (centre, left, right), the car the
        // garage's screens show and the shop's two car places; the info desk over the screens.
        static CarShower Garage()
        {
            var root = Root("Root", typeof(GarageInitializer));
            var garage = Child(root, "Garage");
            var cameras = new List<GarageFreeViewCameraController>();
            foreach (var name in new[] { "CameraCenter", "CameraLeft", "CameraRight" })
                cameras.Add(Child(garage, name, typeof(GarageFreeViewCameraController)).GetComponent<GarageFreeViewCameraController>());
            root.GetComponent<GarageInitializer>().sceneData.Add(new GarageInitializer.SceneData { scene = garage, cameraControllers = cameras });
            var shower = Child(garage, "CarShower", typeof(CarShowerTwoCars), typeof(CarShower));
            Engine.FillPlaceholders(root);
            return shower.GetComponent<CarShower>();
        }

        // The top bar: money, premium and extra fuel; its bank buttons open the bank for premium and for
        // common money; the gas button the gas popup; the back button (none on the garage); the mail button
        // opens the mailbox, its badge (the count inside a container) shows the unread mail; the options
        // button opens the options, and a guest gets the save-progress button.
        static void InfoDesk(GameObject desk)
        {
            var info = desk.AddComponent<CarInfoDesk>();
            foreach (PlayerDataLabel.Type type in Enum.GetValues(typeof(PlayerDataLabel.Type)))
            {
                var label = Child(desk, type.ToString(), typeof(PlayerDataLabel), typeof(UILabel));
                label.GetComponent<PlayerDataLabel>().type = type;
                label.GetComponent<PlayerDataLabel>().labels.Add(label.GetComponent<UILabel>());
            }
            var mail = Child(desk, "mailButton", typeof(UIButton), typeof(ActionButton));
            mail.GetComponent<ActionButton>().action = ActionButton.ActionType.PushScreen;
            mail.GetComponent<ActionButton>().actionArgument = "MailScreen";
            var badge = Child(mail, "MailWidget", typeof(MailWidget));
            Child(desk, "SaveProgress", typeof(SaveProgressButton));
            // The back button's own step back comes before what the screens add to its click.
            info.backButton = Child(desk, "backButton", typeof(ActionButton), typeof(UIButton), typeof(BoxCollider)).GetComponent<UIButton>();
            info.backButton.GetComponent<ActionButton>().action = ActionButton.ActionType.PopScreen;
            Engine.FillPlaceholders(desk);
            Engine.FillPlaceholders(badge);
            badge.transform.Find("_unreadedMailCounterLablel").SetParent(badge.transform.Find("_unreadedMailCounterContainer"), false);
            Set(info, "screensWithoutBackButton", new List<string> { "GarageMenu" });
            Set(info.bankButton.gameObject.AddComponent<AddMoney>(), "type", Money.Type.Premium);
            Set(info.bankCommonButton.gameObject.AddComponent<AddMoney>(), "type", Money.Type.Common);
            Button(desk.transform.Find("gasButton").gameObject, ActionButton.ActionType.PushScreen, "GasPopup");
            Button(info.optionsButton.gameObject, ActionButton.ActionType.PushScreen, "OptionsScreen");
        }

        // The garage's buttons: the car list, the shop, the upgrades, the customization, the race (the map),
        // and the upgrade offer's button while it runs; a screen of the scene, showing the scene's car.
        static void GarageMenu(GameObject menu, CarShower carShower)
        {
            var garage = menu.AddComponent<global::GarageMenu>();
            garage.carShower = carShower;
            var lure = Child(menu, "upgradeCarLure", typeof(UpgradeCarLureButton)).GetComponent<UpgradeCarLureButton>();
            lure.allowedScreens.Add("GarageMenu");
            lure.screensForShowPopup.Add("GarageMenu");
            Engine.FillPlaceholders(menu);
            Engine.FillPlaceholders(menu);
            Button(Child(menu, "carsButton", typeof(UIButton)), ActionButton.ActionType.PushScreen, "CarListScreen");
            Button(menu.transform.Find("shopButton").gameObject, ActionButton.ActionType.PushScreen, "ShopMenu");
            Button(menu.transform.Find("upgradeButton").gameObject, ActionButton.ActionType.PushScreen, "UpgradeScreen");
            Button(garage.customButton.gameObject, ActionButton.ActionType.PushScreen, "CustomizationMainScreen");
            Button(Child(menu, "raceButton", typeof(UIButton)), ActionButton.ActionType.PushScreen, "MapScreen");
            lure.button.gameObject.AddComponent<BoxCollider>();
        }

        // The shop: a class filter toggle per class (All first), the street colour and race preset
        // toggles with their tint, the blueprint buttons and counts, the black market buttons' pins.
        static void ShopMenu(GameObject screen)
        {
            var shop = screen.AddComponent<global::ShopMenu>();
            Engine.FillPlaceholders(screen);
            foreach (var carClass in new[] { InfoCarData.CarClass.All, InfoCarData.CarClass.Chapter1, InfoCarData.CarClass.Chapter2, InfoCarData.CarClass.Chapter3, InfoCarData.CarClass.Chapter4, InfoCarData.CarClass.Chapter5, InfoCarData.CarClass.Chapter6 })
            {
                var toggle = Child(shop.classFilter.gameObject, carClass.ToString(), typeof(UIToggle), typeof(BoxCollider)).GetComponent<UIToggle>();
                toggle.group = 1;
                shop.classFilter.toggles.Add(toggle);
                shop.carClasses.Add(new global::ShopMenu.CarClassToggle { toggle = toggle, carClass = carClass });
            }
            foreach (var selector in new[] { shop.carColorMobile, shop.carRacePresetMobile })
                for (int i = 0; i < 6; i++)
                    selector.toggles.Add(Child(selector.gameObject, "preset" + i, typeof(UIToggle), typeof(UISprite), typeof(AnimatedColor)).GetComponent<UIToggle>());
            foreach (var pin in new[] { shop.blackMarketStreet, shop.blackMarketRace })
            {
                pin.AddComponent<UISprite>();
                pin.AddComponent<MapPinShop>();
            }
            foreach (var button in new[] { shop.blueprintGetRace, shop.blueprintUpgradeRace, shop.blueprintGetStreet })
                button.AddComponent<UIButton>();
            foreach (var panel in new[] { shop.blueprintPanelStreet, shop.blueprintPanelRace })
                Child(panel, "count", typeof(UILabel));
            foreach (var button in new[] { shop.buyButtonCommon, shop.buyButtonPremium, shop.leftTapZone, shop.rightTapZone })
                button.gameObject.AddComponent<BoxCollider>();
            Engine.FillPlaceholders(screen);
        }

        // The upgrades: a tab per category.
        static void UpgradeScreen(GameObject screen)
        {
            var upgrades = screen.AddComponent<global::UpgradeScreen>();
            Engine.FillPlaceholders(screen);
            var tabs = upgrades.upgradeCategorySelector;
            foreach (UpgradeData2.UpgradeCategory category in Enum.GetValues(typeof(UpgradeData2.UpgradeCategory)))
            {
                var toggle = Child(tabs.gameObject, category.ToString(), typeof(UIToggle), typeof(BoxCollider)).GetComponent<UIToggle>();
                toggle.group = 2;
                toggle.startsActive = tabs.toggles.Count == 0;
                tabs.toggles.Add(toggle);
                tabs.categories.Add(category);
            }
            upgrades.buyButton.gameObject.AddComponent<BoxCollider>();
        }

        // A popup closed by its own button (cancel, ok, later); the lure's popup also has its buy button.
        static void Popup(GameObject screen, string type)
        {
            var popup = (IScreen)screen.AddComponent(Type.GetType(type + ", Assembly-CSharp"));
            Engine.FillPlaceholders(screen);
            var lure = popup as global::UpgradeCarLurePopup;
            if (lure != null)
                lure.getButtons = new[] { Child(screen, "getButton", typeof(UIButton), typeof(BoxCollider)).GetComponent<UIButton>() };
            var close = popup is NewCarUpgradePopup ? ((NewCarUpgradePopup)popup).cancelBtn.gameObject : lure != null ? lure.laterButton.gameObject : Child(screen, "okButton", typeof(UIButton));
            Button(close, ActionButton.ActionType.PopScreen);
        }

        // The customization's entry buttons: the stock paints and the decals (the rims and the custom paint
        // have no screens here).
        static void CustomizationMainScreen(GameObject screen)
        {
            var main = screen.AddComponent<global::CustomizationMainScreen>();
            Engine.FillPlaceholders(screen);
            foreach (var button in new[] { main.rimsButton, main.customButton, main.stockButton, main.decalButton })
                button.AddComponent<UIButton>();
            Button(main.stockButton, ActionButton.ActionType.PushScreen, "CustomizationStockScreen");
            Button(main.decalButton, ActionButton.ActionType.PushScreen, "CustomizationDecalsScreen");
        }

        // The stock paints: a colour toggle per preset, with its tint; the price of a paint.
        static void CustomizationStockScreen(GameObject screen)
        {
            var stock = screen.AddComponent<global::CustomizationStockScreen>();
            Engine.FillPlaceholders(screen);
            for (int i = 0; i < 4; i++)
            {
                var toggle = Child(stock.carColor.gameObject, "color" + i, typeof(UIToggle), typeof(UISprite), typeof(AnimatedColor), typeof(BoxCollider)).GetComponent<UIToggle>();
                toggle.group = 3;
                stock.carColor.toggles.Add(toggle);
            }
            stock.buyButton.gameObject.AddComponent<BoxCollider>();
        }

        // The decals, a screen of the garage scene: the side's list with its element, the car's tap zone
        // that places the selected decal, the side buttons that turn the camera to their side, the colour
        // swatches, the add button that opens the library over the screen.
        static void CustomizationDecalsScreen(GameObject screen)
        {
            var decals = screen.AddComponent<global::CustomizationDecalsScreen>();
            decals.LIMIT_DECALS_PER_SIDE = 8;
            decals.anotherSideShowTime = 1f;
            Engine.FillPlaceholders(screen);
            Engine.FillPlaceholders(screen);
            Engine.FillPlaceholders(decals.decalsList.elementPrefab.gameObject);
            decals.decalsList.elementPrefab.gameObject.AddComponent<UIButton>();
            // The TV remote's buttons: the edit block's and the list's arrows.
            foreach (var button in new[] { decals.buttonMoveDecal, decals.buttonRotateDecal, decals.buttonScaleDecal, decals.buttonApplyDecal })
                button.transform.SetParent(decals.blockTvOsButtons.transform, false);
            decals.buttonLeft.gameObject.SetActive(false);
            decals.buttonRight.gameObject.SetActive(false);
            decals.carTapZone.AddComponent<DecalPlacer>().decalsList = decals.decalsList;
            var flags = new[] { decals.leftDecalsFlag, decals.topDecalsFlag, decals.rightDecalsFlag };
            var sides = new[] { decals.buttonShowLeft, decals.buttonShowTop, decals.buttonShowRight };
            var directions = new[] { Vector3.left, Vector3.up, Vector3.right };
            for (int i = 0; i < flags.Length; i++)
            {
                flags[i].AddComponent<CameraPlacer>().CameraPoints.Add(new CameraPlacer.CameraPoint { direction = directions[i] });
                var side = flags[i];
                sides[i].onClick.Add(new EventDelegate(() => { foreach (var flag in flags) flag.SetActive(flag == side); }));
            }
            string[] names = { "red", "yellow", "black", "white" };
            Color[] colors = { new Color(0.8f, 0.1f, 0.1f), new Color(1f, 0.8f, 0f), new Color(0f, 0f, 0f), Color.white };
            for (int i = 0; i < names.Length; i++)
            {
                var swatch = Child(decals.colorPicker.gameObject, names[i], typeof(UISprite), typeof(UIButton)).GetComponent<UISprite>();
                swatch.color = colors[i];
                decals.colorPicker.swatches.Add(swatch);
            }
            decals.buttonAddDecal.onClick.Add(new EventDelegate(() => ScreenController.instance.PushPopup("Customisation_decals_select")));
            foreach (var button in screen.GetComponentsInChildren<UIButton>(true))
                button.gameObject.AddComponent<BoxCollider>();
            decals.carTapZone.AddComponent<BoxCollider>();
        }

        // The decal library: the template of a decal's icon.
        static void DecalSelection(GameObject screen)
        {
            var selection = screen.AddComponent<DecalSelestionScreen>();
            Engine.FillPlaceholders(screen);
            Engine.FillPlaceholders(screen);
            selection.iconPrefab.gameObject.AddComponent<UIButton>();
            selection.iconPrefab.gameObject.AddComponent<BoxCollider>();
        }

        static void Button(GameObject button, ActionButton.ActionType action, string argument = null)
        {
            var actionButton = button.AddComponent<ActionButton>();
            actionButton.action = action;
            actionButton.actionArgument = argument;
            button.AddComponent<BoxCollider>();
        }

        // A drag race: the race with its stages, a quarter-mile track, the person's car and one opponent; a
        // team race's second leg, the person's next car and the second opponent, off the track until it runs.
        static void RaceScene()
        {
            var race = Root("Race", typeof(Race), typeof(RaceStats), typeof(WinConditionalController));
            var stages = Child(race, "Stages", typeof(StagesManager));
            var controls = new[] { Race.Controls.GAS, Race.Controls.LAUNCH, Race.Controls.GEAR_UP, Race.Controls.NITRO };
            int[] count = { 1, 2, 4, 0 };
            var kinds = new[] { typeof(Welcome), typeof(Countdown), typeof(RaceStage), typeof(FinishStage) };
            for (int i = 0; i < kinds.Length; i++)
            {
                var stage = Child(stages, kinds[i].Name, kinds[i]);
                stage.SetActive(false);
                stage.GetComponent<StageBase>().controls.AddRange(controls.Take(count[i]));
            }
            Child(stages.transform.GetChild(0).gameObject, "TrafficLightFlyover", typeof(CutSceneCameraFlyover));
            var track = Root("Track", typeof(TrackControl)).GetComponent<TrackControl>();
            track.finish.localPosition = new Vector3(0f, 0f, 0.25f * CarDragRace.mileToMeter);
            var player = RaceCar("player", -2f, typeof(RaceStatsEventController)).GetComponent<CarDragRace>();
            player.isPlayerCar = true;
            player.GetComponent<CarUpgradeData>().nitroCount = 1;
            RaceCar("opponent1", 2f, typeof(CarAI));
            var leg = Child(race, "Leg2");
            leg.SetActive(false);
            race.GetComponent<Race>().legs.Add(leg);
            player = RaceCar("player", -2f, null, leg).GetComponent<CarDragRace>();
            player.isPlayerCar = true;
            player.GetComponent<CarUpgradeData>().nitroCount = 1;
            RaceCar("opponent2", 2f, typeof(CarAI), leg);
        }

        // A car with its driver: the AI, or the race's analytics on the person's first car, which reports
        // a team race too.
        static GameObject RaceCar(string name, float x, Type driver, GameObject leg = null)
        {
            var components = new[] { typeof(PelvaLix.Car), typeof(CarDragRace), typeof(CarRpmInterpolator), typeof(CarUpgradeData), typeof(FakeCarPhysic), driver }.Where(c => c != null).ToArray();
            var car = leg ? Child(leg, name, components) : Root(name, components);
            if (leg)
                Engine.FillPlaceholders(car);
            car.transform.position = new Vector3(x, 0f, 0f);
            return car;
        }

        // The race HUD: the gas, launch and gear-up buttons, nitro, the race time, the progress strip, the
        // launch and shift messages, and the pause button.
        static void Hud(GameObject hud)
        {
            hud.AddComponent<HudParts>();
            var show = hud.AddComponent<HUDControlsShow>();
            show.controls = new List<HUDControlsShow.ControlInfo>();
            foreach (var control in new[] { Race.Controls.GAS, Race.Controls.LAUNCH, Race.Controls.GEAR_UP })
            {
                var button = Child(hud, control.ToString(), typeof(HUDControlButton), typeof(UIButton), typeof(BoxCollider));
                button.GetComponent<HUDControlButton>().control = control;
                show.controls.Add(new HUDControlsShow.ControlInfo { target = button.transform, controlType = { control } });
            }
            var nitroShow = hud.AddComponent<HUDControlShow>();
            nitroShow.target = Child(hud, "NITRO", typeof(NitroButton), typeof(UIButton), typeof(BoxCollider)).transform;
            nitroShow.controlType = Race.Controls.NITRO;
            hud.AddComponent<JoystickButton>();
            var time = Child(hud, "Time", typeof(RaceTimeGroup)).GetComponent<RaceTimeGroup>();
            var progress = Child(hud, "Progress", typeof(RaceProgressMeter)).GetComponent<RaceProgressMeter>();
            // A mark for each leg's car.
            progress.playerMark = new List<GameObject> { Child(progress.gameObject, "PlayerMark"), Child(progress.gameObject, "PlayerMark2") };
            progress.opponentMark = new List<GameObject> { Child(progress.gameObject, "OpponentMark"), Child(progress.gameObject, "OpponentMark2") };
            var messages = Child(hud, "Messages", typeof(Messages));
            Engine.FillPlaceholders(hud);

            time.raceTimeLabel.AddComponent<RaceTimeLabel>();
            time.raceTimeLimitLabel.AddComponent<Animation>();
            time.raceTimeLimitLabel.AddComponent<RaceTimeLimitLabel>();
            foreach (Transform message in messages.transform)
                message.gameObject.AddComponent<Animation>().clip = new AnimationClip { name = message.name, length = 1.5f };
            var pause = hud.GetComponentInChildren<ActionButton>(true);
            pause.action = ActionButton.ActionType.PushScreen;
            pause.actionArgument = "PauseScreen";
            pause.gameObject.AddComponent<UIButton>();
            pause.gameObject.AddComponent<BoxCollider>();
            Engine.FillPlaceholders(hud);
        }

        // Resume goes back to the race; leave loads the garage; the buttons the screen turns on and off
        // carry the Animator it sets.
        static void PauseScreen(GameObject screen)
        {
            screen.AddComponent<global::PauseScreen>();
            Engine.FillPlaceholders(screen);
            foreach (var button in screen.GetComponentsInChildren<UIButton>(true))
            {
                button.gameObject.AddComponent<Animator>();
                button.gameObject.AddComponent<BoxCollider>();
            }
            var leave = screen.transform.Find("exitButton").gameObject.AddComponent<ActionButton>();
            leave.actionArgument = "Garage";
            Child(screen, "resumeButton", typeof(UIButton), typeof(BoxCollider), typeof(ActionButton)).GetComponent<ActionButton>().action = ActionButton.ActionType.PopScreen;
            PauseSettings(screen);
        }

        // The store: the money packs and the product on sale, which ShopDescription hands to Soomla.
        public static GameObject Shop()
        {
            var shop = new GameObject("Shop");
            shop.SetActive(false);
            var description = shop.AddComponent<ShopDescription>();
            Engine.FillPlaceholders(shop);
            description.MoneyPacks.Add(Pack(shop, "gold_pack_1", "Handful of gold", Money.Type.Premium, 100, 0.99));
            description.MoneyPacks.Add(Pack(shop, "gold_pack_2", "Bag of gold", Money.Type.Premium, 600, 4.99));
            description.MoneyPacks.Add(Pack(shop, "cash_pack_1", "Stack of cash", Money.Type.Common, 50000, 1.99));
            var kit = new GameObject("starter_kit").AddComponent<ShopProduct>();
            kit.transform.SetParent(shop.transform, false);
            kit.productMarketId = "starter_kit";
            kit.packName = "Starter kit";
            kit.defaultPrice = 2.99f;
            description.Products.Add(kit);
            return shop;
        }

        static MoneyPack Pack(GameObject shop, string productId, string name, Money.Type type, int amount, double price)
        {
            var pack = new GameObject(productId).AddComponent<MoneyPack>();
            pack.transform.SetParent(shop.transform, false);
            pack.productMarketId = productId;
            pack.packName = name;
            pack.currencyType = type;
            pack.currencyAmount = amount;
            pack.defaultPrice = price;
            return pack;
        }

        // The bank's templates: a money pack button with its labels, a product button that is its own label;
        // its opening animation.
        static void BankScreen(GameObject screen)
        {
            screen.AddComponent<global::BankScreen>();
            screen.AddComponent<Animation>();
            Engine.FillPlaceholders(screen);
            Engine.FillPlaceholders(screen);
            screen.transform.Find("packButton").gameObject.AddComponent<BoxCollider>();
            var product = screen.transform.Find("productButton").gameObject;
            product.AddComponent<UILabel>();
            product.AddComponent<BoxCollider>();
        }

        // The support popup: the request button and the code of the request sent (shown once there is one).
        static void SupportRequest(GameObject screen)
        {
            screen.AddComponent<SupportRequestButton>();
            Engine.FillPlaceholders(screen);
            screen.transform.Find("supportCode").SetParent(screen.transform.Find("supportCodeRoot"), false);
            screen.transform.Find("request").gameObject.AddComponent<BoxCollider>();
        }

        // A child of a scene object being built, or of a prefab.
        // A tip of every kind: its text and the zone that closes it.
        static void MenuTips(GameObject screen)
        {
            var tips = screen.AddComponent<global::MenuTips>();
            foreach (global::MenuTips.TipType type in Enum.GetValues(typeof(global::MenuTips.TipType)))
            {
                var root = Child(screen, type.ToString(), typeof(UILabel));
                root.GetComponent<UILabel>().text = type.ToString();
                tips.tips.Add(new global::MenuTips.MenuTip { type = type, root = root, hitZone = Child(root, "hitZone", typeof(UIButton), typeof(BoxCollider)).GetComponent<UIButton>() });
            }
        }

        static GameObject Child(GameObject parent, string name, params Type[] components)
        {
            var go = roots.Contains(parent.transform.root.gameObject) ? new GameObject(name) : Engine.NewPrefab(name);
            go.transform.SetParent(parent.transform, false);
            foreach (var component in components)
                go.AddComponent(component);
            return go;
        }

        static GameObject Camera()
        {
            var camera = Root("MainCamera", typeof(UnityEngine.Camera));
            camera.tag = "MainCamera";
            return camera;
        }

        static GameObject Root(string name, params Type[] components)
        {
            var go = new GameObject(name);
            go.SetActive(false);
            foreach (var component in components)
                go.AddComponent(component);
            Engine.FillPlaceholders(go);
            roots.Add(go);
            return go;
        }

        static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).SetValue(target, value);
        }
    }
}
