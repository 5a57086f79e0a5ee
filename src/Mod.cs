/*
 * Component describing one mod: its name, dependencies, localized title and description, preview
 * image, tags and publishing fields, plus flags set while its assets load. As a load context it
 * supplies a bundle path built from the mod name and holds begin and complete load callbacks. It
 * also turns load warnings into logged errors and sets the Error or Conflict flag. Its asset id is
 * the mod name.
 */
using UnityEngine;
using System;
using NodeCanvas.Framework;

public class Mod : MonoBehaviour, IStringLibraryOwner, IAsset, AssetManager.IAssetLoadContext
{
    public static readonly string ModAssetPath = "Assets/Mod.prefab";

    [SerializeField]
    private string m_modName;

    [SerializeField]
    private string[] m_modDependencies = new string[0];

    [SerializeField]
    private StringLink m_title;

    [SerializeField]
    private StringLink m_description;

    [SerializeField]
    private Texture2D m_previewImage;

    [SerializeField]
    [HideInInspector]
    private ulong m_publishedFileId = 0;

    [SerializeField]
    [HideInInspector]
    private int m_svnBuild = 0;

    [SerializeField]
    [HideInInspector]
    private string m_version;

    [SerializeField]
    private string[] m_tags = new string[0];

    public string ModName { get { return m_modName; } set { m_modName = value; } }

    public string[] ModDependencies { get { return m_modDependencies; } }

    public StringLink Title { get { return m_title; } }

    public StringLink Description { get { return m_description; } }

    public Texture2D PreviewImage { get { return m_previewImage; } }

    public string[] Tags { get { return m_tags; } }

    public ulong PublishedFileId { get { return m_publishedFileId; } set { m_publishedFileId = value;} }

    public int SVNBuild { get { return m_svnBuild; } set { m_svnBuild = value; } }

    public string Version { get { return m_version; } set { m_version = value; } }

    private AssetManager.AssetLoadDelegate m_onBeginLoad = null;
    private AssetManager.AssetLoadDelegate m_onCompleteLoad = null;

    // Error 
    private bool m_error;
    private bool m_conflict;

    public bool Error { get { return m_error; } set { m_error = value; } }
    public bool Conflict { get { return m_conflict; } set { m_conflict = value; } }


    /// <summary>
    /// Only stored here; nothing in this class sets it.
    /// </summary>
    private bool m_missing;
    public bool Missing { get { return m_missing; } set { m_missing = value; } }

    public static string MakeAssetBundleName( string a_modName, string a_bundleName )
    {
        // Joins the path and the bundle name: mod "MyMod" with bundle "walls" gives
        // "mod/mymod/walls", and an empty mod name gives just "walls".
        return MakeAssetBundlePath(a_modName) + a_bundleName;
    }
    public static string MakeAssetBundlePath( string a_modName )
    {
        // Null and empty names get no prefix, so the bundle name is used unchanged.
        if( string.IsNullOrEmpty(a_modName) ) { 
            return string.Empty;
        }

        // Lowercased, so names that differ only in case map to the same path.
        return "mod/" + a_modName.ToLower() + "/";

    }

    #region IStringLibraryOwner implementation

    public StringLibrary StringLibrary
    {
        get
        {
            // Returns the LocalStringLibrary on the same GameObject, or null when none is
            // attached.
            return GetComponent<LocalStringLibrary>();
        }
    }

    #endregion

    #region IAsset implementation

    public string AssetId
    {
        get
        {
            return m_modName;
        }
    }

    public string AssetGuid
    {
        get
        {
            // Mods have no GUID; any read of this property throws.
            throw new System.NotSupportedException();
        }
    }

    #endregion

    #region IAssetLoadContext implementation

    public AssetManager.AssetLoadDelegate OnBeginLoad { get { return m_onBeginLoad; } set { m_onBeginLoad = value; } }

    public AssetManager.AssetLoadDelegate OnCompleteLoad { get { return m_onCompleteLoad; } set { m_onCompleteLoad = value; } }

    public void AddWarning<T>(AssetManager.AssetLoadWarningType a_warningType, IAssetQuery<T> a_assetLibrary, string a_assetKey, IAsset a_asset, IAsset a_otherAsset) where T : UnityEngine.Object, IAsset
    {
        switch (a_warningType)
        {
            case AssetManager.AssetLoadWarningType.MissingKey:
                Debug.LogError("Asset added to library without a key : " + (a_asset as UnityEngine.Object), a_asset as UnityEngine.Object);
                m_error = true;
                break;

            case AssetManager.AssetLoadWarningType.Conflict:
                // A clash with a bookmarked asset is accepted silently. Only other duplicates are
                // logged and mark the mod as conflicting.
                if (!a_assetLibrary.IsBookmarked(a_otherAsset))
                {
                    Debug.LogError("Duplicate asset in library : " + a_assetKey + " - " + (a_asset as UnityEngine.Object) + " and  " + (a_otherAsset as UnityEngine.Object), a_asset as UnityEngine.Object);
                    m_conflict = true;
                }
                break;

            // Only the two warning types above are handled; any other type throws.
            default:
                throw new System.NotSupportedException();
        }
    }

    public string BundlePath { get { return MakeAssetBundlePath(ModName); } }

    public bool CanReplaceExistingAssets
    {
        get
        {
            // Always reports true, so this mod's assets may replace ones already in a library.
            return true;
        }
    }

    #endregion
}
