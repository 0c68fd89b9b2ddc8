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
        public static readonly string[] Names = { "ConnectToServer", "Loading", "Tutorial", "Garage" };
        static readonly List<GameObject> roots = new List<GameObject>();

        // Builds the named scene's root objects: inactive, placeholders filled, then activated.
        public static bool Build(string scene)
        {
            switch (scene)
            {
                case "ConnectToServer":
                    Camera();
                    Root("UIRoot", typeof(ScreenController));
                    roots.Add(Shop());
                    Root("Social", typeof(SocialHelper));
                    var manager = Root("ConnectToServer", typeof(GSServerConnectionSceneManager));
                    Set(manager.GetComponent<GSServerConnectionSceneManager>(), "CareerPrefab", CareerPrefab());
                    Set(manager.GetComponent<GSServerConnectionSceneManager>(), "ClientVersionExpiredMsg", "This version of the game is out of date. Please update it.");
                    break;
                case "Loading":
                    Camera();
                    break;
                case "Tutorial":
                    Camera().AddComponent<PostProcessor>();
                    var ui = Root("UIRoot", typeof(ScreenController));
                    ui.GetComponent<ScreenController>().startScreen = "HudParts";
                    InfoDesk(ui);
                    RaceScene();
                    break;
                case "Garage":
                    Camera();
                    Root("Garage", typeof(GarageInitializer));
                    var garageUi = Root("UIRoot", typeof(ScreenController));
                    garageUi.GetComponent<ScreenController>().startScreen = "GarageMenu";
                    InfoDesk(garageUi);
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
                case "BankScreen":
                    BankScreen(prefab);
                    return prefab;
                case "SupportRequest":
                    SupportRequest(prefab);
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
            kit.defaultPrice = 2.99;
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

        // The top bar: its bank buttons open the bank for premium and for common money; the mail button
        // opens the mailbox, its badge (the count inside a container) shows the unread mail.
        static void InfoDesk(GameObject ui)
        {
            var desk = Child(ui, "CarInfoDesk", typeof(CarInfoDesk));
            Engine.FillPlaceholders(ui);
            var deskScript = desk.GetComponent<CarInfoDesk>();
            deskScript.bankButton.gameObject.AddComponent<AddMoney>();
            Set(deskScript.bankCommonButton.gameObject.AddComponent<AddMoney>(), "type", Money.Type.Common);
            var mail = Child(desk, "mailButton", typeof(UIButton), typeof(ActionButton));
            mail.GetComponent<ActionButton>().action = ActionButton.ActionType.PushScreen;
            mail.GetComponent<ActionButton>().actionArgument = "MailScreen";
            var badge = Child(mail, "MailWidget", typeof(MailWidget));
            Engine.FillPlaceholders(ui);
            badge.transform.Find("_unreadedMailCounterLablel").SetParent(badge.transform.Find("_unreadedMailCounterContainer"), false);
        }

        // The bank's templates: a money pack button with its labels, a product button that is its own label.
        static void BankScreen(GameObject screen)
        {
            screen.AddComponent<global::BankScreen>();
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
