/*
 * Runs three steps once completedLevel is complete. The bank step shows moneyPresent in place of
 * the first common-currency pack until clicked, credits it and restores the pack. The upgrade-shop
 * step on a Chapter1 map puts startUpgradePack in the first Chapter1 slot until the show screen
 * opens. The last step repeats the Slalom2 tip while a slalom pin stays at difficulty 0.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;


public class TutorialPresentAfterFirstSlalom : TutorialBase
{
	public LevelData completedLevel;
	public MoneyPack moneyPresent;

	public UpgradePack startUpgradePack;

	protected override IEnumerator Activate()
	{
		while (!LevelsSequence.LevelIsComplete (completedLevel.name))
		{
			yield return new WaitForSeconds(1);
		}

		GameEvents.Push(GameEvents.Event.TutorialNoMoneyInfo);

		string bankPresent = "bankPresent";

		// Runs at most once per profile: the key is added to TipsShowed and saved only after the
		// present is taken.
		if(!TipWasShowed(bankPresent))
		{
			yield return StartCoroutine(WaitForScreen<MapScreen>());
			MenuTips.ShowMenuTip(MenuTips.TipType.Bank);

			MapScreen screen = ScreenController.instance.GetScreen<MapScreen>();
			CarInfoDesk.Instance.bankButtonEnable = true;
			Animator raceBtnAnim = screen.raceButton.GetComponent<Animator>();
			raceBtnAnim.SetBool("anim", false);

			BankScreen screenBank = ScreenController.instance.GetScreen<BankScreen>();
			yield return StartCoroutine(WaitForScreen<BankScreen>());

			GameEvents.Push(GameEvents.Event.TutorialBankScreenOpen);
			screenBank.moneyType = Money.Type.Common;
			MoneyPackButton[] buttons = screenBank.GetComponentsInChildren<MoneyPackButton>(true);
			MoneyPackButton firstPack = null;

			foreach (MoneyPackButton btn in buttons)
			{
				// The bank's hidden template shows no pack.
				if (btn.MoneyPack != null && btn.MoneyPack.currencyType == Money.Type.Common)
				{
					firstPack = btn;
					break;
				}
			}

			// Kept so the bank shows its usual pack again after the present is claimed.
			MoneyPack save = firstPack.MoneyPack;

			firstPack.MoneyPack = moneyPresent;

			Animation anim = screenBank.GetComponentInChildren<Animation>();

			while (anim.isPlaying)
			{
				yield return new WaitForFixedUpdate();
			}

			MenuTips.ShowMenuTip(MenuTips.TipType.BankPresent);
			
			ScreenController.ScreenInput.SetColliderInput(firstPack.GetComponent<BoxCollider>(), true);

			bool wasBought = false;

			// The click only sets a flag; the money is credited below.
			firstPack.onClick.Add(new EventDelegate(delegate() { wasBought = true; }));
			
			while (!wasBought)
			{
				yield return new WaitForFixedUpdate();
			}

			GameEvents.Push(GameEvents.Event.TutorialMoneyPackEarned);

			// Order matters: the present is credited while MoneyPack still points to moneyPresent,
			// and only then is the saved pack put back.
			firstPack.onClick.Clear();
			firstPack.MoneyPack.money.AddIt ();
			firstPack.MoneyPack = save;

			Settings.Instance.profile.CareerData.TipsShowed.Add(bankPresent);
			Settings.Instance.SaveProfile();

			ScreenController.instance.PopScreenTo<MapScreen> ();
			raceBtnAnim.SetBool("anim", true);
		}


		string upgradeShopPresent = "upgradeShopPresent";

		while (!TipWasShowed(upgradeShopPresent))
		{
			yield return StartCoroutine(WaitForScreen<MapScreen>());

			MapScreen screenMap = ScreenController.instance.GetScreen<MapScreen>();
			MapPin pin = screenMap.mapSelector.currentMap.GetPinByMode(MapPin.GameMode.UpgradeShop);
			// Waits in 0.1-second steps unless the current map is Chapter1 and its upgrade-shop
			// pin is available and not completed.
			if (screenMap.mapSelector.currentMap.carClass != InfoCarData.CarClass.Chapter1 ||
			    pin == null || !pin.isAvailable || pin.isCompleted)
			{
				yield return new WaitForSeconds(0.1f);
			}
			else
			{
				screenMap.mapSelector.GotoPage(0, 0.1f);
				MenuTips.ShowMenuTip(MenuTips.TipType.UpgradeShop);

				ScreenController.ScreenInput.SetColliderInput(pin.GetComponent<BoxCollider>(), true);
				
				yield return StartCoroutine(WaitForScreen<UpgradeShop>());

				GameEvents.Push(GameEvents.Event.TutorialUpgradeShopOpen);
				MenuTips.ShowMenuTip(MenuTips.TipType.UpgradeShopPresent);

				UpgradeShop screenUpgradeShop = ScreenController.instance.GetScreen<UpgradeShop>();
				ScreenInputSupport.SetInput(screenUpgradeShop.uiPacks[0].button, true);

				List<UpgradePack> packs = screenUpgradeShop.packs.GetPackByClass(InfoCarData.CarClass.Chapter1);
				UpgradePack savePack = packs[0];

				// The first Chapter1 entry holds startUpgradePack until UpgradeShopShow opens,
				// then the saved pack goes back.
				packs[0] = startUpgradePack;

				yield return StartCoroutine(WaitForScreen<UpgradeShopShow>());

				GameEvents.Push(GameEvents.Event.TutorialKitsPackBought);

                packs[0] = savePack;
				Settings.Instance.profile.CareerData.TipsShowed.Add(upgradeShopPresent);
				Settings.Instance.SaveProfile();

				UpgradeShopShow screenUpgradeShopShow = ScreenController.instance.GetScreen<UpgradeShopShow>();
				// Input is off while the show animation plays; afterwards only the go-to-upgrades
				// button is enabled.
				ScreenController.instance.SetScreenInputAccept(screenUpgradeShopShow, false);

				while (screenUpgradeShopShow.isPlaying)
				{
					yield return new WaitForFixedUpdate();
				}

				yield return new WaitForSeconds(1.0f);
				MenuTips.ShowMenuTip(MenuTips.TipType.UpgradeShopGotoUpgrades);

				ScreenInputSupport.SetInput(screenUpgradeShopShow.gotoUpgradeButton, true);
				
				yield return StartCoroutine(WaitForScreen<UpgradeScreen>());

				GameEvents.Push(GameEvents.Event.TutorialUpgradeScreenOpen2);
				ScreenController.instance.GetScreen<MapScreen>().mapSelector.currentMap.SelectPinByMode(MapPin.GameMode.Story);
			}
		}

		while (!TipWasShowed(MenuTips.TipType.Slalom2))
		{
			yield return StartCoroutine(WaitForScreen<MapScreen>());

			MapScreen screenMap = ScreenController.instance.GetScreen<MapScreen>();

			MapPin pin = screenMap.mapSelector.currentMap.currentPin;

			if (pin && pin.isAvailable && pin.gameMode == MapPin.GameMode.Slalom && screenMap.carClassCheck)
			{
				GameEvents.Push(GameEvents.Event.TutorialEliteRaces);

				MenuTips.ShowMenuTip(MenuTips.TipType.Slalom2);
				ScreenInputSupport.SetInput(ScreenController.instance.GetScreen<MapScreen>(), true);

				// While the Slalom2 tip is up, the back button also pops to the garage menu; the
				// handler is removed when the loop ends.
				EventDelegate popHandle = new EventDelegate(() => ScreenController.instance.PopScreenTo<GarageMenu>());

				UIButton backButton = CarInfoDesk.Instance.backButton;
				ObjectExtensions.AddOnClick(backButton, popHandle);

				// Ends when the tip closes, a difficulty other than 0 is chosen, or a pin of
				// another game mode becomes current.
				while (IsScreen<MenuTips>() && screenMap.difficultySelector.selected == 0 && screenMap.mapSelector.currentMap.currentPin.gameMode == MapPin.GameMode.Slalom)
				{
					yield return new WaitForFixedUpdate();
				}

				ObjectExtensions.RemoveOnClick(backButton, popHandle);

				// Still at difficulty 0 removes Slalom2 from TipsShowed and saves, so the outer
				// loop shows it again; this is skipped while the active scene is not loaded.
				if (screenMap.difficultySelector.selected == 0)
				{
					if(SceneManager.GetActiveScene().isLoaded)
					{
						Settings.Instance.profile.CareerData.TipsShowed.Remove(MenuTips.TipType.Slalom2.ToString());
						Settings.Instance.SaveProfile();
					}
				}

				MenuTips.HideMenuTip(MenuTips.TipType.Slalom2);
			}
			yield return new WaitForFixedUpdate();
		}

	}
}
