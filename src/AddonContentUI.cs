using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The start screen's add-on store: the add-on it features, whether there are paid add-ons the
/// player has not looked at, and the store pages of every paid add-on, featured first.
/// </summary>
public class AddonContentUI : MonoBehaviour
{
    /// <summary>
    /// The first paid add-on the player does not own, or null when the player owns them all.
    /// </summary>
    public AddonSet GetFeaturedAddon()
    {
        foreach (AddonSet addonSet in AssetManager.Instance.AddonSets.Assets)
        {
            if (addonSet.AddonSetType == AddonSet.AddonType.Paid && !addonSet.IsUnlocked)
            {
                return addonSet;
            }
        }
        return null;
    }

    /// <summary>
    /// True while a paid add-on's store page has not been seen.
    /// </summary>
    public bool HasUnseenAddons()
    {
        List<string> seen = ProfileManager.Instance.ProfileCollection.SeenPaidAddons;
        foreach (AddonSet addonSet in AssetManager.Instance.AddonSets.Assets)
        {
            if (addonSet.AddonSetType == AddonSet.AddonType.Paid && !seen.Contains(addonSet.AssetId))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Shows the store page of each paid add-on, the featured one first, then calls a_onClose;
    /// with no paid add-on it calls a_onClose at once.
    /// </summary>
    public void Open(Action a_onClose)
    {
        List<AddonSet> addonSets = new List<AddonSet>();
        AddonSet featured = GetFeaturedAddon();
        if (featured != null)
        {
            addonSets.Add(featured);
        }
        foreach (AddonSet addonSet in AssetManager.Instance.AddonSets.Assets)
        {
            if (addonSet.AddonSetType == AddonSet.AddonType.Paid && addonSet != featured)
            {
                addonSets.Add(addonSet);
            }
        }

        if (addonSets.Count == 0)
        {
            a_onClose();
            return;
        }

        MenuManager.Instance.AddonPrePurchase.DisplayQueue(addonSets, a_onClose);
    }
}
