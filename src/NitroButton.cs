/*
 * Nitro button for the named player car. Each press or scroll spends one of the car's upgrade
 * nitro charges for nitroDuration seconds, and a circle sprite drains over that time. Once the
 * charges are used up, the button's collider and child objects are switched off.
 */
using UnityEngine;

public class NitroButton : MonoBehaviour {


    public string playerName = "player";
    private CarDragRace playerCar;
    private CarUpgradeData carUpgrade;
    public UISprite circle;

    private float elapsed;

    private int nitroNum;

    private bool nitroEnabled { get { return nitroNum < maxNitroNum; } }

    private int maxNitroNum { get { return carUpgrade.nitroCount; } }

    private float maxTime { get { return carUpgrade.nitroDuration; } }

    bool _appliedByButton = false;

    void OnEnable()
    {
        var car = CarDragRace.holder.Resolve(playerName);
        // The used-charge count resets only when a different car is resolved, so re-enabling for
        // the same car keeps the spent charges.
        if(playerCar != car)
        {
            playerCar = car;
            carUpgrade = playerCar.GetComponent<CarUpgradeData>();

            nitroNum = 0;
        }

        Reset();
    }

    void OnPress(bool pressure)
    {
        // A press is ignored while a charge is still active or when no charges remain.
        if (pressure && playerCar != null && !playerCar.IsNitroChargeActive && nitroEnabled)
        {
            ++nitroNum;
            playerCar.ApplyNitro(maxTime);
            _appliedByButton = true;
        }
    }

    void OnScroll(float val)
    {
        if(Mathf.Abs(val) > float.Epsilon)
            OnPress(true);
    }

    void Update()
    {
        if (_appliedByButton && playerCar != null && playerCar.IsNitroChargeActive)
        {
            elapsed += Time.deltaTime;
            // For example, with a duration of 2 and 0.5 s elapsed, the circle is 0.75 full.
            circle.fillAmount = 1f - elapsed / maxTime;
            if (elapsed >= maxTime)
            {
                Reset();
            }
        } 
        else if (_appliedByButton || GetComponent<Collider>().enabled != nitroEnabled)
        {
            // A charge that ended before its time also leaves the next one a full circle.
            _appliedByButton = false;
            Reset();
        }
    }

    void Reset()
    {
        elapsed = 0;
        circle.fillAmount = 1f;
        GetComponent<Collider>().enabled = nitroEnabled;
        for(int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).gameObject.SetActive(nitroEnabled);
        }
    }

}
