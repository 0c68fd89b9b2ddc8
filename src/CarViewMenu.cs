/*
 * While this screen's object is enabled, the garage is switched into free-view mode, and it is
 * switched back when the object is disabled.
 */
using UnityEngine;
using NetworkModel;

public class CarViewMenu : IScreen {

	void OnEnable()
	{
		if (GarageInitializer.Instance)
		{
            GarageInitializer.Instance.freeView = true;
		}
	}
	void OnDisable()
	{
		if (GarageInitializer.Instance)
		{
            GarageInitializer.Instance.freeView = false;
		}
	}
}
