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

    public bool IsRestartable()
    {
        return restartable;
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
