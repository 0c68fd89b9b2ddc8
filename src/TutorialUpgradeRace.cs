using System.Collections;
using UnityEngine;

/// <summary>
/// A game mode's tip that comes after the upgrades: once the team race's result has pointed at the
/// upgrade button, at a visit of the map that no other lesson's tip has taken.
/// </summary>
public class TutorialUpgradeRace : TutorialGameMode
{
	protected override IEnumerator Activate()
	{
		while (!TipWasShowed(MenuTips.TipType.UpgradeRace))
		{
			yield return StartCoroutine(WaitForScreen<MapScreen>());
			// The other lessons on the map show their tips within a second of it.
			yield return new WaitForSeconds(1.5f);
			if (TipWasShowed(MenuTips.TipType.ResultScreenUpgradeButton) && IsScreen<MapScreen>())
				yield return StartCoroutine(base.Activate());
			else
				yield return StartCoroutine(WaitForAnotherScreen<MapScreen>());
		}
	}
}
