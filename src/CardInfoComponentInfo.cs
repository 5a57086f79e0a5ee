/*
 * Pairs a card info component prefab with its parent transform. CreateComponent puts a new
 * instance there on every call.
 */
using UnityEngine;

public class CardInfoComponentInfo : MonoBehaviour
{
    [SerializeField]
    private CardInfoComponent m_prefab = null;

    [SerializeField]
    private Transform m_parent = null;

    public CardInfoComponent CreateComponent()
    {
        return ObjectUtils.Instantiate(m_prefab, m_parent);
    }
}
