/*
 * Three independent coroutines teach the launch start in levels whose start type is Launch, one
 * each for the Welcome, Countdown and RaceStage stages. Each loops until its own tip has been
 * shown twice, disables the back button and pause while the tip is up, and restores them after.
 * The first and third also push the black-and-white post-process and pop it when done.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class TutorialLaunch : TutorialBase 
{	
	public PostProcessorParams blackWhitePostProcess;
	public List<Color> launchArrowColors = new List<Color>();

	public static bool TipNotCompleted()
	{
		return TipShowedCount(MenuTips.TipType.LaunchButtonStart) < 2;
	}

	protected override IEnumerator Activate()
	{
		// Started without waiting, so Activate ends at once while all three keep running on this
		// component.
		StartCoroutine(LaunchButtonTutorial_1());

		StartCoroutine(LaunchButtonTutorial_2());

		StartCoroutine(LaunchButtonTutorial_3());

		yield break;
	}

	IEnumerator LaunchButtonTutorial_1()
	{
		while(TipNotCompleted())
		{
			yield return StartCoroutine(WaitForStage<Welcome>());
			while(LoadingScreen.loadingInProgress)
			{
				yield return null;
			}

			bool isLaunchRace = Settings.Instance.levelData.startType == LevelData.StartType.Launch;
			if(isLaunchRace)
			{
				Race race = Race.Instance;
				race.TutorUndergroundLaunch = true;
				// All controls stay off until the camera flyover finishes; afterwards only gas is
				// re-enabled while the tip shows.
				race.enabledControls.Clear();

				Welcome welcomeStage =  StagesManager.CurrentStages().Find
				                                       (st => st is Welcome) as Welcome;
				CutSceneCameraFlyover flyover = welcomeStage.StageFollower
				                                            (StageCamera.TrafficLight).
				                                            GetComponent<CutSceneCameraFlyover> ();

				while (!flyover.isFinished ())
				{
					yield return null;
				}

				MenuTips tips  = MenuTips.ShowMenuTip(MenuTips.TipType.LaunchButtonStart);

				ActivateHUD(false);

				// Each push is matched by the pop after the Welcome stage ends; an unmatched push
				// would leave the effect on.
				blackWhitePostProcess.PushParams(PostProcessor.instance);

				race.enabledControls.Add (Race.Controls.GAS);

				yield return StartCoroutine(WaitForNotStage<Welcome>());

				blackWhitePostProcess.PopParams(PostProcessor.instance);

				ScreenController.instance.RemoveScreenFromStack(tips.name);

				yield return null;

				ActivateHUD(true);
			}
		}
	}
	IEnumerator LaunchButtonTutorial_2()
	{
		while(TipShowedCount(MenuTips.TipType.LaunchButtonCountDown) < 2)
		{
			yield return StartCoroutine(WaitForStage<Welcome>());
			yield return StartCoroutine(WaitForStage<Countdown>());
			
			bool isLaunchRace = Settings.Instance.levelData.startType == LevelData.StartType.Launch;
			if(isLaunchRace)
			{
				MenuTips tips  = MenuTips.ShowMenuTip(MenuTips.TipType.LaunchButtonCountDown);

				ActivateHUD(false);
				Transform tipArrow = tips.transform.Find("Camera/All/LaunchButtonCountDown/Container/arrow_anim/arrow");
				Race race = Race.Instance;

				Countdown countdown =  StagesManager.CurrentStages().Find
				                                    (st => st is Countdown) as Countdown;

				while(countdown.Counter > 0.0f)
				{
					if(tipArrow != null && launchArrowColors.Count > 0)
					{
						// t falls from 1 to 0 as the counter runs down; with 4 colours, t = 1
						// gives Lerp 4, clamped to index 3, and t = 0.5 gives 2.5, floored to
						// index 2.
						float t = countdown.Counter/countdown.counerInitialValue;
						int colorIdx = Mathf.Min(Mathf.FloorToInt(Mathf.Lerp(1, launchArrowColors.Count, t)), launchArrowColors.Count - 1);
						Color color = launchArrowColors[colorIdx];

						tipArrow.GetComponent<AnimatedColor>().color = color;
					}
					// Removed on every countdown frame, so launch stays unavailable until the
					// counter reaches zero.
					race.enabledControls.Remove(Race.Controls.LAUNCH);
					yield return null;
				}
				ScreenController.instance.RemoveScreenFromStack(tips.name);
				ActivateHUD(true);
			}			
		}
	}
	IEnumerator LaunchButtonTutorial_3()
	{
		while(TipShowedCount(MenuTips.TipType.LaunchButtonPress) < 2)
		{
			yield return StartCoroutine(WaitForStage<Welcome>());
			yield return StartCoroutine(WaitForStage<RaceStage>());

			bool isLaunchRace = Settings.Instance.levelData.startType == LevelData.StartType.Launch;
			if(isLaunchRace)
			{
				MenuTips tips  = MenuTips.ShowMenuTip(MenuTips.TipType.LaunchButtonPress);

				ActivateHUD(false);

				blackWhitePostProcess.PushParams(PostProcessor.instance);

				// Scaled-time wait, so this half second passes before the freeze below.
				yield return new WaitForSeconds(0.5f);

				// Time scale 0 under this owner until the player's car leaves its start state;
				// Reset with the same owner releases it.
				SloMoManager.Set(this, 0.0f, false);

				CarDragRace car = CarDragRace.holder.Resolve("player");

				while(car.onStart)
				{
					yield return null;
				}

				blackWhitePostProcess.PopParams(PostProcessor.instance);

				SloMoManager.Reset(this, false);			
				
				ScreenController.instance.RemoveScreenFromStack(tips.name);
				
				ActivateHUD(true);
			}
		}
	}

	/// <summary>
	/// Back button and HUD pause follow the flag together, while HUD input acceptance is switched
	/// on in both cases.
	/// </summary>
	void ActivateHUD(bool activate)
	{
		CarInfoDesk.Instance.backButtonEnable = activate;
		CarInfoDesk.Instance.UpdateBackBtnGroup();

		HudParts parts = ScreenController.instance.GetScreen<HudParts>(false);
		if(parts)
		{
			parts.input.inputAccept = true;
			parts.ActivatePause(activate);
		}
	}
}
