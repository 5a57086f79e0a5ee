/*
 * Sends the agent card back to the newest container in its history that is not in
 * InvalidBackContainers, through the SendCardTask hooks.
 */
using System.Linq;
using ParadoxNotion.Design;

[Name("Return Card to Previous Container")]
[Category("Card")]
public class ReturnToOriginalContainerTask : SendCardTask
{
  protected override string info
  {
    get
    {
      return string.Format("Return {0} to Previous Container", agentInfo);
    }
  }

  protected override CardContainer TargetContainer
  {
    get
    {
      var hist = Card.History;
      for (int i = hist.Count - 1; i >= 0; i--)
      {
        var h = hist[i];
        CardContainer container = h.Container;
        if (!CardContainer.InvalidBackContainers.Contains(container))
          return container;
      }

      return null;
    }
  }

  protected override void SendCard(Card a_card)
  {
    CardContainer container = TargetContainer;

    // With no valid history, a card created on demand is discarded instead of moved, and any other
    // card goes to its type's default container. EndAction follows right after, with no completion
    // callback.
    if (container == null)
    {
      if (a_card.CardData.InstantiatedOnDemand)
        global::Card.Discard(a_card, null);
      else
        container = DeckManager.Instance.GetDefaultContainer(Card.CardType);
    }
    if (container != null)
      a_card.Back(container);

    EndAction();
  }
}
