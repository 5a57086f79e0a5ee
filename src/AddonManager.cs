using System;
using System.Collections;
using System.Collections.Generic;
using Fentera.Data;
using Fentera.Platform;
using UnityEngine;

/// <summary>
/// The add-ons the player has: gives the content of newly unlocked add-ons, shows newly bought
/// ones, keeps which paid add-ons the player has seen, and watches for add-ons bought while the
/// game runs.
/// </summary>
public class AddonManager : MonoBehaviour, IGlobalSingleton
{
    /// <summary>
    /// How often, in seconds, the add-ons the player owns are checked while watching.
    /// </summary>
    private const float k_pollInterval = 1f;

    private static AddonManager m_instance;

    private Coroutine m_watch;

    /// <summary>
    /// Raised while watching (RegisterAddonEvents) when the add-ons the player owns change.
    /// </summary>
    public event Action OnAddonsUpdated;

    public static AddonManager Instance
    {
        get { return m_instance; }
    }

    public bool HasInstance
    {
        get { return m_instance != null; }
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

    /// <summary>
    /// Queues the token of every unlocked add-on whose required challenges the profile has
    /// completed and whose token it neither has nor waits for yet, for the token unlock; true when
    /// there was any.
    /// </summary>
    public bool ApplyNewAddons()
    {
        ProfileData profile = ProfileManager.Instance.Profile;
        bool applied = false;
        foreach (AddonSet addonSet in AssetManager.Instance.AddonSets.Assets)
        {
            if (!addonSet.IsUnlocked)
            {
                continue;
            }

            foreach (Addon addon in addonSet.Addons)
            {
                TokenAddon tokenAddon = addon as TokenAddon;
                if (tokenAddon != null && tokenAddon.TokenOwner != null && !profile.AddonTokenOwners.Contains(tokenAddon.TokenOwner.Id)
                    && !TokenManager.Instance.IsPendingActivation(tokenAddon.TokenOwner) && tokenAddon.HasMetRequirements(profile.ChallengeData))
                {
                    TokenManager.Instance.AddAddonToken(tokenAddon.TokenOwner);
                    applied = true;
                }
            }
        }
        return applied;
    }

    /// <summary>
    /// Shows the paid add-ons bought but not seen yet, one after another, then calls a_callback;
    /// false, without calling it, when there is none.
    /// </summary>
    public bool DisplayPendingNewAddons(Action a_callback)
    {
        List<AddonSet> newAddons = GetNewUnseenPaidAddons(ProfileManager.Instance.ProfileCollection);
        if (newAddons.Count == 0)
        {
            return false;
        }

        MenuManager.Instance.AddonPrePurchase.DisplayQueue(newAddons, a_callback);
        return true;
    }

    /// <summary>
    /// Starts watching for add-ons bought while the game runs.
    /// </summary>
    public void RegisterAddonEvents()
    {
        if (m_watch == null)
        {
            m_watch = StartCoroutine(WatchOwnedAddons());
        }
    }

    public void DeregisterAddonEvents()
    {
        if (m_watch != null)
        {
            StopCoroutine(m_watch);
            m_watch = null;
        }
    }

    /// <summary>
    /// The paid add-ons that are unlocked and that a_collection has not seen.
    /// </summary>
    public static List<AddonSet> GetNewUnseenPaidAddons(ProfileCollectionData a_collection)
    {
        List<AddonSet> addons = new List<AddonSet>();
        foreach (AddonSet addonSet in AssetManager.Instance.AddonSets.Assets)
        {
            if (addonSet.AddonSetType == AddonSet.AddonType.Paid && addonSet.IsUnlocked && !a_collection.SeenPaidAddons.Contains(addonSet.AssetId))
            {
                addons.Add(addonSet);
            }
        }
        return addons;
    }

    public static void MarkPaidAssetAsSeen(AddonSet a_addonSet, ProfileCollectionData a_collection)
    {
        if (!a_collection.SeenPaidAddons.Contains(a_addonSet.AssetId))
        {
            a_collection.SeenPaidAddons.Add(a_addonSet.AssetId);
            ProfileManager.Instance.SaveAsync();
        }
    }

    public static void OpenStoreForAddon(AddonSet a_addonSet)
    {
        PlatformLocator.GetCurrentPlatform().OpenStore(a_addonSet);
    }

    private IEnumerator WatchOwnedAddons()
    {
        HashSet<AddonSet> owned = GetOwnedAddons();
        while (true)
        {
            yield return new WaitForSecondsRealtime(k_pollInterval);

            HashSet<AddonSet> nowOwned = GetOwnedAddons();
            if (!nowOwned.SetEquals(owned))
            {
                owned = nowOwned;
                if (OnAddonsUpdated != null)
                {
                    OnAddonsUpdated();
                }
            }
        }
    }

    private static HashSet<AddonSet> GetOwnedAddons()
    {
        HashSet<AddonSet> owned = new HashSet<AddonSet>();
        foreach (AddonSet addonSet in AssetManager.Instance.AddonSets.Assets)
        {
            if (addonSet.IsUnlocked)
            {
                owned.Add(addonSet);
            }
        }
        return owned;
    }
}
