/*
 * Lets the player pick one of the cars in their profile. Activate rebuilds the list from the
 * profile and, a few frames later, centres it on a start car. That car is chosen either by the
 * static class filter or by the profile's current car. Clicks are debounced through a shared
 * worker counter before OnCarChanged_impl writes the choice to the profile. On a TV build the
 * selection is shown in place; otherwise the screen pops back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class CarListScreen : IScreen {
	
	/// <summary>
	/// Class filter for the next opening. Last or Unknown means the profile's current car is used;
	/// OnPop puts it back to Last.
	/// </summary>
	public static InfoCarData.CarClass selectClassOnStart;
	
	public CarList carList;
	
	CarShower carShower;

    public List<AudioClip> backToGarageSounds = new List<AudioClip>();
	
	public event Action<CarList.CarData> OnCarChanged;
	
	void Awake() {
		// On a TV build, selection changes go through the same debounced path as clicks.
		carList.onClick += carList_onClick;
		if (Settings.TvVersion) {
			carList.selectedCarDelegates.Add(new EventDelegate(onSelectCar));
		}
	}
	
	void onSelectCar() {
		carList_onClick();
	}
		
	/// <summary>
	/// Increments with every WaitAndSelect. A pending coroutine acts only if no newer one started
	/// while it waited.
	/// </summary>
	int workerId = 0;
	void carList_onClick() {
		if (Settings.TvVersion) {
			StartCoroutine(WaitAndSelect());
		} else {
			// With a controller the choice applies at once, with no delay.
			if (UICamera.currentScheme == UICamera.ControlScheme.Controller) {
				OnCarChanged_impl();
				if (OnCarChanged != null) {
					OnCarChanged(carList.currentCar);
				}
				return;
			}
			StartCoroutine(WaitAndSelect());
		}
	}
	
	IEnumerator WaitAndSelect() {
		// Debounce: clicks at 0s and 0.3s make ids 1 and 2. The first wakes at 0.5s, sees workerId
		// 2 and does nothing; the second fires at 0.8s.
		int currentId = ++workerId;

		yield return new WaitForSeconds(0.5f);

		if (currentId == workerId) {
			OnCarChanged_impl();
			if (OnCarChanged != null) {
				OnCarChanged(carList.currentCar);
			}
		}
	}

	public override void Activate () {
		base.Activate();
		
		List<CarList.CarData> cars = new List<CarList.CarData>();

		foreach (NetworkModel.Car c in Settings.Instance.profile.Cars) {
			cars.Add(new CarList.CarData(c.Model, c.PaintId));
        }
        carList.cars = cars;
		
		// Returning from the shop keeps the current scroll position instead of re-centring. The
		// flag is consumed here, so only one activation is skipped.
		if (!carList.clickedOnShop) {
			StartCoroutine (WaitAndInitCar());
		}
		carList.clickedOnShop = false;
	}
	
	IEnumerator WaitAndInitCar() {
		// Waits two frames so the list can build items for the new cars before selecting one.
		yield return null;

		yield return null;

		// Makes the centring jump instead of animate. It is cleared one frame after the selection.
		UICenterOnChild.immediate = true;

		carList.SelectCar(GetCarName(), -1);

		UpdateCarShower();

		yield return null;

		UICenterOnChild.immediate = false;
	}
	
	string GetCarName() {
		string carName = string.Empty;
		if (selectClassOnStart == InfoCarData.CarClass.Last || selectClassOnStart == InfoCarData.CarClass.Unknown) {
			carName = Settings.Instance.profile.CurrentCar;
		} else {
			// Picks the first owned car whose class matches. If none matches, the empty string is
			// returned.
			foreach(NetworkModel.Car car in Settings.Instance.profile.Cars) {
				if(InfoCarData.CarClassByName (car.Model) == selectClassOnStart){
					carName = car.Model;
					break;
				}
			}
		}

		return carName;
    }

	#region IScreen implementation
	
	public override void OnPop() {
		base.OnPop();
		selectClassOnStart = InfoCarData.CarClass.Last;
	}

	#endregion
	
	void OnCarChanged_impl() {
		if (carList.currentCar != null) {
			Settings.Instance.profile.CurrentCar = carList.currentCar.name;
			
			if (Settings.TvVersion) {
				UpdateCarShower();
			} else {
				// Outside TV builds, confirming a car leaves this screen.
				ScreenController.instance.PopScreen(1);
			}
		}
	}
	
	void UpdateCarShower() {
		if (carShower == null) {
			// Looked up lazily and cached. If it still resolves to null, this call changes
			// nothing.
			carShower = CarShower.holder.Resolve(null);
		}
		
		CarList.CarData currentCar = carList.currentCar;
		if (carShower != null && currentCar != null) {
			carShower.SetCarName(currentCar.name, currentCar.presetId);
			Settings.Instance.profile.CurrentCar = carList.currentCar.name;
		}
	}
}
