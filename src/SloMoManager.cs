/*
 * Drives Time.timeScale from slow-motion requests keyed by any object, applying the smallest
 * requested scale capped at 1. The single manager is created on first use, scales
 * Time.fixedDeltaTime along with the time scale, and calls Race.UpdatePitch after each change.
 * Force sets a scale directly, and ForceDeactivate holds normal speed until it is released. Set,
 * Reset, Force and ForceDeactivate do nothing in split screen unless forceForSplit is passed where
 * offered.
 */
using UnityEngine;

using System.Collections.Generic;

public class SloMoManager : MonoBehaviour
{
	static SloMoManager instance = null;

	private bool forcedDeactivate;

	Dictionary<object, float> slomos = new Dictionary<object, float>();
	float current = 1.0f;
	/// <summary>
	/// Replaced by Time.fixedDeltaTime when the manager is created.
	/// </summary>
	float defaultFixed = 0.016f;

	/// <summary>
	/// Lookup only: returns false with a scale of 0 when there is no manager or no entry.
	/// </summary>
	public static bool Get(Component c, out float timeScale)
	{
		if (instance != null && instance.slomos.ContainsKey(c))
		{
			timeScale = instance.slomos[c];
			return true;
		}
		timeScale = 0;
		return false;
	}

	public static void Set(object c, float timeScale, bool forceForSplit=false)
	{
        if (!forceForSplit && Settings.SplitScreen) { return; }

		if (instance == null)
		{
			instance = new GameObject("__SloMoManager").AddComponent<SloMoManager>();
			instance.defaultFixed = Time.fixedDeltaTime;
		}

		instance.slomos[c] = timeScale;
		instance.SetTimeScale();
	}

	public static void Force(float ts)
	{
        if (Settings.SplitScreen) { return; }
		
        if (instance == null)
		{
			instance = new GameObject("__SloMoManager").AddComponent<SloMoManager>();
			instance.defaultFixed = Time.fixedDeltaTime;
		}

        // While deactivated, forced scales are ignored.
        if (instance.forcedDeactivate) { return; }

        Time.fixedDeltaTime = instance.defaultFixed * ts;
        Time.timeScale = ts;
        instance.current = ts;

        Race.UpdatePitch();
	}

    public static void ForceDeactivate(bool state = true)
    {
        if (Settings.SplitScreen) { return; }
		
        if (instance == null)
		{
			instance = new GameObject("__SloMoManager").AddComponent<SloMoManager>();
			instance.defaultFixed = Time.fixedDeltaTime;
		}

        instance.forcedDeactivate = state;

        // Releasing with false does not reapply stored requests; the scale stays at 1 until a
        // later Set or a successful Reset recomputes it.
        if (state) 
        {
            Time.timeScale = 1;
            Time.fixedDeltaTime = instance.defaultFixed;

            Race.UpdatePitch();
        }
    }

	public static void ResetAll()
	{
        if (instance == null)
        {
			return;
        } else 
        {
        	instance.slomos.Clear();
        }

		Time.timeScale = 1.0f;
		Time.fixedDeltaTime = instance.defaultFixed;

		Race.UpdatePitch();
	}

	public static void Reset(object c, bool forceForSplit=false)
	{
        if (!forceForSplit && Settings.SplitScreen) { return; }

        if (instance == null) { return; }

		if (instance.slomos.Remove(c))
		{
			instance.SetTimeScale();
		}
	}

	/// <summary>
	/// Starting from 1 caps the result, e.g. entries 0.5 and 0.2 give 0.2 and a fixed step of
	/// defaultFixed * 0.2, while a lone 2.0 still gives 1.
	/// </summary>
	void SetTimeScale()
	{
        if (instance.forcedDeactivate) { return; }

		float minimalTimeScale = 1.0f;

		foreach (float ts in slomos.Values)
		{
			minimalTimeScale = Mathf.Min(minimalTimeScale, ts);
		}

		Time.fixedDeltaTime = defaultFixed * minimalTimeScale;
		Time.timeScale = minimalTimeScale;
		current = minimalTimeScale;

		Race.UpdatePitch();
	}

	void OnDestroy()
	{
		// Restores normal speed only if slow motion was in effect; the static instance is cleared
		// either way, so the next Set creates a new manager.
		if (current < 1.0f)
		{
			Time.fixedDeltaTime = defaultFixed;
			Time.timeScale = 1.0f;

			Race.UpdatePitch();

			slomos.Clear();
		}

		instance = null;
	}
}
