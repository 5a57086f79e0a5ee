/*
 * Stores the asset bundle name of a modifier prefab, loads that prefab on demand and returns its
 * Modifier component.
 */
using UnityEngine;

public class ModifierRef : MonoBehaviour
{
    [SerializeField]
    [AssetBundleLink(typeof(Modifier), "modifier_{0}", true)]
    private string m_modifier;

    public Modifier ResolveModifierPrefab()
    {
        GameObject go = AssetBundleManager.Instance.LoadAsset<GameObject>(m_modifier);
        return go.GetComponent<Modifier>();
    }
}
