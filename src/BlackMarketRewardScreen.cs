using UnityEngine;

/// <summary>
/// The card a crate gave; again opens another crate of the kind, its card shown in the win popup;
/// complete goes back to the crates.
/// </summary>
public class BlackMarketRewardScreen : IScreen
{
    public UIButton btnAgain;
    public UIButton btnComplete;
    [SerializeField] private UILabel rewardLabel;

    /// <summary>
    /// The lesson's crates opened again are free.
    /// </summary>
    [System.NonSerialized]
    public bool forTutor;

    private BlackMarketScreen.PackType packType;

    void Awake()
    {
        btnAgain.AddOnClick(OnAgain);
        btnComplete.AddOnClick(() => ScreenController.instance.PopScreenTo<BlackMarketScreen>());
    }

    public void Show(BlackMarketScreen.PackType type, Reward card)
    {
        packType = type;
        rewardLabel.text = CardName(card);
    }

    public static string CardName(Reward card)
    {
        return card.upgradeGrade + " " + card.upgradeCategory;
    }

    void OnAgain()
    {
        Reward card = ScreenController.instance.GetScreen<BlackMarketScreen>().Open(packType, forTutor);
        if (card != null)
        {
            Show(packType, card);
            ScreenController.instance.PushPopup<BlackMarketWinPopUp>().Show(card);
        }
    }
}
