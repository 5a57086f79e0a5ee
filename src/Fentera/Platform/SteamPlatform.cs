using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Fentera.Data;
using Fentera.Platform.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Steamworks;
using UnityEngine;

namespace Fentera.Platform
{
    /// <summary>
    /// The platform of a desktop machine: the user signed in to Steam, the profile collection kept
    /// as a file in the persistent data folder, Steam leaderboards and the Steam Workshop. File
    /// work runs on a worker thread, one request at a time in the order asked; its event is
    /// raised from Update on the main thread.
    /// </summary>
    [RequireComponent(typeof(SteamManager))]
    public class SteamPlatform : MonoBehaviour, IPlatform, IGlobalSingleton
    {
        private enum ProfileRequest
        {
            Load,
            Save,
            Delete
        }

        /// <summary>
        /// Json is set only for Save. Work stays null until the request reaches the front of the
        /// queue and BeginRequest runs.
        /// </summary>
        private sealed class PendingRequest
        {
            public ProfileRequest Request;
            public string Json;
            public Task<string> Work;
        }

        /// <summary>
        /// Keeps the score and both call results together; m_uploads holds it so the call results
        /// stay referenced until Steam answers.
        /// </summary>
        private sealed class LeaderboardUpload
        {
            public int Score;
            public CallResult<LeaderboardFindResult_t> Find;
            public CallResult<LeaderboardScoreUploaded_t> Upload;
        }

        /// <summary>
        /// Writes and reads the serialized fields of the data, as the engine serializes them (public
        /// fields and [SerializeField] ones, no properties, no references to engine objects),
        /// keeping the type of an entry whose type differs from its field's (a saved card's own
        /// data class).
        /// </summary>
        private sealed class SerializedFieldsResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type a_objectType)
            {
                List<Type> hierarchy = new List<Type>();
                // Base classes go first, so inherited fields come before a subclass's own.
                for (Type type = a_objectType; type != null && type != typeof(object); type = type.BaseType)
                {
                    hierarchy.Insert(0, type);
                }

