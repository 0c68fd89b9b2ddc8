/*
 * Static helpers that sync the profile with a custom save service. Init must run first; it resets
 * the MD5 cache and starts the login and save service workers. InitSaveData downloads the server
 * save with NorviDexSaveLoader and takes one of three paths. With no save, it uploads the local
 * profile; with a mismatching one, it hands over to SocialHelper; otherwise it applies the save.
 * SaveToCloudStatic uploads with NorviDexSaveUploader and, on success, stores the MD5 of the
 * uploaded data.
 */
using System.Collections;
using System.Collections.Generic;
using Thrift.Transport;
using com.selsario.services;
using UnityEngine;

public class NorviDexSaveManager : MonoBehaviour
{
    private const string LocalLastSaveMD5CacheKey = "GameKitSocial_lastSaveMD5";
    private static string _LocalLastSaveMD5Cache;
    /// <summary>
    /// The setter writes through to PlayerPrefs under LocalLastSaveMD5CacheKey; the getter only
    /// returns the in-memory field.
    /// </summary>
    private static string LocalLastSaveMD5Cache
    {
        get { return _LocalLastSaveMD5Cache; }
        set
        {
            _LocalLastSaveMD5Cache = value;
            PlayerPrefs.SetString(LocalLastSaveMD5CacheKey, value);
        }
    }

    private static void LoadLocalLastSaveMD5Cache()
    {
        // Resets the in-memory value; the PlayerPrefs entry is left as it is.
        _LocalLastSaveMD5Cache = null;
    }

    public static void Init()
    {
        LoadLocalLastSaveMD5Cache();
        JcLoginServiceWorker.Init();
        JcSaveServiceWorker.Init();
    }

    public static IEnumerator SaveToCloud(bool force)
    {
        Debug.Log("Save");
        // When not connected, it returns at once: nothing is uploaded and no error is shown.
        if (!JcLoginServiceWorker.IsConnected)
        {
            Debug.Log("Can't save because user is not connect to save server");
            yield break;
        }
        yield return SaveToCloudStatic(force);
    }

    /// <summary>
    /// With no save on the server, the local profile is uploaded as the first save. A save of
    /// another device or profile is left to the social platform, which asks the person which one
    /// wins; otherwise the server save replaces the local profile without a prompt.
    /// </summary>
    public static IEnumerator InitSaveData()
    {
        NorviDexSaveLoader saveLoader = new NorviDexSaveLoader();
        yield return saveLoader;
        // Any loader error ends the flow with the disconnect error; no save is applied or
        // uploaded.
        if (!string.IsNullOrEmpty(saveLoader.Error))
        {
            GSServerConnectionSceneManager.ShowDisconectError(); 
            yield break;
        }
        if (saveLoader.save == null)
        {            
            yield return SaveToCloud(true);
        }
        else if (SocialHelper.instance && SocialHelper.instance.SaveDataMismatches(saveLoader.save))
        {
            SocialHelper.instance.LoadFromCloud();
        }
        else
        {
            // A save that matches this device and profile is applied directly, with wasConverted
            // false.
            yield return CheckAndSetProfileForceStatic(saveLoader.save, false);
        }
    }

    private static NetworkModel.GoogleSave GetGoogleSave()
    {
        return Settings.Instance.CreateNetworkSave();
    }

    private static IEnumerator SaveToCloudStatic(bool force, NetworkModel.GoogleSave googleSave = null)
    {
        // With no save given, the current local profile is snapshotted.
        if (googleSave == null)
            googleSave = GetGoogleSave();
        NorviDexSaveUploader uploader = new NorviDexSaveUploader(googleSave);
        yield return uploader;
        if (string.IsNullOrEmpty(uploader.Error))
        {
            // The MD5 is remembered only after a successful upload.
            LocalLastSaveMD5Cache = NorviDexSaveUploader.SubmitedMD5Cache;
        }
        else
        {
            Debug.LogError("Can't upload save to custom save service " + uploader.Error);
            // The disconnect error is shown only while the login worker still reports a
            // connection.
            if (JcLoginServiceWorker.IsConnected)
                GSServerConnectionSceneManager.ShowDisconectError();
        }
    }

    static IEnumerator CheckAndSetProfileForceStatic(NetworkModel.GoogleSave save, bool wasConverted)
    {
        yield return SocialBase.CheckAndSetProfileForceStatic(save, wasConverted);
    }
}
