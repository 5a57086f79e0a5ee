/*
 * Equips the task's companion card through PlayerCompanion.Equip and ends the action only from the
 * equip callback, so the graph waits for the card to finish moving. With no card, the action ends
 * at once.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Name("Equip Companion (Silent)")]
[Category("Companions")]
public class EquipCompanionSilentTask : ActionTaskCompanionCard
{
    [SerializeField, HideInInspector] private BBParameter<bool> m_instant = new BBParameter<bool>(false);

    private float DealDuration
    {
        // In instant mode the card is dealt with zero duration; otherwise the move takes 0.5
        // seconds.
        get { return m_instant ? 0 : 0.5f; }
    }

    protected override void OnExecute()
    {
        CompanionCard card = this.Card;

        if (card != null)
        {
            PlayerCompanion.Equip(card, OnEquip, DealDuration);
        }
        else
        {
            OnEquip(null, null);
        }
    }

    private void OnEquip(Card a_card, CardContainer a_container)
    {
        this.EndAction();
    }
}
