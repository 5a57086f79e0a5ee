/*
 * Holds one serialized instance of each card-source class and exposes them through read-only
 * properties. Access goes through a static Instance, which Awake sets and OnDestroy clears. Each
 * source enumerates a different set of cards and may name a backup container.
 */
using UnityEngine;

public class GetCardSources: MonoBehaviour
{
    /// <summary>
    /// These are assigned in the Unity inspector. The getters return them unchanged, so an
    /// unassigned field comes back as null.
    /// </summary>
    [SerializeField] private GetCardSourceDefault m_default;
    [SerializeField] private GetCardSourceDefaultAndDiscard m_defaultAndDiscard;
    [SerializeField] private GetCardSourceDiscard m_discard;
    [SerializeField] private GetCardSourceInventory m_inventory;
    [SerializeField] private GetCardSourceEquippedCards m_equippedCards;
    [SerializeField] private GetCardSourceStockpile m_stockpile;
    [SerializeField] private GetCardSourceStockpileAndDiscard m_stockpileAndDiscard;
    [SerializeField] private GetCardSourceReward m_rewards;

    /// <summary>
    /// Instance is null before any Awake runs and after OnDestroy. If several components exist, the
    /// last one to run Awake is the one stored.
    /// </summary>
    private static GetCardSources m_instance;
    public static GetCardSources Instance => m_instance;
    public GetCardSourceDefault Default => m_default;
    public GetCardSourceDefaultAndDiscard DefaultAndDiscard => m_defaultAndDiscard;
    public GetCardSourceDiscard Discard => m_discard;
    public GetCardSourceInventory Inventory => m_inventory;
    public GetCardSourceEquippedCards EquippedCards => m_equippedCards;
    public GetCardSourceStockpile Stockpile => m_stockpile;
    public GetCardSourceStockpileAndDiscard StockpileAndDiscard => m_stockpileAndDiscard;
    public GetCardSourceReward Rewards => m_rewards;

    private void Awake()
    {
        m_instance = this;
    }

    private void OnDestroy()
    {
        // This clears the field unconditionally, even when another component has since replaced
        // this one as the stored instance.
        m_instance = null;
    }
}
