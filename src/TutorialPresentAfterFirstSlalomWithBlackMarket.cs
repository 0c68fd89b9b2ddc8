/*
 * Runs a staged tutorial once a chosen level is complete. It gives a free money pack through the
 * bank screen, then walks the player through the black market: the map pin, a first crate, two
 * repeat openings, and the complete button. It ends with an elite slalom tip. Activate chains the
 * private coroutines in order, and each stage checks TipWasShowed and records its own key in the
 * profile's TipsShowed before saving. On TV builds each step also moves controller focus to the
 * highlighted control. StartBlackMarket records the black market key and starts its timers without
 * any of the walk-through steps.
 */
using System.Collections;
using UnityEngine;

public class TutorialPresentAfterFirstSlalomWithBlackMarket : TutorialBase {

	/// <summary>
	/// Activate reads this level's name before waiting on LevelsSequence.LevelIsComplete, so it
	/// must be assigned before activation.
	/// </summary>
	public LevelData completedLevel = null;
	/// <summary>
	/// Swapped onto the first bank button for the gift; its money is added when that button is
	/// clicked, then the button's own pack is put back.
	/// </summary>
	public MoneyPack moneyPresent = null;

	public const string BLACK_MARKET_TIP = "blackMarket";
	public const string BANK_PRESENT = "bankPresent";
	/// <summary>
	/// Activate's loop ends once this key is recorded, which BlackMarketScreen or StartBlackMarket
	/// do.
	/// </summary>
	public static bool isBlackMarketShowed
	{
		get {return TipWasShowed(BLACK_MARKET_TIP);}
	}

	private IEnumerator BankPresent()
	{
		if (!TipWasShowed(BANK_PRESENT))
		{
			yield return StartCoroutine(WaitForScreen<MapScreen>());
			// The bank screen is fetched before it opens so it can be set up as soon as
			// WaitForScreen<BankScreen> returns.
			BankScreen screenBank = ScreenController.instance.GetScreen<BankScreen>(true);
			yield return null;
			MenuTips.ShowMenuTip(MenuTips.TipType.Bank);
			NorviDexGameEvents.LogEvent("TutorBank");
			MapScreen screen = ScreenController.instance.GetScreen<MapScreen>(true);
			CarInfoDesk.Instance.bankButtonEnable = true;
			foreach (CarInfoDesk carInfo in screen.transform.GetComponentsInChildren<CarInfoDesk>())
			{
				carInfo.bankButton.SetInput(false);
			}
			if (Settings.TvVersion)
			{
				yield return StartCoroutine(SelectControlOnScreenTVOS(screen, CarInfoDesk.Instance.bankCommonButton));
			}
			Animator raceBtnAnim = screen.raceButton.GetComponent<Animator>();
			// The race button animation is off while the bank gift is pending and is turned back
			// on after the pack is claimed and the map is restored.
			raceBtnAnim.SetBool("anim", false);
			yield return StartCoroutine(WaitForScreen<BankScreen>());
			GameEvents.Push(GameEvents.Event.TutorialBankScreenOpen);
			screenBank.moneyType = Money.Type.Common;
			MoneyPackButton firstPack = screenBank.FirstBankElement.GetComponent<MoneyPackButton>();
			// The button's own pack is kept so the swap only lasts until the gift is claimed.
			MoneyPack save = firstPack.MoneyPack;
			firstPack.MoneyPack = moneyPresent;
			MenuTips.ShowMenuTip(MenuTips.TipType.BankPresent);
			NorviDexGameEvents.LogEvent("TutorBuySoftPack");
			ScreenController.ScreenInput.SetColliderInput(firstPack.GetComponent<BoxCollider>(), true);
			if (Settings.TvVersion)
			{
				yield return StartCoroutine(SelectControlOnScreenTVOS(screenBank, firstPack.gameObject));
			}

			bool wasBought = false;
			// The lambda sets a captured local that the loop below polls once per frame.
			firstPack.onClick.Add(new EventDelegate(() => wasBought = true));
			// The key binding lets a controller button trigger the same click; it is destroyed
			// once the gift is bought.
			UIKeyBinding keyBinding = firstPack.gameObject.AddComponent<UIKeyBinding>();
			keyBinding.keyCode = KeyCode.JoystickButton0;
			while (!wasBought)
			{
				yield return null;
			}
			Destroy(keyBinding);
			GameEvents.Push(GameEvents.Event.TutorialMoneyPackEarned);
			// Clear drops every delegate on the button, including the tutorial handler added
			// above.
			firstPack.onClick.Clear();
			// The money comes from moneyPresent, which is still on the button, so this must run
			// before the saved pack is restored.
			firstPack.MoneyPack.money.AddIt();
			firstPack.MoneyPack = save;
			Settings.Instance.profile.CareerData.TipsShowed.Add(BANK_PRESENT);
			Settings.Instance.SaveProfile();
			ScreenController.instance.PopScreenTo<MapScreen>();
			raceBtnAnim.SetBool("anim", true);
		}
	}

