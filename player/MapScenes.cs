// The host's table, the map's part: the career's chapter of map levels, the map screen and the team
// race's car select.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Player
{
    public static partial class Scenes
    {
        // One chapter of the map: a story of five levels (the second a team race), a street race and a
        // tournament of two in a row, open after the story as the locked tournament pin counts.
        static void MapChapter(Career careerData)
        {
            // The order of the Sequence calls here and in LessonChapters sets each sequence's
            // position in career.sequences. If the list starts empty, the story is 0, the street
            // race 1, the tournament 2, the slalom 3 and the second chapter 4. MapScreen,
            // LessonMap, LessonChapters and Lessons read these positions by number, so moving a
            // call shifts every pin and lesson onto the wrong sequence.
            var story = Sequence(careerData, "Chapter1", LevelsSequence.RaceEventMode.Story);
            Level(story, "Chapter1_1", LevelData.Difficulty.Easy, 3000f, Opponent("coupe_s2", 17f, "Petrov"));
            // Level returns the LevelData it made, so the second story level can take its two
            // opponents and then its quarter-mile race type in one statement.
            Level(story, "Chapter1_2", LevelData.Difficulty.Medium, 6000f, Opponent("coupe_s2", 16f, "Monty"), Opponent("hatch_s1", 17.5f, "Justin Carr"))
                .raceType = LevelData.RaceType.RACE_1_4_MILE;
            Level(story, "Chapter1_3", LevelData.Difficulty.Easy, 3500f, Opponent("hatch_s1", 17f, "Duke"));
            Level(story, "Chapter1_4", LevelData.Difficulty.Medium, 4000f, Opponent("coupe_s2", 16.5f, "Vega"));
            Level(story, "Chapter1_5", LevelData.Difficulty.Medium, 4500f, Opponent("coupe_s2", 16f, "Rook"));
            var street = Sequence(careerData, "StreetRace1", LevelsSequence.RaceEventMode.StreetRaces);
            street.enableLastLevel = true;
            Level(street, "StreetRace1_1", LevelData.Difficulty.Easy, 1500f, Opponent("hatch_s1", 18f, "Street"));
            // The points component sits on the street sequence's own object. An easy level is
            // weighted 1 and the prize threshold is 2.
            var points = street.gameObject.AddComponent<StreetRacePoints>();
            points.pointsByDifficulty.Add(LevelData.Difficulty.Easy, 1f);
            points.needPointsForPrize.Add(2f);
            // The tournament: open after the story's levels, raced in rounds from a launch (its level stays
            // open, a lost round may be raced again once free), and the next of its sequence once passed.
            var tournament = Sequence(careerData, "Underground1", LevelsSequence.RaceEventMode.Underground);
            // Assigning the story object itself ties the tournament's opening to that sequence
            // instance, whatever its position in the list.
            tournament.requiredSequence = story;
            tournament.enableLastLevel = true;
            var data = tournament.gameObject.AddComponent<TournamentData>();
            // The tournament level has a prize of 0, a hard difficulty and a launch start. It
            // needs 3 wins to pass and allows 1 free restart.
            data.tournamentLevel = Level(tournament, "Underground1_1", LevelData.Difficulty.Hard, 0f, Opponent("coupe_s2", 16.5f, "UNDERGROUND"));
            data.tournamentLevel.startType = LevelData.StartType.Launch;
            data.winsToPass = 3;
            data.freeRestart = 1;
            // The second round's data is a child object, not a second sequence, so it adds nothing
            // to career.sequences. It shares the same LevelData as the first round, so both rounds
            // race one level.
            var next = Child(tournament.gameObject, "Underground2", typeof(TournamentData)).GetComponent<TournamentData>();
            next.tournamentLevel = data.tournamentLevel;
            next.winsToPass = 3;
            next.freeRestart = 1;
            // The list order, first round then second, is the order the TournamentSequence holds
            // them in.
            tournament.gameObject.AddComponent<TournamentSequence>().sequence = new List<TournamentData> { data, next };
            // This call must come after the tournament is added, because LessonChapters takes
            // career.sequences[2] as the slalom's required sequence.
            LessonChapters(careerData);
        }

        static LevelsSequence Sequence(Career career, string name, LevelsSequence.RaceEventMode mode)
        {
            // The name serves as both the child object's name and the sequence's chapterName.
            var sequence = Child(career.gameObject, name, typeof(LevelsSequence)).GetComponent<LevelsSequence>();
            sequence.mode = mode;
            sequence.chapterName = name;
            career.sequences.Add(sequence);
            return sequence;
        }

        /// <summary>
        /// Every level gets the "Drag" scene and the first chapter's car class. Callers override
        /// the class when needed, as the second chapter's story does. With no opponents, the params
        /// array is empty and AddRange adds nothing.
        /// </summary>
        static LevelData Level(LevelsSequence sequence, string name, LevelData.Difficulty difficulty, float prize, params LevelData.OpponentCar[] opponents)
        {
            var level = Child(sequence.gameObject, name, typeof(LevelData)).GetComponent<LevelData>();
            level.sceneName = "Drag";
            level.carClass = InfoCarData.CarClass.Chapter1;
            level.difficulty = difficulty;
            level.prize = prize;
            level.opponentData.AddRange(opponents);
            // The level keeps a back-reference to its sequence and is appended to it, so a level's
            // index follows the order of the Level calls.
            level.levelsSequence = sequence;
            sequence.levelsSequence.Add(level);
            return level;
        }

        static LevelData.OpponentCar Opponent(string car, float time, string driver)
        {
            // The first constructor argument is fixed, and the lap time is set by the initializer
            // after construction.
            return new LevelData.OpponentCar("opponent", car, driver) { Time = time };
        }

        // The map: the chapter's page with a pin of each of the career's sequences, the locked tournament
        // and a point of each story level; the race button, the tournament bar and the way back.
        static void MapScreen(GameObject screen)
        {
            var map = screen.AddComponent<global::MapScreen>();
            // The selector has to exist first, because each chapter's page is created as its child
            // and added to its maps.
            map.mapSelector = Child(screen, "mapSelector", typeof(MapSelector)).GetComponent<MapSelector>();
            var page = Child(map.mapSelector.gameObject, "Chapter1", typeof(MapLevelSelector), typeof(UIWidget)).GetComponent<MapLevelSelector>();
            map.mapSelector.maps.Add(page);
            var sequences = global::Career.instance.sequences;
            // Pins bind to sequences by position in Career.instance.sequences, so MapChapter must
            // already have filled that list.
            var story = Pin<MapPin>(page, "StoryPin", MapPin.GameMode.Story, sequences[0]);
            Pin<MapPinStreetRace>(page, "StreetRacePin", MapPin.GameMode.Ladder, sequences[1]).streetRaceData = sequences[1].GetComponent<StreetRacePoints>();
            var tournament = Pin<MapPinTournament>(page, "TournamentPin", MapPin.GameMode.Tournament, sequences[2]);
            var tickets = new List<MapPinTournament.Ticket>();
            // This builds three tickets, i = 0 to 2. Each pairs an on label "ticket"+i with an off
            // label "noTicket"+i.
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
            // This adds one point per story level, so MapChapter's five Chapter1 levels give five
            // points. Each point holds its LevelData and uses its own UIImageButton as its button.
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
            // LessonMap runs before the placeholders are filled, so the pins, toggles and chapter
            // page it adds are filled as well.
            LessonMap(map, page);
            Engine.FillPlaceholders(screen);
            Engine.FillPlaceholders(screen); // the timers' labels
            // The children are copied to an array first, because reparenting while iterating the
            // transform would change the set being walked. This runs after filling, so filled
            // parts also move under root. Root itself stays where it is.
            foreach (var part in locked.transform.Cast<Transform>().ToArray())
                if (part.name != "root")
                    part.SetParent(locked.transform.Find("root"), false);
            // These labels are read from fields by reflection with Get. If a field is missing or
            // still null, the cast or the .text access throws.
            Get<UILabel>(locked, "raceCountLabel").text = "%num% career races to go";
            Get<UILabel>(locked, "soonBeAvailableLabel").text = "Championship to be announced soon";
            Get<UILabel>(locked, "startInLabel").text = "Championship starts in:";
        }

        // The team race's car select, a screen of the garage's UI: the cars and opponents, the car list,
        // each button in the group the screen shows for it, and the difficulty icons. The rental car is
        // a car of the next class; the precaches hold the shop cars' and the rental car's figures.
        static void SecondCarSelect(GameObject ui)
        {
            // The car select is built as a child of the given UI object rather than on a screen of
            // its own.
            var screen = Child(ui, "SecondCarSelect", typeof(global::SecondCarSelect)).GetComponent<global::SecondCarSelect>();
            screen.switchCars = Child(Child(screen.gameObject, "switchGroup"), "switchCars", typeof(UIButton), typeof(BoxCollider)).GetComponent<UIButton>();
            screen.buyCarGroup = Child(screen.gameObject, "buyCarGroup");
            screen.buyButton = Child(screen.buyCarGroup, "buyButton", typeof(UIButton), typeof(BoxCollider)).GetComponent<UIButton>();
            screen.buyRaceGroup = Child(screen.gameObject, "buyRaceGroup");
            screen.oneRaceButton = Child(screen.buyRaceGroup, "oneRaceButton", typeof(UIButton), typeof(BoxCollider)).GetComponent<UIButton>();
            screen.raceGroup = Child(screen.gameObject, "raceGroup");
            screen.raceButton = Child(screen.raceGroup, "raceButton", typeof(UIButton), typeof(BoxCollider)).GetComponent<UIButton>();
            Child(screen.gameObject, "backButton", typeof(UIButton), typeof(BoxCollider), typeof(ActionButton)).GetComponent<ActionButton>().action = ActionButton.ActionType.PopScreen;
            // There are three difficulty icons. Each is a UILabel named after its difficulty.
            screen.diffiIcons = new List<UIWidget>();
            foreach (var difficulty in new[] { "Easy", "Hard", "Extreme" })
                screen.diffiIcons.Add(Child(screen.gameObject, difficulty, typeof(UILabel)).GetComponent<UILabel>());
            screen.kristiCar = "muscle_v8";
            Engine.FillPlaceholders(screen.gameObject);
            Engine.FillPlaceholders(screen.gameObject); // the car icons' labels
            // The cast holds because every entry added above is a UILabel. Each label shows its
            // own object name.
            foreach (var icon in screen.diffiIcons)
                ((UILabel)icon).text = icon.name;
            // These are format strings with two slots, one per car of a pair.
            screen.playerCars.text = "{0} & {1}";
            screen.opponentCars.text = "{0} & {1}";
            // Shop cars are precached with silver upgrades. The rental car below is precached with
            // race-grade upgrades.
            screen.precache.installUpgrades = UpgradeData2.UpgradeGrade.Silver;
            // Precached takes the rating first, then the race times; each car here gets three
            // times.
            screen.precache.cache.Add(Precached("hatch_s1", 2.05f, 10.45f, 16.18f));
            screen.precache.cache.Add(Precached("coupe_s2", 2.45f, 10.05f, 15.58f));
            screen.precache.cache.Add(Precached("sedan_t3", 3.25f, 9.25f, 14.38f));
            screen.kristiPrecache.installUpgrades = UpgradeData2.UpgradeGrade.Race;
            screen.kristiPrecache.cache.Add(Precached("muscle_v8", 4.95f, 8.03f, 12.55f));
        }

        static CarInfoPrecache.Item Precached(string car, float rating, params float[] times)
        {
            // ToList copies the params array into the item's list.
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
            // The pin object gets the pin type, a toggle, a collider and a widget. It is added to
            // page.pins, and its toggle joins group 1.
            var pin = Child(page.gameObject, name, typeof(T), typeof(UIToggle), typeof(BoxCollider), typeof(UIWidget)).GetComponent<T>();
            // NGUI toggles that share a nonzero group act as one radio set, so only one pin on the
            // map is selected at a time.
            pin.GetComponent<UIToggle>().group = 1;
            pin.gameMode = mode;
            pin.levels = levels;
            page.pins.Add(pin);
            return pin;
        }

        static T Get<T>(object target, string field)
        {
            // GetField with these flags finds public or non-public instance fields on the runtime
            // type. It does not find private fields declared on a base class. A missing field
            // makes GetField return null, and the GetValue call then throws.
            return (T)target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).GetValue(target);
        }
    }
}
