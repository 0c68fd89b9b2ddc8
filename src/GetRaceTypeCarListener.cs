/*
 * A persistent listener that, when a car is added or upgraded to race, waits a frame and then for
 * any rating update to finish. It then pushes the race-car screen for that car, unless a new-car
 * upgrade popup is already in the stack.
 */
using UnityEngine;
using System.Collections.Generic;
using NetworkModel;
using System.Collections;

public class GetRaceTypeCarListener : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		// Survives scene loads, so the subscriptions below keep firing in every scene.
		DontDestroyOnLoad(gameObject);
		Settings.Instance.OnAddCar += ShowPopup;
		Settings.Instance.OnUpgradeCarToRace += ShowPopup;
	}
	
	void ShowPopup (string carName) {
		StartCoroutine(WaitAndShow(carName));
	}
	
	IEnumerator WaitAndShow(string carName) {
		yield return null;
		
		while(Settings.Instance.IsRatingUpdating) {
			yield return null;
		}
		
		// Skips the screen when a new-car upgrade popup is already stacked, so the two are not
		// shown together.
		if (ScreenController.instance.ScreenInStack<NewCarUpgradePopup>()) {
			yield break;
		}
		
		var screen = ScreenController.instance.PushScreen<GetRaceTypeCarScreen>(true, true);
		// Repaint runs after the push, on the instance that was pushed.
		screen.Repaint(carName);
	}
	
}
