/*
 * Links the local game profile to a Google Play Games saved game. Awake turns on the platform with
 * saved games enabled. It then signs in silently if the account is already associated, or prompts
 * once on the very first launch. Saving and loading are coroutines that share state through the
 * `game` and `googleSave` fields. _LoadMeta must run first to open the snapshot named saveName.
 * Only then can _LoadDataByMeta read its bytes or _SaveDataByMeta commit new ones. Each
 * callback-based platform call becomes a coroutine that polls a local done flag once per frame.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using System;
using System.Collections;
using System.Collections.Generic;
using Thrift.Transport;

public class GooglePlay : SocialBase
{

    /// <summary>
    /// Metadata of the opened snapshot, set by _LoadMeta; both the binary read and the commit need
    /// it, and SaveToCloud stops without a commit while it is null.
    /// </summary>
    ISavedGameMetadata game;
    /// <summary>
    /// Carries the save between steps: _LoadDataByMeta fills it from the cloud bytes, and
    /// SaveToCloud replaces it with a snapshot of the local profile before _SaveDataByMeta
    /// serializes it.
    /// </summary>
    NetworkModel.GoogleSave googleSave;
    /// <summary>
    /// Set by _LoadDataByMeta when the bytes only parsed in the legacy format; LoadFromCloud passes
    /// it on to CheckAndSetProfile.
    /// </summary>
    bool wasConverted;

    public override string Name()
    {
        return "GooglePlay";
    }

    /// <summary>
    /// Makes only the next Authenticate call silent; SignIn clears it right after that call, so
    /// only the sign-in that Awake starts for an associated account is silent.
    /// </summary>
    bool _silentAuthenticate;
    public override bool IsSignIn()
    {
        return PlayGamesPlatform.Instance.IsAuthenticated();
    }

    public override bool IsCloudSaveEnabled()
    {
        return Settings.Instance.profile.Account.ConnectToGooglePlus;
    }

    public override string UserId()
    {
        return PlayGamesPlatform.Instance.GetUserId();
    }

    public override string UserName()
    {
        return PlayGamesPlatform.Instance.GetUserDisplayName();
    }

    public ISavedGameClient savedGameClient
    {
        get
        {
            return PlayGamesPlatform.Instance.SavedGame;
        }
    }

    public string saveDescription
    {
        get
        {
            // saveDescr is a format string; its {0} is filled with the current local time.
            return string.Format(saveDescr, DateTime.Now);
        }
    }

    public override string AvatarUrl()
    {
        return PlayGamesPlatform.Instance.GetUserImageUrl();
    }

    protected override void Awake()
    {
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().EnableSavedGames().Build();
        PlayGamesPlatform.InitializeInstance(config);
        // recommended for debugging:
        PlayGamesPlatform.DebugLogEnabled = true;
        // Activate the Google Play Games platform
        PlayGamesPlatform.Activate();

        // Three cases: an associated account signs in silently, an account never tried gets one
        // interactive attempt, and any other account is not signed in at start-up.
        if (IsAssociated())
        {
            _silentAuthenticate = true;
            StartCoroutine(SignIn());
        }
        else if (!Settings.Instance.profile.Account.FirstTimeGooglePlayLoginTried)
        {
            StartCoroutine(SignIn());
        }
    }

    public override IEnumerator SignIn()
    {
        Log("Try to sign into Google");
        bool requestDone = false;
        Action<bool> onAuthenticate = (success) =>
        {
            // Only the first attempt records its outcome: ConnectToGooglePlus takes the result and
            // FirstTimeGooglePlayLoginTried is set, so Awake never prompts an unassociated user
            // again.
            if (!Settings.Instance.profile.Account.FirstTimeGooglePlayLoginTried)
            {
                Settings.Instance.profile.Account.FirstTimeGooglePlayLoginTried = true;
                Settings.Instance.profile.Account.ConnectToGooglePlus = success;
                Settings.Instance.SaveProfile();
            }
            Log("Authenticate result " + success);
            requestDone = true;
        };
        PlayGamesPlatform.Instance.Authenticate(onAuthenticate, _silentAuthenticate);
        _silentAuthenticate = false;

        // Waits one frame at a time for the callback; if the callback never fires, this coroutine
        // never ends.
        while (!requestDone)
        {
            yield return null;
        }
    }

    IEnumerator _LoadMeta()
    {
        Log("LoadMeta");
        bool requestDone = false;
        // Cleared before the request, so a snapshot from an earlier run is not used in its place.
        game = null;

        Action<SavedGameRequestStatus, ISavedGameMetadata> onGameOpen = (status, meta) =>
        {
            Log("Open game for loading from Google " + status);
            game = meta;
            requestDone = true;
        };

        // ReadNetworkOnly reads the server copy; if versions conflict, the one with the longest
        // playtime is kept.
        savedGameClient.OpenWithAutomaticConflictResolution(saveName, DataSource.ReadNetworkOnly, ConflictResolutionStrategy.UseLongestPlaytime, onGameOpen);

        while (!requestDone)
        {
            yield return null;
        }
    }

    IEnumerator _LoadDataByMeta()
    {
        Log("LoadDataByMeta");
        bool requestDone = false;
        googleSave = null;

        Action<SavedGameRequestStatus, byte[]> onLoad = (status, data) =>
        {
            Log("Load data from Google " + status);
            try
            {
                // The current format is tried first; if that throws, the same bytes are parsed as
                // the legacy format and converted, and only when both fail does googleSave stay
                // null.
                try
                {
                    googleSave = TMemoryBuffer.DeSerialize<NetworkModel.GoogleSave>(data);
                }
                catch (Exception)
                {
                    NetworkModel.GoogleSaveLegacy legacySave = TMemoryBuffer.DeSerialize<NetworkModel.GoogleSaveLegacy>(data);
                    googleSave = new NetworkModel.GoogleSave(legacySave.DeviceId, legacySave.CommonMoney, legacySave.PremiumMoney, Settings.ConvertProfile(legacySave.Profile));
                    wasConverted = true;
                }
            }
            catch (Exception e)
            {
                Log("Unexpected error during deserialization " + e);
                googleSave = null;
            }
            requestDone = true;
        };

        // Reset before each read, so the flag reflects only this load.
        wasConverted = false;
        savedGameClient.ReadBinaryData(game, onLoad);

        while (!requestDone)
        {
            yield return null;
        }
    }

    IEnumerator _SaveDataByMeta()
    {
        Log("SaveDataByMeta");

        byte[] savedData = TMemoryBuffer.Serialize(googleSave);

        SavedGameMetadataUpdate.Builder builder = new SavedGameMetadataUpdate.Builder().
            WithUpdatedDescription(saveDescription);
        // The cover image is optional; without a texture, only the description is updated.
        if (savedImage != null)
        {
            byte[] pngData = savedImage.EncodeToPNG();
            builder = builder.WithUpdatedPngCoverImage(pngData);
        }
        SavedGameMetadataUpdate updatedMetadata = builder.Build();

        bool requestDone = false;
        Action<SavedGameRequestStatus, ISavedGameMetadata> onSavedGameWritten = (status, meta) =>
        {
            Log("Save game to Google " + status);
            requestDone = true;
            // needSave is cleared once the commit answers, whatever its status.
            needSave = false;
        };

        Log("CommitUpdate with device id " + googleSave.DeviceId);
        savedGameClient.CommitUpdate(game, updatedMetadata, savedData, onSavedGameWritten);

        while (!requestDone)
        {
            yield return null;
        }
    }


    public override IEnumerator SaveToCloud(bool force)
    {
        Log("Save");
        // needSave is cleared at the start and again in the commit callback.
        needSave = false;
        if (!IsSignIn())
        {
            Log("Can't save because user is not signed");
            yield break;
        }
        yield return StartCoroutine(_LoadMeta());
        // Unless forced, the cloud copy is checked first; a save from another device or profile is
        // handed to RestoreOrSave instead of being overwritten.
        if (!force && game != null)
        {
            yield return StartCoroutine(_LoadDataByMeta());
            if (googleSave != null && SaveDataMismatches(googleSave))
            {
                yield return StartCoroutine(RestoreOrSave(googleSave));
                yield break;
            }
        }
        // A saved game that did not open takes no commit; the next settings save asks again.
        if (game == null)
            yield break;
        Settings.Instance.CheckOldVersionBeforeCloudSave();
        // The network save is built from the local profile only after the cloud copy has been
        // checked.
        googleSave = Settings.Instance.CreateNetworkSave();
        yield return StartCoroutine(_SaveDataByMeta());
    }

    public override IEnumerator LoadFromCloud(bool force = false)
    {
        Log("Load");
        if (!IsSignIn())
        {
            // Unlike saving, loading tries an interactive sign-in; if that fails, cloud saving is
            // switched off in the stored profile.
            yield return StartCoroutine(SignIn());
            if (!IsSignIn())
            {
                Log("Couldn't sign in Google");
                Settings.Instance.profile.Account.ConnectToGooglePlus = false;
                Settings.Instance.SaveProfile();
                yield break;
            }
        }
        yield return StartCoroutine(_LoadMeta());
        if (game != null)
        {
            googleSave = null;
            yield return StartCoroutine(_LoadDataByMeta());
            if (googleSave != null)
            {
                // A save written by a newer saver is refused. For example, local saverVersion 3
                // against a cloud SaverVersion 4 marks the save unsupported and applies nothing; 3
                // against 3 goes on.
                if (Settings.saverVersion < googleSave.Profile.Version.SaverVersion)
                {
                    Settings.SetUnsupportedSave();
                    yield break;
                }
                yield return StartCoroutine(CheckAndSetProfile(googleSave, wasConverted, force));
            }
        }
    }

    public override void ReportProgress(string id, double progress, Action<bool> reportRequest)
    {
        Log(string.Format("report achievement {0} progress {1}", id, progress));
        PlayGamesPlatform.Instance.ReportProgress(id, progress, reportRequest);
    }

    public override void ShowAchievementsUI()
    {
        PlayGamesPlatform.Instance.ShowAchievementsUI(OnShowAchievements);
    }

    private void OnShowAchievements(UIStatus status)
    {
        // NotAuthorized clears the association, so Awake will not try a silent sign-in on the next
        // launch.
        if (status == UIStatus.NotAuthorized)
        {
            Log("User signed-out from achievements dialog");
            Settings.Instance.profile.Account.ConnectToGooglePlus = false;
            Settings.Instance.SaveProfile();
        }
    }
}
