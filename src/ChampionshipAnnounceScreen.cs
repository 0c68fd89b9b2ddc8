/*
 * Announce popup: it shows the "next championship" caption before the start and the "ends" caption
 * after it. The timer polls the matching countdown, which is seconds to start or to end, cast to
 * int. The player's rank is shown only when rated.
 */
using UnityEngine;
using com.cyrevex.dragracing.protocol.championship;

public class ChampionshipAnnounceScreen : IScreen {
	[SerializeField] private UILabel placeTxt;
	[SerializeField] private UILabel nextChampTxt;
	[SerializeField] private UILabel endChampTxt;
	[SerializeField] private TimerContainer timer;

	private float seconds {
		get{
			return !Championship.Instance.Started ? Championship.Instance.StartsInSeconds : Championship.Instance.ChampionshipEndsInSeconds;
		}
	}
    public override void Activate () {
        base.Activate();
        Repaint ();
    }

    private void Repaint () {
        endChampTxt.gameObject.SetActive (Championship.Instance.Started);
        nextChampTxt.gameObject.SetActive (!Championship.Instance.Started);
        ChampionshipStatus status = Championship.Instance.Status;
        timer.StartTimer (() => (int) seconds, false);

        placeTxt.gameObject.SetActive (Championship.Instance.isRated);
        placeTxt.text = Championship.Instance.Status.Rank.ToString ();
    }
}
