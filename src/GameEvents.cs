using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Holds the event catalogue, the profile's per-event counters and a booster-expiry poller. The
/// first instance to start becomes Instance.
/// </summary>
public class GameEvents : UnityEngine.MonoBehaviour
{
	#region Events

	/// <summary>
	/// Numeric values index the profile's ProgressEvents.Tutorial counters, so inserting or
	/// reordering members shifts later values and remaps saved counts.
	/// </summary>
	public enum Event
	{
		TutorialDialog1 = 1,           // LOC: TUT_1
		TutorialRace1Start,            // LOC:
		TutorialRace1Launch,           // LOC: RACE_INFORM
		TutorialRace1Shift1,           // LOC: SHIFT_HINT
		TutorialRace1Shift2,           // LOC:
		TutorialRace1Shift3,           // LOC:
		TutorialRace1Shift4,           // LOC:
		TutorialRace1Right,            // LOC: Правильно
		TutorialRace1Left,             // LOC: Неправильно
		TutorialRace1Nitro,            // LOC: MINIGAME_INFO
		TutorialDialog2,               // LOC: TUT_2
		TutorialStoryUnlock,           // LOC: TUT_3
		TutorialDialog3,
		TutorialRace2Start,            // NOLOC
		TutorialRace2Launch,           // LOC: TUT_1_2
		TutorialRace2Shift1,           // NOLOC:
		TutorialRace2Shift2,           // NOLOC:
		TutorialRace2Win,              // LOC: TUT_1_3
		TutorialRace2BadLaunch,        // LOC:


		TutorialRace3Start,            // NOLOC
		TutorialRace3Launch,           // LOC: TUT_2_2
		TutorialRace3Shift1,           // LOC: TUT_2
		TutorialRace3Win,               // LOC: TUT_2_3

		TutorialRace4Start,            // NOLOC
		TutorialRace4Launch,           // LOC: TUT_2_2
		TutorialRace4Shift1,           // LOC: TUT_2
		TutorialRace4Lose,  
		TutorialDivisionUnlock,
		TutorialRace5Start,            // NOLOC: TUT_2
		TutorialRace5Win,              // LOC: TUT_3_1
		TutorialUpgradeScreenOpen,     // LOC: TUT_4
		TutorialUpgrade1Drag,          // LOC:
		TutorialUpgrade1Install,       // LOC: UPG_INFO
		TutorialUpgradeTapChange1,     // LOC:
		TutorialUpgrade2Drag,
		TutorialUpgrade2Install,       // LOC: TUT_4_2
		TutorialUpgradeScreenExit,     // LOC: TUT_4_3

		TutorialStreetRaceUnlock,      // LOC: TUT_7
		TutorialRace6Start,            // NOLOC: TUT_7_1
		TutorialRace6Win,              // LOC: TUT_7_2
		TutorialNoMoneyInfo,           // LOC: TUT_8
		TutorialBankScreenOpen,        // LOC: TUT_9
		TutorialMoneyPackEarned,       // LOC: TUT_10
		TutorialUpgradeShopOpen,       // LOC: TUT_11
		TutorialKitsPackBought,        // LOC:
		TutorialUpgradeScreenOpen2,    // LOC: TUT_12
		TutorialEliteRaces,            // LOC: TUT_13
		TutorialRace7Start,            // LOC: TUT_14
		TutorialRace7Win,              // LOC: TUT_15
		TutorialRace2Finish,           // LOC: TUT_16
		TutorialRace3Finish,           // LOC:
		TutorialRace4Finish,           // LOC:
		TutorialRace5Finish,           // LOC:
		TutorialRace6Finish,           // LOC:
		TutorialRace7Finish,           // LOC:
		TutorialUpgradeTapChange2,     // LOC:
		TutorialUpgrade3Drag,
		TutorialUpgrade3Install,       

		TutorialBurnoutHint,
		TutorialBurnoutSuccess,

		TutorialBlackMarketOpen,       // NOLOC
		TutorialWorkshopOpen,          // NOLOC
		TutorialOnlineLadderOpen,      // NOLOC
		TutorialATVOpen,               // NOLOC

		/// <summary>
		/// Tutorial steps stay below 100 (the last one is 64). Story and economy events continue
		/// from 101.
		/// </summary>
		TutorLast = 100,

