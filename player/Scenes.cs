// The host's table of scene and prefab content: what each scene or prefab name that the game loads
// carries (which game components on which objects, and only the field values a job needs). In Unity
// this comes from the scene and prefab files; everything else is a blank placeholder.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Player
{
    public static class Scenes
    {
        public static readonly string[] Names = { "ConnectToServer", "Loading", "Tutorial", "Garage", "Underground" };
        static readonly List<GameObject> roots = new List<GameObject>();

        // Builds the named scene's root objects: inactive, placeholders filled, then activated.
        public static bool Build(string scene)
        {
            switch (scene)
            {
                case "ConnectToServer":
                    Camera();
                    Root("UIRoot", typeof(ScreenController));
                    Root("Shop", typeof(ShopDescription));
                    Root("Social", typeof(SocialHelper));
                    var manager = Root("ConnectToServer", typeof(GSServerConnectionSceneManager));
                    Set(manager.GetComponent<GSServerConnectionSceneManager>(), "CareerPrefab", CareerPrefab());
                    Set(manager.GetComponent<GSServerConnectionSceneManager>(), "ClientVersionExpiredMsg", "This version of the game is out of date. Please update it.");
                    break;
                case "Loading":
                    Camera();
                    break;
                case "Tutorial":
                case "Underground":
                    Camera().AddComponent<PostProcessor>();
                    var ui = Root("UIRoot", typeof(ScreenController));
                    ui.GetComponent<ScreenController>().startScreen = "HudParts";
                    var desk = Child(ui, "CarInfoDesk", typeof(CarInfoDesk)).GetComponent<CarInfoDesk>();
                    Engine.FillPlaceholders(ui);
                    ChampionshipDesk(desk);
                    RaceScene();
                    break;
                case "Garage":
                    Camera();
                    Root("UIRoot", typeof(ScreenController)).GetComponent<ScreenController>().startScreen = "GarageMenu";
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
            switch (path)
            {
                case "LoadingScreen2":
                    prefab.AddComponent<LoadingScreen>();
                    return prefab;
                case "Settings":
                    prefab.AddComponent<Settings>().startCar = "hatch_s1";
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
                    return null;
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
        // pin; its buttons to the rules, the results, the lottery and the jackpot.
        static void UndergroundScreen(GameObject screen)
        {
            screen.AddComponent<global::UndergroundScreen>();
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
            var story = Championship(career, level);
            Engine.FillPlaceholders(career);
            level.levelsSequence = null; // the first tutorial is in no sequence
            story.requiredSequence = null;
            return career;
        }

        // A drag race: the race with its stages, a quarter-mile track, the person's car and one opponent.
        static void RaceScene()
        {
            var stages = Child(Root("Race", typeof(Race), typeof(RaceStats), typeof(WinConditionalController)), "Stages", typeof(StagesManager));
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
        }

        static GameObject RaceCar(string name, float x, Type driver)
        {
            var car = Root(name, typeof(PelvaLix.Car), typeof(CarDragRace), typeof(CarRpmInterpolator), typeof(CarUpgradeData), typeof(FakeCarPhysic), driver);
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
            progress.playerMark = new List<GameObject> { Child(progress.gameObject, "PlayerMark") };
            progress.opponentMark = new List<GameObject> { Child(progress.gameObject, "OpponentMark") };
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