	private IEnumerator BlackMarketPin()
	{
		// Polls every 0.1 s until the map has a black market pin that reports isAvailable.
		MapScreen screenMap = ScreenController.instance.GetScreen<MapScreen>(true);
		WaitForSeconds wait01 = new WaitForSeconds(0.1f);
		MapPinBlackMarket pinBlackMarket = screenMap.blackMarketPin;
		while (pinBlackMarket == null || !pinBlackMarket.isAvailable)
		{
			yield return wait01;
			pinBlackMarket = screenMap.blackMarketPin;
		}
		screenMap.mapSelector.GotoPage(0, 0.1f);
		// Map input is turned off and then only the pin is enabled, so the pin is the one target
		// left; bank buttons on every desk are also disabled.
		screenMap.SetInput(false);
		yield return null;
		MenuTips.ShowMenuTip(MenuTips.TipType.BlackMarketPin);
		NorviDexGameEvents.LogEvent("TutorBlackMarketUnlock");
		yield return null;
		ScreenController.ScreenInput.SetInput(pinBlackMarket.gameObject, true);
		foreach(CarInfoDesk carInfo in screenMap.transform.GetComponentsInChildren<CarInfoDesk>())
		{
			carInfo.bankButtonEnable = false;
		}
		yield return new WaitForFixedUpdate();
		if (Settings.TvVersion)
		{
			yield return StartCoroutine(SelectControlOnScreenTVOS(screenMap, pinBlackMarket.gameObject));
		}
		// The stage ends when the black market screen opens.
		yield return StartCoroutine(WaitForScreen<BlackMarketScreen>());
	}

	private IEnumerator BlackMarketScreen()
	{
		GameEvents.Push(GameEvents.Event.TutorialBlackMarketOpen);
		MenuTips.ShowMenuTip(MenuTips.TipType.BlackMarket);
		BlackMarketScreen blackMarketScreen = ScreenController.instance.GetScreen<BlackMarketScreen>(true);
		NorviDexGameEvents.LogEvent("TutorBlackMarketSteelCrate1");
		// Only the single iron crate button accepts input; forTutor and Repaint put the screen
		// into its tutorial state.
		ScreenController.ScreenInput.SetInput(blackMarketScreen.ironX1Pack.button, true);
		blackMarketScreen.forTutor = true;
		blackMarketScreen.Repaint();
		if (Settings.TvVersion)
		{
			yield return StartCoroutine(SelectControlOnScreenTVOS(blackMarketScreen, blackMarketScreen.ironX1Pack.button));
		}
		yield return StartCoroutine(WaitForScreen<BlackMarketRewardScreen>());
		BlackMarketRewardScreen blackMarketRewardScreen = ScreenController.instance.GetScreen<BlackMarketRewardScreen>(true);
		blackMarketRewardScreen.forTutor = true;
		blackMarketScreen.StartTimersFromTutor();
		// Recording the key here makes isBlackMarketShowed true, so Activate's loop exits after
		// the rest of this pass.
		Settings.Instance.profile.CareerData.TipsShowed.Add(BLACK_MARKET_TIP);
		Settings.Instance.SaveProfile();
	}

