/*
 * Configures one tournament: its level, entry and booster prices, per-round rewards, opponent
 * timing tables and tuning numbers, all as serialized fields. GetRandomCardRewards builds a
 * weighted pool of upgrade-card rewards from the special-case settings and cardRewards, then draws
 * count entries from it. GetTournamentPrice scales the current car's rating by costCoef, and
 * GetBoosterPrice looks up a configured price by booster type.
 */
using System.Collections.Generic;
using UnityEngine;

public class TournamentData : MonoBehaviour
{
	[System.Serializable]
	public class RoundReward
	{
		public List<Reward> rewards = new List<Reward>();
	}

	[System.Serializable]
	public class CardReward
	{
		public Reward reward;

		public int priority;

		/// <summary>
		/// Number of copies of this entry put into the draw pool; 3 makes it three times as likely
		/// as a weight-1 entry, and 0 or less leaves it out.
		/// </summary>
		public int weight = 1;
	}

	[System.Serializable]
	public class OpponentTime
	{
		public float maxTime;

		public float minTime;

		public OpponentTime(float maxTime, float minTime)
		{
			this.maxTime = maxTime;
			this.minTime = minTime;
		}
	}

	[System.Serializable]
	public class BoosterPrice
	{
		public BoosterData.Type type;

		public Money price = new Money();
	}

	/// <summary>
	/// Fixed upgrade cards added to every pool: the i-th category, after Shuffle, is paired with
	/// the i-th grade and priority.
	/// </summary>
	[System.Serializable]
	public class UpgradeSpecialCaseRewrads
	{
		public List<UpgradeData2.UpgradeCategory> category;

		public List<UpgradeData2.UpgradeGrade> grade;

		public List<int> priority;

		public InfoCarData.CarClass carClass;
	}

	[System.Serializable]
	public class FakeBoosterInfo
	{
		public float minQuota = 0.2f;

		public float probability = 0.5f;
	}

	public LevelData tournamentLevel;

	public UpgradeSpecialCaseRewrads cardRewardSpecial;

	public List<BoosterPrice> boosterPrices = new List<BoosterPrice>();

	public List<RoundReward> roundRewards = new List<RoundReward>();

	public List<CardReward> cardRewards = new List<CardReward>();

	public List<OpponentTime> opponentTimes = new List<OpponentTime>
	{
		new OpponentTime(0.2f, 0.05f),
		new OpponentTime(0.1f, 0.03f),
		new OpponentTime(0.05f, 0f),
		new OpponentTime(0.025f, 0f),
		new OpponentTime(0.015f, 0f),
		new OpponentTime(0.005f, 0f)
	};

	public List<OpponentTime> opponentBoostersTimeFactors = new List<OpponentTime>
	{
		new OpponentTime(0f, 0f),
		new OpponentTime(0f, 0f),
		new OpponentTime(0f, 0f),
		new OpponentTime(0f, -0.25f),
		new OpponentTime(0f, -0.5f),
		new OpponentTime(0f, -1f)
	};

	public List<OpponentTime> opponentReactionTimes = new List<OpponentTime>
	{
		new OpponentTime(0.2f, 0.1f),
		new OpponentTime(0.2f, 0.1f),
		new OpponentTime(0.2f, 0.1f),
		new OpponentTime(0.2f, 0.1f),
		new OpponentTime(0.2f, 0.1f),
		new OpponentTime(0.2f, 0.1f)
	};

	public List<FakeBoosterInfo> fakeBoosters = new List<FakeBoosterInfo>
	{
		new FakeBoosterInfo(),
		new FakeBoosterInfo(),
		new FakeBoosterInfo(),
		new FakeBoosterInfo(),
		new FakeBoosterInfo(),
		new FakeBoosterInfo()
	};

	public int winsToPass;

	public int freeFalseStart;

	public int freeRestart;

	public int fakeProgress;

	public float[] raceOpponentProbability = new float[6] { 0.05f, 0.1f, 0.2f, 0.3f, 0.4f, 0.6f };

	public float costCoef = 1f;

	public List<float> rewardCoef_New = new List<float> { 0.6f, 1.6f, 3.6f, 5.4f, 8.2f, 12f };

	public int racesCountToWin = 4;

	public float nextTournamentDelay = 15f;

	public float timeOffsetOnLaunchTutor;

