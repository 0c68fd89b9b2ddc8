/*
 * Guides the player through the tournament flow in five ordered stages, each gated on its own tip.
 * First it highlights the tournament pin when the current car's class matches the pin's last
 * available level. Then it covers opponent selection once opponents are ready, and the VS screen
 * for races that are not Easy. Next, the first booster cell's buy button is swapped to grant one
 * free Nitromethane round. The last stage shows a cheap booster tip on the underground screen. The
 * stages run strictly in order, each waiting for its own screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialUnderground : TutorialBase
{

    protected override IEnumerator Activate()
    {
        while (!TipWasShowed(MenuTips.TipType.UnderGround))
        {
            yield return StartCoroutine(WaitForScreen<MapScreen>());
            MapScreen screenMap = ScreenController.instance.GetScreen<MapScreen>(true);
            MapPin pin = screenMap.mapSelector.currentMap.GetPinByMode(MapPin.GameMode.Tournament);
            // No check is made while a MenuTips screen is on top, so a tip is not stacked on
            // another tip.
            if (pin && pin.isAvailable && !ScreenController.instance.IsTop<MenuTips>())
            {
                // The tip appears only when the current car class equals the car class of the
                // pin's last available level.
                LevelData level = pin.levels.LastAvailableLevel(LevelData.Difficulty.Nothing);
                if (level != null && InfoCarData.CurrentCarClass() == level.carClass)
                {
                    yield return new WaitForFixedUpdate();
                    screenMap.mapSelector.currentMap.SelectPinByMode(MapPin.GameMode.Tournament);
                    MenuTips.ShowMenuTip(MenuTips.TipType.UnderGround);
                    // All map input is locked except the race button; gas is refilled before the
                    // first tournament.
                    screenMap.SetInput(false);
                    screenMap.raceButton.SetInput(true);
                    if (Settings.TvVersion)
                    {
                        yield return TutorialBase.SelectControlOnScreenTVOS(screenMap, screenMap.raceButton);
                    }
                    InfoCarData.instance.gasData.RefillGas();
                    NorviDexGameEvents.LogEvent("TournamentUnlock");
                }
                level = null;
            }
            screenMap = null;
            pin = null;
            yield return null;
        }

        while (!TutorialBase.TipWasShowed(MenuTips.TipType.UnderGroundSelect))
        {
            yield return StartCoroutine(TutorialBase.WaitForScreen<UndergroundScreen>());
            UndergroundScreen screen = ScreenController.instance.GetScreen<UndergroundScreen>(true);
            // The screen's own input acceptance is turned off, then only the race button, opponent
            // list and opponent toggles are enabled.
            screen.GetComponent<ScreenController.ScreenInput>().inputAccept = false;
            if (Tournament.current && Tournament.current.opponentsRedy)
            {
                MenuTips.ShowMenuTip(MenuTips.TipType.UnderGroundSelect);
                screen.raceButton.SetInput(true);
                screen.opponentList.enableInput = true;
                ScreenController.ScreenInput.SetInput(screen.opponentList.gameObject, true);
                foreach (UndergroundOpponentList.OpponentIcon icon in screen.opponentList.icons)
                {
                    icon.toggle.SetInput(true);
                }
                if (Settings.TvVersion)
                {
                    yield return TutorialBase.SelectControlOnScreenTVOS(screen, screen.raceButton);
                }
                NorviDexGameEvents.LogEvent("TournamentSelectOpponent");
            }
            screen = null;
        }

        while (!TutorialBase.TipWasShowed(MenuTips.TipType.UnderGroundVS))
        {
            yield return StartCoroutine(TutorialBase.WaitForScreen<UndergroundVsScreen>());
            UndergroundVsScreen vsScreen = ScreenController.instance.GetScreen<UndergroundVsScreen>(true);
            // Easy races are skipped, so the VS tip waits for a harder opponent.
            if (vsScreen.currentLevelData.GetRaceDifficulty() != LevelData.RaceDifficulty.Easy)
            {
                vsScreen.Repaint();
                MenuTips.ShowMenuTip(MenuTips.TipType.UnderGroundVS);
                vsScreen.boosterButton.SetInput(true);
				ScreenController.ScreenInput.SetInput(vsScreen.boosterButton.gameObject, true);
				if (Settings.TvVersion)
				{
					yield return TutorialBase.SelectControlOnScreenTVOS(vsScreen, vsScreen.boosterButton);
				}
                NorviDexGameEvents.LogEvent("TournamentVS");
            }
            vsScreen = null;

            // Waits for a screen other than the VS screen before checking again, so one visit does
            // not repeat the tip.
            yield return StartCoroutine(WaitForAnotherScreen<UndergroundVsScreen>());
        }

		// Sets a named child's active state; a missing child is ignored.
		System.Action<GameObject, string, bool> setState = delegate(GameObject parent, string childName, bool isVisible)
		{
			Transform t = parent.transform.FindChild(childName);
			if (t)
			{
				t.gameObject.SetActive(isVisible);
			}
		};

        if (!TipWasShowed(MenuTips.TipType.UnderGroundBooster))
        {
            yield return StartCoroutine(WaitForScreen<UndergroundBoosterScreen>());
            MenuTips.ShowMenuTip(MenuTips.TipType.UnderGroundBooster);
            NorviDexGameEvents.LogEvent("TournamentBooster");
            UndergroundBoosterScreen screen = ScreenController.instance.GetScreen<UndergroundBoosterScreen>(true);
            UIButton button = screen.cells[0].buyButton;
            // The button's click handlers are copied out so the tutorial handler can stand alone
            // and the originals can be restored afterwards.
            List<EventDelegate> backup = new List<EventDelegate>(button.onClick);
            button.onClick.Clear();
            bool readyToPop = false;
            screen.toggleSelector.selected = 0;
            screen.toggleSelector.enableInput = true;
            button.onClick.Add(new EventDelegate(() => readyToPop = true));
			ScreenController.ScreenInput.SetInput(button.gameObject, true);
            button.SetInput(true);
			if (Settings.TvVersion)
			{
				yield return TutorialBase.SelectControlOnScreenTVOS(screen, button);
			}
			// The button's visuals switch from icon and text to the "get" child while the booster
			// is free.
			setState(button.gameObject, "button_icon", false);
			setState(button.gameObject, "button_txt", false);
			setState(button.gameObject, "button_get", true);
            while (!readyToPop)
            {
                yield return null;
            }

            // One Nitromethane round is granted, then the visuals and original handlers are
            // restored, the screen is repainted, and one screen is popped.
            Tournament.current.boosters.AddRound(BoosterData.Type.Nitromethane);
			setState(button.gameObject, "button_icon", true);
			setState(button.gameObject, "button_txt", true);
			setState(button.gameObject, "button_get", false);
            button.onClick.Clear();
            button.onClick = backup;
            screen.Repaint();
            ScreenController.instance.PopScreen(1);
            screen = null;
            button = null;
        }

        if (!TipWasShowed(MenuTips.TipType.UndergroundCheapBooster))
        {
            // Runs after returning to the underground screen and re-enables that screen's input
            // for the cheap booster tip.
            yield return StartCoroutine(WaitForScreen<UndergroundScreen>());
            MenuTips.ShowMenuTip(MenuTips.TipType.UndergroundCheapBooster);
            ScreenController.instance.GetScreen<UndergroundScreen>(true).SetInput(true);
            NorviDexGameEvents.LogEvent("TournamentCheapBooster");
        }
    }
}