	private IEnumerator BlackMarketRewardAgain()
	{
		CarInfoDesk.Instance.bankButtonEnable = false;
		BlackMarketRewardScreen screen = ScreenController.instance.GetScreen<BlackMarketRewardScreen>(true);

		TvOSInputController controller = null;

		if (Settings.TvVersion)
		{
			controller = screen.GetComponent<TvOSInputController>();
			controller.enableInput = false;
			controller.ResetController();
		}

		// countAgain starts at 1 and each click decrements it: the first click leaves 0 and keeps
		// waiting, the second gives -1 and ends the wait, so the player opens again twice.
		bool waitAgainClick = true;
		int countAgain = 1;
		EventDelegate againHandler = new EventDelegate(() =>
			{
				if (--countAgain < 0)
				{
					waitAgainClick = false;
				}
			});
		screen.SetInput(false);
		if (Settings.TvVersion)
		{
			controller.enableInput = false;
			controller.ResetController();
		}
		yield return new WaitForSeconds(1.0f);
		MenuTips.ShowMenuTip(MenuTips.TipType.BlackMarketRewardAgain);
		NorviDexGameEvents.LogEvent("TutorBlackMarketSteelCrate2");
		screen.SetInput(false);
		// Removing before adding keeps the handler from being attached twice.
		screen.btnAgain.RemoveOnClick(againHandler);
		screen.btnAgain.AddOnClick(againHandler);
		screen.btnAgain.SetInput(true);
		if (Settings.TvVersion)
		{
			yield return SelectControlOnScreenTVOS(screen, screen.btnAgain);
		}
		// cachedCount holds the last seen count; when a click changes it, input is locked and the
		// tip is shown again after 1 s.
		int cachedCount = countAgain;
		BlackMarketWinPopUp blackmarketWinPopUp = ScreenController.instance.GetScreen<BlackMarketWinPopUp>(true);
		while (waitAgainClick)
		{
			// No check is made while the win popup is showing, so the tip is not reshown over it.
			while (blackmarketWinPopUp.isShowed)
			{
				yield return null;
			}
			if (cachedCount != countAgain)
			{
				cachedCount = countAgain;
				screen.SetInput(false);
				if (Settings.TvVersion)
				{
					controller.enableInput = false;
					controller.ResetController();
				}
				MenuTips.HideMenuTip(MenuTips.TipType.BlackMarketRewardAgain);
				yield return new WaitForSeconds(1.0f);
				MenuTips.ShowMenuTip(MenuTips.TipType.BlackMarketRewardAgain);
				NorviDexGameEvents.LogEvent("TutorBlackMarketSteelCrate3");
				screen.btnAgain.SetInput(true);
				if (Settings.TvVersion)
				{
					yield return StartCoroutine(SelectControlOnScreenTVOS(screen, screen.btnAgain));
				}
			}
			yield return null;
			// The bank button flag is forced off on every frame of the wait.
			CarInfoDesk.Instance.bankButtonEnable = false;
		}
		screen.btnAgain.RemoveOnClick(againHandler);
	}

	private IEnumerator BlackMarketRewardComplete()
	{
		BlackMarketRewardScreen screen = ScreenController.instance.GetScreen<BlackMarketRewardScreen>(true);
		yield return new WaitForSeconds(0.3f);
		MenuTips.ShowMenuTip(MenuTips.TipType.BlackMarketComplete);
		NorviDexGameEvents.LogEvent("TutorBlackMarketSteelCrate4");
		yield return null;
		screen.SetInput(false);
		screen.btnAgain.SetInput(false);
		// Only the complete button accepts input; after it is clicked, both screens leave tutorial
		// mode and the bank button is enabled again.
		screen.btnComplete.SetInput(true);
		CarInfoDesk.Instance.bankButtonEnable = false;
		if (Settings.TvVersion)
		{
			yield return StartCoroutine(SelectControlOnScreenTVOS(screen, screen.btnComplete.gameObject));
		}
		bool waitCompleteClick = true;
		EventDelegate completeEventHandler = new EventDelegate(() => waitCompleteClick = false);
		screen.btnComplete.AddOnClick(completeEventHandler);
		while (waitCompleteClick)
		{
			yield return null;
		}
		screen.btnComplete.RemoveOnClick(completeEventHandler);
		BlackMarketScreen blackMarketScreen = ScreenController.instance.GetScreen<BlackMarketScreen>(true);
		blackMarketScreen.forTutor = false;
		screen.forTutor = false;
		CarInfoDesk.Instance.bankButtonEnable = true;
		NorviDexGameEvents.LogEvent("TutorialComplete");
	}

