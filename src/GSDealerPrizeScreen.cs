/*
 * Shows a one-time dealer reward read from a GSDealerReward and grants it when the get button is
 * clicked. OnPush fills the labels, or zeroes them and pops if the profile says the reward was
 * already received. Claiming adds cash and gold, adds the crates to the championship results, pops
 * the screen, then sets the profile flag and saves.
 */
using UnityEngine;

public class GSDealerPrizeScreen : IScreen
{
    [SerializeField]
    GSDealerReward reward;
    [SerializeField]
    UILabel cashLabel;
    [SerializeField]
    UILabel goldLabel;
    [SerializeField]
    UILabel ironCratesLabel;
    [SerializeField]
    UILabel platinumCratesLabel;

    [SerializeField]
    UIButton getBtn;

    Money moneyReward;

    private void Awake()
    {
        Clear();

        // The Money value is built once in Awake, so later changes to the reward component are not
        // picked up.
        moneyReward = new Money(reward.Cash, reward.Gold);

        getBtn.AddOnClick(new EventDelegate(onGetClick));
    }


    private void onGetClick()
    {
        Money.AddIt(moneyReward);

        Championship.ChampionshipResult.IronCrates += reward.IronCrates;
        Championship.ChampionshipResult.PlatinumCrates += reward.PlatinumCrates;

        ScreenController.instance.PopScreen(1);

        // The flag is saved right after the grant, so the next push sees it and closes the screen.
        Settings.Instance.profile.ProgressEvents.IsRecieveGSBonus = true;
        Settings.Instance.SaveProfile();
    }

    public override void OnPush()
    {
        base.OnPush();

        Repaint();
    }

    private void Repaint()
    {
        if (Settings.Instance.profile.ProgressEvents.IsRecieveGSBonus)
        {
            Debug.LogError("User already got prize!");
            Clear();
            ScreenController.instance.PopScreen(1);
            return;
        }

        cashLabel.text = moneyReward.ToStringCommon(false);
        goldLabel.text = moneyReward.ToStringPremium(false);
        ironCratesLabel.text = string.Format("x{0}", reward.IronCrates);
        platinumCratesLabel.text = string.Format("x{0}", reward.PlatinumCrates);
    }

    private void Clear()
    {
        // The chained assignment sets all four labels to "0".
        cashLabel.text =
            goldLabel.text =
            ironCratesLabel.text =
            platinumCratesLabel.text =
                "0";
    }
}
