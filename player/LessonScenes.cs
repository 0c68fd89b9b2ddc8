// The host's table, the career lessons' part: the lessons on the career, the map's slalom, upgrade shop
// and black market pins with the slalom's difficulty and the next chapter's page, and the screens the
// lessons lead through (the tournament's, the black market's, the upgrade shop's).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Player
{
    public static partial class Scenes
    {
        // The chapter's slaloms (an easy and a medium level), open once the tournament is won; the second
        // chapter's story, open once the slaloms are.
        static void LessonChapters(Career career)
        {
            var slalom = Sequence(career, "Slalom1", LevelsSequence.RaceEventMode.Division);
            slalom.requiredSequence = career.sequences[2];
            Level(slalom, "Slalom1_1", LevelData.Difficulty.Easy, 2000f, Opponent("hatch_s1", 17.5f, "Slalom"));
            Level(slalom, "Slalom1_2", LevelData.Difficulty.Medium, 4000f, Opponent("coupe_s2", 16.5f, "Slalom"));
            var story = Sequence(career, "Chapter2", LevelsSequence.RaceEventMode.Story);
            story.chapter = 2;
            story.requiredSequence = slalom;
            Level(story, "Chapter2_1", LevelData.Difficulty.Easy, 8000f, Opponent("sedan_t3", 14f, "Boss")).carClass = InfoCarData.CarClass.Chapter2;
        }

        // The lessons after the first race: the slalom pin's, the next chapter's, the team race's result and
        // the race after the upgrades (on the street race), the tournament's, and the present after the
        // first slalom with the black market.
        static void Lessons(GameObject career)
        {
            var sequences = career.GetComponent<Career>().sequences;
            var slalom = sequences[3].levelsSequence[0];
            var gameMode = career.AddComponent<TutorialGameMode>();
            gameMode.tipType = global::MenuTips.TipType.Slalom1;
            gameMode.gameMode = MapPin.GameMode.Slalom;
            gameMode.level = slalom;
            gameMode.check = TutorialGameMode.LevelCheck.Played;
            gameMode.tutorialEvent = GameEvents.Event.TutorialDivisionUnlock;
            career.AddComponent<TutorialNextMap>();
            career.AddComponent<TutorialKristineLevel>().levels = new List<LevelData> { sequences[0].levelsSequence[1] };
            var upgradeRace = career.AddComponent<TutorialUpgradeRace>();
            upgradeRace.tipType = global::MenuTips.TipType.UpgradeRace;
            upgradeRace.gameMode = MapPin.GameMode.Ladder;
            upgradeRace.tutorialEvent = GameEvents.Event.TutorialStreetRaceUnlock;
            career.AddComponent<TutorialUnderground>();
            var present = career.AddComponent<TutorialPresentAfterFirstSlalomWithBlackMarket>();
            present.completedLevel = slalom;
            present.moneyPresent = Child(career, "bankPresent", typeof(MoneyPack)).GetComponent<MoneyPack>();
            present.moneyPresent.currencyType = Money.Type.Common;
            present.moneyPresent.currencyAmount = 20000;
            Engine.FillPlaceholders(career);
        }

        // The map's slalom pin with its difficulty (easy on), the upgrade shop's and the black market's pins
        // (a touch opens their screens), the race button's animation, and the second chapter's page (a drag
        // pages the map).
        static void LessonMap(global::MapScreen map, MapLevelSelector page)
        {
            var sequences = global::Career.instance.sequences;
            Pin<MapPin>(page, "SlalomPin", MapPin.GameMode.Slalom, sequences[3]);
            var shop = Pin<MapPinShop>(page, "UpgradeShopPin", MapPin.GameMode.UpgradeShop, sequences[3]);
            shop.carClass = InfoCarData.CarClass.Chapter1;
            var open = shop.gameObject.AddComponent<ActionButton>();
            open.action = ActionButton.ActionType.PushScreen;
            open.actionArgument = "UpgradeShop";
            map.blackMarketPin = Child(page.gameObject, "BlackMarketPin", typeof(MapPinBlackMarket), typeof(UIWidget)).GetComponent<MapPinBlackMarket>();
            map.blackMarketPin.gameMode = MapPin.GameMode.BlackMarket;
            map.blackMarketPin.levels = sequences[3];
            Button(map.blackMarketPin.gameObject, ActionButton.ActionType.PushScreen, "BlackMarketScreen");
            map.difficultySelector = Child(map.gameObject, "difficultySelector", typeof(ToggleSelector)).GetComponent<ToggleSelector>();
            foreach (var difficulty in new[] { "Easy", "Medium" })
            {
                var toggle = Child(map.difficultySelector.gameObject, difficulty, typeof(UIToggle), typeof(BoxCollider)).GetComponent<UIToggle>();
                toggle.group = 4;
                toggle.startsActive = difficulty == "Easy";
                map.difficultySelector.toggles.Add(toggle);
            }
            map.raceButton.gameObject.AddComponent<Animator>();
            map.mapSelector.gameObject.AddComponent<BoxCollider>(); // a drag across the map turns its page
            var chapter2 = Child(map.mapSelector.gameObject, "Chapter2", typeof(MapLevelSelector), typeof(UIWidget)).GetComponent<MapLevelSelector>();
            map.mapSelector.maps.Add(chapter2);
            Pin<MapPin>(chapter2, "StoryPin", MapPin.GameMode.Story, sequences[4]);
        }

        // The lessons' screens, their buttons and toggles with colliders (the lessons turn them off and on);
        // false for a prefab they do not know.
        static bool LessonPrefab(GameObject prefab, string path)
        {
            switch (path)
            {
                case "UndergroundVsScreen":
                    prefab.AddComponent<global::UndergroundVsScreen>();
                    break;
                // A cell for each booster sold for a round: its button (its icon, text and the free look),
                // price and rounds, a toggle each in the selector.
                case "UndergroundBoosterScreen":
                    var boosters = prefab.AddComponent<global::UndergroundBoosterScreen>();
                    Engine.FillPlaceholders(prefab);
                    foreach (var type in new[] { BoosterData.Type.Nitromethane, BoosterData.Type.VPBooster })
                    {
                        var cell = Child(prefab, type.ToString(), typeof(UIToggle));
                        boosters.toggleSelector.toggles.Add(cell.GetComponent<UIToggle>());
                        cell.GetComponent<UIToggle>().group = 6;
                        var buy = Child(cell, "buyButton", typeof(UIButton));
                        Label(buy, "button_icon", "icon");
                        Label(buy, "button_txt", "BUY");
                        Label(buy, "button_get", "GET").gameObject.SetActive(false);
                        boosters.cells.Add(new global::UndergroundBoosterScreen.Cell { type = type, buyButton = buy.GetComponent<UIButton>(), priceLabel = Label(cell, "price", ""), roundsLabel = Label(cell, "rounds", "") });
                    }
                    break;
                // The iron and the platinum crate, each a button with its price (premium).
                case "BlackMarketScreen":
                    var market = prefab.AddComponent<global::BlackMarketScreen>();
                    market.ironX1Pack = Crate(prefab, "ironX1Pack", global::BlackMarketScreen.PackType.Iron, 10);
                    market.platinumX1Pack = Crate(prefab, "platinumX1Pack", global::BlackMarketScreen.PackType.Platinum, 50);
                    break;
                case "ResultScreen":
                case "BlackMarketRewardScreen":
                case "BlackMarketWinPopUp":
                    prefab.AddComponent(Type.GetType(path + ", Assembly-CSharp"));
                    break;
                // The chapter's packs: street parts for money, race parts for premium; a button for each.
                case "UpgradeShop":
                    var shop = prefab.AddComponent<global::UpgradeShop>();
                    shop.packs.all.Add(UpgradePack(prefab, "streetPack", new Money(3000, 0), UpgradeData2.UpgradeGrade.Silver, UpgradeData2.UpgradeCategory.Engine, UpgradeData2.UpgradeCategory.Tires));
                    shop.packs.all.Add(UpgradePack(prefab, "racePack", new Money(0, 20), UpgradeData2.UpgradeGrade.Race, UpgradeData2.UpgradeCategory.Engine));
                    for (int i = 0; i < 2; i++)
                    {
                        var button = Child(prefab, "pack" + i, typeof(UIButton));
                        shop.uiPacks.Add(new global::UpgradeShop.UIPack { button = button.GetComponent<UIButton>(), priceLabel = Label(button, "price", "") });
                    }
                    break;
                case "UpgradeShopShow":
                    prefab.AddComponent<global::UpgradeShopShow>();
                    Engine.FillPlaceholders(prefab);
                    prefab.GetComponentInChildren<Animation>(true).clip = new AnimationClip { name = "open", length = 1.5f };
                    break;
                default:
                    return false;
            }
            Engine.FillPlaceholders(prefab);
            Engine.FillPlaceholders(prefab);
            foreach (var button in prefab.GetComponentsInChildren<UIButton>(true))
                button.gameObject.AddComponent<BoxCollider>();
            foreach (var toggle in prefab.GetComponentsInChildren<UIToggle>(true))
                toggle.gameObject.AddComponent<BoxCollider>();
            return true;
        }

        static global::BlackMarketScreen.Pack Crate(GameObject screen, string name, global::BlackMarketScreen.PackType type, int premium)
        {
            var button = Child(screen, name, typeof(UIButton));
            return new global::BlackMarketScreen.Pack { type = type, button = button, priceLabel = Label(button, "price", ""), price = new Money(0, premium) };
        }

        // A pack of cards of the grade, one of each category, for the first chapter's class.
        static UpgradePack UpgradePack(GameObject shop, string name, Money price, UpgradeData2.UpgradeGrade grade, params UpgradeData2.UpgradeCategory[] categories)
        {
            var pack = Child(shop, name, typeof(UpgradePack)).GetComponent<UpgradePack>();
            pack.carClass = InfoCarData.CarClass.Chapter1;
            pack.price = price;
            foreach (var category in categories)
                pack.rewards.Add(new Reward(Reward.Type.UpgradeCard) { carClass = pack.carClass, upgradeCategory = category, upgradeGrade = grade });
            return pack;
        }
    }
}
