using System;
using NetworkModel;

/// <summary>
/// A car's rating: the stock car's from the car table, plus what each installed part adds by its
/// grade and what the race modification adds (Resources/UpgradeTables/Parts).
/// </summary>
public static class CarRating {
    /// <summary>
    /// The parts that bring a car up to the best other owned car, and the rating they give it.
    /// </summary>
    public class UpgradesLikeBestCarAnswer {
        public double raiting;
        public UpgradeData2.UpgradeList list;
    }

    public static float GetRating(string carName, UpgradeData2.UpgradeList list) {
        float rating = InfoCarData.instance.CarInfoByName(carName).rating;
        foreach (UpgradeData2.UpgradeCategory category in Enum.GetValues(typeof(UpgradeData2.UpgradeCategory))) {
            if (list[category] != UpgradeData2.UpgradeGrade.Nothing) {
                rating += UpgradeData2.GetPartsValue(list[category].ToString(), "Rating");
            }
        }
        if (list.raceMod) {
            rating += UpgradeData2.GetPartsValue("RaceMod", "Rating");
        }
        return rating;
    }

    /// <summary>
    /// The owned car's parts, each raised to the grade the best other owned car (by rating) has in
    /// that category; null when no part would get better.
    /// </summary>
    public static UpgradesLikeBestCarAnswer UpgradesLikeBestCar(string carName) {
        Car car = Settings.Instance.GetMyCar(carName);
        Car best = null;
        foreach (Car c in Settings.Instance.profile.Cars) {
            if (c != car && (best == null || c.Rating > best.Rating)) {
                best = c;
            }
        }
        if (car == null || best == null) {
            return null;
        }

        var list = new UpgradeData2.UpgradeList(car.Upgrades);
        var bestList = new UpgradeData2.UpgradeList(best.Upgrades);
        bool better = false;
        foreach (UpgradeData2.UpgradeCategory category in Enum.GetValues(typeof(UpgradeData2.UpgradeCategory))) {
            if (bestList[category] > list[category]) {
                list[category] = bestList[category];
                better = true;
            }
        }
        if (!better) {
            return null;
        }
        var answer = new UpgradesLikeBestCarAnswer();
        answer.list = list;
        answer.raiting = GetRating(carName, list);
        return answer;
    }
}
