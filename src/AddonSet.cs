using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An add-on as the player gets it: its content (Addons), its texts and art for the store pages,
/// and whether it is free or paid. A paid add-on is unlocked only while the platform says the
/// player owns it.
/// </summary>
[RequireComponent(typeof(LocalStringLibrary))]
public class AddonSet : MonoBehaviour, IAsset, IStringLibraryOwner
{
    public enum AddonType
    {
        Free,
        Paid
    }

    [SerializeField] private string m_assetGuid;
    [SerializeField] private AddonType m_addonSetType = AddonType.Paid;

    /// <summary>
    /// The add-on's product on the platform's store.
    /// </summary>
    [SerializeField] private uint m_storeId;

    [SerializeField] private List<Addon> m_addons = new List<Addon>();

    [SerializeField] private StringLink m_title = new StringLink();
    [SerializeField] private StringLink m_description = new StringLink();
    [SerializeField] private StringLink m_contentsDescription = new StringLink();
    [SerializeField] private StringLink m_postPurchaseFlavourText = new StringLink();
    [SerializeField] private StringLink m_postPurchaseDescriptionText = new StringLink();

    [SerializeField] private Color m_backgroundColour = Color.black;
    [SerializeField] private string m_titleBanner;
    [SerializeField] private string m_addonFeatureArt;

    public string AssetId { get { return name; } }
    public string AssetGuid { get { return m_assetGuid; } }
    public AddonType AddonSetType { get { return m_addonSetType; } }
    public uint StoreId { get { return m_storeId; } }
    public IEnumerable<Addon> Addons { get { return m_addons; } }
    public StringLink Title { get { return m_title; } }
    public StringLink Description { get { return m_description; } }
    public StringLink ContentsDescription { get { return m_contentsDescription; } }
    public StringLink PostPurchaseFlavourText { get { return m_postPurchaseFlavourText; } }
    public StringLink PostPurchaseDescriptionText { get { return m_postPurchaseDescriptionText; } }
    public Color BackgroundColour { get { return m_backgroundColour; } }

    /// <summary>
    /// The bundled texture of the start screen's banner; empty for none.
    /// </summary>
    public string TitleBanner { get { return m_titleBanner; } }

    /// <summary>
    /// The bundled AddonFeatureArt of the store page; empty for none.
    /// </summary>
    public string AddonFeatureArt { get { return m_addonFeatureArt; } }

    public StringLibrary StringLibrary { get { return GetComponent<StringLibrary>(); } }

    public bool IsUnlocked
    {
        get { return m_addonSetType == AddonType.Free || Fentera.Platform.PlatformLocator.GetCurrentPlatform().IsAddonOwned(this); }
    }
}
