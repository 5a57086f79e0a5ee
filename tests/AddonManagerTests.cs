using System.Collections.Generic;
using Steamworks;
using UnityEngine;
using Xunit;

/// <summary>
/// The add-ons as the start screen asks after them: a paid add-on is unlocked only while the
/// platform says the player owns it, which the platform stand-in never does unless a test says so.
/// </summary>
public class AddonManagerTests
{
    private const uint k_storeId = 9001;

    private static AddonSet AddonSet(string a_name, AddonSet.AddonType a_type)
    {
        GameObject gameObject = new GameObject(a_name);
        gameObject.SetActive(false);
        AddonSet addonSet = gameObject.AddComponent<AddonSet>();
        TestEngine.Set(addonSet, "m_assetGuid", a_name + "-guid");
        TestEngine.Set(addonSet, "m_addonSetType", a_type);
        TestEngine.Set(addonSet, "m_storeId", k_storeId);
        gameObject.SetActive(true);
        return addonSet;
    }

    [Fact]
    public void APaidAddonIsNotOwnedUntilBoughtThenShownOnceAsNew()
    {
        TestEngine.Fresh();
        ProfileManager profileManager = new GameObject("ProfileManager").AddComponent<ProfileManager>();
        profileManager.Reset();
        AssetManager assets = new GameObject("AssetManager").AddComponent<AssetManager>();
        AddonSet paid = AddonSet("paid_addon", global::AddonSet.AddonType.Paid);
        AddonSet free = AddonSet("free_addon", global::AddonSet.AddonType.Free);
        assets.AddonSets.Add(paid);
        assets.AddonSets.Add(free);
        AddonManager addonManager = new GameObject("AddonManager").AddComponent<AddonManager>();
        int updates = 0;
        addonManager.OnAddonsUpdated += () => updates++;
        addonManager.RegisterAddonEvents();

        Assert.True(free.IsUnlocked);
        Assert.False(paid.IsUnlocked);
        Assert.Empty(AddonManager.GetNewUnseenPaidAddons(profileManager.ProfileCollection));
        EngineLoop.RunFrames(130);
        Assert.Equal(0, updates);

        try
        {
            // Bought while the game runs.
            SteamApps.SetDlcInstalledForTest(new AppId_t(k_storeId), true);
            EngineLoop.RunFrames(70);
            Assert.Equal(1, updates);
            Assert.True(paid.IsUnlocked);
            Assert.Equal(new List<AddonSet> { paid }, AddonManager.GetNewUnseenPaidAddons(profileManager.ProfileCollection));

            AddonManager.MarkPaidAssetAsSeen(paid, profileManager.ProfileCollection);
            Assert.Empty(AddonManager.GetNewUnseenPaidAddons(profileManager.ProfileCollection));
            Fentera.Platform.IPlatform platform = Fentera.Platform.PlatformLocator.GetCurrentPlatform();
            while (platform.PerformingAsyncIO)
            {
                EngineLoop.RunFrame();
                System.Threading.Thread.Sleep(1);
            }

            addonManager.DeregisterAddonEvents();
            SteamApps.SetDlcInstalledForTest(new AppId_t(k_storeId), false);
            EngineLoop.RunFrames(70);
            Assert.Equal(1, updates);
            Assert.False(paid.IsUnlocked);
        }
        finally
        {
            SteamApps.SetDlcInstalledForTest(new AppId_t(k_storeId), false);
        }
    }
}
