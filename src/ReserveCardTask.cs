/*
 * Reserves the agent card into the reserve deck through PlayerEquipment and ends the action when
 * the reserve callback reports completion.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Category("Card")]
[Name("Reserve Equipment Card")]
public class ReserveCardTask : ActionTaskCard {

  [SerializeField]
  [HideInInspector]
  public bool m_instant;

  private float DealDuration
  {
    // With m_instant set, a duration of 0 is passed to PlayerEquipment.Reserve; otherwise 0.5.
    get { return m_instant ? 0.0f : 0.5f; }
  }

  protected override string info
  {
    get
    {
      return "Reserve " + agentInfo;
    }
  }

  protected override void OnExecute()
  {
    EquipmentCard card = Card as EquipmentCard;
    // A non-equipment card skips the reserve and ends through the same callback.
    if (card != null)
    {
      PlayerEquipment.Reserve(card, DeckManager.Instance.ReserveDeck, OnReserveComplete, DealDuration);
    }
    else
    {
      OnReserveComplete(null, null);
    }
  }

  private void OnReserveComplete(Card a_card, CardContainer a_container)
  {
    EndAction();
  }
}
