using System.Collections;
using com.cyrevex.dragracing.protocol.championship;

public class MapScreen : IScreen
{
    /// <summary>
    /// Set while the map opens with its first swipe, when the default pin is chosen instead of the
    /// last one.
    /// </summary>
    public static bool initialSwipe;

    public MapSelector mapSelector;

    private ChampionshipPrize collectedPrize;

    public override void Activate()
    {
        base.Activate();
        StopAllCoroutines();
        StartCoroutine(ShowChampionshipPopups());
    }

    /// <summary>
    /// A finished championship's result comes first, then a lottery winner's personal prize code;
    /// otherwise the announce of the championship running.
    /// </summary>
    IEnumerator ShowChampionshipPopups()
    {
        yield return null;
        if (GSChampionshipEndScreen.isValid)
        {
            collectedPrize = Championship.Instance.LastResult.Prize;
            ScreenController.instance.PushPopup<GSChampionshipEndScreen>();
        }
        else if (collectedPrize != null)
        {
            if (collectedPrize.IsLotteryWinner)
                ScreenController.instance.PushPopup<ChampionshipPersonalPrizeScreen>().SetCode(SessionInfo.Instance.GetPlayerId().Uuid);
            collectedPrize = null;
        }
        else
        {
            yield return StartCoroutine(ChampionshipAnnounceManager.ShowEnumerator());
        }
    }
}