		// Story
		Race8Start_v2,                 // NOLOC
		Race9Start_v2,                 // NOLOC
		Race10Start_v2,                // NOLOC
		Race11Start_v2,                // NOLOC
		Race12Start_v2,                // NOLOC
		Race13Start_v2,                // NOLOC
		Race14Start_v2,                // NOLOC
		Race15Start_v2,                // NOLOC
		Race16Start_v2,                // NOLOC

		Chapter1Complete,              // NOLOC
		Chapter2Complete,              // NOLOC
		Chapter3Complete,              // NOLOC
		Chapter4Complete,              // NOLOC
		Chapter5Complete,              // NOLOC

		LevelUp,                       // NOLOC


		RaceFinishStory,               // LOC
		RaceWinStory,                  // LOC
		RaceFinishDivision,            // LOC
		RaceWinDivision,               // LOC
		RaceFinishStreet,              // LOC
		RaceWinStreet,                 // LOC
		RaceFinishProStreet,           // LOC
		RaceWinProStreet,              // LOC
		RaceFinishUnderground,         // LOC
		Race1WinUnderground,           // NOLOC
		Race2WinUnderground,           // NOLOC
		Race3WinUnderground,           // NOLOC
		Race4WinUnderground,           // NOLOC
		Race5WinUnderground,           // NOLOC
		Race6WinUnderground,           // NOLOC
		RaceLoseUnderground,           // NOLOC
		TakeRewardUnderground,         // NOLOC

		RaceLoseDrag,                  // NOLOC
		RaceLoseSlalom,                // NOLOC
		RaceStartChapter,              // NOLOC

		// Add Gold
		AddGoldSmall,                  // NOLOC
		AddGoldMedium,                 // NOLOC
		AddGoldLarge,                  // NOLOC
		AddGoldHuge,                   // NOLOC
		AddGold,                       // NOLOC

		// Add Cash
		AddCashSmall,                  // NOLOC
		AddCashMedium,                 // NOLOC
		AddCashLarge,                  // NOLOC
		AddCashHuge,                   // NOLOC
		AddCash,                       // NOLOC

		// Add MoneyPack Video
		AddMoneyPack_1T,               // NOLOC
		AddMoneyPack_2T,               // NOLOC

		АddMoneyPackFail,              // NOLOC

		BankGoldTabOpen,               // NOLOC
		BankGoldPackTap,               // NOLOC

		BankCashTabOpen,               // NOLOC
		BankCashPackTap,               // NOLOC

		// Spend Cash
		SpendCash,                     // NOLOC
		SpendGoldAfterPurchace,        // NOLOC
		SpendCashAfterPurchace,        // NOLOC
		SpendGoldAfterPurchaceFT,      // NOLOC
		SpendCashAfterPurchaceFT,      // NOLOC

		// Standard

		BuyStyling,                    // LOC
		BuyCar,                        // LOC
		BuyCarC_FT,                    // NOLOC

		InstallUpgrade,                // LOC
		BuyGas,                        // LOC
		GasOutFT,                      // NOLOC
		GasOut,                        // NOLOC
		UPGRADE,

		// Packs

		BuyUpgradePackStreet,          // LOC: U-P-STREET
		BuyUpgradePackRace,            // LOC: U-P-RACE
		BuyUpgradePackPro,             // LOC: U-P-PRO

		// Boosters

		BuyBoosterNitromethane,        // LOC: NITROMETHANE
		BuyBoosterSuperNitro,          // LOC: SUPER_NITRO
		BuyBoosterInsurance,           // LOC: INSURANCE
		BuyBoosterProtection,          // LOC: RESET_PROTECTION
		BuyRaceRestart,                // LOC: EVENT_RESTART
		ExpireBoosterNitromethane,     // NOLOC
		ExpireBoosterSuperNitro,       // NOLOC
		ExpireBoosterInsurance,        // NOLOC
		ExpireBoosterProtection,       // NOLOC

		// LimitedOffer

		SpendGold,                     // NOLOC
		BuyCarB_FT,                    // LOC
		BuyCarA_FT,                    // LOC
		BuyCarM_FT,                    // NOLOC
		BuyCarS_FT,                    // NOLOC
		BuyCarE_FT,                    // NOLOC

		BuyUpgradePackCustom,

		// Daily races
		RaceFinishDailyRace,
		RaceWinDailyRace,
		RestartDailyRace,		// NOLOC

		//Boss Race
		RaceFinishBoss,         // NOLOC
		RaceWinBoss,            // NOLOC

