/*
 * A difficulty setting stored as a component asset that holds nine animation curves, one for each
 * card deck. Apply copies each curve onto the DisplacementCurve of the matching deck on the
 * DeckManager singleton. Both Id and AssetId read the same field, and the serialization callbacks
 * do nothing.
 */
using UnityEngine;

public class DungeonDifficulty : MonoBehaviour, IAsset, ISerializationCallbackReceiver
{
    /// <summary>
    /// Backs both Id and AssetId, so assigning Id also changes the key AssetId reports.
    /// </summary>
    [SerializeField] private string m_id = null;
    [SerializeField, HideInInspector] private string m_assetGuid = null;
    [SerializeField] AnimationCurve m_encounterCurve;
    [SerializeField] AnimationCurve m_equipmentCurve;
    [SerializeField] AnimationCurve m_monsterCurve;
    [SerializeField] AnimationCurve m_painCurve;
    [SerializeField] AnimationCurve m_gainCurve;
    [SerializeField] AnimationCurve m_blessingCurve;
    [SerializeField] AnimationCurve m_curseCurve;
    [SerializeField] AnimationCurve m_trialCurve;
    [SerializeField] AnimationCurve m_rewardCurve;

    public string Id
    {
        get { return m_id; }
        set { m_id = value; }
    }

    /// <summary>
    /// If DeckManager.Instance is null, this returns without touching any deck. Otherwise all nine
    /// decks are updated together, so a later Apply of another difficulty replaces every curve.
    /// </summary>
    public void Apply()
    {
        DeckManager deckManager = DeckManager.Instance;
        if (deckManager != null)
        {
            deckManager.EncounterDeck.DisplacementCurve = m_encounterCurve;
            deckManager.MonsterDeck.DisplacementCurve = m_monsterCurve;
            deckManager.EquipmentDeck.DisplacementCurve = m_equipmentCurve;
            deckManager.GainDeck.DisplacementCurve = m_gainCurve;
            deckManager.PainDeck.DisplacementCurve = m_painCurve;
            deckManager.BlessingDeck.DisplacementCurve = m_blessingCurve;
            deckManager.CurseDeck.DisplacementCurve = m_curseCurve;
            deckManager.TrialDeck.DisplacementCurve = m_trialCurve;
            deckManager.RewardDeck.DisplacementCurve = m_rewardCurve;
        }
    }

    public string AssetId { get { return m_id; } }
    public string AssetGuid { get { return m_assetGuid; } }
    public void OnAfterDeserialize() { }
    public void OnBeforeSerialize() { }
}