	private IEnumerator Slalom2()
	{
		// Repeats until the Slalom2 tip is recorded, checking on each return to the map.
		while (!TipWasShowed(MenuTips.TipType.Slalom2))
		{
			yield return StartCoroutine(WaitForScreen<MapScreen>());
			MapScreen screenMap = ScreenController.instance.GetScreen<MapScreen>(true);
			MapPin pin = screenMap.mapSelector.currentMap.currentPin;
			// The tip needs an available slalom pin as the current pin and a passing
			// carClassCheck.
			if (pin && pin.isAvailable && pin.gameMode == MapPin.GameMode.Slalom && screenMap.carClassCheck)
			{
				GameEvents.Push(GameEvents.Event.TutorialEliteRaces);
				MenuTips.ShowMenuTip(MenuTips.TipType.Slalom2);
				ScreenController.instance.GetScreen<MapScreen>(true).SetInput(true);
				// While the tip is up, the desk's back button also pops to the garage; the handler
				// is removed after the wait.
				EventDelegate popHandle = new EventDelegate(() => ScreenController.instance.PopScreenTo<GarageMenu>());
				UIButton backButton = CarInfoDesk.Instance.backButton;
				backButton.AddOnClick(popHandle);
				// The wait lasts while a MenuTips screen is up, difficulty 0 is still selected,
				// and the current pin is still slalom.
				while (IsScreen<MenuTips>() &&
					(screenMap.difficultySelector.selected == 0 && 
					  screenMap.mapSelector.currentMap.currentPin.gameMode == MapPin.GameMode.Slalom))
				{
					yield return null;
				}
				backButton.RemoveOnClick(popHandle);
				// If difficulty is still 0, the Slalom2 entry is removed from TipsShowed so the
				// tip can come back; this happens only while the active scene is loaded.
				if (screenMap.difficultySelector.selected == 0)
				{
					if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().isLoaded)
					{
						Settings.Instance.profile.CareerData.TipsShowed.Remove(MenuTips.TipType.Slalom2.ToString());
						Settings.Instance.SaveProfile();
					}
				}
				MenuTips.HideMenuTip(MenuTips.TipType.Slalom2);

			}
			yield return null;
		}
	}

	protected override IEnumerator Activate ()
	{
		string lvlName = completedLevel.name;
		// The tutorial starts only after the level is complete and a further 1 s delay.
		while (!LevelsSequence.LevelIsComplete(lvlName))
		{
			yield return null;
		}
		yield return new WaitForSeconds(1.0f);
		GameEvents.Push(GameEvents.Event.TutorialNoMoneyInfo);
		yield return BankPresent();
		while (!isBlackMarketShowed)
		{
			yield return WaitForScreen<MapScreen>();
			// If the upgrade shop gift was already shown, the walk-through is skipped and the
			// Slalom2 stage still runs. If Slalom2 was already shown, the coroutine ends outright.
			if (TipWasShowed("upgradeShopPresent"))
			{
				StartBlackMarket();
				break;
			}
			if (TipWasShowed(MenuTips.TipType.Slalom2))
			{
				StartBlackMarket();
				yield break;
			}
			yield return BlackMarketPin();
			yield return BlackMarketScreen();
			yield return BlackMarketRewardAgain();
			yield return BlackMarketRewardComplete();
		}
		yield return Slalom2();
	}

	/// <summary>
	/// Puts the black market into its normal running state by repainting it, starting its timers,
	/// and recording the tip, with no tutorial steps.
	/// </summary>
	void StartBlackMarket()
	{
		BlackMarketScreen screen = ScreenController.instance.GetScreen<BlackMarketScreen>(true);
		screen.Repaint();
		screen.StartTimersFromTutor();
		Settings.Instance.profile.CareerData.TipsShowed.Add(BLACK_MARKET_TIP);
		Settings.Instance.SaveProfile();
	}
}
