/*
 * Measures each level's load time, init time and average frame rate and reports them as a
 * LevelStats event through GameEvents. LevelLoadStart starts the load timer, and LevelLoadEnd or
 * LevelStarted stores the load time. LevelStarted then spends five frames timing initialization
 * before entering LevelPlay, and OnRaceComplete freezes play time and frame count. A level's stats
 * are pushed only when the next LevelLoadStart arrives while the state is LevelPlay. At startup it
 * sends HardwareInfo once per zero counter in the profile, after waiting one frame. Static entry
 * points return silently when no instance exists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InfoEvents : MonoBehaviour
{
	struct LevelInfo
	{
		internal float loadTime;
		internal float initTime;
		internal float playTime;
		internal int framesNum;
		internal string levelName;
	}


	private enum State
	{
		Loading,
		LevelInit,
		LevelPlay,
		Last,
	}


	private int loadsNum;
	private float startTimestamp;
	private int startFrame;

	private State state = State.Last;
	private LevelInfo linfo = new LevelInfo();

	private static InfoEvents _instance;

	private IEnumerator Start()
	{
		if (_instance == null)
		{
			_instance = this;
		}
		yield return null;
		GameEvents.Push(GameEvents.Event.HardwareInfo, true, 
			"Device", SystemInfo.graphicsDeviceName, "SystemMemorySize", SystemInfo.systemMemorySize.ToString(), "GraphicsMemorySize", SystemInfo.graphicsMemorySize.ToString());
	}

	private void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	public static void LevelLoadStart(string levelName)
	{
		if (!_instance)
		{
			return;
		}

		_instance.PushStats();

		_instance.loadsNum++;

		_instance.state = State.Loading;
		_instance.linfo.levelName = levelName;
		_instance.startTimestamp = Time.unscaledTime;
	}

	public static void LevelLoadEnd()
	{
		if (!_instance)
		{
			return;
		}

		if (_instance.state == State.Loading)
		{
			_instance.linfo.loadTime = Time.unscaledTime - _instance.startTimestamp;
			_instance.state = State.Last;
		}
	}

	public static void LevelStarted()
	{
		if (!_instance)
		{
			return;
		}

		if (_instance.state == State.Loading)
		{
			_instance.linfo.loadTime = Time.unscaledTime - _instance.startTimestamp;
		}

		_instance.StartCoroutine(_instance.LevelStartedCoroutine());
	}

	public static void OnRaceComplete()
	{
		if (!_instance)
		{
			return;
		}

		_instance.SetPlayTime();
	}

	IEnumerator LevelStartedCoroutine()
	{
		startTimestamp = Time.unscaledTime;

		state = State.LevelInit;

		// Five frames are skipped so the init time covers the level's first frames before play
		// measurement begins.
		for (int i = 0; i < 5; i++)
		{
			yield return null;
		}

		linfo.initTime = Time.unscaledTime - startTimestamp;

		state = State.LevelPlay;
		linfo.playTime = 0;
		linfo.framesNum = 0;

		startFrame = Time.frameCount;
		startTimestamp = Time.unscaledTime;
	}

	void SetPlayTime()
	{
		// Values are recorded only while framesNum is zero. After OnRaceComplete, a later call
		// from PushStats keeps the race-end figures instead of extending play time to the next
		// load.
		if (linfo.framesNum == 0)
		{
			linfo.playTime = Time.unscaledTime - startTimestamp;
			linfo.framesNum = Time.frameCount - startFrame;
		}
	}

	void PushStats()
	{
		if (state == State.LevelPlay)
		{
			SetPlayTime();
			try
			{
				GameEvents.Push(GameEvents.Event.LevelStats, 
					"Device", UnityEngine.SystemInfo.graphicsDeviceName, "Level", linfo.levelName,
					"LoadTime", linfo.loadTime.ToString(), "InitTime", linfo.initTime.ToString(),
					"AverageFps", (linfo.framesNum / linfo.playTime).ToString(), 
					"LoadsNum", loadsNum.ToString());
			}
			catch (System.Exception ex)
			{
				Debug.LogException(ex);
			}
		}
	}
}
