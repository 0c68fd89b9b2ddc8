/*
 * Base for tutorial components: enabling the object starts the Activate coroutine that subclasses
 * override, and disabling it stops every coroutine on it, ending the tutorial mid-step. Static
 * helpers read how often a tip was recorded in the career profile and provide coroutines that poll
 * once per frame until a screen, stage or race condition holds. IsScreen<T> keeps a
 * per-screen-instance cache of component checks, dropped whenever no ScreenController exists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TutorialBase : MonoBehaviour
{
	protected void OnEnable()
	{
		StartCoroutine(Activate());
	}

	protected virtual IEnumerator Activate()
	{
		yield break;
	}

	protected void OnDisable()
	{
		StopAllCoroutines();
	}

	protected static bool TipWasShowed(MenuTips.TipType tipType)
	{
		return Career.TipWasShowed(tipType);
	}

	protected static bool TipWasShowed(string tipTypeStr)
	{
		return Career.TipWasShowed(tipTypeStr);
	}

	protected static int TipShowedCount(MenuTips.TipType tipType)
	{
		return TipShowedCount(tipType.ToString());
	}

	/// <summary>
	/// Counts every matching entry, so a tip recorded three times returns 3; none returns 0.
	/// </summary>
	protected static int TipShowedCount(string tipTypeStr)
	{
		int count = 0;
		foreach (string item in Settings.Instance.profile.CareerData.TipsShowed)
		{
			if (item == tipTypeStr)
			{
				count++;
			}
		}
		return count;
	}

	public static IEnumerator WaitForScreen(string screenName)
	{
		// The first yield means each wait lasts at least one frame, even if the condition already
		// holds.
		yield return null;
		while (!IsScreen(screenName))
		{
			yield return null;
		}
	}

	public static IEnumerator WaitForAnotherScreen(string screenName)
	{
		yield return null;
		while (IsScreen(screenName))
		{
			yield return null;
		}
	}

	public static IEnumerator WaitForScreen<T>() where T : IScreen
	{
		yield return null;
		while (!IsScreen<T>())
		{
			yield return null;
		}
	}

	public static IEnumerator WaitForScreenOrRace<T>() where T : IScreen
	{
		yield return null;
		// Ends as soon as either a race is running or T is the current screen.
		while (!Race.IsRace() && !IsScreen<T>())
		{
			yield return null;
		}
	}

	public static bool IsScreen(string screenName)
	{
		return ScreenController.instance && ScreenController.instance.currentScreen == screenName;
	}

	public static void ClearScreensCache()
	{
		cache.Clear();
	}

	/// <summary>
	/// Keyed by the current screen's instance ID, then by screen type; a result is computed once
	/// per pair and reused until cleared, so a component added later is not seen.
	/// </summary>
	private static Dictionary<int, Dictionary<Type, bool>> cache = new Dictionary<int, Dictionary<Type, bool>>();

	public static bool IsScreen<T>() where T : IScreen
	{
		if (!ScreenController.instance)
		{
			if (cache.Count > 0)
			{
				cache.Clear();
			}
			return false;
		}
		IScreen current = ScreenController.instance.current;
		if (!current)
		{
			return false;
		}
		int instanceID = current.GetInstanceID();
		if (!cache.ContainsKey(instanceID))
		{
			cache.Add(instanceID, new Dictionary<Type, bool>());
		}
		Type screenType = typeof(T);
		if (!cache[instanceID].ContainsKey(screenType))
		{
			cache[instanceID].Add(screenType, current.GetComponent(screenType) != null);
		}
		return cache[instanceID][screenType];
	}

	public static bool IsAnotherScreen<T>() where T : IScreen
	{
		return !IsScreen<T>();
	}

	public static IEnumerator WaitForAnotherScreen<T>() where T : IScreen
	{
		yield return null;
		while (!IsAnotherScreen<T>())
		{
			yield return null;
		}
	}

	protected static IEnumerator WaitForScreenActive<T>() where T : IScreen
	{
		yield return null;
		// screen starts null, so the loop yields before its first lookup; it ends only when
		// GetScreen<T> returns a screen whose GameObject is activeSelf.
		for (T screen = null; !screen || !screen.gameObject.activeSelf; screen = (ScreenController.instance ? ScreenController.instance.GetScreen<T>() : null))
		{
			yield return null;
		}
	}

	protected static IEnumerator WaitForStage<T>() where T : StageBase
	{
		yield return null;

		Predicate<StageBase> finder = stg => stg is T;
		// Waits until StagesManager exists, a current stage is a T, and no test race is running.
		while (!StagesManager.instance || !(StagesManager.CurrentStages().Find(finder)) || Race.IsTestRace())
		{
			yield return null;
		}
	}

	protected static IEnumerator WaitForNotStage<T>() where T : StageBase
	{
		yield return null;
		var finder = new Predicate<StageBase>(stg => stg is T);
		while (!StagesManager.instance || StagesManager.CurrentStages().Find(finder) || Race.IsTestRace())
		{
			yield return null;
		}
	}

	protected static IEnumerator SelectControlOnScreenTVOS(IScreen screen, GameObject control)
	{
		yield return null;

		// Expects the screen to carry both TvOS components; its mediator coroutines are stopped
		// before the chosen control is selected.
		TvOSScreenMediator mediator = screen.GetComponent<TvOSScreenMediator>();
		mediator.StopAllCoroutines();

		TvOSInputController tvInput = screen.GetComponent<TvOSInputController>();
		tvInput.enableInput = true;
		tvInput.ResetController();
		TvOSControl.Instance.SetActive(true);
		// Searches the control's children, inactive ones included, for the TvOSNavigation to
		// select.
		tvInput.Select(control.GetComponentInChildren<TvOSNavigation>(true), true);
	}

	protected static IEnumerator SelectControlOnScreenTVOS(IScreen screen, UIButton button)
	{
		yield return SelectControlOnScreenTVOS(screen, button.gameObject);
	}
}
