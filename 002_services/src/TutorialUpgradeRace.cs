using System.Collections;

/// <summary>
/// A game mode's tip that comes after the upgrades: once the team race's result has pointed at the
/// upgrade button.
/// </summary>
public class TutorialUpgradeRace : TutorialGameMode
{
	protected override IEnumerator Activate()
	{
		while (!TipWasShowed(MenuTips.TipType.ResultScreenUpgradeButton))
			yield return null;
		yield return StartCoroutine(base.Activate());
	}
}
