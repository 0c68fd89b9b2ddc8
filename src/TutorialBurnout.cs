/*
 * Repeats until the wheel-burn entry is recorded adviceNum times: on each Welcome stage of a
 * quarter-mile race outside a tournament it shows the wheel-heating tip, waits for the race stage,
 * then counts a success when the player car's wheelTerm reached minTerm. Other cases wait one
 * second before checking again.
 */
using System.Collections;
using UnityEngine;

public class TutorialBurnout : TutorialBase
{
	public float minTerm = 0.5f;

	public int adviceNum = 2;

	private static string wheelBurned = "WheelBurned";

	protected override IEnumerator Activate()
	{
		// Starts from the count already saved in the profile, and each success adds an entry and
		// saves, so progress carries over.
		int wheelsWereBurned = TipShowedCount(wheelBurned);
		WaitForSeconds waiter = new WaitForSeconds(1f);
		while (wheelsWereBurned < adviceNum)
		{
			yield return StartCoroutine(WaitForStage<Welcome>());
			while (LoadingScreen.loadingInProgress)
			{
				yield return null;
			}
			if (Settings.Instance.levelData && Settings.Instance.levelData.raceType == LevelData.RaceType.RACE_1_4_MILE && Tournament.current == null)
			{
				MenuTips tipMenu = MenuTips.ShowMenuTip(MenuTips.TipType.WheelHeating);
				HudParts hud = ScreenController.instance.GetScreen<HudParts>();
				hud.GetComponent<ScreenController.ScreenInput>().inputAccept = true;
				GameEvents.Push(GameEvents.Event.TutorialBurnoutHint);
				yield return StartCoroutine(WaitForStage<RaceStage>());
				if (tipMenu)
				{
					ScreenController.instance.RemoveScreenFromStack(tipMenu.name);
				}
				CarDragRace playerCar = CarDragRace.holder.Resolve("player");
				if (!playerCar)
				{
					// Restarts the loop without counting when no player car is resolved.
					continue;
				}
				FakeCarPhysic fakeCarPhys = playerCar.GetComponent<FakeCarPhysic>();
				if (fakeCarPhys && fakeCarPhys.wheelTerm >= minTerm)
				{
					Settings.Instance.profile.CareerData.TipsShowed.Add(wheelBurned);
					Settings.Instance.SaveProfile();
					wheelsWereBurned++;
					GameEvents.Push(GameEvents.Event.TutorialBurnoutSuccess);
				}
			}
			else
			{
				yield return waiter;
			}
		}
	}
}