	/// <summary>
	/// Returns the seven upgrade categories passed through Shuffle; GetRandomCardRewards calls it
	/// again whenever its category pool runs empty.
	/// </summary>
	private List<UpgradeData2.UpgradeCategory> Categories()
	{
		return new List<UpgradeData2.UpgradeCategory>
		{
			UpgradeData2.UpgradeCategory.Engine,
			UpgradeData2.UpgradeCategory.Induction,
			UpgradeData2.UpgradeCategory.Intake,
			UpgradeData2.UpgradeCategory.Drivetrain,
			UpgradeData2.UpgradeCategory.Tires,
			UpgradeData2.UpgradeCategory.Weight,
			UpgradeData2.UpgradeCategory.Nitro
		}.Shuffle();
	}

	public List<Reward> GetRandomCardRewards(int count)
	{
		List<Reward> pool = new List<Reward>();
		// Only pairs with both a category and a grade become cards; 3 categories and 2 grades give
		// two cards.
		int specialCount = Mathf.Min(cardRewardSpecial.category.Count, cardRewardSpecial.grade.Count);
		List<UpgradeData2.UpgradeCategory> specialCategories = cardRewardSpecial.category.Shuffle();
		List<UpgradeData2.UpgradeGrade> specialGrades = cardRewardSpecial.grade;
		List<int> specialPriorities = cardRewardSpecial.priority;
		// Pads with zeros so specialPriorities[i] is in range; this grows the serialized list
		// itself, so the zeros stay on the component.
		while (specialPriorities.Count < specialGrades.Count)
		{
			specialPriorities.Add(0);
		}
		for (int i = 0; i < specialCount; i++)
		{
			Reward reward = new Reward(Reward.Type.UpgradeCard);
			reward.carClass = cardRewardSpecial.carClass;
			reward.upgradeCategory = specialCategories[i];
			reward.upgradeGrade = specialGrades[i];
			reward.priority = specialPriorities[i];
			pool.Add(reward);
		}
		List<UpgradeData2.UpgradeCategory> categoryPool = Categories();
		foreach (CardReward cardReward in cardRewards)
		{
			for (int j = 0; j < cardReward.weight; j++)
			{
				if (cardReward.reward.type == Reward.Type.UpgradeCardRandom)
				{
					Reward randomCard = new Reward(Reward.Type.UpgradeCardRandom);
					randomCard.carClass = cardReward.reward.carClass;
					randomCard.priority = cardReward.priority;
					// The pool gets the Reward returned by randomUpgradeCard, built from a card
					// carrying this entry's class and priority, not the temporary card itself.
					pool.Add(randomCard.randomUpgradeCard);
				}
				else if (cardReward.reward.type == Reward.Type.UpgradeCardRandomCategory)
				{
					Reward categoryCard = new Reward(Reward.Type.UpgradeCard);
					// Categories come off the end of the list, which is refilled only when empty,
					// so all seven are used once per call before any repeats; nine copies give
					// seven different categories, then two from a fresh list.
					if (categoryPool.Count == 0)
					{
						categoryPool = Categories();
					}
					categoryCard.carClass = cardReward.reward.carClass;
					categoryCard.upgradeCategory = categoryPool[categoryPool.Count - 1];
					categoryCard.upgradeGrade = cardReward.reward.upgradeGrade;
					categoryPool.RemoveAt(categoryPool.Count - 1);
					categoryCard.priority = cardReward.priority;
					pool.Add(categoryCard);
				}
				else
				{
					// The configured Reward object itself is added once per weight with its
					// priority overwritten, so the result can hold the same instance more than
					// once.
					cardReward.reward.priority = cardReward.priority;
					pool.Add(cardReward.reward);
				}
			}
		}
		List<int> indices = new List<int>();
		for (int k = 0; k < pool.Count; k++)
		{
			indices.Add(k);
		}
		indices = indices.Shuffle();
		List<Reward> drawn = new List<Reward>();
		// count must not exceed pool.Count, since each draw reads the next index.
		for (int l = 0; l < count; l++)
		{
			drawn.Add(pool[indices[l]]);
		}
		return drawn;
	}

	public Money GetTournamentPrice()
	{
		// Truncates rating times costCoef to int: a rating of 250 with costCoef 1.3 gives 325.
		return new Money((int)(Settings.Instance.currentCar.Rating * costCoef), 0);
	}

	public Money GetBoosterPrice(BoosterData.Type type)
	{
		BoosterPrice boosterPrice = boosterPrices.Find((BoosterPrice a) => a.type == type);
		// Returns the stored Money object of the first entry with this type, or null when none
		// matches.
		return (boosterPrice != null) ? boosterPrice.price : null;
	}
}
