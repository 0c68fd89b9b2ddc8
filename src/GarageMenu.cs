/*
 * The main garage screen. On activation it resets the garage camera limits, waits for the car
 * display, then repaints the buttons and the blueprint panel. It also queues the fame-reward popup
 * and, while a rating update runs, a progress popup. The blueprint panel offers either an upgrade,
 * which opens the shop on the current car, or a premium purchase of the missing parts. On TV
 * builds, a request counter shared by AllowHome and OnLoseFocus gates the home exit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GarageMenu : IScreen {
    [SerializeField]
    private UIButton upgradeButton;
    [SerializeField]
    private UIButton shopButton;
    public UIButton customButton;

    public LevelsSequence unlockShop;
	
	public bool shopButtonEnabled = true;

    public CarShower carShower;

    [Header("Blueprint")]
    public GameObject blueprintPanel;
    public UILabel blueprintCountLabel;
    public UILabel blueprintPrice;
    public UIButton blueprintBuyButton;
    public UIButton blueprintUpgradeButton;
	public GameObject blueprintBlackMarketButton;

	bool upgradeActive {
		get {
			return Career.upgradeActive;
		}
	}

	bool customActive {
		get {
			// Custom upgrades need both upgrades unlocked and the upgrade-race tip already shown.
			return upgradeActive && Career.TipWasShowed (MenuTips.TipType.UpgradeRace);
		}
	}

	string currentCar {
		get {
			return Settings.Instance.currentCar.Model;
		}
	}

	bool isRace {
		get { return Settings.Instance.currentCar.Upgrades.RaceMod; }
	}

    // Use this for initialization
	void Awake() {
		blueprintBuyButton.onClick.Add(new EventDelegate(OnBuyButtonPressed));
		blueprintUpgradeButton.onClick.Add(new EventDelegate(OnUpgradeButtonPressed));
		blueprintPanel.SetActive(false);
		blueprintBuyButton.gameObject.SetActive(false);
    }
	
	void Repaint() {
		if (carShower == null) {
			carShower = CarShower.holder.Resolve(null);
		}
		
		if (carShower) {
			carShower.Reset();
		}

		shopButton.isEnabled = shopButtonEnabled;
		upgradeButton.isEnabled = upgradeActive;
		customButton.isEnabled = customActive;

		ValidateBlueprintPanel();
	}

    void Update()
    {
        // Escape only acts while this screen is the current one, so popups on top keep their own
        // back handling.
        if (ScreenController.instance.currentScreen == name && Joystick.GetKeyDown(KeyCode.Escape))
            ScreenController.instance.PushPopup("exit_Game");
    }

	void ValidateBlueprintPanel() {
		var isRaceCar = Settings.Instance.currentCar.Upgrades.RaceMod;
		// The panel shows only when at least one part is collected and the current car is not
		// race-modified.
		blueprintPanel.SetActive(CarBlueprints.GetBlueprintPartsCollected() != 0 && !isRaceCar);
		blueprintBuyButton.gameObject.SetActive(!isRaceCar);
		var collected = CarBlueprints.GetBlueprintPartsCollected();
        var required = CarBlueprints.GetBlueprintPartsRequired();
        // For example, collected 3 and required 5 give "3/5".
        blueprintCountLabel.text = collected + "/" + required;

		// All parts collected: only the upgrade button remains. The buy state set just above is
		// overridden here.
		if (collected >= required) {
			blueprintBlackMarketButton.SetActive(false);
            blueprintBuyButton.gameObject.SetActive(false);
            blueprintUpgradeButton.gameObject.SetActive(true); 
			return;
		}
		else {
            blueprintUpgradeButton.gameObject.SetActive(false);
		
			// Cars that can only be obtained this way show the black-market button instead of a
			// price.
			if (CarBlueprints.GotchaOnlyCar()) {
				blueprintBlackMarketButton.SetActive(true);
                blueprintBuyButton.gameObject.SetActive(false);
			}
			else {
				blueprintBlackMarketButton.SetActive(false);
                blueprintBuyButton.gameObject.SetActive(true);
				blueprintPrice.text = GetCurrentCarPrice().ToStringPremium(true);
			}
		}
    }

	Money GetCurrentCarPrice() {
		var car = InfoCarData.instance.CarInfoByName(currentCar);
		// Premium-currency price taken from the current car's pricePremium.
		return new Money(0, car.pricePremium);
	}

	void ShowCurrentCarInShop() {
		ShopMenu.CarToSelect = Settings.Instance.currentCar.Model;
		ScreenController.instance.PushScreen<ShopMenu>(true, showInAdvance: true);
	}

    void OnBuyButtonPressed() {
		var price = GetCurrentCarPrice();
		// On a successful payment, all parts are filled and saved before the shop opens. If
		// payment fails, the bank opens with the missing price.
		if (price.SpendIt(Money.SpendType.Blueprint, currentCar, 1)) {
			CarBlueprints.FillAllBlueprintParts();
			Settings.Instance.SaveProfile();
			ShowCurrentCarInShop();
		}
        else {
			ScreenController.instance.ShowBank(ScreenController.Transition2Bank.BluePrintBuyGarage, price);
        }
    }

	void OnUpgradeButtonPressed() {
		ShowCurrentCarInShop ();
    }

	#region IScreen implementation

	public override void Activate()
	{
		base.Activate();
		ResetPositionGarageCamera();
		StartCoroutine(WaitForCarShower());
		StartCoroutine(ShowNewFameLevel());
		if(Settings.Instance.IsRatingUpdating)
		{
			StartCoroutine (WaitForUpgrade ());
		}
		if(Settings.TvVersion)
		{
			StartCoroutine(AllowHome());
		}
	}

	int requestId = 0;
	IEnumerator AllowHome() {
		// Each call, and each loss of focus, bumps requestId. The exit is allowed only if nothing
		// changed during the 0.3s wait.
		int currentRqId = ++requestId;

		yield return new WaitForSeconds(0.3f);

		if (currentRqId == requestId) {
			TvOsMenuButtonAsHomeButton.AllowExit(true);
		}
	}

	public override void OnLoseFocus()
	{
		base.OnLoseFocus();
		
		// Cancels any pending AllowHome before the exit permission is reset.
		++requestId;
		TvOsMenuButtonAsHomeButton.ResetAllowExit(true);
	}

	#endregion

	void ResetPositionGarageCamera() {
		// Only the scene data for the scene named "Garage" is reset; null controllers are skipped.
		var data = GarageInitializer.Instance.sceneData.Find((GarageInitializer.SceneData d) => d.scene.name == "Garage");
		if (data != null) {
			foreach (GarageFreeViewCameraController controller in data.cameraControllers) {
				if (controller != null) {
					controller.ResetPolarMinMaxValueToInit();
				}
			}
		}
	}
	
	IEnumerator WaitForCarShower() {
		// Polls once per frame until the car display can be resolved, and only then repaints.
		while (carShower == null) {
			yield return null;
			carShower = CarShower.holder.Resolve(null);
		}
		
		Repaint();
	}

	IEnumerator ShowNewFameLevel() {
		// A frame later, once the garage is up: a fame level not paid yet shows its rewards.
		yield return null;

		if (Fame.instance.HasRewards) {
			ScreenController.instance.PushPopup<NewFameLevel>();
		}
	}

	IEnumerator WaitForUpgrade () {
		ProgressPopup.Show (ProgressPopup.Type.RatingUpdating);

		// Keeps the progress popup up for every frame in which the rating update is still running.
		while (Settings.Instance.IsRatingUpdating) {
			yield return null;
		}

		ProgressPopup.Hide ();
	}
}
