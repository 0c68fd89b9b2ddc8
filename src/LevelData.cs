using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One level: the scene it races in, the dialogue shown while it loads and what the map shows for
/// it. A level counts as won by its name in the profile's stats.
/// </summary>
public class LevelData : MonoBehaviour
{
    public enum Style
    {
        Default
    }

    public enum StartType
    {
        Default,
        Launch
    }

    public enum RaceType
    {
        Drag,
        BurnOut,
        RACE_1_4_MILE
    }

    public enum RaceDifficulty
    {
        Easy,
        Hard,
        Extreme
    }

    /// <summary>
    /// A car of the level: an opponent's car with its time over the race's distance, or one of the
    /// person's team cars, with the driver's name and the paint and upgrades it races with.
    /// </summary>
    [Serializable]
    public class OpponentCar
    {
        public string name;
        public string car;
        public string storyName;
        public float Time;
        public bool DefinePaint;
        public int PresetId;
        [NonSerialized]
        public UpgradeData2.UpgradeList upgrades;
        [NonSerialized]
        public float RuntimeRating;

        public OpponentCar()
        {
        }

        public OpponentCar(string name, string car, string storyName)
        {
            this.name = name;
            this.car = car;
            this.storyName = storyName;
        }
    }

    public enum Difficulty
    {
        Nothing,
        Easy,
        Medium,
        Hard
    }

    [Serializable]
    public class Comics
    {
        public enum PersonList
        {
            DaFly,
            FettyWap,
            Monty,
            Petrov,
            JustinCarr,
            UNDERGROUND,
            CustomComics
        }

        [Serializable]
        public class Phrase
        {
            public enum PhraseAction
            {
                Nothing,
                AddRewards
            }

            public PersonList person;
            public PhraseAction action;
            public string text;
            public List<Reward> additionalRewards = new List<Reward>();
        }

        public List<Phrase> phrases = new List<Phrase>();
        public Style style;
        public bool showLastButton;
    }

    public string sceneName;
    public Comics comics = new Comics();
    public Difficulty difficulty;
    public InfoCarData.CarClass carClass;
    public Comics.PersonList personOnMap;
    public bool restartable = true;
    public RaceType raceType;
    public StartType startType;
    public List<OpponentCar> opponentData = new List<OpponentCar>();
    /// <summary>
    /// The person's cars of a team race, filled when the race starts.
    /// </summary>
    [NonSerialized]
    public List<OpponentCar> playerData = new List<OpponentCar>();
    /// <summary>
    /// The race's length in miles.
    /// </summary>
    public float RaceDistance = 0.25f;
    /// <summary>
    /// The sequence this level is played in, if any.
    /// </summary>
    public LevelsSequence levelsSequence;
    /// <summary>
    /// The money a won race pays.
    /// </summary>
    public float prize;

    public bool IsRestartable()
    {
        return restartable;
    }

    /// <summary>
    /// The time to beat: the fastest opponent's, 0 without opponents.
    /// </summary>
    public float CurrentRaceBaseTime()
    {
        float time = 0f;
        foreach (OpponentCar opponent in opponentData)
        {
            if (time == 0f || opponent.Time < time)
                time = opponent.Time;
        }
        return time;
    }

    /// <summary>
    /// How hard the race is for the current car: its quarter-mile time (as the team race reads it)
    /// against the fastest opponent's, by the margins of LevelDataCommon.
    /// </summary>
    public RaceDifficulty GetRaceDifficulty()
    {
        float time = (float)Settings.Instance.currentCar.DragTimes[1].TypeTime[0];
        float opponentTime = CurrentRaceBaseTime();
        LevelDataCommon.DifficultyInfo margin = LevelDataCommon.Instance.Get(RaceType.Drag, RaceDistance);
        if (time + margin.to < opponentTime)
            return RaceDifficulty.Easy;
        if (time + margin.from < opponentTime)
            return RaceDifficulty.Hard;
        return RaceDifficulty.Extreme;
    }

    /// <summary>
    /// A race of this level ended: a win counts in the profile's stats and pays the prize. The
    /// profile is saved.
    /// </summary>
    public void SaveResult(bool win)
    {
        Dictionary<string, NetworkModel.LevelStats> stats = Settings.Instance.profile.Stats;
        NetworkModel.LevelStats stat;
        if (!stats.TryGetValue(name, out stat))
        {
            stat = new NetworkModel.LevelStats();
            stat.LevelName = name;
            stats.Add(name, stat);
        }
        if (win)
        {
            stat.IsWon = true;
            stat.WinCount++;
            Money.AddIt(new Money(prize, 0));
        }
        Settings.Instance.SaveProfile();
    }

    /// <summary>
    /// Gives each reward's upgrade card, drawing the random ones, and saves the profile.
    /// </summary>
    public static void ApplyRewards(List<Reward> rewards)
    {
        foreach (Reward reward in rewards)
        {
            Reward card = reward.type == Reward.Type.UpgradeCard ? reward : reward.randomUpgradeCard;
            Settings.Instance.AddUpgradeCard(card.carClass, card.upgradeCategory, card.upgradeGrade);
        }
        Settings.Instance.SaveProfile();
    }
}
