/*
 * On each result screen that is activated, has isLaunch set and raceResult false, and belongs to a
 * current tournament, shows the reaction time tip if the player reacted slower than opponent1. The
 * loop repeats until the tip is recorded. If the tournament has no free restarts left, it marks
 * the tip as shown and stops.
 */
using System.Collections;
using UnityEngine;

public class TutorialReactionTime : TutorialBase {

	protected override IEnumerator Activate ()
	{
		while (!TipWasShowed(MenuTips.TipType.ReactionTime))
		{
			yield return StartCoroutine(WaitForScreen<ResultScreen>());
			ResultScreen screen = ScreenController.instance.GetScreen<ResultScreen>(true);
			if (!screen.raceResult && screen.activated && screen.isLaunch && Tournament.current)
			{
                if (Tournament.current && Tournament.current.tournamentData.freeRestart == 0)
                {
                    MenuTips.MarkAsShown(MenuTips.TipType.ReactionTime);
                    yield break;
                }
				RaceStats stats = RaceStats.Instance;
				RaceStats.CarStats playerStats = stats.GetCarStats("player");
				RaceStats.CarStats oppponentStats = stats.GetCarStats("opponent1");
				// A larger reaction time counts as slower, so the tip appears only when the player
				// lost the launch.
				if (playerStats.reactionTime > oppponentStats.reactionTime)
				{
					MenuTips.ShowMenuTip(MenuTips.TipType.ReactionTime);
					screen.SetInput(true);
				}
			}
			yield return null;
		}
	}
}
