/*
 * A SocialBase backed by the GameKit SDK and the custom save service. Awake starts SignIn, which
 * runs the static Init and then GameKit.Login. "Signed in" means only that GameKit initialised.
 * The user name, id and device id are read lazily from the current GameKit user and cached after
 * the first success. Saving goes through NorviDexSaveManager, while loading, association and
 * achievements do nothing here. Each GameKit call is wrapped so that exceptions are logged instead
 * of thrown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using NorviDexSdk;
using com.selsario.services;
using UnityEngine;

public class NorviDexSocial : SocialBase
{
    public enum LogginState
    {
        NotYet,
        Logged,
        Error,
    }

    /// <summary>
    /// Shared by all instances; Init sets it to NotYet on the first initialisation.
    /// </summary>
    public static LogginState state { get; set; }

    public static LogginState TryLoggin()
    {
        if (state == LogginState.Logged)
            return state;
        return state;
    }

    public static LogginState TryLogginThrow()
    {
        return state;
    }

    public override string Name()
    {
        return "NorviDexSocial";
    }

    /// <summary>
    /// Signed in and associated both just mean the SDK initialised; there is no separate check of
    /// the login.
    /// </summary>
    public override bool IsSignIn()
    {
        return isInited;
    }

    public override bool IsCloudSaveEnabled()
    {
        return true;
    }

    public override bool IsAssociated()
    {
        return isInited;
    }

    public override string UserId()
    {
        GetNames();
        return account_id;
    }

    public override string DeviceId()
    {
        GetNames();
        return _deviceId;
    }

    public override string UserName()
    {
        GetNames();
        return account_name;
    }

    public override string AvatarUrl()
    {
        return null;
    }

    string _deviceId = string.Empty;
    Account account;
    bool namesReceived = false;
    string account_name = string.Empty;
    string account_id = string.Empty;
    /// <summary>
    /// Static and set by Init; once true, later Init calls skip GameKit.Init.
    /// </summary>
    public static bool isInited { get; private set; }

    protected override void Awake()
    {
        StartCoroutine(SignIn());
    }

    void GetNames()
    {
        // Returns early if the SDK is not ready or the names are cached, so GameKit is queried
        // once per instance after a success; an exception leaves namesReceived false, so the next
        // call retries.
        if (!isInited || namesReceived)
            return;
        try
        {
            account = GameKit.GetCurrentUser();
            account_name = account.name;
            account_id = account.account_id;
            // The device id is the last '#' part of account_id: "a#b#c" gives "c", and an id
            // without '#' is used whole.
            string[] id = account.account_id.Split('#');
            if (id.Length == 0)
            {
                Debug.LogError("Unbale extract device id from account_id: " + account.account_id);
                _deviceId = SystemInfo.deviceUniqueIdentifier;
            }
            else
                _deviceId = id[id.Length - 1];
            namesReceived = true;
        }
        catch (Exception e)
        {
            LogException("GetNames", e.Message);
        }
    }

    public override IEnumerator SignIn()
    {
        Debug.Log("NorviDexSocial SignIn");
        // Init must finish before Login is called.
        yield return StartCoroutine(Init());
        try
        {
            GameKit.Login();
        }
        catch (Exception e)
        {
            LogException("SignIn", e.Message);
        }
    }

    public static IEnumerator Init()
    {
        // The save manager is re-initialised on every call, even when GameKit is already running.
        NorviDexSaveManager.Init();
        if (isInited)
        {
            TryLoggin();
            yield break;
        }
        state = LogginState.NotYet;
        try
        {
            // The returned bool becomes isInited; an exception leaves it false.
            isInited = GameKit.Init(Application.persistentDataPath, "com.solsalix.gpb", "YOUR_GAMEKIT_APP_KEY");
            Debug.Log("NorviDexSocial inited =>" + isInited);
        }
        catch (Exception e)
        {
            LogException("Init", e.Message);
        }
        if (!isInited)
        {
            // A failed initialisation quits the application.
            Application.Quit();
            yield break;
        }
        TryLoggin();

        yield return null;
    }

    private IEnumerator WaitLogin()
    {
        while (!JcConnectionHelper.IsConnected())
        {
            yield return null;
        }
    }

    public override System.Collections.IEnumerator AssociateWithGameNetwork()
    {
        yield break;
    }

    public override System.Collections.IEnumerator SaveToCloud(bool force)
    {
        // needSave is cleared before the upload starts, whatever the upload's result.
        needSave = false;
        yield return NorviDexSaveManager.SaveToCloud(force);
    }

    public override System.Collections.IEnumerator LoadFromCloud(bool force = false)
    {
        yield break;
    }

    /// <summary>
    /// Waits until the conflict screen and the garage are ready, then asks the person. It runs
    /// LoadFromCloud(true) if they choose to restore, and SaveToCloud(true) in every case.
    /// </summary>
    protected override IEnumerator RestoreOrSave(NetworkModel.GoogleSave saveData)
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
        // DateTime.Parse throws if TimeStamp cannot be parsed; the value is shown in local time.
        DateTime lastModifiedTimestamp = DateTime.Parse(saveData.Profile.TimeStamp);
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
            yield return StartCoroutine(LoadFromCloud(true));
        }
        yield return StartCoroutine(SaveToCloud(true));
    }

    public override void ReportProgress(string id, double progress, Action<bool> reportRequest)
    {
    }

    public override IEnumerator UpdateAchievements(Dictionary<string, float> data)
    {
        yield break;
    }

    public override void ShowAchievementsUI()
    {
    }

    /// <summary>
    /// True only when GameKit reports the device type "dealer"; exceptions are logged and give
    /// false.
    /// </summary>
    public static bool isDealerDevice()
    {
        bool ret = false;
        try
        {
            string dev_type = GameKit.GetDeviceType();
            if (dev_type == "dealer")
            {
                Debug.LogWarning("It is dealer device!");
                ret = true;
            }
        }
        catch (Exception ex)
        {
            LogException("isDealerDevice", ex.Message);
        }
        return ret;
    }

    private static void LogException(string methodName, string exceptionMsg)
    {
        Debug.LogError(string.Format("NorviDexSocial {0} exception => {1}", methodName, exceptionMsg));
    }

    /// <summary>
    /// Shuts GameKit down; any exception is logged under the name "OnApplicationQuit".
    /// </summary>
    public static void Quit()
    {
        try
        {
            Debug.Log("NorviDexSocial GameKit.Shutdown!");
            GameKit.Shutdown();
        }
        catch (Exception e)
        {
            LogException("OnApplicationQuit", e.Message);
        }
    }
}
