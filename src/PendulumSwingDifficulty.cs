/*
 * Asset component that holds a pendulum swing difficulty's id and its time value. AssetId returns
 * the same string as Id, and the asset GUID is serialized but hidden in the inspector. Both
 * serialization callbacks are empty.
 */
using UnityEngine;

public class PendulumSwingDifficulty : MonoBehaviour, IAsset, ISerializationCallbackReceiver
{
  [SerializeField]
  private string m_id;

  [SerializeField]
  [HideInInspector]
  private string m_assetGuid;

  [SerializeField]
  private float m_time;

  public string Id
  {
    get
    {
      return this.m_id;
    }
    set
    {
      this.m_id = value;
    }
  }

  public float Time
  {
    get
    {
      return this.m_time;
    }
  }

  public string AssetId
  {
    get
    {
      return this.m_id;
    }
  }

  public string AssetGuid
  {
    get
    {
      return this.m_assetGuid;
    }
  }

  public void OnAfterDeserialize()
  {
  }

  public void OnBeforeSerialize()
  {
  }
}