		// Online ladder races
		RestartOnlineLadder,    // NOLOC
		OnlineLadderDailyReward,// NOLOC
		OnlineLadderAttempPurchase,//NOLOC
		RaceFinishOnlineLadder, // NOLOC
		RaceWinOnlineLadder,    // NOLOC

		BuyBoosterVP,
		ExpireBoosterVP,

		BankMegaPackTap,		// NOLOC

		// Platform Sales
		ProductOffer1,			// NOLOC
		ProductOffer2,			// NOLOC
		ProductOffer3,			// NOLOC
		ProductOffer4,			// NOLOC
		ProductOffer5,			// NOLOC
		ProductMegaPack,		// NOLOC
		TutorialRace1Finish,

		AccountCreate,			// NOLOC
		RaceLoseAi,				// NOLOC
		RaceLoseBurnout,		// NOLOC

		/// <summary>
		/// Pinned so this block keeps fixed values however the block above grows. That block
		/// currently ends at RaceLoseBurnout = 207.
		/// </summary>
		PotentialPurchase = 249,// NOLOC
		BlackMarketVideoAds,	// NOLOC
		UnityVideoAds,			// NOLOC
		UserComeBack,			// NOLOC
		LevelStats,				// NOLOC
		HardwareInfo,			// NOLOC

		/// <summary>
		/// Also the "nothing found" result of CanPushUniq. HardwareInfo is 254, so no value is left
		/// between it and Last.
		/// </summary>
		Last = 255,
	}

	#endregion
	/// <summary>
	/// Rows follow the Status.Type order noted beside them, with column 0 for finish and column 1
	/// for win. Reordering rows breaks the mapping. The Underground win is Race1WinUnderground.
	/// </summary>
	public static Event[,] modeEvents = new Event[,]{
		{ Event.RaceFinishStory,       Event.RaceWinStory },       // Status.Type.Story
		{ Event.RaceFinishDivision,    Event.RaceWinDivision },    // Status.Type.EliteOutlaw
		{ Event.RaceFinishStreet,      Event.RaceWinStreet },      // Status.Type.StreetRacing
		{ Event.RaceFinishProStreet,   Event.RaceWinProStreet },   // Status.Type.ProStreet
		{ Event.RaceFinishUnderground, Event.Race1WinUnderground },// Status.Type.Underground
		{ Event.RaceFinishDailyRace,   Event.RaceWinDailyRace },   // Status.Type.DailyRace		
		{ Event.RaceFinishBoss,        Event.RaceWinBoss },        // Status.Type.BossRace
		{ Event.RaceFinishOnlineLadder,Event.RaceWinOnlineLadder },// Status.Type.OnlineLadder
	};

	/// <summary>
	/// Five entries, matching the five flags polled in DelayedEvents.
	/// </summary>
	public static Event[] BoosterExpireEvent = new Event[]{
		Event.ExpireBoosterNitromethane, Event.ExpireBoosterSuperNitro,
		Event.ExpireBoosterInsurance, Event.ExpireBoosterProtection,
		Event.ExpireBoosterVP,
	};

	public static GameEvents Instance
	{
		get
		{
			return _instance;
		}
	}

	private static GameEvents _instance;
	/// <summary>
	/// One flag per booster type, indexed by (int)BoosterData.Type. The size 5 must match the
	/// hard-coded bound in DelayedEvents.
	/// </summary>
	private static bool[] toCheck = new bool[5];
	/// <summary>
	/// Generation counter. Each new DelayedEvents run claims the next number, and older runs exit
	/// at their next loop check.
	/// </summary>
	private static int workerUid;

	void Start()
	{
		if (!_instance)
		{
			_instance = this;
		}

		workerUid = 0;
	}

	/// <summary>
	/// Without a live Instance the flag is set but nothing polls it until a later call finds one.
	/// </summary>
	public static void AddCheck(BoosterData.Type type)
	{
		toCheck[(int)type] = true;
		if (_instance)
		{
			_instance.StartCoroutine(DelayedEvents());
		}
	}

