/*
 * Clones the task's card into the default container for its card type and flags the clone as
 * created on demand. A link to the clone goes to either or both output parameters.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using System.Collections.Generic;
using UnityEngine;

[Category("Card"), Name("Instantiate")]
public class InstantiateCardTask : ActionTaskCard
{
	[SerializeField, HideInInspector]
	public BBParameter<CardLink> m_storeIn = new BBParameter<CardLink>();

	[SerializeField, HideInInspector]
	public BBParameter<List<CardLink>> m_storeInList = new BBParameter<List<CardLink>>();

	protected override string info
	{
		get { return "Instantiate " + agentInfo + " and store in " + m_storeIn; }
	}

	protected override void OnExecute()
	{
		Card card = Card;
		if (card != null)
		{
			CardContainer cardContainer = DeckManager.Instance.GetDefaultContainer(card.CardType);
			Card cloneC = Card.Create(card, cardContainer, true, null);
			cloneC.CardData.InstantiatedOnDemand = true;

			// Only encounter card clones take the mark inherited from the owning graph; clones of
			// other card types stay unmarked.
			CardMark cardMark = CardMark.GetInheritedMark(ownerSystem);
			if (cardMark != null && cloneC is EncounterCard)
			{
				cloneC.SetMark(cardMark);
			}

			// The single link is written whenever that parameter is bound, but the list only gets
			// a link when it already exists. Each output receives its own CardLink object.
			if (!m_storeIn.isNone)
			{
				m_storeIn.value = new CardLink(cloneC);
			}
			if (m_storeInList.value != null)
			{
				m_storeInList.value.Add(new CardLink(cloneC));
			}
		}
		EndAction();
	}
}
