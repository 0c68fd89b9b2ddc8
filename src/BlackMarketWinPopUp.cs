using UnityEngine;

/// <summary>
/// The card a crate opened again gave, until closed.
/// </summary>
public class BlackMarketWinPopUp : IScreen
{
    [SerializeField] private UILabel rewardLabel;
    [SerializeField] private UIButton closeButton;

    public bool isShowed
    {
        get { return gameObject.activeSelf; }
    }

    void Awake()
    {
        closeButton.AddOnClick(PopMe);
    }

    public void Show(Reward card)
    {
        rewardLabel.text = BlackMarketRewardScreen.CardName(card);
    }
}
