using System.Collections.Generic;

/// <summary>
/// The current car's stock paints: a colour toggle per preset of its kind (the street presets the
/// shop offers, or the race ones), tried on the car as chosen. Buying pays the price and keeps the
/// preset in the profile; leaving shows the car's own paint again.
/// </summary>
public class CustomizationStockScreen : IScreen {
    public ToggleSelector carColor;
    public UIButton buyButton;
    public UILabel priceLabel;
    public Money price = new Money(3000, 0);

    readonly List<int> presets = new List<int>();
    CarVisualSettings settings;

    void Awake() {
        carColor.AddListener(OnColorChange);
        buyButton.onClick.Add(new EventDelegate(BuyIt));
    }

    public override void OnPush() {
        var car = Settings.Instance.currentCar;
        settings = CarVisualSettings.LoadSettingsByCarName(car.Model, true);
        presets.Clear();
        foreach (var preset in settings.Presets) {
            if (car.Upgrades.RaceMod ? preset.RaceOnly : preset.Special) {
                presets.Add(preset.Id);
            }
        }
        for (int i = 0; i < carColor.toggles.Count; i++) {
            carColor.toggles[i].gameObject.SetActive(i < presets.Count);
            if (i < presets.Count) {
                carColor.toggles[i].GetComponent<AnimatedColor>().color = settings.GetCarPaintById(settings.GetPresetById(presets[i]).PaintId).palette[0];
            }
        }
        carColor.selected = presets.IndexOf(car.PaintId);
        priceLabel.text = price.ToString(" ");
        Repaint();
    }

    public override void OnPop() {
        CarShower.holder.Resolve().Reset();
    }

    void OnColorChange() {
        CarShower.holder.Resolve().carVisual.ApplyPreset(presets[carColor.selected]);
        Repaint();
    }

    // Only a paint other than the car's own is for sale.
    void Repaint() {
        buyButton.isEnabled = carColor.selected >= 0 && presets[carColor.selected] != Settings.Instance.currentCar.PaintId;
    }

    void BuyIt() {
        var preset = settings.GetPresetById(presets[carColor.selected]);
        if (price.SpendIt(Money.SpendType.DesignExterior, "paint", 1)) {
            var car = Settings.Instance.currentCar;
            car.PaintId = preset.Id;
            car.CustomPresetInfo = new NetworkModel.CustomPaintInfo(preset.PaintId, preset.WheelPaintId, preset.DecalSetId, preset.Id);
            Settings.Instance.SaveProfile();
            ScreenController.instance.PopScreen();
        } else {
            ScreenController.instance.ShowBank(ScreenController.Transition2Bank.CustomizationStock, price);
        }
    }
}
