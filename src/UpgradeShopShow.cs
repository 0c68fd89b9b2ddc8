using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The cards of a pack just bought, opened with an animation; the button goes on to the upgrades.
/// </summary>
public class UpgradeShopShow : IScreen
{
    public UIButton gotoUpgradeButton;
    [SerializeField] private UILabel cardsLabel;
    [SerializeField] private Animation openAnimation;

    public bool isPlaying
    {
        get { return openAnimation.isPlaying; }
    }

    void Awake()
    {
        gotoUpgradeButton.AddOnClick(() => ScreenController.instance.PushScreen<UpgradeScreen>());
    }

    public void Show(UpgradePack pack)
    {
        List<string> cards = new List<string>();
        foreach (Reward card in pack.rewards)
            cards.Add(BlackMarketRewardScreen.CardName(card));
        cardsLabel.text = string.Join(", ", cards.ToArray());
        openAnimation.Play();
    }
}
