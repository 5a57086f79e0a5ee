/*
 * Holds one ethnicity's inspector-assigned assets: a head model prefab plus eye, skin and head
 * materials, each exposed through a read-only property. A private generic helper can fetch further
 * assets by id from the shared asset bundle manager.
 */
using UnityEngine;

/// <summary>
/// Contains materials and heads for ethnicity.
/// </summary>
public class PlayerEthnicitySet : MonoBehaviour
{
    // ---------------
    // FIELDS
    // ---------------

    [SerializeField]
    private Model m_headModelPrefab;

    [SerializeField]
    private Material m_eyeMaterial;

    [SerializeField]
    private Material m_skinMaterial;

    [SerializeField]
    private Material m_headMaterial;

    // ---------------
    // PROPERTIES
    // ---------------

    public Model HeadModelPrefab
    {
        get
        {
            return this.m_headModelPrefab;
        }
    }

    public Material EyeMaterial
    {
        get
        {
            return this.m_eyeMaterial;
        }
    }

    public Material SkinMaterial
    {
        get
        {
            return this.m_skinMaterial;
        }
    }

    public Material HeadMaterial
    {
        get
        {
            return this.m_headMaterial;
        }
    }

    // ---------------
    // METHODS
    // ---------------

    private T LoadAsset<T>(string a_id) where T : Object
    {
        // The lookup is by id through AssetBundleManager.Instance; T is constrained to
        // UnityEngine.Object.
        return AssetBundleManager.Instance.LoadAsset<T>(a_id);
    }
}
