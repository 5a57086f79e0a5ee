using UnityEngine;

/// <summary>
/// A piece of an add-on's content (such as a token, see TokenAddon), kept as an asset of its own
/// and named by its object's name.
/// </summary>
public class Addon : MonoBehaviour, IAsset
{
    [SerializeField]
    private string m_assetGuid;

    public string AssetId
    {
        get { return name; }
    }

    public string AssetGuid
    {
        get { return m_assetGuid; }
    }
}
