/*
 * Sends a list of cards back to the newest usable container in each card's history as one batch
 * deal. OnExecute resolves the links and hands them to Card.Deal, which uses GetContainer to pick
 * each target and Release before each deal. OnDealsComplete then ends the action.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Name("Return Cards to Previous Container")]
[Category("Card")]
public class ReturnListToPreviousContainerTask : ActionTask 
{
  [SerializeField]
  [HideInInspector]
  public NodeCanvas.Framework.BBParameter<List<CardLink>> m_cards = new NodeCanvas.Framework.BBParameter<List<CardLink>>();
  
  protected override string info
  {
    get
    {
      return string.Format("Return {0} to previous containers", m_cards);
    }
  }

  protected override void OnExecute()
  {
    if (m_cards.value.Count > 0)
    {
      List<Card> cards = new List<Card>();
      // Links that resolve to null are dropped, so the batch can be shorter than the list.
      for (int i = 0; i < m_cards.value.Count; i++)
      {
        Card card = m_cards.value[i].Resolve();
        if (card != null)
        {
          cards.Add(card);
        }
      }

      CardBatchDeal.Data dealData = new CardBatchDeal.Data
      {
        Cards = cards,
        GetContainer = GetContainer,
        PreDealAction = Release,
        Interval = 0.05f,
        Callback = OnDealsComplete
      };
      Card.Deal(dealData);
    }
    else
    {
      OnDealsComplete(null);
    }
  }

  private void OnDealsComplete(CardBatchDeal.Data a_dealData)
  {
    EndAction();
  }

  private CardContainer GetContainer(Card a_card)
  {
    List<Card.ContainerHistory> history = a_card.History;
    // History is walked newest first, skipping containers listed in InvalidBackContainers; with
    // history [deck, hand] and hand invalid, deck is chosen.
    for (int i = history.Count - 1; i >= 0; i--)
    {
      Card.ContainerHistory h = history[i];
      CardContainer container = h.Container;
      if (!CardContainer.InvalidBackContainers.Contains(container))
      {
        return container;
      }
    }

    // Cards created on demand fall back to their discard deck instead of their type's default
    // container.
    if (a_card.CardData.InstantiatedOnDemand)
      return DeckManager.Instance.GetDiscardDeck(a_card);
    
    // Did not find a valid container in the container history
    return DeckManager.Instance.GetDefaultContainer(a_card.CardType);
  }

  private void Release(Card a_card, CardContainer a_container, Action<Card> a_callback)
  {
    // A discard target triggers the card's discard first; ApplyBack then runs before the card is
    // released to the container with the deal's callback.
    if (DeckManager.Instance.IsDiscardContainer(a_container))
    {
      a_card.TriggerDiscard();
    }
    a_card.ApplyBack(a_container);
    a_card.ReleaseFromPlayer(a_container, a_callback);
  }
}
