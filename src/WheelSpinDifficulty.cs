/*
 * Asset component that holds wheel spin difficulty timing: a turn duration, an out duration and an
 * out variance, each exposed only through a getter. Id can be set, and AssetId returns the same
 * string. The asset GUID is serialized but hidden in the inspector, and both serialization
 * callbacks are empty.
 */
using UnityEngine;

public class WheelSpinDifficulty : MonoBehaviour, IAsset, ISerializationCallbackReceiver
{
  [SerializeField]
  private string m_id;

  [SerializeField]
  [HideInInspector]
  private string m_assetGuid;

  [SerializeField]
  private float m_turnDuration;

  [SerializeField]
  private float m_outDuration;

  [SerializeField]
  private float m_outVariance;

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

  public float TurnDuration
  {
    get
    {
      return this.m_turnDuration;
    }
  }

  public float OutDuration
  {
    get
    {
      return this.m_outDuration;
    }
  }

  public float OutVariance
  {
    get
    {
      return this.m_outVariance;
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
