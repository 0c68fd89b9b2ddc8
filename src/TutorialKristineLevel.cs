/*
 * Shows the upgrade-button tip on the result screen when a listed level was just played or any
 * listed level is complete. It waits for the screen to activate and, on a won race, blocks input,
 * shows the tip and enables the button, repeating until the tip is recorded.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class TutorialKristineLevel : TutorialBase
{
	public List<LevelData> levels;

	protected override IEnumerator Activate()
	{
		List<string> kristineLevelNames = new List<string>();
		foreach(LevelData lvl in levels)
			kristineLevelNames.Add(lvl.name);

		while (!TipWasShowed(MenuTips.TipType.ResultScreenUpgradeButton))
		{
			yield return StartCoroutine(WaitForScreen<ResultScreen>());

			bool kristineLevelPlayed
				= Settings.Instance.levelData != null
				&& kristineLevelNames.Contains (Settings.Instance.levelData.name);

			if(!kristineLevelPlayed)
				for(int i = 0; i < kristineLevelNames.Count; ++i)
					if(LevelsSequence.LevelIsComplete(kristineLevelNames[i]))
					{
						kristineLevelPlayed = true;
						break;
					}

			if (kristineLevelPlayed)
			{
				ResultScreen screen = ScreenController.instance.GetScreen<ResultScreen>();

				while(IsScreen<ResultScreen>() && !screen.activated)
					yield return null;

				if(IsScreen<ResultScreen>())
				{
					// A lost race leaves the upgrade button disabled and shows no tip this pass.
					screen.enableUpgradeButton = screen.raceResult;

					if (screen.raceResult)
					{
						while(!screen.activated)
							yield return null;

						ScreenInputSupport.SetInput(screen, false);
						yield return new WaitForSeconds(0.3f);

						MenuTips.ShowMenuTip(MenuTips.TipType.ResultScreenUpgradeButton);
						ScreenInputSupport.SetInput(screen, false);
						screen.enableUpgradeButton = true;
						if( Settings.TvVersion )
							yield return StartCoroutine(SelectControlOnScreenTVOS(screen, screen.buttonUpgrade.gameObject));

						NorviDexGameEvents.LogEvent("UpgradeTutorStep1", true);
					}
				}
			}

			// Waits for a different screen so the same result is not handled twice.
			yield return StartCoroutine(WaitForAnotherScreen<ResultScreen>());
		}
	}
}