                List<MemberInfo> members = new List<MemberInfo>();
                foreach (Type type in hierarchy)
                {
                    // Each type is read DeclaredOnly because GetFields never returns a base
                    // class's private fields.
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!field.IsNotSerialized && (field.IsPublic || field.IsDefined(typeof(SerializeField), false))
                            && !typeof(UnityEngine.Object).IsAssignableFrom(field.FieldType))
                        {
                            members.Add(field);
                        }
                    }
                }
                return members;
            }

            protected override JsonProperty CreateProperty(MemberInfo a_member, MemberSerialization a_memberSerialization)
            {
                JsonProperty property = base.CreateProperty(a_member, a_memberSerialization);
                // Forced on because the base resolver marks private fields without [JsonProperty]
                // as neither read nor written, which would drop every private [SerializeField]
                // field.
                property.Readable = true;
                property.Writable = true;
                return property;
            }
        }

        /// <summary>
        /// Lets the type names of the profile file name only the game's own types, so a file can
        /// make the reader create no other.
        /// </summary>
        private sealed class GameTypesBinder : DefaultSerializationBinder
        {
            public override Type BindToType(string a_assemblyName, string a_typeName)
            {
                // Every $type must come from the assembly holding ProfileCollectionData. Anything
                // else throws a JsonSerializationException, which Complete reports as a failed
                // load.
                if (a_assemblyName != typeof(ProfileCollectionData).Assembly.GetName().Name)
                {
                    throw new JsonSerializationException("The profile names a type that is not the game's: " + a_typeName + ", " + a_assemblyName);
                }
                return base.BindToType(a_assemblyName, a_typeName);
            }
        }

        /// <summary>
        /// Auto writes $type only where an entry's runtime type differs from its declared type.
        /// Replace makes loaded lists and objects take the place of the field-initialiser defaults
        /// instead of being added to them.
        /// </summary>
        private static readonly JsonSerializerSettings s_profileSettings = new JsonSerializerSettings
        {
            ContractResolver = new SerializedFieldsResolver(),
            TypeNameHandling = TypeNameHandling.Auto,
            SerializationBinder = new GameTypesBinder(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            Formatting = Formatting.Indented,
        };

        private const string k_workshopPageURL = "https://steamcommunity.com/sharedfiles/filedetails/?id=";

        /// <summary>
        /// Points at whichever platform woke last.
        /// </summary>
        private static SteamPlatform m_instance;

        /// <summary>
        /// The front entry is the request running now; the rest wait. PerformingAsyncIO stays true
        /// until Update has reported every one, including finished ones.
        /// </summary>
        private readonly Queue<PendingRequest> m_requests = new Queue<PendingRequest>();
        private readonly List<LeaderboardUpload> m_uploads = new List<LeaderboardUpload>();
        /// <summary>
        /// Keeps each query's call result referenced, keyed by handle, until OnQueryCompleted
        /// removes it.
        /// </summary>
        private readonly Dictionary<ulong, CallResult<SteamUGCQueryCompleted_t>> m_workshopQueries = new Dictionary<ulong, CallResult<SteamUGCQueryCompleted_t>>();

        public event PlatformUserDelegate OnSignIn;
        public event PlatformUserDelegate OnSignOut;
        public event PlatformProfileDelegate OnProfileLoaded;
        public event PlatformProfileDelegate OnProfileSaved;
        public event PlatformProfileDelegate OnProfileDeleted;

        public Action<uint, UGCQueryHandle_t> OnWorkshopQuery;
        public Action<UGCQueryHandle_t> OnWorkshopQueryFailed;

        public static SteamPlatform Instance
        {
            get { return m_instance; }
        }

        public bool HasInstance
        {
            get { return m_instance != null; }
        }

        public bool PlatformInitialized
        {
            get { return SteamManager.Initialised; }
        }

        public bool PerformingAsyncIO
        {
            get { return m_requests.Count > 0; }
        }

        /// <summary>
        /// The file that holds the profile collection.
        /// </summary>
        private static string ProfilePath
        {
            // The save also writes this path with ".tmp" added.
            get { return Path.Combine(Application.persistentDataPath, ProfileUtils.PlayerProfileName + ".profile"); }
        }

        private void Awake()
        {
            m_instance = this;
        }

        private void OnDestroy()
        {
            if (m_instance == this)
            {
                m_instance = null;
            }
        }

        private void Update()
        {
            // Requests are reported only in queue order, so a finished request behind an
            // unfinished one waits. Each report starts the next request.
            while (m_requests.Count > 0 && m_requests.Peek().Work.IsCompleted)
            {
                PendingRequest request = m_requests.Dequeue();
                Complete(request);
                if (m_requests.Count > 0)
                {
                    BeginRequest(m_requests.Peek());
                }
            }
        }

        /// <summary>
        /// The user is the one signed in to Steam on this machine, so signing in succeeds whenever
        /// Steam is running.
        /// </summary>
        public void SignIn()
        {
            bool signedIn = SteamManager.Initialised;
            if (OnSignIn != null)
            {
                OnSignIn(signedIn, signedIn ? string.Empty : "Steam is not running");
            }
        }

        public void LoadProfileAsync()
        {
            Enqueue(new PendingRequest { Request = ProfileRequest.Load });
        }

        /// <summary>
        /// The collection is serialized at once, so later changes to it are not part of this save.
        /// </summary>
        public void SaveProfileAsync(ProfileCollectionData a_data)
        {
            // Serialized here, on the calling thread, so the worker never reads the collection
            // while the game changes it. A serialization error is thrown to the caller, not
            // reported through OnProfileSaved.
            Enqueue(new PendingRequest { Request = ProfileRequest.Save, Json = JsonConvert.SerializeObject(a_data, s_profileSettings) });
        }

        public void DeleteProfileAsync()
        {
            Enqueue(new PendingRequest { Request = ProfileRequest.Delete });
        }

        public bool IsAddonOwned(AddonSet a_addonSet)
        {
            // Returns false without Steam rather than calling into it uninitialised.
            return SteamManager.Initialised && SteamApps.BIsDlcInstalled(new AppId_t(a_addonSet.StoreId));
        }

        public void OpenStore(AddonSet a_addonSet)
        {
            SteamFriends.ActivateGameOverlayToStore(new AppId_t(a_addonSet.StoreId), EOverlayToStoreFlag.k_EOverlayToStoreFlag_None);
        }

        public void SetPresence(PlatformPresence a_presence)
        {
            SteamFriends.SetRichPresence("status", a_presence.Status);
        }

        public void SetScore(string a_leaderboard, string a_subLeaderboard, int a_score, int a_overallScore)
        {
            // Example: ("Runs", "Hard", 120, 300) posts 120 to "Runs_Hard" and 300 to "Runs". A
            // negative overall score skips the overall board.
            Upload(a_leaderboard + "_" + a_subLeaderboard, a_score);
            if (a_overallScore >= 0)
            {
                Upload(a_leaderboard, a_overallScore);
            }
        }

        /// <summary>
        /// Asks the Workshop for the items tagged a_tag (every item when empty), ranked by how
        /// popular they have been over the last a_days days. OnWorkshopQuery gives the number of
        /// results for the returned handle, or OnWorkshopQueryFailed tells of a failure.
        /// </summary>
        public UGCQueryHandle_t RequestTaggedMods(string a_tag, uint a_days)
        {
            // Only the first page of results is asked for, and only this game's items.
            UGCQueryHandle_t handle = SteamUGC.CreateQueryAllUGCRequest(EUGCQuery.k_EUGCQuery_RankedByTrend, EUGCMatchingUGCType.k_EUGCMatchingUGCType_Items, SteamUtils.GetAppID(), SteamUtils.GetAppID(), 1);
            SteamUGC.SetRankedByTrendDays(handle, a_days);
            if (!string.IsNullOrEmpty(a_tag))
            {
                SteamUGC.AddRequiredTag(handle, a_tag);
            }

            CallResult<SteamUGCQueryCompleted_t> result = CallResult<SteamUGCQueryCompleted_t>.Create(OnQueryCompleted);
            result.Set(SteamUGC.SendQueryUGCRequest(handle));
            m_workshopQueries[handle.m_UGCQueryHandle] = result;
            return handle;
        }

        /// <summary>
        /// What the mods panel shows of the a_index-th result of a finished query.
        /// </summary>
        public UIModFeaturePanelItem.FeatureItemData GetModDisplayData(UGCQueryHandle_t a_handle, uint a_index)
        {
            SteamUGCDetails_t details;
            SteamUGC.GetQueryUGCResult(a_handle, a_index, out details);

            return new UIModFeaturePanelItem.FeatureItemData
            {
                Id = details.m_nPublishedFileId.m_PublishedFileId,
                Title = details.m_rgchTitle,
                URL = k_workshopPageURL + details.m_nPublishedFileId.m_PublishedFileId,
            };
        }

        private void OnQueryCompleted(SteamUGCQueryCompleted_t a_result, bool a_ioFailure)
        {
            // Removed on failure too, so no finished query stays held.
            m_workshopQueries.Remove(a_result.m_handle.m_UGCQueryHandle);

            if (a_ioFailure || a_result.m_eResult != EResult.k_EResultOK)
            {
                Debug.LogWarning("Workshop query failed: " + a_result.m_eResult, this);
                if (OnWorkshopQueryFailed != null)
                {
                    OnWorkshopQueryFailed(a_result.m_handle);
                }
                return;
            }

            if (OnWorkshopQuery != null)
            {
                OnWorkshopQuery(a_result.m_unNumResultsReturned, a_result.m_handle);
            }
        }

        private void Upload(string a_leaderboardName, int a_score)
        {
            LeaderboardUpload upload = new LeaderboardUpload { Score = a_score };
            // Both call results are made up front and capture this upload, so each callback knows
            // its score and list entry.
            upload.Find = CallResult<LeaderboardFindResult_t>.Create((a_found, a_ioFailure) => OnLeaderboardFound(upload, a_found, a_ioFailure));
            upload.Upload = CallResult<LeaderboardScoreUploaded_t>.Create((a_uploaded, a_ioFailure) => OnScoreUploaded(upload, a_uploaded, a_ioFailure));
            m_uploads.Add(upload);
            upload.Find.Set(SteamUserStats.FindLeaderboard(a_leaderboardName));
        }

        private void OnLeaderboardFound(LeaderboardUpload a_upload, LeaderboardFindResult_t a_found, bool a_ioFailure)
        {
            // A zero m_bLeaderboardFound means no board of that name exists; the upload is
            // dropped.
            if (a_ioFailure || a_found.m_bLeaderboardFound == 0)
            {
                Debug.LogWarning("Leaderboard not found, score not posted", this);
                m_uploads.Remove(a_upload);
                return;
            }

            // KeepBest leaves the stored score if it is better by the board's sort order. No
            // details are attached.
            a_upload.Upload.Set(SteamUserStats.UploadLeaderboardScore(a_found.m_hSteamLeaderboard, ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest, a_upload.Score, new int[0], 0));
        }

        private void OnScoreUploaded(LeaderboardUpload a_upload, LeaderboardScoreUploaded_t a_uploaded, bool a_ioFailure)
        {
            m_uploads.Remove(a_upload);
            if (a_ioFailure || a_uploaded.m_bSuccess == 0)
            {
                Debug.LogWarning("Score upload failed", this);
            }
        }

        private void Enqueue(PendingRequest a_request)
        {
            m_requests.Enqueue(a_request);
            // Only the first request starts here; the rest are started from Update as each one
            // ahead finishes, so file work never overlaps.
            if (m_requests.Count == 1)
            {
                BeginRequest(a_request);
            }
        }

        private static void BeginRequest(PendingRequest a_request)
        {
            // Read here, on the main thread, because Application.persistentDataPath cannot be read
            // from a worker thread.
            string path = ProfilePath;
            switch (a_request.Request)
            {
                case ProfileRequest.Load:
                    // A missing file gives null, which Complete reports as a successful load with
                    // no data.
                    a_request.Work = Task.Run(() => File.Exists(path) ? File.ReadAllText(path) : null);
                    break;

                case ProfileRequest.Save:
                    string json = a_request.Json;
                    a_request.Work = Task.Run(() =>
                    {
                        // Written beside the old file first, so a failed write leaves the last
                        // save whole.
                        string tempPath = path + ".tmp";
                        // Overwrites any ".tmp" left by an earlier failed save.
                        File.WriteAllText(tempPath, json);
                        if (File.Exists(path))
                        {
                            // With no backup name, the old file is discarded once the new one
                            // takes its place.
                            File.Replace(tempPath, path, null);
                        }
                        else
                        {
                            File.Move(tempPath, path);
                        }
                        // Complete does not use this result for saves.
                        return json;
                    });
                    break;

                case ProfileRequest.Delete:
                    a_request.Work = Task.Run(() =>
                    {
                        // File.Delete does not throw for a missing file, so deleting with no
                        // profile succeeds.
                        File.Delete(path);
                        return (string)null;
                    });
                    break;
            }
        }

        private void Complete(PendingRequest a_request)
        {
            bool successful = !a_request.Work.IsFaulted;
            // GetBaseException unwraps the task's AggregateException to the error thrown by the
            // file call.
            string message = successful ? string.Empty : a_request.Work.Exception.GetBaseException().Message;
            ProfileCollectionData data = null;

            switch (a_request.Request)
            {
                case ProfileRequest.Load:
                    // Result is read only when the task did not fault, since reading it on a
                    // faulted task throws.
                    if (successful && a_request.Work.Result != null)
                    {
                        try
                        {
                            data = JsonConvert.DeserializeObject<ProfileCollectionData>(a_request.Work.Result, s_profileSettings);
                        }
                        catch (JsonException exception)
                        {
                            successful = false;
                            message = exception.Message;
                        }
                    }
                    Report(OnProfileLoaded, "load", successful, message, data);
                    break;

                case ProfileRequest.Save:
                    Report(OnProfileSaved, "save", successful, message, null);
                    break;

                case ProfileRequest.Delete:
                    Report(OnProfileDeleted, "delete", successful, message, null);
                    break;
            }
        }

        private void Report(PlatformProfileDelegate a_event, string a_request, bool a_successful, string a_message, ProfileCollectionData a_data)
        {
            if (!a_successful)
            {
                // Failures are logged whether or not anything listens to the event.
                Debug.LogError("Profile " + a_request + " failed: " + a_message, this);
            }

            if (a_event != null)
            {
                a_event(a_successful, a_message, a_data);
            }
        }
    }
}
