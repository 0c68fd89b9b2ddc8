/*
 * Shows the full name of the given car, then loads the thumbnail for the owned car with its paint
 * id and reveals the texture when the thumbnail arrives.
 */
using UnityEngine;
using NetworkModel;

public class GetRaceTypeCarScreen : IScreen {
	
	[SerializeField] UITexture carTexture;
	[SerializeField] UILabel carNameTxt;
	
	public void Repaint(string carID) {
		var info = InfoCarData.instance.CarInfoByName(carID);
		carNameTxt.text = info.fullName;

		var car = Settings.Instance.profile.Cars.Find((Car a) => a.Model == carID);
		
		// Hidden until the thumbnail callback sets the texture, so no stale image shows in the
		// meantime.
		carTexture.gameObject.SetActive(false);
		InfoCarData.instance.carThumbnails.GetThumbnailForCar(carID, car.PaintId, res => {
			carTexture.mainTexture = res;
			carTexture.gameObject.SetActive(true);
		});
		
	}
}
