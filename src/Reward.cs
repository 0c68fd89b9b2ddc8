using System;
using System.Collections.Generic;

/// <summary>
/// An upgrade card reward, or a money reward; the random kinds draw their category, and
/// UpgradeCardRandom also its grade, when the card is made.
/// </summary>
[Serializable]
public class Reward
{
    public enum Type
    {
        UpgradeCard,
        UpgradeCardRandom,
        UpgradeCardRandomCategory,
        Money
    }

    static readonly UpgradeData2.UpgradeCategory[] categories =
    {
        UpgradeData2.UpgradeCategory.Engine,
        UpgradeData2.UpgradeCategory.Induction,
        UpgradeData2.UpgradeCategory.Intake,
        UpgradeData2.UpgradeCategory.Drivetrain,
        UpgradeData2.UpgradeCategory.Tires,
        UpgradeData2.UpgradeCategory.Weight,
        UpgradeData2.UpgradeCategory.Nitro
    };

    public Type type;
    public InfoCarData.CarClass carClass;
    public UpgradeData2.UpgradeCategory upgradeCategory;
    public UpgradeData2.UpgradeGrade upgradeGrade;
    public int priority;
    public Money money = new Money();

    public Reward()
    {
    }

    public Reward(Type type)
    {
        this.type = type;
    }

    /// <summary>
    /// The money of all the rewards together.
    /// </summary>
    public static Money GetSumReward(List<Reward> rewards)
    {
        Money sum = new Money();
        foreach (Reward reward in rewards)
            sum += reward.money;
        return sum;
    }

    /// <summary>
    /// A new card of this reward's class and priority with the random parts drawn.
    /// </summary>
    public Reward randomUpgradeCard
    {
        get
        {
            Reward card = new Reward(Type.UpgradeCard);
            card.carClass = carClass;
            card.priority = priority;
            card.upgradeCategory = categories[UnityEngine.Random.Range(0, categories.Length)];
            card.upgradeGrade = upgradeGrade;
            if (type == Type.UpgradeCardRandom)
            {
                List<UpgradeData2.UpgradeGrade> grades = new List<UpgradeData2.UpgradeGrade>((UpgradeData2.UpgradeGrade[])Enum.GetValues(typeof(UpgradeData2.UpgradeGrade)));
                grades.Remove(UpgradeData2.UpgradeGrade.Nothing);
                card.upgradeGrade = grades[UnityEngine.Random.Range(0, grades.Count)];
            }
            return card;
        }
    }
}
