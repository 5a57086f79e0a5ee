using System;
using System.IO;
using System.Threading;
using Fentera.Data;
using Fentera.Platform;
using UnityEngine;
using Xunit;

/// <summary>
/// The profile collection as GameState_Init, GameState_Profile and the slot selector drive it:
/// through the platform to the profile file of the persistent data folder and back.
/// </summary>
public class ProfileManagerTests
{
    private static string ProfilePath
    {
        get { return Path.Combine(Application.persistentDataPath, ProfileUtils.PlayerProfileName + ".profile"); }
    }

    /// <summary>
    /// A fresh engine with no profile file, as on a machine the game has never run on.
    /// </summary>
    private static void FreshMachine()
    {
        TestEngine.Fresh();
        File.Delete(ProfilePath);
    }

    /// <summary>
    /// A new session: a fresh engine, a ProfileManager, and the collection loaded as
    /// GameState_Init loads it.
    /// </summary>
    private static ProfileManager StartSession()
    {
        TestEngine.Fresh();
        ProfileManager profileManager = new GameObject("ProfileManager").AddComponent<ProfileManager>();
        profileManager.LoadAsync();
        RunUntil(() => profileManager.IsProfileLoaded);
        return profileManager;
    }

    private static void WaitForSaves()
    {
        IPlatform platform = PlatformLocator.GetCurrentPlatform();
        RunUntil(() => !platform.PerformingAsyncIO);
    }

    /// <summary>
    /// Runs frames until a_done (the file work runs on a worker thread), failing after five seconds.
    /// </summary>
    private static void RunUntil(Func<bool> a_done)
    {
        DateTime end = DateTime.UtcNow.AddSeconds(5);
        while (!a_done())
        {
            Assert.True(DateTime.UtcNow < end, "timed out");
            EngineLoop.RunFrame();
            Thread.Sleep(1);
        }
    }

    [Fact]
    public void FirstLaunchCreatesACollectionThatIsSavedToTheDataFolderAndLoadsBackNextSession()
    {
        FreshMachine();
        ProfileManager profileManager = StartSession();
        Assert.Null(profileManager.ProfileCollection);
        Assert.True(ProfileUtils.IsNewGame(profileManager.ProfileCollection));

        // GameState_Init: no collection, so a new one.
        profileManager.Reset();
        profileManager.Profile.SeenCards.Add("sword");
        profileManager.Profile.AdventuresComplete = 3;
        profileManager.Profile.EncounterHistory["ambush"] = 2;
        profileManager.SaveAsync();
        WaitForSaves();
        Assert.True(File.Exists(ProfilePath));

        profileManager = StartSession();
        Assert.NotNull(profileManager.ProfileCollection);
        Assert.Equal(3, profileManager.ProfileCollection.Slots.Count);
        Assert.False(ProfileUtils.IsNewGame(profileManager.ProfileCollection));
        Assert.Null(profileManager.Profile);

        profileManager.LoadMostRecentSave();
        Assert.Equal(0, profileManager.SaveSlot);
        Assert.Equal(new[] { "sword" }, profileManager.Profile.SeenCards);
        Assert.Equal(3, profileManager.Profile.AdventuresComplete);
        Assert.Equal(2, profileManager.Profile.EncounterHistory["ambush"]);
    }

    [Fact]
    public void LoadMostRecentSaveTakesTheSlotLastSavedAsMostRecentElseTheFirstFilledSlot()
    {
        FreshMachine();
        ProfileManager profileManager = StartSession();
        // The start screen's New Game: a machine without a collection has every slot free.
        Assert.Equal(3, ProfileUtils.GetNumFreeSlots(profileManager.ProfileCollection));

        // The slot selector picks slot 1; GameState_Profile plays it, a new profile.
        profileManager.SaveSlot = 1;
        profileManager.SetPlayerProfile(profileManager.SaveSlot);
        Assert.Equal(2, ProfileUtils.GetNumFreeSlots(profileManager.ProfileCollection));
        profileManager.Profile.AdventuresComplete = 1;
        profileManager.SaveAsync();
        WaitForSaves();

        profileManager = StartSession();
        Assert.Equal(1, ProfileUtils.GetUsedSlotCount(profileManager.ProfileCollection));
        Assert.Equal(0, ProfileUtils.GetFirstEmptySlot(profileManager.ProfileCollection));
        profileManager.LoadMostRecentSave();
        Assert.Equal(1, profileManager.SaveSlot);
        Assert.Equal(1, profileManager.Profile.AdventuresComplete);

        profileManager.SaveSlot = 2;
        profileManager.SetPlayerProfile(profileManager.SaveSlot);
        profileManager.Profile.AdventuresComplete = 2;
        profileManager.SaveAsync(true);
        WaitForSaves();

        profileManager = StartSession();
        Assert.Equal(2, ProfileUtils.GetUsedSlotCount(profileManager.ProfileCollection));
        profileManager.LoadMostRecentSave();
        Assert.Equal(2, profileManager.SaveSlot);
        Assert.Equal(2, profileManager.Profile.AdventuresComplete);
        Assert.Same(profileManager.ProfileCollection.Slots[2], profileManager.SaveSlotData);
    }

    [Fact]
    public void AProfileFileThatCannotBeReadIsLeftAsItWasWhenTheGameStartsANewProfile()
    {
        string[] unreadable =
        {
            "{ \"Slots\": [ { \"ProfileData\": ",
            // A type of the framework, though it would fit the field: the file names only the game's.
            "{ \"ControlBindings\": { \"$type\": \"System.Collections.Generic.List`1[[System.String, System.Private.CoreLib]], System.Private.CoreLib\", \"$values\": [] } }",
        };
        foreach (string contents in unreadable)
        {
            FreshMachine();
            File.WriteAllText(ProfilePath, contents);

            ProfileManager profileManager = StartSession();
            Assert.True(profileManager.IsProfileLoaded);
            Assert.Null(profileManager.ProfileCollection);

            // GameState_Init: no collection, so a new one; its saves leave the file alone.
            profileManager.Reset();
            profileManager.Profile.AdventuresComplete = 1;
            profileManager.SaveAsync(true);
            WaitForSaves();
            Assert.Equal(contents, File.ReadAllText(ProfilePath));
        }
    }

    [Fact]
    public void ACardGoneFromTheGameIsTakenOutOfTheSavedDeckOfEveryChallengeKept()
    {
        ProfileData profile = new ProfileData();
        foreach (string id in new[] { "first", "second" })
        {
            ChallengeData challenge = new ChallengeData { Id = id, TimesAttempted = 1 };
            challenge.PlayerDeckData.EncounterCardData.Add(new CardData { Id = "old_lantern", InstanceId = "lantern-1" });
            profile.ChallengeData.Add(challenge);
        }
        profile.DeckCardSetData.CardData.Add(new CardData { Id = "old_lantern", InstanceId = "lantern-1" });
        CardTableScene.Fresh(CardTableScene.Collection(profile));
        CardTableScene.ChallengeSet(CardTableScene.ChallengeCardPrefab("first"), CardTableScene.ChallengeCardPrefab("second"));

        CardTableScene.Boot();
        CardTableScene.Choose("Continue");
        // GameState_Profile brings the profile up to date with the game's content and says so.
        CardTableScene.RunUntil(() => UnityEngine.Object.FindObjectOfType<Dialogue>() != null, 30f);

        Assert.All(ProfileManager.Instance.Profile.ChallengeData, c => Assert.Empty(c.PlayerDeckData.EncounterCardData));
    }
}
