/*
 * Fills a car card with name, type text and a thumbnail. The text setters skip labels that are not
 * assigned. LoadTexture picks the car's visual preset that matches the modification, a race-only
 * preset for Race and a non-race one otherwise, then requests the thumbnail asynchronously, and
 * the callback sets it on the UITexture.
 */
using UnityEngine;

public class CarTexture : MonoBehaviour 
{
	[SerializeField] private UITexture carTexture;
	[SerializeField] private UILabel carNameTxt;
	[SerializeField] private UILabel carTypeTxt;

	public void SetCarNameByID(string carID)
	{
		if(carNameTxt)
		{
			SetCarName(InfoCarData.instance.CarInfoByName(carID).fullName);
		}
	}

	public void SetCarName(string carName)
	{
		if(carNameTxt)
		{
			carNameTxt.text = carName;
		}
	}

	public void LoadTexture(string carID, InfoCarData.CarModification modification)
	{
		CarVisualSettings presetControl = CarVisualSettings.LoadSettingsByCarName(carID, true);
		if (presetControl != null)
		{
			// Takes the first matching preset; if none matches, only an error is logged and the
			// texture is left as is.
			CarVisualPreset preset = presetControl.Presets.Find(p => p.RaceOnly == (modification == InfoCarData.CarModification.Race));
			if (preset != null)
			{
				LoadTexture(carID, preset.Id);
			}
			else
			{
				Debug.LogError(carID + " Preset is null! ");
			}
		}
	}

	public void LoadTexture (string carID, int presetID)
	{
		InfoCarData.instance.carThumbnails.GetThumbnailForCar (carID, presetID, (Texture res) => {
			SetTexture (res);
		});
	}

	public void SetCarType(string type)
	{
		if(carTypeTxt)
		{
			carTypeTxt.text = type;
		}
	}

	public void SetTexture(Texture texture)
	{
		carTexture.mainTexture = texture;
	}

	public Texture GetTexture()
	{
		return carTexture.mainTexture;
	}
}
