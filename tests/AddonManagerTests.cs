using System;
using System.IO;
using InControl;
using Steamworks;
using UnityEngine;
using Xunit;

/// <summary>
/// The add-ons as the start screen's store shows them: a paid add-on is unlocked only while the
/// platform says the player owns it, which the platform stand-in never does unless a test says so.
/// </summary>
public class AddonManagerTests
{
    /// <summary>
    /// The store's page of the start's paid add-on, not owned; its Claim opens the platform's store
    /// and waits for the purchase, which the page then shows once (the add-on seen, and saved), and
    /// stops watching.
    /// </summary>
    [Fact]
    public void APaidAddonBoughtFromTheStoresPageIsUnlockedAndShownOnceAsNew()
    {
        CardTableScene.Fresh(CardTableScene.Collection(new Fentera.Data.ProfileData()));
        Boot.Build();
        Assert.True(Boot.RunToStartScreen(3600));
        UISelection selection = UISelectionManager.GetSelection(SelectionCategory.Main);
        StartScreenMenuTests.RunUntil(() => selection.HoveredObject != null, 600);
        AddonSet paid = System.Linq.Enumerable.Single(AssetManager.Instance.AddonSets.Assets);
        Fentera.Data.ProfileCollectionData collection = ProfileManager.Instance.ProfileCollection;

        for (int i = 0; i < 3; i++)
            CardTableScene.Press(p => InControl.InputManager.SetKeyPressed(Key.S, p));
        Assert.Equal("Store", selection.HoveredObject.name);
        CardTableScene.Press(p => Input.SetKey(KeyCode.Return, p));
        StartScreenMenuTests.RunUntil(() => selection.HoveredObject != null && selection.HoveredObject.name == "Claim", 600);
        Assert.False(paid.IsUnlocked);
        Assert.Empty(AddonManager.GetNewUnseenPaidAddons(collection));
        int updates = 0;
        AddonManager.Instance.OnAddonsUpdated += () => updates++;

        CardTableScene.Press(p => Input.SetKey(KeyCode.Return, p));
        EngineLoop.RunFrames(130);
        Assert.Equal(0, updates);
        try
        {
            // Bought in the platform's store.
            SteamApps.SetDlcInstalledForTest(new AppId_t(paid.StoreId), true);
            StartScreenMenuTests.RunUntil(() => collection.SeenPaidAddons.Contains(paid.AssetId), 600);
            Assert.Equal(1, updates);
            Assert.True(paid.IsUnlocked);
            Assert.Empty(AddonManager.GetNewUnseenPaidAddons(collection));
            // The file is written on a worker thread: waited for in time, not in frames.
            Assert.True(System.Threading.SpinWait.SpinUntil(() => { EngineLoop.RunFrame(); return !Fentera.Platform.PlatformLocator.GetCurrentPlatform().PerformingAsyncIO; }, 10000));
            Assert.Contains(paid.AssetId, File.ReadAllText(Path.Combine(Application.persistentDataPath, ProfileUtils.PlayerProfileName + ".profile")));

            SteamApps.SetDlcInstalledForTest(new AppId_t(paid.StoreId), false);
            EngineLoop.RunFrames(130);
            Assert.Equal(1, updates);
            Assert.False(paid.IsUnlocked);
        }
        finally
        {
            SteamApps.SetDlcInstalledForTest(new AppId_t(paid.StoreId), false);
        }
    }
}
