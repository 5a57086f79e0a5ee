/*
 * Swaps the top card of the map's exit slot for a new encounter card, then reveals that encounter
 * and ends the action when the reveal callback fires.
 */
using System.Collections.Generic;
using Fentera.Data;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Name("Replace Exit")]
[Category("Map")]
public class ReplaceExitTask : ActionTask, ICardHolder
{
  [SerializeField]
  [HideInInspector]
  public BBParameter<CardLink> m_replacementCard;
  
  protected override void OnExecute()
  {
    EncounterCard encounter = null;
    CardContainer oldContainer = null;

    Map map = Map.Instance;
    // Map, layout, exit slot and top card are each checked; if any is missing, no encounter is
    // made and the action ends at once through OnCardPlaced(null).
    if (map != null)
    {
      MapLayout layout = map.MapLayout;
      if (layout != null)
      {
        MapLayoutSlot slot = layout.ExitSlot;
        if (slot != null)
        {
          Card card = slot.TopCard;
          if (card != null)
          {
            oldContainer = slot;
            // The old card leaves the slot before its object is destroyed, and the new card is
            // created into that same slot.
            oldContainer.RemoveCard(card);

            UnityEngine.Object.Destroy(card.gameObject);

            encounter = Card.Create(m_replacementCard.value.Resolve(), oldContainer, true) as EncounterCard;
            encounter.CardData.InstantiatedOnDemand = true;
          }
        }
      }
    }
    
    if (encounter != null)
    {
      EncounterCard.RevealData revealData = new EncounterCard.RevealData
      {
        Cards = new[] {encounter},
        Callback = OnCardPlaced
      };
      EncounterCard.Reveal(revealData);
    }
    else
    {
      OnCardPlaced(null);
    }
  }

  private void OnCardPlaced(IEnumerable<Card> a_cards)
  {
    EndAction(true);
  }
  
  public IEnumerable<Card> GetCards()
  {
    // Only a directly assigned card link is reported; a blackboard-bound parameter yields nothing.
    if (!m_replacementCard.useBlackboard && m_replacementCard.value != null)
    {
      Card replacementCard = m_replacementCard.value.Resolve();
      yield return replacementCard;
    }
  }
}
