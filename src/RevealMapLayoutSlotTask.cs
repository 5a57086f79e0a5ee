/*
 * Reveals the agent map slot through the UI reveal helper and records the revealed cards' slots in
 * a blackboard list before ending. Its keyword list tags it as a map-reveal task.
 */
using System.Collections.Generic;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Category("Map")]
[Name("Reveal Slot")]
public class RevealMapLayoutSlotTask : ActionTask<MapLayoutSlot>, IKeywordOwner
{
  [SerializeField]
  [HideInInspector]
  public BBParameter<List<MapLayoutSlot>> m_revealedSlots = new BBParameter<List<MapLayoutSlot>>();

  [SerializeField]
  [HideInInspector]
  public BBParameter<bool> m_triggerEvent = new BBParameter<bool>(true);

  protected override string info
  {
    get
    {
      return string.Format("Reveal Slot {0}", agentInfo);
    }
  }


  protected override void OnExecute()
  {
    MapLayoutSlot slot = agentObject;
    if (slot != null)
    {
      // m_triggerEvent is read at execution time and passed to the reveal; a null agent ends the
      // action with no cards.
      UI2D.Instance.RevealMapLayoutSlots.Reveal(new[] {slot}, false, m_triggerEvent.value, OnComplete);
    }
    else
    {
      OnComplete(null);
    }
  }

  private void OnComplete(IEnumerable<Card> a_revealedCards)
  {
    // Slots are appended without clearing the list, so repeated runs accumulate entries. Nothing
    // is recorded when the list parameter is None or null.
    if (a_revealedCards != null && !m_revealedSlots.isNone && !m_revealedSlots.isNull)
    {
      foreach (Card card in a_revealedCards)
      {
        MapLayoutSlot slot = card.Container as MapLayoutSlot;
        if (slot != null)
        {
          m_revealedSlots.value.Add(slot);
        }
      }
    }
    
    EndAction();
  }

  public IEnumerable<Keyword> Keywords
  {
    get
    {
      yield return Keyword.MapReveal;
    }
  }
}
