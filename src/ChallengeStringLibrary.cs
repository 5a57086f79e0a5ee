using UnityEngine;

//------------------------------------
/// <summary>
/// This is a local string library for the current round
/// </summary>
[ExecuteInEditMode]
public class ChallengeStringLibrary : LocalStringLibrary, IAsset, ISerializationCallbackReceiver
{
    [SerializeField] private string m_assetGuid;            //!< Unique asset ID
    [SerializeField] private bool   m_assetVisible;         //!< True if this asset is visible to the end user

    //---------
    public string AssetId
    {
        get
        {
            // The asset is identified by its object name. The serialized GUID is exposed
            // separately through AssetGuid.
            return name;
        }
    }

    //---------
    public string AssetGuid
    {
        get
        {
            return m_assetGuid;
        }
    }
    
    //---------
    public void OnAfterDeserialize()
    {
    }

    //---------
    public void OnBeforeSerialize()
    {
    }
}
