/*
 * Points the player at one map pin. Activate waits for the map screen and, while NeedShowTip holds
 * and the pin for gameMode is available with a suitable car, it blocks screen input. It then logs
 * tutorialEvent, selects the pin, shows tipType and re-enables only the race button.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class TutorialGameMode : TutorialBase 
{
	public enum LevelCheck
	{
		None,
		Played,
		Complete,
	}
	public MenuTips.TipType tipType;
	public MapPin.GameMode gameMode;
	public LevelData level;
	public LevelCheck check;
	public GameEvents.Event tutorialEvent;

	/// <summary>
	/// With a level set and check Played or Complete, the level's progress decides; otherwise,
	/// including None, whether tipType was already shown.
	/// </summary>
	bool NeedShowTip()
	{
		if(level != null)
		{
			switch(check)
			{
			case LevelCheck.Played:
				return !LevelsSequence.LevelIsPlayed(level.name);
			case LevelCheck.Complete:
				return !LevelsSequence.LevelIsComplete(level.name);
			}
		}
		return !TipWasShowed(tipType);
	}
	/// <summary>
	/// The online ladder needs only network reachability; other pins pass with no available level,
	/// an Exam-class level, or one matching the current car class.
	/// </summary>
	public bool IsAvailableCar(MapPin pin)
	{
		if (pin.gameMode == MapPin.GameMode.OnlineLadder)
			return  Application.internetReachability != NetworkReachability.NotReachable;

		LevelData lvl = pin.levels != null ? pin.levels.LastAvailableLevel(LevelData.Difficulty.Nothing) : null;
		return 
			lvl == null 
			|| lvl.carClass == InfoCarData.CarClass.Exam 
			|| lvl.carClass == InfoCarData.CurrentCarClass();
	}

	protected override IEnumerator Activate()
	{
		while(NeedShowTip())
		{
			yield return StartCoroutine (WaitForScreen<MapScreen> ());

			if(NeedShowTip())
			{
				MapScreen screen = ScreenController.instance.GetScreen<MapScreen> ();
				MapLevelSelector map = screen.mapSelector.currentMap;
				MapPin pin = map.GetPinByMode(gameMode);

				if (pin && pin.isAvailable && IsAvailableCar(pin))
				{
					yield return null;

					ScreenInputSupport.SetInput(screen, false);

					yield return null;

					GameEvents.Push(tutorialEvent);
					NorviDexGameEvents.LogEvent(tutorialEvent, true);
					map.SelectPinByMode(gameMode);

					MenuTips.ShowMenuTip(tipType);

					yield return null;

					ScreenInputSupport.SetInput(screen.raceButton, true);

					if( Settings.TvVersion)
					{
						yield return SelectControlOnScreenTVOS( screen, screen.raceButton );
					}
				}
			}
			yield return null;
		}
	}
}
