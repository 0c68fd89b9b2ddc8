using System.Collections;
using UnityEngine;

/// <summary>
/// The offers made to the player. A car that comes into the profile with worse parts than the best
/// owned car is offered that car's parts: at once for premium money (NewCarUpgradePopup), then, if
/// not taken, for a while as a market product, the lure. Lives across scenes.
/// </summary>
public class OfferManager : MonoBehaviour {
    public static OfferManager instance { get; private set; }

    public OfferUpgradeCarLure offerUpgradeCarLure = new OfferUpgradeCarLure();

    void Awake() {
        instance = this;
        DontDestroyOnLoad(gameObject);
        Settings.Instance.OnAddCar += OnAddCar;
    }

    void OnDestroy() {
        if (instance == this) {
            instance = null;
        }
    }

    void OnAddCar(string carName) {
        var answer = CarRating.UpgradesLikeBestCar(carName);
        if (answer != null) {
            StartCoroutine(OfferUpgrade(carName, answer));
        }
    }

    IEnumerator OfferUpgrade(string carName, CarRating.UpgradesLikeBestCarAnswer answer) {
        // A frame later, once the screen that brought the car in has closed.
        yield return null;

        var popup = ScreenController.instance.GetScreen<NewCarUpgradePopup>();
        popup.carName = carName;
        popup.upgradeData = answer;
        ScreenController.instance.PushPopup(popup);

        // Once the popup is closed, the lure runs for the parts not taken.
        while (ScreenController.instance && ScreenController.instance.ScreenInStack<NewCarUpgradePopup>()) {
            yield return null;
        }
        offerUpgradeCarLure.Run(carName, Settings.Instance.GetMyCar(carName).PaintId, answer.list);
    }
}
