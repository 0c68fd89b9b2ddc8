using UnityEngine;

/// <summary>
/// Blueprint parts collected per car, kept in PlayerPrefs; the parts a car needs come from the car
/// table. A car name of null stands for the current car.
/// </summary>
public static class CarBlueprints {
    const string KeyPrefix = "BlueprintParts_";

    static string CarOrCurrent(string carName) {
        return carName ?? Settings.Instance.currentCar.Model;
    }

    public static int GetBlueprintPartsCollected(string carName = null) {
        return PlayerPrefs.GetInt(KeyPrefix + CarOrCurrent(carName));
    }

    public static int GetBlueprintPartsRequired(string carName = null) {
        return InfoCarData.instance.CarInfoByName(CarOrCurrent(carName)).blueprintParts;
    }

    public static void FillAllBlueprintParts(string carName = null) {
        SetCollected(CarOrCurrent(carName), GetBlueprintPartsRequired(carName));
    }

    /// <summary>
    /// Cars that only blueprints (from the black market) unlock; they cost no currency.
    /// </summary>
    public static bool BlueprintsOnlyCar(string carName) {
        var info = InfoCarData.instance.CarInfoByName(carName);
        return info != null && info.unlockFlag == InfoCarData.UnlockFlag.UsingBlueprints;
    }

    public static bool GotchaOnlyCar() {
        return BlueprintsOnlyCar(CarOrCurrent(null));
    }

    /// <summary>
    /// Unlocking uses up the parts the car needs.
    /// </summary>
    public static void UnlockGotchaOnlyCar(string carName) {
        SetCollected(carName, Mathf.Max(0, GetBlueprintPartsCollected(carName) - GetBlueprintPartsRequired(carName)));
    }

    static void SetCollected(string carName, int parts) {
        PlayerPrefs.SetInt(KeyPrefix + carName, parts);
        PlayerPrefs.Save();
    }
}
