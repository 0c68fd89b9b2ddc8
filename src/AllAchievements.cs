using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spending achievements: after each spend the share reached of each one's amount, counted from the
/// profile's spend statistics, goes to the social platform.
/// </summary>
public class AllAchievements : MonoBehaviour
{
    [Serializable]
    public class SpendAchievement
    {
        public string id;
        public bool premium;
        public int amount;
    }

    public List<SpendAchievement> spendAchievements = new List<SpendAchievement>();

    static AllAchievements instance;

    void Awake()
    {
        instance = this;
    }

    public static void OnSpendMoney(Money price, Money.SpendType spendType)
    {
        if (!instance || !SocialHelper.instance)
            return;
        com.selsario.analytics.ExtProfile ext = Settings.Instance.profile.Analytics.ExtProfile;
        Dictionary<string, float> data = new Dictionary<string, float>();
        foreach (SpendAchievement achievement in instance.spendAchievements)
        {
            int spent = 0;
            foreach (com.selsario.analytics.SpendInfo info in achievement.premium ? ext.Spend_premium : ext.Spend_common)
                spent += info.Amount;
            data[achievement.id] = Mathf.Min(100f, spent * 100f / achievement.amount);
        }
        SocialHelper.instance.UpdateAchievements(data);
    }
}
