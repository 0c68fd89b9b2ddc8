using System.Collections.Generic;
using com.cyrevex.dragracing.protocol.championship;
using UnityEngine;

/// <summary>
/// The championship's rules today: the day, its bonus car class, the time left in the day and the
/// championship, whether the current car earns the bonus, and the prize of the player's place. With
/// a car of another class, a car of the bonus class is offered (its popup selects or buys it).
/// </summary>
public class ChampionshipRulesScreen : IScreen
{
    [SerializeField] private UILabel dayLabel;
    [SerializeField] private UILabel classLabel;
    [SerializeField] private UILabel carLabel;
    [SerializeField] private TimerContainer dayTimer;
    [SerializeField] private TimerContainer championshipTimer;
    [SerializeField] private ChampionshipCollectReward prize;
    [SerializeField] private UIButton bonusCarButton;

    void Awake()
    {
        bonusCarButton.AddOnClick(OnBonusCarClick);
    }

    public override void OnPush()
    {
        base.OnPush();
        Repaint();
    }

    public void Repaint()
    {
        Championship champ = Championship.Instance;
        string car = Settings.Instance.profile.CurrentCar;
        bool bonus = Championship.IsChampionshipDayForCar(InfoCarData.CarClassByName(car)) || Championship.IsBonusCarToday(car);

        dayLabel.text = champ.Started ? (champ.Status.Day + 1).ToString() : "-";
        classLabel.text = CarClassLabel.classMap[Championship.DayForCarClass];
        carLabel.text = InfoCarData.instance.CarInfoByName(car).fullName + (bonus ? ": bonus" : ": no bonus");
        dayTimer.StartTimer(() => (int)champ.DayEndsInSeconds, false);
        championshipTimer.StartTimer(() => (int)champ.ChampionshipEndsInSeconds, false);

        prize.HideAll();
        if (champ.isRated && champ.currentPrizeIndex < champ.Status.Prizes.Count)
        {
            ChampionshipPrize placePrize = champ.Status.Prizes[champ.currentPrizeIndex];
            prize.Show(placePrize, !string.IsNullOrEmpty(placePrize.Car));
        }

        bonusCarButton.gameObject.SetActive(champ.Started && !bonus && BonusCar() != null);
    }

    /// <summary>
    /// Today's first bonus car, else the first car of the bonus class.
    /// </summary>
    private static string BonusCar()
    {
        ChampionshipStatus status = Championship.Instance.Status;
        List<string> cars = status.Days[status.Day].BonusCars;
        if (cars != null && cars.Count > 0)
            return cars[0];
        InfoCarData.CarInfo info = InfoCarData.instance.carInfo.Find(c => c.carClass == Championship.DayForCarClass);
        return info == null ? null : info.id;
    }

    private void OnBonusCarClick()
    {
        ScreenController.instance.PushPopup<ChampionshipCarPopUP>().Repaint(BonusCar());
    }
}
