using UnityEngine;

/// <summary>
/// A HUD button of one race control for the person's car: the gas is held, the launch and the gear
/// up act on the press. A control the race has not enabled does nothing.
/// </summary>
public class HUDControlButton : MonoBehaviour
{
    public Race.Controls control;
    public string carName = "player";

    void OnPress(bool pressed)
    {
        Race race = Race.Instance;
        CarDragRace car = CarDragRace.holder.Resolve(carName);
        if (!race || !car || !race.enabledControls.Contains(control))
            return;
        switch (control)
        {
            case Race.Controls.GAS:
                car.Gas(pressed);
                break;
            case Race.Controls.LAUNCH:
                if (pressed)
                    car.Launch();
                break;
            case Race.Controls.GEAR_UP:
                if (pressed)
                    car.GearUp();
                break;
        }
    }
}
