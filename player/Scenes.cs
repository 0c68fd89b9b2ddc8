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
        public static readonly string[] Names = { "ConnectToServer", "Loading", "Tutorial", "Garage", "Drag" };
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
                    var career = CareerPrefab();
                    Set(manager.GetComponent<GSServerConnectionSceneManager>(), "CareerPrefab", career);
                    Championship(career.GetComponent<Career>());
                    Set(manager.GetComponent<GSServerConnectionSceneManager>(), "ClientVersionExpiredMsg", "This version of the game is out of date. Please update it.");
                    break;
                case "Loading":
                    Camera();
                    break;
                case "Tutorial":
                case "Drag":
                    Camera().AddComponent<PostProcessor>();
                    var ui = Root("UIRoot", typeof(ScreenController));
                    ui.GetComponent<ScreenController>().startScreen = "HudParts";
                    Child(ui, "CarInfoDesk", typeof(CarInfoDesk));
                    Engine.FillPlaceholders(ui);
                    RaceScene();
                    break;
                case "Garage":
                    Camera();
                    Root("GarageInitializer", typeof(GarageInitializer));
                    var garageUi = Root("UIRoot", typeof(ScreenController));
                    garageUi.GetComponent<ScreenController>().startScreen = "GarageMenu";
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
                case "GarageMenu":
                    GarageMenu(prefab);
                    return prefab;
                case "MapScreen":
                    MapScreen(prefab);
                    return prefab;
                default:
                    return null;
            }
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
            Engine.FillPlaceholders(career);
            level.levelsSequence = null; // the first tutorial is in no sequence

            // One chapter of the map: a story of two levels (the second a team race), a street race
            // and a tournament.
            var careerData = career.GetComponent<Career>();
            var story = Sequence(careerData, "Chapter1", LevelsSequence.RaceEventMode.Story);
            Level(story, "Chapter1_1", LevelData.Difficulty.Easy, 3000f, Opponent("coupe_s2", 17f, "Petrov"));
            Level(story, "Chapter1_2", LevelData.Difficulty.Medium, 6000f, Opponent("coupe_s2", 16f, "Monty"), Opponent("hatch_s1", 17.5f, "Justin Carr"))
                .raceType = LevelData.RaceType.RACE_1_4_MILE;
            var street = Sequence(careerData, "StreetRace1", LevelsSequence.RaceEventMode.StreetRaces);
            street.enableLastLevel = true;
            Level(street, "StreetRace1_1", LevelData.Difficulty.Easy, 1500f, Opponent("hatch_s1", 18f, "Street"));
            var points = street.gameObject.AddComponent<StreetRacePoints>();
            points.pointsByDifficulty.Add(LevelData.Difficulty.Easy, 1f);
            points.needPointsForPrize.Add(2f);
            var tournament = Sequence(careerData, "Underground1", LevelsSequence.RaceEventMode.Underground);
            var data = tournament.gameObject.AddComponent<TournamentData>();
            data.tournamentLevel = Level(tournament, "Underground1_1", LevelData.Difficulty.Hard, 0f, Opponent("coupe_s2", 16.5f, "UNDERGROUND"));
            data.winsToPass = 3;
            return career;
        }

        static LevelsSequence Sequence(Career career, string name, LevelsSequence.RaceEventMode mode)
        {
            var sequence = Child(career.gameObject, name, typeof(LevelsSequence)).GetComponent<LevelsSequence>();
            sequence.mode = mode;
            sequence.chapterName = name;
            career.sequences.Add(sequence);
            return sequence;
        }

        static LevelData Level(LevelsSequence sequence, string name, LevelData.Difficulty difficulty, float prize, params LevelData.OpponentCar[] opponents)
        {
            var level = Child(sequence.gameObject, name, typeof(LevelData)).GetComponent<LevelData>();
            level.sceneName = "Drag";
            level.carClass = InfoCarData.CarClass.Chapter1;
            level.difficulty = difficulty;
            level.prize = prize;
            level.opponentData.AddRange(opponents);
            level.levelsSequence = sequence;
            sequence.levelsSequence.Add(level);
            return level;
        }

        static LevelData.OpponentCar Opponent(string car, float time, string driver)
        {
            return new LevelData.OpponentCar("opponent", car, driver) { Time = time };
        }

        // The championship client, at the server stand-in's address; its tournament is the career's.
        static void Championship(Career career)
        {
            var championship = Root("Championship", typeof(global::Championship)).GetComponent<global::Championship>();
            var serverSettings = System.IO.File.ReadAllText(System.IO.Path.Combine(Engine.ResourcesPath, "ServerStandIn.json"));
            championship.productionAddr = JsonUtility.FromJson<ServerStandInSettings>(serverSettings).championshipUrl;
            championship.tournamentLevel = career.sequences.Find(s => s.mode == LevelsSequence.RaceEventMode.Underground);
        }

        [Serializable]
        class ServerStandInSettings
        {
            public string championshipUrl;
        }

        // The garage's race button opens the map.
        static void GarageMenu(GameObject screen)
        {
            screen.AddComponent<global::GarageMenu>();
            Engine.FillPlaceholders(screen);
            var race = Child(screen, "raceButton", typeof(UIButton), typeof(BoxCollider), typeof(ActionButton)).GetComponent<ActionButton>();
            race.action = ActionButton.ActionType.PushScreen;
            race.actionArgument = "MapScreen";
        }

        // The map: the chapter's page with a pin of each of the career's sequences, the locked tournament
        // and a point of each story level; the race button, the tournament bar and the way back.
        static void MapScreen(GameObject screen)
        {
            var map = screen.AddComponent<global::MapScreen>();
            map.mapSelector = Child(screen, "mapSelector", typeof(MapSelector)).GetComponent<MapSelector>();
            var page = Child(map.mapSelector.gameObject, "Chapter1", typeof(MapLevelSelector), typeof(UIWidget)).GetComponent<MapLevelSelector>();
            map.mapSelector.maps.Add(page);
            var sequences = global::Career.instance.sequences;
            var story = Pin<MapPin>(page, "StoryPin", MapPin.GameMode.Story, sequences[0]);
            Pin<MapPinStreetRace>(page, "StreetRacePin", MapPin.GameMode.Ladder, sequences[1]).streetRaceData = sequences[1].GetComponent<StreetRacePoints>();
            var tournament = Pin<MapPinTournament>(page, "TournamentPin", MapPin.GameMode.Tournament, sequences[2]);
            var tickets = new List<MapPinTournament.Ticket>();
            for (int i = 0; i < 3; i++)
                tickets.Add(new MapPinTournament.Ticket { on = Label(tournament.gameObject, "ticket" + i, "ticket"), off = Label(tournament.gameObject, "noTicket" + i, "used") });
            Set(tournament, "tickets", tickets);
            // The locked tournament is no pin to choose: it shows its root while the tournament pin is hidden.
            var locked = Child(page.gameObject, "TournamentLockedPin", typeof(MapPinTournamentLocked), typeof(UIWidget)).GetComponent<MapPinTournamentLocked>();
            locked.gameMode = MapPin.GameMode.Tournament;
            locked.levels = sequences[2];
            Set(locked, "tournamentPin", tournament);
            Set(locked, "careerPin", story);
            Set(locked, "root", Child(locked.gameObject, "root", typeof(UIWidget)));
            foreach (var level in sequences[0].levelsSequence)
            {
                var point = Child(page.gameObject, "Point" + level.name, typeof(LevelMapPoint), typeof(UIImageButton), typeof(UISprite), typeof(BoxCollider), typeof(ActionButton)).GetComponent<LevelMapPoint>();
                point.levelData = level;
                point.button = point.GetComponent<UIImageButton>();
                Child(point.gameObject, "label", typeof(UILabel));
            }
            map.raceButton = Child(screen, "raceButton", typeof(UIButton), typeof(BoxCollider)).GetComponent<UIButton>();
            Child(screen, "backButton", typeof(UIButton), typeof(BoxCollider), typeof(ActionButton)).GetComponent<ActionButton>().action = ActionButton.ActionType.PopScreen;
            map.tournamentBar = Child(screen, "tournamentBar", typeof(TournamentBar)).GetComponent<TournamentBar>();
            var pay = Child(map.tournamentBar.gameObject, "payRaceGroup");
            map.tournamentBar.payRaceGroup = pay;
            map.tournamentBar.raceBuyButton = Child(pay, "raceBuyButton", typeof(UIButton), typeof(BoxCollider)).GetComponent<UIButton>();
            map.tournamentBar.racePriceLabel = Child(pay, "racePriceLabel", typeof(UILabel)).GetComponent<UILabel>();
            Engine.FillPlaceholders(screen);
            Engine.FillPlaceholders(screen); // the timers' labels
            foreach (var part in locked.transform.Cast<Transform>().ToArray())
                if (part.name != "root")
                    part.SetParent(locked.transform.Find("root"), false);
            Get<UILabel>(locked, "raceCountLabel").text = "%num% career races to go";
            Get<UILabel>(locked, "soonBeAvailableLabel").text = "Championship to be announced soon";
            Get<UILabel>(locked, "startInLabel").text = "Championship starts in:";
        }

        // The team race's car select, a screen of the garage's UI: the cars and opponents, the car list,
        // each button in the group the screen shows for it, and the difficulty icons. The rental car is
        // a car of the next class; the precaches hold the shop cars' and the rental car's figures.
        static void SecondCarSelect(GameObject ui)
        {
            var screen = Child(ui, "SecondCarSelect", typeof(global::SecondCarSelect)).GetComponent<global::SecondCarSelect>();
            screen.switchCars = Child(Child(screen.gameObject, "switchGroup"), "switchCars", typeof(UIButton), typeof(BoxCollider)).GetComponent<UIButton>();
            screen.buyCarGroup = Child(screen.gameObject, "buyCarGroup");
            screen.buyButton = Child(screen.buyCarGroup, "buyButton", typeof(UIButton), typeof(BoxCollider)).GetComponent<UIButton>();
            screen.buyRaceGroup = Child(screen.gameObject, "buyRaceGroup");
            screen.oneRaceButton = Child(screen.buyRaceGroup, "oneRaceButton", typeof(UIButton), typeof(BoxCollider)).GetComponent<UIButton>();
            screen.raceGroup = Child(screen.gameObject, "raceGroup");
            screen.raceButton = Child(screen.raceGroup, "raceButton", typeof(UIButton), typeof(BoxCollider)).GetComponent<UIButton>();
            Child(screen.gameObject, "backButton", typeof(UIButton), typeof(BoxCollider), typeof(ActionButton)).GetComponent<ActionButton>().action = ActionButton.ActionType.PopScreen;
            screen.diffiIcons = new List<UIWidget>();
            foreach (var difficulty in new[] { "Easy", "Hard", "Extreme" })
                screen.diffiIcons.Add(Child(screen.gameObject, difficulty, typeof(UILabel)).GetComponent<UILabel>());
            screen.kristiCar = "muscle_v8";
            Engine.FillPlaceholders(screen.gameObject);
            Engine.FillPlaceholders(screen.gameObject); // the car icons' labels
            foreach (var icon in screen.diffiIcons)
                ((UILabel)icon).text = icon.name;
            screen.playerCars.text = "{0} & {1}";
            screen.opponentCars.text = "{0} & {1}";
            screen.precache.installUpgrades = UpgradeData2.UpgradeGrade.Silver;
            screen.precache.cache.Add(Precached("hatch_s1", 2.5f, 12.4f, 19.2f));
            screen.precache.cache.Add(Precached("coupe_s2", 3.2f, 11.6f, 17.9f));
            screen.precache.cache.Add(Precached("sedan_t3", 4.4f, 10.5f, 16.2f));
            screen.kristiPrecache.installUpgrades = UpgradeData2.UpgradeGrade.Race;
            screen.kristiPrecache.cache.Add(Precached("muscle_v8", 5.6f, 9.6f, 14.8f));
        }

        static CarInfoPrecache.Item Precached(string car, float rating, params float[] times)
        {
            return new CarInfoPrecache.Item { carId = car, rating = rating, raceTimes = times.ToList() };
        }

        static UILabel Label(GameObject parent, string name, string text)
        {
            var label = Child(parent, name, typeof(UILabel)).GetComponent<UILabel>();
            label.text = text;
            return label;
        }

        static T Pin<T>(MapLevelSelector page, string name, MapPin.GameMode mode, LevelsSequence levels) where T : MapPin
        {
            var pin = Child(page.gameObject, name, typeof(T), typeof(UIToggle), typeof(BoxCollider), typeof(UIWidget)).GetComponent<T>();
            pin.GetComponent<UIToggle>().group = 1;
            pin.gameMode = mode;
            pin.levels = levels;
            page.pins.Add(pin);
            return pin;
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

        static T Get<T>(object target, string field)
        {
            return (T)target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).GetValue(target);
        }

        static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).SetValue(target, value);
        }
    }
}
