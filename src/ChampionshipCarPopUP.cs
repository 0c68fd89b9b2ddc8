/*
 * Popup for choosing a championship car. Repaint loads the thumbnail only when the car changes and
 * shows the name. An owned car gets a select button; otherwise cash and gold buy buttons appear
 * with prices. A purchase spends the price, adds the car with the preset matching its kind, then
 * runs the select path; failing to pay opens the bank. Select makes the car current and, with a
 * tournament, re-prepares opponents and returns to the Underground screen if it is in the stack;
 * otherwise it repaints the rules screen and pops one screen.
 */
using UnityEngine;
using com.cyrevex.dragracing.protocol.championship;

public class ChampionshipCarPopUP : IScreen {
	[SerializeField] private UITexture carTexture;
	[SerializeField] private UILabel carTxt;

	[SerializeField, Space(10)] private UILabel cashLabel;
	[SerializeField] private UILabel goldLabel;

	[SerializeField, Space(10)] private UIButton selectBtn;
	[SerializeField] private UIButton cashBtn;
	[SerializeField] private UIButton goldBtn;

	private string _carID;

	private void Awake(){
		selectBtn.AddOnClick(new EventDelegate(selectBtn_onclick));
		cashBtn.AddOnClick(new EventDelegate(cashBtn_onclick));
		goldBtn.AddOnClick(new EventDelegate(goldBtn_onclick));
	}

	private void goldBtn_onclick(){
		AddCar(true);
	}

	private void cashBtn_onclick(){
		AddCar(false);
	}

	private void selectBtn_onclick () {
		if (!UpdateUnderground ()) {
			ChampionshipRulesScreen rulesScreen = ScreenController.instance.GetScreen<ChampionshipRulesScreen> (true);
			if (rulesScreen != null) {
				rulesScreen.Repaint ();
			}
			ScreenController.instance.PopScreen (1);
		}
	}

	private bool UpdateUnderground(){
		// The current car is set before the tournament check, so it changes even without a
		// tournament.
		Settings.Instance.profile.CurrentCar = _carID;
		if (!Tournament.current) { return false; }
		Tournament.PrepareOpponents (Tournament.current, true);
		if (ScreenController.instance.ScreenInStack<UndergroundScreen> ()) {
			ScreenController.instance.PopScreenTo<UndergroundScreen> ();
			(ScreenController.instance.current as UndergroundScreen).Repaint ();
			return true;
		}
		return false;
	}

	private void AddCar(bool isRaceMod){
		InfoCarData.CarInfo info = InfoCarData.instance.CarInfoByName(_carID);

		// Gold buys the race modification at the premium price; cash buys the common one at the
		// common price.
		Money cost = isRaceMod ? new Money(0, info.pricePremium) : new Money(info.priceCommon, 0);
		if (cost.SpendIt (Money.SpendType.ChampionshipDayCar, _carID, 1)) {
			int presetID = 0;
			CarVisualSettings settings = CarVisualSettings.LoadSettingsByCarName(_carID, true);
			// Uses the first preset whose RaceOnly matches the purchase kind.
			presetID = settings.Presets.Find(p => p.RaceOnly == isRaceMod).Id;
			Settings.Instance.AddCar (_carID, presetID, UpgradeData2.UpgradeGrade.Nothing, isRaceMod);
			selectBtn_onclick();
		}else{
			ScreenController.instance.ShowBank(ScreenController.Transition2Bank.ChampionshipAddCar, cost);
		}
	}

	public void Repaint (string CarID) {
		if (_carID != CarID) {
			InfoCarData.LoadCarTextureAsync(CarID, carTexture, true);
			_carID = CarID;
		}

		InfoCarData.CarInfo info = InfoCarData.instance.CarInfoByName (CarID);
		carTxt.text = info.fullName;

		bool hasCar = Settings.Instance.HasCar (CarID);
		ShowButtons(hasCar);
		if(!hasCar){
			cashLabel.text = Money.ToStringCommon(info.priceCommon, false);
			goldLabel.text = Money.ToStringPremium(info.pricePremium);
		}

	}

	private void ShowButtons(bool hasCar){
		selectBtn.gameObject.SetActive(hasCar);
		cashBtn.gameObject.SetActive(!hasCar);
		goldBtn.gameObject.SetActive(!hasCar);
	}

}
