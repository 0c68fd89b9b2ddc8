/*
 * Decides whether the championship announce popup may be shown and shows it from a coroutine. Once
 * the championship has started it is allowed once per championship day; before the start it is
 * allowed once unless it was already shown or WillBeAnnounced is set. In both cases a static
 * per-session flag must still be clear. The coroutine waits for the map screen, records the show
 * in the saved profile, then pushes the popup and waits until it leaves the stack.
 */
using UnityEngine;
using System.Collections;

public static class ChampionshipAnnounceManager {
	public static bool isShowedChampionshipAnnounce  = false;

	public static bool isAnounceChampionshipAvailable { get {
		var result = Championship.ChampionshipResult;
		var champ = Championship.Instance;
		if (champ.Started) {
			if (result.CurrentAnnounceDay == champ.Status.Day)
				return false;
		} else {
			// Getter side effect: before the start the stored day is reset to -1, so no day
			// matches once the championship begins.
			result.CurrentAnnounceDay = -1;
			if (result.IsShowedAnnounceBeforeChampionship || Championship.Instance.WillBeAnnounced) {
				return false;
			}
		}
		// Once this flag is set the getter returns false.
		return !isShowedChampionshipAnnounce;
	} }

    public static IEnumerator ShowEnumerator () {
        yield return Championship.WAIT_FOR_SECOND;
        // announce
        var screenController = ScreenController.instance;
		var championship = Championship.Instance;
		var champResult = Championship.ChampionshipResult;
		if (isAnounceChampionshipAvailable) {
			// Polls once a second until the map screen is on top, then waits two more seconds.
			while (!ScreenController.instance.IsTop<MapScreen>()) {
				yield return Championship.WAIT_FOR_SECOND;
			}
			yield return Championship.WAIT_FOR_SECOND;
			yield return Championship.WAIT_FOR_SECOND;
			isShowedChampionshipAnnounce = true;
			champResult.IsShowedAnnounceBeforeChampionship = !championship.Started;
			champResult.CurrentAnnounceDay = championship.Status.Day;
			// The profile is saved before the popup is pushed, so the show is recorded even if the
			// popup is never closed.
			Settings.Instance.SaveProfile();
			yield return new WaitForSeconds(.1f);
			screenController.PushPopup<ChampionshipAnnounceScreen>();
			while (screenController.ScreenInStack<ChampionshipAnnounceScreen>()) {
				yield return Championship.WAIT_FOR_SECOND;
			}
		}
    }
}