	private static IEnumerator DelayedEvents()
	{
		// Any earlier loop sees a mismatch after its current wait and exits, so only one poller
		// keeps running however often AddCheck is called.
		int currentWorker = ++workerUid;

		while (currentWorker == workerUid)
		{
			for (BoosterData.Type i = BoosterData.Type.Nitromethane; (int)i < 5; i++)
			{
				// A flag clears only when CheckForExpire reports expiry, so unexpired boosters
				// stay flagged and are rechecked every 2 seconds.
				if (toCheck[(int)i] && Tournament._boosters.CheckForExpire(i))
				{
					toCheck[(int)i] = false;
					// Only whichever underground screen is active gets repainted. If neither is
					// active, the flag is still cleared and no repaint follows.
					if (ScreenController.instance)
					{
						if (ScreenController.instance.ScreenIsActive<UndergroundScreen>())
						{
							ScreenController.instance.GetScreen<UndergroundScreen>(true).RepaintBoosters();
						}
						else if (ScreenController.instance.ScreenIsActive<UndergroundVsScreen>())
						{
							ScreenController.instance.GetScreen<UndergroundVsScreen>(true).RepaintBoosters();
						}
					}
				}
			}

			// Keeps looping every 2 seconds even after all flags clear, until a newer generation
			// replaces it.
			yield return new UnityEngine.WaitForSeconds(2.0f);
		}
	}

	public static bool EventState(Event evt)
	{
		// True once the event's counter is above zero, meaning it has been recorded at least once.
		return Settings.Instance.profile.ProgressEvents.Tutorial[(int)evt] > 0;
	}

	private static bool Process(Event evt, bool forceCheckUnique)
	{
		if (evt < Event.TutorLast)
		{
			Settings.Instance.profile.ProgressEvents.LastTutorEvent = (int)evt;
		}

		if (evt != Event.Last)
		{
			if ((!forceCheckUnique && evt >= Event.TutorialRace2Finish) || Settings.Instance.profile.ProgressEvents.Tutorial[(int)evt] == 0)
			{
				Settings.Instance.profile.ProgressEvents.Tutorial[(int)evt]++;
				return true;
			}
		}
		return false;
	}

	public static void Push(params Event[] evts)
	{
		// Tries the events in order with uniqueness forced, and stops at the first Push that
		// returns true.
		for (int i = 0, iLen = evts.Length; i < iLen; i++)
		{
			if (Push(evts[i], true))
			{
				break;
			}
		}
	}

	public static bool Push(Event evt)
	{
		return Push(evt, false);
	}

	public static bool Push(Event evt, bool forceCheckUnique)
	{
		return Send(evt, forceCheckUnique, new Dictionary<string, string>());
	}

	public static bool Push(Event evt, params string[] evtParams)
	{
		return Send(evt, false, Params(evtParams));
	}

	public static void Push(Event evt, System.Collections.Generic.List<Tuple<string, string>> evtParams, bool forceCheckUnique = false)
	{
		var dict = new Dictionary<string, string>();
		foreach (var param in evtParams)
		{
			dict[param._1] = param._2;
		}
		Send(evt, forceCheckUnique, dict);
	}

	public static void Push(Event evt, bool forceCheckUnique, params string[] evtParams)
	{
		Send(evt, forceCheckUnique, Params(evtParams));
	}

	/// <summary>
	/// Parameters come as name, value, name, value...
	/// </summary>
	private static Dictionary<string, string> Params(string[] evtParams)
	{
		var dict = new Dictionary<string, string>();
		for (int i = 0; i + 1 < evtParams.Length; i += 2)
		{
			dict[evtParams[i]] = evtParams[i + 1];
		}
		return dict;
	}

	/// <summary>
	/// Counts the event and sends it with its parameters to Google Analytics; a unique event that is
	/// already counted is not sent again.
	/// </summary>
	private static bool Send(Event evt, bool forceCheckUnique, Dictionary<string, string> evtParams)
	{
		if (!Process(evt, forceCheckUnique))
		{
			return false;
		}
		GoogleAnalyticsEvents.LogEvent(evt.ToString(), evtParams);
		return true;
	}

	public static void PushSequence(Event start, Event end, Event required, params string[] evtParams)
	{
	}

	/// <summary> Search over events and return event for push or Event.Last </summary>
	public static Event CanPushUniq(Event start, Event end)
	{
		var tutorial = Settings.Instance.profile.ProgressEvents.Tutorial;
		// The range is inclusive and compared numerically, and a start above end returns Last at
		// once. For example, TutorialRace2Start (14) to TutorialRace2Win (18) returns the first of
		// those five steps whose counter is 0.
		for (; (int)start <= (int)end; start++)
		{
			if (tutorial[(int)start] == 0)
			{
				return start;
			}
		}
		// Every event in the range has already been recorded.
		return Event.Last;
	}
}
