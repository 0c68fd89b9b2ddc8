using System;
using UnityEngine;

/// <summary>
/// Fuel: one unit per race, refilled one unit per unitDelay seconds up to the tank size. Bought
/// fuel can go above the tank; then the refill waits until it drops below again. The amount and
/// the time it was counted at are kept in PlayerPrefs.
/// </summary>
[Serializable]
public class GasData {
    const string AmountKey = "GasAmount";
    const string TimeKey = "GasTime";

    public int tankSize = 10;
    public float unitDelay = 600f;
    // Price of one unit.
    public Money price = new Money(0, 1);

    [NonSerialized]
    bool loaded;
    [NonSerialized]
    float amount;
    [NonSerialized]
    DateTime countedAt;

    /// <summary>
    /// The tank grows by the extra slots bought in the shop.
    /// </summary>
    public int maxGasAmount {
        get { return tankSize + Settings.Instance.profile.Inventory.AdditionalGasSlots; }
    }

    public int GetAmountInt() {
        Count();
        return Mathf.FloorToInt(amount);
    }

    /// <summary>
    /// Seconds until the next unit; unitDelay while the tank is full.
    /// </summary>
    public float NextUnitDelay() {
        Count();
        if (amount >= maxGasAmount) {
            return unitDelay;
        }
        return (1f - (amount - Mathf.Floor(amount))) * unitDelay;
    }

    public void RefillGas() {
        Count();
        Set(Mathf.Max(amount, maxGasAmount));
    }

    public void AddTank() {
        Count();
        Set(amount + maxGasAmount);
    }

    public void AddOne() {
        Count();
        Set(amount + 1);
    }

    /// <summary>
    /// Takes one unit for a race; false, taking nothing, when less than one is left.
    /// </summary>
    public static bool SpendGasForRace() {
        var gas = InfoCarData.instance.gasData;
        if (gas.GetAmountInt() < 1) {
            return false;
        }
        gas.Set(gas.amount - 1);
        return true;
    }

    // Brings the amount up to now. A clock set back only restarts the count.
    void Count() {
        var now = UnbiasedTime.Instance.Now();
        if (!loaded) {
            loaded = true;
            amount = PlayerPrefs.GetFloat(AmountKey, maxGasAmount);
            long ticks;
            countedAt = long.TryParse(PlayerPrefs.GetString(TimeKey), out ticks) ? new DateTime(ticks) : now;
        }
        int max = maxGasAmount;
        double seconds = (now - countedAt).TotalSeconds;
        if (amount < max && seconds > 0) {
            amount = Mathf.Min(max, amount + (float)(seconds / unitDelay));
        }
        countedAt = now;
    }

    void Set(float value) {
        amount = value;
        PlayerPrefs.SetFloat(AmountKey, amount);
        PlayerPrefs.SetString(TimeKey, countedAt.Ticks.ToString());
        PlayerPrefs.Save();
    }
}
