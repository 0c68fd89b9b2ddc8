/*
 * Shows the last finished championship in one of three layouts, chosen from the stored result and
 * the player's prize: a summary with winner lists, a top-three win or a lottery win. Static checks
 * tell callers whether the screen should open or be pinned. Activate repaints from
 * Championship.Instance.LastResult each time, and popping the screen calls
 * Championship.CollectPrize.
 */
using System;
using System.Collections.Generic;
using com.cyrevex.dragracing.protocol.championship;
using UnityEngine;

public class GSChampionshipEndScreen : IScreen
{
    /// <summary>
    /// Taken from the place label's text in Awake, before Clear overwrites that text.
    /// </summary>
    private string champWinnerPlaceFormat;

    [Header("Champ End")]
    [SerializeField]
    private GameObject champEndRoot;

    /// <summary>
    /// Slots assigned in the inspector; only as many are filled as the result has winners.
    /// </summary>
    [SerializeField]
    private List<WinnerInfo> champWinnerList;

    [SerializeField]
    private List<WinnerInfo> lotteryWinnerList;

    [SerializeField]
    private UILabel placeChampEndLabel;

    [SerializeField]
    private UILabel vpChampEndLabel;

    [Header("Lottery")]
    [SerializeField]
    private GameObject lotteryRoot;

    [SerializeField]
    private UILabel lotteryGoldLabel;

    [Header("Champ winner")]
    [SerializeField]
    private GameObject champWinnerRoot;

    [SerializeField]
    private UILabel champWinnerGoldLabel;

    [SerializeField]
    private UILabel champWinnerPlaceLabel;

    [Space(10)]
    [SerializeField]
    private UIButton createAccountBtn;

    private static ChampionshipResult lastResult
    {
        get { return Championship.Instance.LastResult; }
    }

    private static ChampionshipPrize prize
    {
        get { return lastResult == null ? null : lastResult.Prize; }
    }

    /// <summary>
    /// True when a complete result is loaded, its prize is not yet collected and no tournament is
    /// current.
    /// </summary>
    public static bool isValid
    {
        get
        {
            if (!isChampOverAndResultIsLoaded) return false;
            if (Championship.IsCollectedPrize) return false;
            if (Tournament.current != null) return false;
            return true;
        }
    }

    /// <summary>
    /// Unlike isValid, this needs a prize and ignores whether a tournament is current.
    /// </summary>
    public static bool isValidForPin
    {
        get
        {
            if (!isChampOverAndResultIsLoaded) return false;
            if(prize == null) return false;
            if (Championship.IsCollectedPrize) return false;

            return true;
        }
    }

    private static bool isChampOverAndResultIsLoaded
    {
        get
        {
            if (Championship.Instance.Status == null) return false;
            if (lastResult == null) return false;
            // With six or more participants a lottery must have run, so an empty lottery list
            // means the result is incomplete; e.g. five participants and no lottery winners still
            // passes.
            if (lastResult.Participants >= 6 && (lastResult.WinnersByLottery == null || lastResult.WinnersByLottery.Count == 0)) return false;
            if (lastResult.WinnersByRace == null || lastResult.WinnersByRace.Count == 0) return false;
            return true;
        }
    }

    private void Awake()
    {
        createAccountBtn.AddOnClick(onCreateAccountClick);
        // Must run before Clear, which sets this label to "0".
        champWinnerPlaceFormat = champWinnerPlaceLabel.text;
        Clear();
    }

    private void onCreateAccountClick()
    {
        GSOptionsScreen.ShowCreateAccount();
    }

    #region === screenState ===

    [Serializable]
    private class WinnerInfo
    {
        [SerializeField]
        private UILabel nicknameLabel;

        [SerializeField]
        private UILabel prizeLabel;


        /// <summary>
        /// prizeLabel is optional; a slot without one shows only the nickname.
        /// </summary>
        public void Draw(string nickname, int gold)
        {
            nicknameLabel.text = nickname;
            if (prizeLabel != null)
                prizeLabel.text = Money.ToStringPremium(gold);
        }
    }

    public enum ScreenState
    {
        None,
        ChampEnd,
        ChampWin,
        LotteryWin
    }

    #endregion

    public override void Activate()
    {
        base.Activate();
        Repaint();
    }

    public override void OnPop()
    {
        base.OnPop();
        // Collecting the prize is tied to leaving this screen.
        Championship.CollectPrize();
    }

    private void Repaint()
    {
        DrawState(GetCurrentState());
    }

    public ScreenState GetCurrentState()
    {
        // The lottery is checked before rank, so a lottery prize shows the lottery layout even
        // with a top-three rank; no prize always gives the summary.
        if (prize == null) return ScreenState.ChampEnd;
        if (prize.IsLotteryWinner) return ScreenState.LotteryWin;
        if (lastResult != null && lastResult.Rank <= 3) return ScreenState.ChampWin;
        return ScreenState.ChampEnd;
    }

    private void DrawState(ScreenState state)
    {
        champEndRoot.SetActive(state == ScreenState.ChampEnd);
        lotteryRoot.SetActive(state == ScreenState.LotteryWin);
        champWinnerRoot.SetActive(state == ScreenState.ChampWin);

        //создать аккаунт кнопку
        var showCreateAccount = state == ScreenState.ChampWin || state == ScreenState.LotteryWin;
        // Only win layouts offer account creation, and only while the login is temporary.
        createAccountBtn.gameObject.SetActive(showCreateAccount && JcConnectionHelper.JcLogin.IsTempLogin());

        switch (state)
        {
            case ScreenState.None:
                Clear();
                break;
            case ScreenState.ChampEnd:
                placeChampEndLabel.text = lastResult.Rank.ToString();
                var vp = 0;
                // Without a prize the next-championship boost shows 0%.
                if (prize != null) vp = prize.NextChampionshipScoreBoostInPercent;
                vpChampEndLabel.text = vp + "%";
                // Filled up to the smaller of slot count and winner count; unfilled slots keep
                // their previous text.
                for (var i = 0; i < champWinnerList.Count && i < lastResult.WinnersByRace.Count; i++)
                {
                    var winner = lastResult.WinnersByRace[i];
                    champWinnerList[i].Draw(winner.Name, winner.Gold);
                }
                // The lottery list may be null here, since isChampOverAndResultIsLoaded allows
                // that below six participants.
                for (var i = 0; lastResult.WinnersByLottery != null && i < lotteryWinnerList.Count && i < lastResult.WinnersByLottery.Count; i++)
                {
                    var winner = lastResult.WinnersByLottery[i];
                    lotteryWinnerList[i].Draw(winner.Name, winner.Gold);
                }
                break;
            case ScreenState.ChampWin:
                champWinnerGoldLabel.text = Money.ToStringPremium(prize.Gold);
                // The rank fills the placeholder in the format captured in Awake.
                champWinnerPlaceLabel.text = string.Format(champWinnerPlaceFormat, lastResult.Rank);
                break;
            case ScreenState.LotteryWin:
                lotteryGoldLabel.text = Money.ToStringPremium(prize.Gold);
                
                break;
        }
    }

    private void Clear()
    {
        // Resets every value label to "0"; winner list slots are left as they are.
        lotteryGoldLabel.text =
            champWinnerPlaceLabel.text =
                champWinnerGoldLabel.text =
                    vpChampEndLabel.text =
                        placeChampEndLabel.text = "0";
    }
}
