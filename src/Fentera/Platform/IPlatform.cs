using Fentera.Data;
using Fentera.Platform.Models;

namespace Fentera.Platform
{
    /// <summary>
    /// The service the game runs on: its signed-in user, the storage of the profile collection and
    /// its leaderboards. Profile storage works in the background; each call reports through its
    /// event on the main thread, and PerformingAsyncIO is true until then.
    /// </summary>
    public interface IPlatform
    {
        event PlatformUserDelegate OnSignIn;
        event PlatformUserDelegate OnSignOut;
        event PlatformProfileDelegate OnProfileLoaded;
        event PlatformProfileDelegate OnProfileDeleted;

        /// <summary>
        /// True once the service is running and can be signed in to.
        /// </summary>
        bool PlatformInitialized { get; }

        bool PerformingAsyncIO { get; }

        void SignIn();

        void LoadProfileAsync();

        void SaveProfileAsync(ProfileCollectionData a_data);

        void DeleteProfileAsync();

        /// <summary>
        /// True while the player owns the paid add-on a_addonSet on this platform.
        /// </summary>
        bool IsAddonOwned(AddonSet a_addonSet);

        /// <summary>
        /// Opens the platform's store on a_addonSet.
        /// </summary>
        void OpenStore(AddonSet a_addonSet);

        /// <summary>
        /// Shows a_presence to the platform's friends of the player.
        /// </summary>
        void SetPresence(PlatformPresence a_presence);

        /// <summary>
        /// Posts a run's score to the leaderboard of a_leaderboard and a_subLeaderboard, and
        /// a_overallScore to the leaderboard of a_leaderboard alone when it is not negative.
        /// </summary>
        void SetScore(string a_leaderboard, string a_subLeaderboard, int a_score, int a_overallScore);
    }
}
