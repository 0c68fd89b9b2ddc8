// Stand-in for Google Play Games: signed out unless the host or a test signs a player in; saved games kept in memory per player.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;

namespace GooglePlayGames {
    public class PlayGamesPlatform {
        private static PlayGamesPlatform instance;
        private PlayGamesClientConfiguration configuration;
        private string userId;
        private string userName;
        private readonly SavedGameClient savedGames = new SavedGameClient();

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance {
            get { return instance ?? (instance = new PlayGamesPlatform()); }
        }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration) {
            Instance.configuration = configuration;
        }

        /// <summary>
        /// Only returns the instance, while the real call also makes it Unity's Social.Active
        /// platform.
        /// </summary>
        public static PlayGamesPlatform Activate() {
            return Instance;
        }

        // Host/test hook: the player signed in on this device.
        public static void SignInUser(string id, string name) {
            Instance.userId = id;
            Instance.userName = name;
        }

        public ISavedGameClient SavedGame {
            get { return savedGames; }
        }

        internal bool SavedGamesEnabled {
            get { return configuration.SavedGamesEnabled && IsAuthenticated(); }
        }

        public bool IsAuthenticated() {
            return userId != null;
        }

        /// <summary>
        /// Never signs a player in: the callback gets the current state at once, while the real
        /// platform runs a sign-in flow, with its own UI unless silent.
        /// </summary>
        public void Authenticate(Action<bool> callback, bool silent) {
            if (DebugLogEnabled) {
                Debug.Log("PlayGamesPlatform authenticate, signed in: " + IsAuthenticated());
            }
            callback(IsAuthenticated());
        }

        public string GetUserId() {
            return IsAuthenticated() ? userId : string.Empty;
        }

        public string GetUserDisplayName() {
            return IsAuthenticated() ? userName : string.Empty;
        }

        /// <summary>
        /// Always null here, while the real platform gives the signed-in player's avatar image
        /// address.
        /// </summary>
        public string GetUserImageUrl() {
            return null;
        }

        public void ReportProgress(string achievementId, double progress, Action<bool> callback) {
            if (DebugLogEnabled) {
                Debug.Log("PlayGamesPlatform achievement " + achievementId + " progress " + progress);
            }
            callback(IsAuthenticated());
        }

        /// <summary>
        /// Shows nothing and reports at once, while the real platform reports when its achievements
        /// screen closes.
        /// </summary>
        public void ShowAchievementsUI(Action<UIStatus> callback) {
            callback(IsAuthenticated() ? UIStatus.Valid : UIStatus.NotAuthorized);
        }
    }
}

namespace GooglePlayGames.BasicApi {
    public enum UIStatus {
        Valid,
        NotAuthorized
    }

    public struct PlayGamesClientConfiguration {
        public bool SavedGamesEnabled { get; private set; }

        public class Builder {
            private bool savedGames;

            public Builder EnableSavedGames() {
                savedGames = true;
                return this;
            }

            public PlayGamesClientConfiguration Build() {
                return new PlayGamesClientConfiguration { SavedGamesEnabled = savedGames };
            }
        }
    }
}

namespace GooglePlayGames.BasicApi.SavedGame {
    public enum SavedGameRequestStatus {
        Success,
        InternalError,
        AuthenticationError,
        BadInputError
    }

    public enum DataSource {
        ReadCacheOrNetwork,
        ReadNetworkOnly
    }

    public enum ConflictResolutionStrategy {
        UseLongestPlaytime,
        UseOriginal
    }

    public interface ISavedGameMetadata {
        bool IsOpen { get; }
        string Filename { get; }
        string Description { get; }
    }

    public interface ISavedGameClient {
        void OpenWithAutomaticConflictResolution(string filename, DataSource source,
            ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
    }

    public struct SavedGameMetadataUpdate {
        public string UpdatedDescription { get; private set; }
        public byte[] UpdatedPngCoverImage { get; private set; }

        public class Builder {
            private string description;
            private byte[] pngCoverImage;

            public Builder WithUpdatedDescription(string description) {
                this.description = description;
                return this;
            }

            public Builder WithUpdatedPngCoverImage(byte[] newPngCoverImage) {
                pngCoverImage = newPngCoverImage;
                return this;
            }

            public SavedGameMetadataUpdate Build() {
                return new SavedGameMetadataUpdate { UpdatedDescription = description, UpdatedPngCoverImage = pngCoverImage };
            }
        }
    }

    // Snapshots of each signed-in player's saved games; one snapshot per open, closed by its commit.
    internal class SavedGameClient : ISavedGameClient {
        private class Entry {
            public byte[] Data = new byte[0];
            public string Description = string.Empty;
        }

        private class Metadata : ISavedGameMetadata {
            public bool IsOpen { get; set; }
            public string Filename { get; set; }
            public string Description { get; set; }
        }

        private readonly Dictionary<string, Dictionary<string, Entry>> byUser = new Dictionary<string, Dictionary<string, Entry>>();

        private Dictionary<string, Entry> Saves {
            get {
                string userId = PlayGamesPlatform.Instance.GetUserId();
                Dictionary<string, Entry> saves;
                if (!byUser.TryGetValue(userId, out saves)) {
                    byUser[userId] = saves = new Dictionary<string, Entry>();
                }
                return saves;
            }
        }

        private static bool Usable(ISavedGameMetadata metadata, out SavedGameRequestStatus status) {
            if (!PlayGamesPlatform.Instance.SavedGamesEnabled) {
                status = SavedGameRequestStatus.AuthenticationError;
            }
            else if (metadata == null || !metadata.IsOpen) {
                status = SavedGameRequestStatus.BadInputError;
            }
            else {
                status = SavedGameRequestStatus.Success;
            }
            return status == SavedGameRequestStatus.Success;
        }

        /// <summary>
        /// Here source and resolutionStrategy are ignored.
        /// </summary>
        public void OpenWithAutomaticConflictResolution(string filename, DataSource source,
            ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback) {
            if (!PlayGamesPlatform.Instance.SavedGamesEnabled) {
                callback(SavedGameRequestStatus.AuthenticationError, null);
                return;
            }
            Entry entry;
            if (!Saves.TryGetValue(filename, out entry)) {
                Saves[filename] = entry = new Entry();
            }
            callback(SavedGameRequestStatus.Success, new Metadata { IsOpen = true, Filename = filename, Description = entry.Description });
        }

        public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback) {
            SavedGameRequestStatus status;
            if (!Usable(metadata, out status)) {
                completedCallback(status, null);
                return;
            }
            completedCallback(status, (byte[]) Saves[metadata.Filename].Data.Clone());
        }

        /// <summary>
        /// The cover image in the update is ignored, and only the data and description are kept.
        /// </summary>
        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
            Action<SavedGameRequestStatus, ISavedGameMetadata> callback) {
            SavedGameRequestStatus status;
            if (!Usable(metadata, out status)) {
                callback(status, null);
                return;
            }
            ((Metadata) metadata).IsOpen = false;
            Entry entry = Saves[metadata.Filename];
            entry.Data = (byte[]) updatedBinaryData.Clone();
            if (updateForMetadata.UpdatedDescription != null) {
                entry.Description = updateForMetadata.UpdatedDescription;
            }
            callback(status, new Metadata { IsOpen = false, Filename = metadata.Filename, Description = entry.Description });
        }
    }
}
