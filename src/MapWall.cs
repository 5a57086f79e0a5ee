/*
 * Prefab component for a map wall that loads its visual model from an asset bundle after being
 * placed. Create clones the prefab under a parent, resets its local transform and gives it a
 * random half-turn about Y. It then starts Spawn at once, or, if the clone is inactive, sets a
 * flag so that OnEnable starts Spawn without effects. Spawn picks one listed model bundle at
 * random and instantiates its SpiceModel under the wall. Destroy plays an effect on the model when
 * one is shown, then removes the object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MapWall : MonoBehaviour, IAsset, ISerializationCallbackReceiver
{
    public enum Direction
    {
        Horizontal = 0,
        Vertical = 1
    }

    [SerializeField]
    private string m_id;

    [SerializeField]
    [HideInInspector]
    private string m_assetGuid;

    // should create the copy from prefab on the next enable event
    public bool SpawnOnLoad { get; set; }

    [SerializeField]
    [AssetBundleLink( typeof( SpiceModel ), "spicemodels", true )]
    private string[] m_models = null;

    [SerializeField]
    private bool m_assetVisible = false;
    private SpiceModel m_spiceModel;

    public bool HasModel { get { return m_spiceModel != null && m_spiceModel.gameObject.activeInHierarchy; } }

    public static MapWall Create( MapWall a_prefab, Transform a_parent, bool a_spawnAnimation )
    {
        MapWall mapWall = Instantiate( a_prefab );

        mapWall.transform.parent = a_parent;
        mapWall.transform.localPosition = Vector3.zero;
        mapWall.transform.localRotation = Quaternion.identity;
        mapWall.transform.localScale = Vector3.one;

        // Half the walls face the other way: a roll of 0.3 rotates the wall, and a roll of 0.7
        // does not.
        if ( Random.Range( 0f, 1f ) < 0.5f )
        {
            mapWall.transform.localRotation = Quaternion.Euler( 0f, 180f, 0f );
        }

        if ( mapWall.isActiveAndEnabled )
        {
            mapWall.StartCoroutine( mapWall.Spawn( a_spawnAnimation ) );
        }
        else
        {
            mapWall.SpawnOnLoad = true;
        }

        return mapWall;
    }

    private void OnEnable()
    {
        if ( SpawnOnLoad )
        {
            SpawnOnLoad = false;

            // Skips spawning when a model already exists.
            if ( m_spiceModel == null )
            {
                StartCoroutine( Spawn( false ) );
            }
        }
    }

    IEnumerator Spawn( bool a_triggerSpawnEffects )
    {
        // With no models listed, no model is created and HasModel stays false.
        if ( m_models != null && m_models.Length > 0 )
        {
            string bundle = m_models[Random.Range( 0, m_models.Length )];

            AssetBundleLoadAssetOperation request = AssetBundleManager.Instance.LoadAssetAsync<GameObject>( bundle );

            if ( request != null )
            {
                yield return request;

                // This local gameObject is the loaded bundle asset, not the wall's own object.
                GameObject gameObject = request.GetAsset<GameObject>();

                SpiceModel loaded = gameObject.GetComponent<SpiceModel>();

                m_spiceModel = ObjectUtils.Instantiate<SpiceModel>( loaded, transform, true );

                m_spiceModel.gameObject.SetActive( true );

                if ( a_triggerSpawnEffects )
                {
                    m_spiceModel.Spawn();
                }
            }
        }
    }

    /// <summary>
    /// HasModel also requires the model to be active in the hierarchy, so a model that is not yet
    /// loaded or is hidden gets no effect. UnityEngine.Object.Destroy is written out in full
    /// because this method has the same name.
    /// </summary>
    public void Destroy( string a_effect = "spice_destroyed" )
    {
        if ( HasModel && !string.IsNullOrEmpty( a_effect ) )
        {
            m_spiceModel.TriggerEffect( a_effect );
        }

        UnityEngine.Object.Destroy( gameObject );
    }

    public void OnBeforeSerialize()
    {
    }

    public void OnAfterDeserialize()
    {
    }

    public string AssetId { get { return m_id; } }

    public string AssetGuid { get { return m_assetGuid; } }
}
