using System.Collections.Generic;
using com.cyrevex.dragracing.protocol.championship;
using UnityEngine;

/// <summary>
/// The player's championship place after a race: the place, the victory points the race earned and
/// in total, and the prize group's icon, repainted when the championship answers the race or a VP
/// booster bought for it. The booster button buys that booster at the tournament's price.
/// </summary>
public class ChampionshipPlaceResult : MonoBehaviour
{
    [SerializeField] private List<GameObject> placeGroups;
    [SerializeField] private UILabel placeLabel;
    [SerializeField] private UILabel vpEarnedLabel;
    [SerializeField] private UILabel vpTotalLabel;
    [SerializeField] private ChampionshipPlaceIcon placeIcon;
    [SerializeField] private UIButton vpBoosterButton;

    void Awake()
    {
        vpBoosterButton.AddOnClick(OnVPBoosterClick);
    }

    void OnEnable()
    {
        Championship.Instance.onRaceUpdate += OnRaceUpdate;
    }

    void OnDisable()
    {
        if (Championship.NonsafeInstance)
            Championship.NonsafeInstance.onRaceUpdate -= OnRaceUpdate;
    }

    void OnRaceUpdate(ChampionshipRaceResponse response)
    {
        Repaint();
    }

    /// <summary>
    /// Shows the group of that index and the place in it.
    /// </summary>
    public void UpdatePlaceGroup(int group)
    {
        for (int i = 0; i < placeGroups.Count; i++)
            placeGroups[i].SetActive(i == group);
        Repaint();
    }

    private void Repaint()
    {
        ChampionshipRaceResponse response = Championship.Instance.RaceResponse;
        placeLabel.text = response == null ? "-" : response.Rank.ToString();
        vpEarnedLabel.text = response == null ? "-" : "+" + response.ScoreEearnedWithBonus;
        vpTotalLabel.text = response == null ? "-" : response.ScoreTotal.ToString();
        placeIcon.ShowChampionshipCurrentPlace();
        vpBoosterButton.gameObject.SetActive(response != null && response.BonusPurchasedBoosterInPercent == 0 && VPBoosterPrice() != null && Championship.Instance.CanBuyVPBooster());
    }

    private static Money VPBoosterPrice()
    {
        return Tournament.current ? Tournament.current.tournamentData.GetBoosterPrice(BoosterData.Type.VPBooster) : null;
    }

    private void OnVPBoosterClick()
    {
        Money price = VPBoosterPrice();
        if (!price.SpendIt(Money.SpendType.ChampionshipBooster))
        {
            ScreenController.instance.ShowBank(ScreenController.Transition2Bank.ChampionshipBooster, price);
            return;
        }
        Settings.Instance.SaveProfile();
        vpBoosterButton.gameObject.SetActive(false);
        Championship.Instance.OnBoosterBuy(new List<BoosterData.Type> { BoosterData.Type.VPBooster });
    }
}
