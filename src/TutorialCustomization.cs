/*
 * Walks the player through car customization once a configured level is complete. Activate waits
 * for that level, then runs eight steps in a fixed order; each waits for a screen, shows a menu
 * tip, enables input on the controls to press and, on TV builds, moves selection to one of them.
 * Steps share no fields; they connect only through the screen stack and the profile's record of
 * shown tips. Each step starts by waiting for the screen that the previous one leads to, so
 * reordering the calls in Activate can leave a step waiting for a screen the player never reaches.
 */
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class TutorialCustomization : TutorialBase
{
	/// <summary>
	/// The tutorial starts only after the level with this asset's name is complete; it must be
	/// assigned, since its name is read on the first check.
	/// </summary>
	[SerializeField]
	private LevelData completedLevel;

	/// <summary>
	/// Amounts of the two Money components granted on the map step; held as ObscuredInt and
	/// converted to int when passed to Money.
	/// </summary>
	[SerializeField]
	private ObscuredInt common = 1000;

	[SerializeField]
	private ObscuredInt premium = 10;

	/// <summary>
	/// One shared instance is yielded by every one-second wait here, so no new wait object is
	/// allocated per pass.
	/// </summary>
	private static readonly WaitForSeconds _waitForSecond = new WaitForSeconds(1f);

	protected override IEnumerator Activate()
	{
		// The tutorial stays idle until the configured level is complete, checking once per
		// second.
		while (!LevelsSequence.LevelIsComplete(completedLevel.name))
		{
			yield return _waitForSecond;
		}
		// Each step loops until its tip is recorded as shown, so after an interruption the
		// sequence resumes at the first step not yet shown.
		yield return ShowTipOnMapScreen();
		yield return ShowGarage();
		yield return ShowMainColor();
		yield return ShowStock();
		yield return ShowMainDecal();
		yield return ShowDecal();
		yield return ShowDecalButtonClick();
		yield return ShowMainWheels();
	}

	/// <summary>
	/// First step: on the map screen, grants the bonus, shows the map tip and routes the back
	/// button to the garage.
	/// </summary>
	private IEnumerator ShowTipOnMapScreen()
	{
		while (!TipWasShowed(MenuTips.TipType.CustomizationMap))
		{
			yield return WaitForScreen<MapScreen>();
			// Waits a further second after the map screen appears before reading it.
			yield return _waitForSecond;
			MapScreen mapScreen = ScreenController.instance.GetScreen<MapScreen>();
			// The race button effect is switched off while the tip is up and turned back on only
			// after the garage screen is reached.
			mapScreen.EnableRaceButtonFX(false);
			// The bonus is granted on every pass through this loop, so it is granted again if the
			// map tip is not recorded as shown before the next pass.
			Money.AddIt(new Money(common, premium));
			MenuTips.ShowMenuTip(MenuTips.TipType.CustomizationMap);
			// Marks the back button as accepting input, so it is the control the player is meant
			// to press.
			ScreenController.ScreenInput.SetInput(CarInfoDesk.Instance.backButton.gameObject, true);
			if (Settings.TvVersion)
			{
				yield return SelectControlOnScreenTVOS(mapScreen, CarInfoDesk.Instance.backButton);
			}
			// The back button is redirected to pop straight to the garage; the handler is removed
			// once the garage screen is reached.
			EventDelegate popHandle = new EventDelegate(delegate
			{
				ScreenController.instance.PopScreenTo<GarageMenu>();
			});
			UIButton backButton = CarInfoDesk.Instance.backButton;
			backButton.AddOnClick(popHandle);
			yield return WaitForScreen<GarageMenu>();
			backButton.RemoveOnClick(popHandle);
			mapScreen.EnableRaceButtonFX(true);
		}
	}

	/// <summary>
	/// Nothing here waits for the custom button to be pressed; the loop ends once the garage tip
	/// counts as shown, and the next step then waits for the main customization screen.
	/// </summary>
	private IEnumerator ShowGarage()
	{
		while (!TipWasShowed(MenuTips.TipType.CustomizationGarage))
		{
			yield return WaitForScreen<GarageMenu>();
			MenuTips.ShowMenuTip(MenuTips.TipType.CustomizationGarage);
			GarageMenu screen = ScreenController.instance.GetScreen<GarageMenu>();
			ScreenController.ScreenInput.SetInput(screen.customButton.gameObject, true);
			if (Settings.TvVersion)
			{
				yield return SelectControlOnScreenTVOS(screen, screen.customButton);
			}
		}
	}

	/// <summary>
	/// Points the player from the main customization screen to the stock option.
	/// </summary>
	private IEnumerator ShowMainColor()
	{
		while (!TipWasShowed(MenuTips.TipType.CustomizationMainColor))
		{
			yield return WaitForScreen<CustomizationMainScreen>();
			MenuTips.ShowMenuTip(MenuTips.TipType.CustomizationMainColor);
			CustomizationMainScreen customizationScreen = ScreenController.instance.GetScreen<CustomizationMainScreen>();
			ScreenController.ScreenInput.SetInput(customizationScreen.stockButton, true);
			if (Settings.TvVersion)
			{
				yield return SelectControlOnScreenTVOS(customizationScreen, customizationScreen.stockButton);
			}
		}
	}

	/// <summary>
	/// Both the colour picker and the buy button take input; pressing buy also pops back to the
	/// main customization screen, which ends this pass.
	/// </summary>
	private IEnumerator ShowStock()
	{
		while (!TipWasShowed(MenuTips.TipType.CustomizationStock))
		{
			yield return WaitForScreen<CustomizationStockScreen>();
			MenuTips.ShowMenuTip(MenuTips.TipType.CustomizationStock);
			CustomizationStockScreen customizationScreen = ScreenController.instance.GetScreen<CustomizationStockScreen>();
			ScreenController.ScreenInput.SetInput(customizationScreen.carColor.gameObject, true);
			ScreenController.ScreenInput.SetInput(customizationScreen.buyButton.gameObject, true);
			if (Settings.TvVersion)
			{
				yield return SelectControlOnScreenTVOS(customizationScreen, customizationScreen.buyButton);
			}
			EventDelegate popHandle = new EventDelegate(delegate
			{
				ScreenController.instance.PopScreenTo<CustomizationMainScreen>();
			});
			customizationScreen.buyButton.AddOnClick(popHandle);
			// The pop handler stays on the buy button until the main screen is current, then it is
			// removed so later purchases behave normally.
			yield return WaitForScreen<CustomizationMainScreen>();
			customizationScreen.buyButton.RemoveOnClick(popHandle);
		}
	}

	/// <summary>
	/// Points the player from the main customization screen to the decal option.
	/// </summary>
	private IEnumerator ShowMainDecal()
	{
		while (!TipWasShowed(MenuTips.TipType.CustomizationMainDecal))
		{
			yield return WaitForScreen<CustomizationMainScreen>();
			MenuTips.ShowMenuTip(MenuTips.TipType.CustomizationMainDecal);
			CustomizationMainScreen customizationScreen = ScreenController.instance.GetScreen<CustomizationMainScreen>();
			ScreenController.ScreenInput.SetInput(customizationScreen.decalButton, true);
			if (Settings.TvVersion)
			{
				yield return SelectControlOnScreenTVOS(customizationScreen, customizationScreen.decalButton);
			}
		}
	}

	/// <summary>
	/// Waits for a press on any view button, then hides the tip itself, since leaving this screen
	/// is not what ends the step.
	/// </summary>
	private IEnumerator ShowDecal()
	{
		while (!TipWasShowed(MenuTips.TipType.CustomizationDecal))
		{
			yield return WaitForScreen<CustomizationDecalsScreen>();
			MenuTips.ShowMenuTip(MenuTips.TipType.CustomizationDecal);
			CustomizationDecalsScreen customizationScreen = ScreenController.instance.GetScreen<CustomizationDecalsScreen>();
			if (Settings.TvVersion)
			{
				yield return SelectControlOnScreenTVOS(customizationScreen, customizationScreen.buttonShowRight);
			}
			// Any of the three view buttons ends the step; the handler is removed from all three
			// afterwards.
			bool wasClicked = false;
			EventDelegate clickHandle = new EventDelegate(delegate
			{
				wasClicked = true;
			});
			customizationScreen.buttonShowLeft.AddOnClick(clickHandle);
			customizationScreen.buttonShowRight.AddOnClick(clickHandle);
			customizationScreen.buttonShowTop.AddOnClick(clickHandle);
			ScreenController.ScreenInput.SetInput(customizationScreen.buttonShowLeft.gameObject, true);
			ScreenController.ScreenInput.SetInput(customizationScreen.buttonShowRight.gameObject, true);
			ScreenController.ScreenInput.SetInput(customizationScreen.buttonShowTop.gameObject, true);
			// Polls once per frame; the flag is set only by the click handler.
			while (!wasClicked)
			{
				yield return null;
			}
			customizationScreen.buttonShowLeft.RemoveOnClick(clickHandle);
			customizationScreen.buttonShowRight.RemoveOnClick(clickHandle);
			customizationScreen.buttonShowTop.RemoveOnClick(clickHandle);
			MenuTips.HideMenuTip(MenuTips.TipType.CustomizationDecal);
		}
	}

	/// <summary>
	/// Three phases in one pass: press add-decal, pick any decal, then press the buy button to
	/// apply it.
	/// </summary>
	private IEnumerator ShowDecalButtonClick()
	{
		// The loop ends on the Apply tip, the last of the three tips this step shows, so an
		// interruption repeats the whole click-select-apply chain.
		while (!TipWasShowed(MenuTips.TipType.CustomizationDecalApply))
		{
			yield return WaitForScreen<CustomizationDecalsScreen>();
			MenuTips.ShowMenuTip(MenuTips.TipType.CustomizationDecalButtonClick);
			CustomizationDecalsScreen decalsScreen = ScreenController.instance.GetScreen<CustomizationDecalsScreen>();
			// The view buttons stay enabled alongside add-decal, so the player can still rotate
			// the car here.
			ScreenController.ScreenInput.SetInput(decalsScreen.buttonAddDecal.gameObject, true);
			ScreenController.ScreenInput.SetInput(decalsScreen.buttonShowLeft.gameObject, true);
			ScreenController.ScreenInput.SetInput(decalsScreen.buttonShowRight.gameObject, true);
			ScreenController.ScreenInput.SetInput(decalsScreen.buttonShowTop.gameObject, true);
			if (Settings.TvVersion)
			{
				yield return SelectControlOnScreenTVOS(decalsScreen, decalsScreen.buttonAddDecal);
			}
			yield return WaitForScreen<DecalSelestionScreen>();
			MenuTips.ShowMenuTip(MenuTips.TipType.CustomizationDecalSelect);
			DecalSelestionScreen decalSelectionScreen = ScreenController.instance.GetScreen<DecalSelestionScreen>();
			// Choosing any decal returns to the decals screen so the apply step can follow.
			System.Action<DecalsListElement> clickHandler = delegate
			{
				ScreenController.instance.PopScreenTo<CustomizationDecalsScreen>();
			};
			// The same handler is attached to every icon, and the icon count is read again when
			// unsubscribing.
			for (int i = 0; i < decalSelectionScreen.decalIcons.Count; i++)
			{
				decalSelectionScreen.decalIcons[i].OnClickElement += clickHandler;
				ScreenController.ScreenInput.SetInput(decalSelectionScreen.decalIcons[i].gameObject, true);
			}
			if (Settings.TvVersion)
			{
				// Assumes at least one decal icon exists.
				yield return SelectControlOnScreenTVOS(decalSelectionScreen, decalSelectionScreen.decalIcons[0].gameObject);
			}
			yield return WaitForScreen<CustomizationDecalsScreen>();
			for (int j = 0; j < decalSelectionScreen.decalIcons.Count; j++)
			{
				decalSelectionScreen.decalIcons[j].OnClickElement -= clickHandler;
			}
			// This second wait ends on the next frame, since the previous wait has already reached
			// this screen.
			yield return WaitForScreen<CustomizationDecalsScreen>();
			MenuTips.ShowMenuTip(MenuTips.TipType.CustomizationDecalApply);
			CustomizationDecalsScreen customizationScreen = ScreenController.instance.GetScreen<CustomizationDecalsScreen>();
			bool wasClicked = false;
			EventDelegate clickHandle = new EventDelegate(delegate
			{
				wasClicked = true;
			});
			// On the decals screen the buy button serves as the apply action, and a press on it is
			// what finishes the step.
			UIButton buyButton = customizationScreen.buyButton;
			buyButton.AddOnClick(clickHandle);
			ScreenController.ScreenInput.SetInput(buyButton.gameObject, true);
			// The car tap zone also accepts input while the apply tip is shown.
			ScreenController.ScreenInput.SetInput(customizationScreen.carTapZone, true);
			if (Settings.TvVersion)
			{
				yield return SelectControlOnScreenTVOS(customizationScreen, buyButton);
			}
			while (!wasClicked)
			{
				yield return null;
			}
			buyButton.RemoveOnClick(clickHandle);
			MenuTips.HideMenuTip(MenuTips.TipType.CustomizationDecalApply);
			// Returns to the main customization screen, which the final step waits for.
			ScreenController.instance.PopScreenTo<CustomizationMainScreen>();
		}
	}

	/// <summary>
	/// Last step: both rims and the custom button accept input, and on TV builds selection moves to
	/// rims.
	/// </summary>
	private IEnumerator ShowMainWheels()
	{
		while (!TipWasShowed(MenuTips.TipType.CustomizationMainWheels))
		{
			yield return WaitForScreen<CustomizationMainScreen>();
			MenuTips.ShowMenuTip(MenuTips.TipType.CustomizationMainWheels);
			CustomizationMainScreen customizationScreen = ScreenController.instance.GetScreen<CustomizationMainScreen>();
			ScreenController.ScreenInput.SetInput(customizationScreen.rimsButton, true);
			ScreenController.ScreenInput.SetInput(customizationScreen.customButton, true);
			if (Settings.TvVersion)
			{
				yield return SelectControlOnScreenTVOS(customizationScreen, customizationScreen.rimsButton);
			}
		}
	}
}
