using System;
using UnityEngine;

/// <summary>
/// Assets that determine what character/looks a token will use. 
/// 
/// Scripts will draw from these objects when displaying the token on a board/screen.
/// This does NOT hold any load/saveable data like rewards.
/// Data/rewards/choices are held on Tokens, which are instantiated using TokenAppearance and TokenOwner.
/// </summary>
public class TokenAppearance : MonoBehaviour, IAsset, ISerializationCallbackReceiver
{
    [SerializeField]
    private string m_id;

    /// <summary>
    /// The GUID is serialized but hidden in the inspector and has no setter. It is exposed only
    /// through AssetGuid.
    /// </summary>
    [SerializeField, HideInInspector]
    private string m_assetGuid;

    [SerializeField]
    private Model m_modelPrefab;

    [SerializeField]
    private EffectSet m_effectSetPrefab;

    [SerializeField]
    private string m_spriteName;

    public string Id
    {
        set { m_id = value; }
        get { return m_id; }
    }

    public Model ModelPrefab
    {
        get { return m_modelPrefab; }
    }

    public EffectSet EffectSetPrefab
    {
        get { return m_effectSetPrefab; }
    }

    public string SpriteName
    {
        get { return m_spriteName; }
    }

    /// <summary>
    /// AssetId and Id both return m_id.
    /// </summary>
    public string AssetId
    {
        get { return m_id; }
    }

    public string AssetGuid
    {
        get { return m_assetGuid; }
    }

    /// <summary>
    /// Both callbacks are empty. They exist only to satisfy ISerializationCallbackReceiver.
    /// </summary>
    public void OnAfterDeserialize() { }
    public void OnBeforeSerialize() { }
}

[Serializable]
public class TokenAppearanceLink : AssetLink<TokenAppearance>
{
    /// <summary>
    /// Type and AssetLibrary tell the base link which asset type to expect and which library to
    /// resolve it from.
    /// </summary>
    public override Type Type
    {
        get { return typeof(TokenAppearance); }
    }

    public override IAssetQuery<TokenAppearance> AssetLibrary
    {
        get { return AssetManager.Instance.TokenAppearances; }
    }
}
