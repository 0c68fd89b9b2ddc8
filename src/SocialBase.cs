/*
 * Base for social and cloud-save backends; its virtual defaults report not signed in or do
 * nothing, and subclasses override them. It holds the shared save logic. SaveDataMismatches
 * detects a cloud save from another device or profile, RestoreOrSave asks the person through the
 * conflict screen, and CheckAndSetProfileForceStatic applies a save to money, profile and
 * settings. AssociateWithGameNetwork chains SignIn and LoadFromCloud, then marks the account
 * connected. A set Settings.UnsupportedSave stops the coroutines that change saves.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;


public class SocialBase : MonoBehaviour
{
    public Texture2D savedImage;
    /// <summary>
    /// A format string whose {0} receives the save time when a description is built.
    /// </summary>
    public string saveDescr = "Save game at {0}.";


    public virtual string Name()
    {
        return "SocialBase";
    }

    public virtual bool IsSignIn()
    {
        return false;
    }

    public virtual bool IsAssociated()
    {
        // Association is the stored ConnectToGooglePlus flag, not a live sign-in.
        return Settings.Instance.profile.Account.ConnectToGooglePlus;
    }

    public virtual bool IsCloudSaveEnabled()
    {
        return false;
    }

    public virtual string UserId()
    {
        return string.Empty;
    }

    public virtual string DeviceId()
    {
        return Settings.DeviceId;
    }

    public virtual string UserName()
    {
        return SystemInfo.deviceName;
    }

    public virtual string AvatarUrl()
    {
        return null;
    }

    public virtual Texture2D Avatar()
    {
        return null;
    }

    protected string saveName
    {
        get
        {
            return Settings.saveName;
        }
    }

    protected string deviceId
    {
        get
        {
            return Settings.DeviceId.ToString();
        }
    }

    protected string profileId
    {
        get
        {
            return Settings.Instance.profile.Version.UniqSaveId;
        }
    }

    public bool needSave { get; set; }

    public virtual IEnumerator SignIn()
    {
        yield break;
    }

    protected virtual void Awake()
    {

    }
public virtual IEnumerator AssociateWithGameNetwork()
    {
        Log("AssociateWithGameNetwork");
        yield return StartCoroutine(SignIn());
        if (!IsSignIn())
        {
            Log("Couldn't sign in");
            yield break;
        }
        yield return StartCoroutine(LoadFromCloud(false));
        // The account is marked connected once the load has run, whether or not a save was found
        // or applied.
        Settings.Instance.profile.Account.ConnectToGooglePlus = true;
        Settings.Instance.SaveProfile();
    }

    public virtual IEnumerator LoadFromCloud(bool force)
    {
        yield break;
    }

    public virtual IEnumerator SaveToCloud(bool force)
    {
        yield break;
    }

    /// <summary>
    /// Checks the device first, then the profile id; either difference returns true. For example,
    /// the same device with another UniqSaveId still counts as a mismatch.
    /// </summary>
    public bool SaveDataMismatches(NetworkModel.GoogleSave saveData)
    {
        if (saveData.DeviceId != deviceId)
        {
            Log(string.Format("last save was got from different device, currentDevice[{0}], SaveDevice[{1}]",
                deviceId, saveData.DeviceId));
            return true;
        }

        if (saveData.Profile.Version.UniqSaveId != profileId)
        {
            Log(string.Format("last save has different profile id, currentProfileId[{0}], SaveProfileId[{1}]",
                profileId, saveData.Profile.Version.UniqSaveId));
            return true;
        }

        return false;
    }

    protected virtual IEnumerator RestoreOrSave(NetworkModel.GoogleSave saveData)
    {
        if (Settings.UnsupportedSave)
            yield break;
        Log("RestoreOrSave");

        bool needRestore = false;

        bool requestDone = false;

        Action<bool> handle = (restore) =>
        {
            requestDone = true;
            needRestore = restore;
        };

        DateTime lastModifiedTimestamp = DateTime.Parse(saveData.Profile.TimeStamp);
        // Waits each frame until the screen controller, the conflict screen and the garage
        // initializer exist, then until the garage has initialised, before showing the dialog.
        while (ScreenController.instance == null || ScreenController.instance.GetScreen<SaveDataConflictScreen>(true) == null || GarageInitializer.Instance == null)
        {
            yield return null;
        }
        while (!GarageInitializer.Instance.IsInited)
        {
            yield return null;
        }
        SaveDataConflictScreen.Show(lastModifiedTimestamp.ToLocalTime(), handle);

        while (!requestDone)
        {
            yield return null;
        }

        if (needRestore)
        {
            // A restore first loads the cloud profile with force; then a forced save pushes the
            // resulting profile back, so the cloud ends up holding what the device now has.
            yield return StartCoroutine(LoadFromCloud(true));
        }
        yield return StartCoroutine(SaveToCloud(true));
    }

    protected virtual IEnumerator CheckAndSetProfile(NetworkModel.GoogleSave save, bool wasConverted, bool force)
    {
        if (Settings.UnsupportedSave)
            yield break;
        Log("CheckAndSetProfile");
        // With force, the save is applied without comparison and the garage is reloaded; without
        // it, only a mismatching save leads to the prompt, and a matching one does nothing.
        if (force)
        {
            yield return CheckAndSetProfileForceStatic(save, wasConverted);

            needSave = false;
            Log("Actual profile has been loaded");
            ActionButton.LoadGarage();
        }
        else if (SaveDataMismatches(save))
        {
            yield return StartCoroutine(RestoreOrSave(save));
        }
    }

    public static IEnumerator CheckAndSetProfileForceStatic(NetworkModel.GoogleSave save, bool wasConverted)
    {
        if (Settings.UnsupportedSave)
            yield break;
        NetworkModel.Profile newProfile = save.Profile;

        // A profile applied from the cloud is always marked as connected.
        newProfile.Account.ConnectToGooglePlus = true;

        // Saving is disabled while the balance and profile are replaced and turned back on after
        // SetProfile.
        Settings.Instance.DisableSaving();
        ShopDescription.ClearObsoleteCurrencies();

        // CurrencyConversion 0 marks a save not yet converted: premium amounts are multiplied by
        // 10 and the flag becomes 1. For example, PremiumMoney 25 becomes 250, while common money
        // is never scaled.
        int convert = 1;
        if (newProfile.Account.CurrencyConversion == 0)
        {
            newProfile.Account.CurrencyConversion = 1;
            convert = 10;
        }

        Money.ResetBalance((int)save.PremiumMoney_bought * convert,
            (int)save.PremiumMoney * convert,
            (int)save.CommonMoney_bought,
            (int)save.CommonMoney);

        if (newProfile.ServiceData != null)
            newProfile.ServiceData.AdIdRegistred = false;
        Settings.Instance.SetProfile(newProfile, wasConverted);

        Settings.EnableSaving();
        // If the current car has a custom preset, its thumbnail is flagged for regeneration and
        // the profile is saved again.
        if (Settings.Instance.currentCar.CustomPresetInfo != null)
        {
            Settings.Instance.currentCar.CustomPresetInfo.NeedGenerateThumbnail = true;
            Settings.Instance.SaveProfile();
        }
    }

    public virtual void ReportProgress(string id, double progress, Action<bool> reportRequest)
    {

    }

    public virtual IEnumerator UpdateAchievements(Dictionary<string, float> data)
    {
        if (Settings.UnsupportedSave)
            yield break;
        Log("UpdateAchievements");

        if (!IsSignIn())
        {
            yield return StartCoroutine(SignIn());
            if (!IsSignIn())
            {
                Log("Can't update achievement states because user is not signed");
                yield break;
            }
        }

        bool requestDone = false;
        bool success = false;

        Action<bool> reportRequest = result =>
        {
            Log("ReportProgress result " + result);
            requestDone = true;
            success = result;
        };
        // Reports one entry at a time and waits for its callback before the next; a failure is
        // logged and the loop goes on.
        foreach (KeyValuePair<string, float> elm in data)
        {
            requestDone = false;
            success = false;
            ReportProgress(elm.Key, elm.Value, reportRequest);
            while (!requestDone)
            {
                yield return null;
            }
            if (!success)
            {
                Log("Failed on update achievement " + elm.Key);
            }
        }
    }


    public void Log(string str)
    {
    }

    public virtual void ShowAchievementsUI()
    {
        // The default uses Unity's Social API.
        Social.ShowAchievementsUI();
    }
}
