/*
 * Shows the championship results screen. On each push it clears its widgets and sends three
 * leaderboard requests: one for the player's current entry, one for the previous tournament's
 * entry and one for the top rows. Each response handler sets its own loaded flag, repaints its
 * section and rechecks the loading overlay. The overlay stays up until all three flags are true,
 * and responses may arrive in any order.
 */
using UnityEngine;
using com.cyrevex.dragracing.protocol.championship;

public class GSResultTableScreen : IScreen
{
    [Space(5)]
    [SerializeField] GameObject loadingRoot;
    [Space(5)]
    [Header("last result")]
    [SerializeField] UILabel myPlaceLabel;
    [Space(5)]
    [SerializeField] GameObject notRatedGO;
    [SerializeField] GSResultTableItem myItem;
    [Space(5)]
    [Header("before last result")]
    [SerializeField] UILabel lastTournamentDate;
    [SerializeField] string lastTournamentDatePattern;
    [SerializeField] string lastTournamentDateFormat = "dd.MM.yyyy";
    [SerializeField] UILabel lastMyPlaceLabel;
    [Space(5)]
    [SerializeField] GameObject lastNotRatedGO;
    [SerializeField] GSResultTableItem LastMyItem;
    [SerializeField] GSResultTableItem[] items;

    /// <summary>
    /// Per-request completion flags, reset by Clear; together they decide when the loading overlay
    /// hides.
    /// </summary>
    bool wasLoadedMyInfo;
    bool wasLoadedMyLastInfo;
    bool wasLoadedOtherInfo;

    /// <summary>
    /// Clears on Awake so labels start empty before the first push.
    /// </summary>
    void Awake() {
        Clear();
    }

    public override void OnPush() {
        base.OnPush();
        Clear();
        sendRequest();
    }

    private void sendRequest() {
        Loading(true);

        // Handlers set their flag even on a null response, so a failed request still lets the
        // overlay close.
        Championship.Instance.LeaderboardGetPlayerRequest(onLeaderboardPlayerResponse);

        if (Championship.Instance.LastLastResult != null) {
            Championship.Instance.LeaderboardGetPlayerLastRequest(onLeaderboardPlayerLastResponse);
        } else {
            // Without a previous result the handler runs right away with null, marking that
            // section done and showing its not-rated state.
            onLeaderboardPlayerLastResponse(null);
        }

        // Requests rows starting at 0, as many as there are item slots.
        Championship.Instance.LeaderboarRequest(0, items.Length, onLeaderboardResponce);
    }

    void onLeaderboardPlayerLastResponse(ChampionshipLeaderboardGetPlayerResponse response) {
        wasLoadedMyLastInfo = true;
        RepaintMyLastInfo(response);
        CheckLoadingState();
    }

    void onLeaderboardPlayerResponse(ChampionshipLeaderboardGetPlayerResponse response) {
        wasLoadedMyInfo = true;
        RepaintMyInfo(response);
        CheckLoadingState();
    }

    void onLeaderboardResponce(ChampionshipLeaderboardResponse response) {
        wasLoadedOtherInfo = true;
        RepaintOtherInfo(response);
        CheckLoadingState();
    }

    void CheckLoadingState() {
        bool needStopLoading = wasLoadedMyInfo && wasLoadedOtherInfo && wasLoadedMyLastInfo;
        Loading(!needStopLoading);
    }

    void RepaintMyInfo(ChampionshipLeaderboardGetPlayerResponse response) {
        if (response == null) {
            Debug.LogError("GSResultTableScreen. ChampionshipLeaderboardGetPlayerResponse is null!");
            return;
        }

        var status = Championship.Instance.Status;
        int vp = status == null ? 0 : status.Score;
        int rank = response.PlayerInfo.Rank;
        bool isRated = Championship.Instance.isRated;

        // An unrated player with a running tournament counts as rated once they have won a round,
        // and the shown rank then comes from the tournament.
        if (!isRated && Tournament.current != null) {
            isRated = Tournament.current.RoundWon() > 0;
            vp = Tournament.vpCount;
            rank = Tournament.vpRank;
        }

        notRatedGO.SetActive(!isRated);
        myItem.gameObject.SetActive(isRated);

        myPlaceLabel.text = rank.ToString();
        // The row is filled from the server record even when the placed rank came from the
        // tournament.
        myItem.LoadInfo(response.PlayerInfo);
    }

    void RepaintMyLastInfo(ChampionshipLeaderboardGetPlayerResponse response) {
        // Either a missing response or no previous result shows the not-rated placeholder for the
        // previous tournament.
        if (response == null || Championship.Instance.LastLastResult == null) {
            lastNotRatedGO.SetActive(true);
            LastMyItem.gameObject.SetActive(false);
            return;
        }

        int vp = response.PlayerInfo.VictoryPoints;
        var rank = response.PlayerInfo.Rank;

        var startDateLastTour = DoubleExtensions.JavaTimeStampToDateTime(Championship.Instance.LastLastResult.StartDate);
        var endDateLastTour = DoubleExtensions.JavaTimeStampToDateTime(Championship.Instance.LastLastResult.EndDate);
        // The pattern receives the formatted start date as {0} and the end date as {1}.
        lastTournamentDate.text = string.Format(lastTournamentDatePattern,
            startDateLastTour.ToString(lastTournamentDateFormat),
            endDateLastTour.ToString(lastTournamentDateFormat)
        );

        lastNotRatedGO.SetActive(false);
        LastMyItem.gameObject.SetActive(true);

        lastMyPlaceLabel.text = rank.ToString();
        LastMyItem.LoadInfo(response.PlayerInfo);
    }

    void RepaintOtherInfo(ChampionshipLeaderboardResponse response) {
        if (response == null) {
            Debug.LogError("GSResultTableScreen. ChampionshipLeaderboardResponse is null!");
            return;
        }

        var responseCount = response.PlayerInfoList.Count;

        // Slots beyond the returned count are hidden and cleared; for example, 10 slots and 3
        // players show rows 0 to 2 and hide the other 7.
        for (int i = 0; i < items.Length; i++) {
            var item = items[i];
            if (i < responseCount) {
                item.gameObject.SetActive(true);

                item.LoadInfo(response.PlayerInfoList[i]);
            } else {
                item.gameObject.SetActive(false);
                item.Clear();
            }
        }
    }

    void Loading(bool state) {
        loadingRoot.SetActive(state);
    }

    /// <summary>
    /// Leaves the previous-tournament row untouched; RepaintMyLastInfo sets it on each load.
    /// </summary>
    void Clear() {
        wasLoadedMyInfo = false;
        wasLoadedMyLastInfo = false;
        wasLoadedOtherInfo = false;

        myPlaceLabel.text = string.Empty;
        myItem.Clear();

        for (int i = 0; i < items.Length; i++)
            items[i].Clear();
    }
}
