/*
 * Queues batches of card alterations and applies them to card containers, either through dealer
 * animations or instantly. Callers enqueue TamperData, then run Tamper or TamperInstant, and both
 * drain the whole queue. Tamper plays a start animation before the first batch, whose "attach"
 * event reparents the deck-changes deck onto the dealer model. Later batches get a follow-up
 * animation, then an end animation plays and the deck's saved transform is restored. Each batch
 * either destroys its cards or deals each one, with zero duration, to a container and index chosen
 * by the batch's delegates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Collections;

public class DeckTamperer : MonoBehaviour
{
	[SerializeField]
	private CardContainer m_deckChangesDeck;
	[SerializeField]
	private CardContainer m_deckChangesContainer;

	/// <summary>
	/// Pending batches in FIFO order; only Tamper and TamperInstant remove them.
	/// </summary>
	private Queue<TamperData> m_tamperQueue = new Queue<TamperData>();
	private bool m_allowTransfer;

	public CardContainer DeckChangesDeck { get { return m_deckChangesDeck; } }

	public void EnqueueTamperData(TamperData a_tamperData)
	{
		m_tamperQueue.Enqueue(a_tamperData);
	}

	/// <summary>
	/// Saves the deck's parent and local transform first, because the attach event moves the deck
	/// under the dealer's prop node; all four values are put back after the end animation. If the
	/// queue is empty, no start animation plays, but the end animation still does.
	/// </summary>
	public IEnumerator Tamper(bool a_waitOnEndAnimation = true, TamperType a_tamperType = TamperType.Default, Action a_callback = null)
	{
		Transform cacheParent = m_deckChangesDeck.transform;
		Transform originalParent = cacheParent.parent;
		Vector3 originalPosition = cacheParent.localPosition;
		Quaternion originalRotation = cacheParent.localRotation;
		Vector3 originalScale = cacheParent.localScale;
		
		Dealer.Animation startTamperAnimation = GetStartDealAnimation(a_tamperType);
		AnimatorEvents.AnimationEventDelegate eventDelegate = OnDealerDeckChangesStartEvent;

		while (m_tamperQueue.Count > 0)
		{
			yield return StartCoroutine(Dealer.Instance.PlayAnimationAndWait(startTamperAnimation, eventDelegate));
			// Only the first batch gets the start animation and the attach handler; later batches
			// use DeckChangesNext with no event handler.
			startTamperAnimation = Dealer.Animation.DeckChangesNext;
			eventDelegate = null;

			TamperData tamperData = m_tamperQueue.Dequeue();

			yield return StartCoroutine(ApplyAlteration(tamperData));
		}

		Dealer.Animation endTamperAnimation = GetEndDealAnimation(a_tamperType);

		// When not waiting, the transform is restored and the callback runs while the end
		// animation is still playing.
		if (a_waitOnEndAnimation)
		{
			yield return StartCoroutine(Dealer.Instance.PlayAnimationAndWait(endTamperAnimation, null));
		}
		else
		{
			Dealer.Instance.PlayAnimation(endTamperAnimation, null);
		}
		cacheParent.parent = originalParent;
		cacheParent.localPosition = originalPosition;
		cacheParent.localRotation = originalRotation;
		cacheParent.localScale = originalScale;

		if (a_callback != null)
		{
			a_callback();
		}
	}

	/// <summary>
	/// Drains the queue with no animation and no transform changes.
	/// </summary>
	public void TamperInstant()
	{
		while (m_tamperQueue.Count > 0)
		{
			TamperData tamperData = m_tamperQueue.Dequeue();
			ApplyAlterationInstant(tamperData);
		}
	}

	private Dealer.Animation GetStartDealAnimation(TamperType a_tamperType)
	{
		switch (a_tamperType)
		{
			case TamperType.FirstDealSequence:
				{
					return Dealer.Animation.DealTamper;
				}
		}
		return Dealer.Animation.DeckChangesStart;
	}

	private Dealer.Animation GetEndDealAnimation(TamperType a_tamperType)
	{
		switch (a_tamperType)
		{
			case TamperType.FirstDealSequence:
				{
					return Dealer.Animation.DealTamperEnd;
				}
			case TamperType.DungeonDeal:
				{
					return Dealer.Animation.DeckChangesEnd;
				}
		}
		return Dealer.Animation.DeckChangesEndToIdle;
	}

	private IEnumerator ApplyAlteration(TamperData a_tamperData)
	{
		// Loops over a copy, so changes to the batch's card list during dealing cannot disturb the
		// iteration.
		List<Card> cards = new List<Card>(a_tamperData.Cards);

		foreach (Card card in cards)
		{
			if (a_tamperData.Temporary)
			{
				Destroy(card.gameObject);
			}
			else
			{
				CardContainer targetContainer = a_tamperData.GetTargetContainer(card);
				// Each target container is recorded once, and this class never clears the list, so
				// it keeps growing if the same batch is applied again.
				if (!a_tamperData.UsedContainers.Contains(targetContainer))
				{
					a_tamperData.UsedContainers.Add(targetContainer);
				}
				// Cards are appended at the end unless the batch supplies GetTargetIndex.
				int targetIndex = targetContainer.Cards.Count;
				if (a_tamperData.GetTargetIndex != null)
				{
					targetIndex = a_tamperData.GetTargetIndex(targetContainer);
				}
				Card.DealData dealData = new Card.DealData()
				{
					Card = card,
					ToContainer = targetContainer,
					Index = targetIndex,
					Arrange = a_tamperData.Arrange,
					Duration = 0.0f,
				};
				Card.Deal(dealData);
			}
		}

		// Cards are dealt with zero duration, so the only wait is this single frame.
		yield return null;
	}

	private void ApplyAlterationInstant(TamperData a_tamperData)
	{
		List<Card> cards = new List<Card>(a_tamperData.Cards);

		// Unlike ApplyAlteration, this handles the cards from last to first.
		for (int i = cards.Count - 1; i >= 0; --i)
		{
			Card card = cards[i];
			if (a_tamperData.Temporary)
			{
				Destroy(card.gameObject);
			}
			else
			{
				CardContainer targetContainer = a_tamperData.GetTargetContainer(card);
				if (!a_tamperData.UsedContainers.Contains(targetContainer))
				{
					a_tamperData.UsedContainers.Add(targetContainer);
				}
				int targetIndex = targetContainer.Cards.Count;
				if (a_tamperData.GetTargetIndex != null)
				{
					targetIndex = a_tamperData.GetTargetIndex(targetContainer);
				}
				Card.DealData dealData = new Card.DealData()
				{
					Card = card,
					ToContainer = targetContainer,
					Index = targetIndex,
					Arrange = a_tamperData.Arrange,
					Duration = 0.0f,
				};
				Card.Deal(dealData);
			}
		}
	}

	private void OnDealerDeckChangesStartEvent(AnimatorEvents a_animatorEvents, AnimationEvent a_animationEvent)
	{
		switch (a_animationEvent.stringParameter)
		{
			// Other event strings are ignored; scale is left as it is, and Tamper's restore covers
			// it.
			case "attach":
				{
					m_deckChangesDeck.transform.parent = Dealer.Instance.Model.FindAttachNode("Prop1");
					m_deckChangesDeck.transform.localPosition = Vector3.zero;
					m_deckChangesDeck.transform.localRotation = Quaternion.identity;
				}
				break;
		}
	}

	public class TamperData
	{
		public delegate CardContainer ContainerDelegate(Card a_card);
		public delegate int IndexDelegate(CardContainer a_container);

		/// <summary>
		/// Must be set when Temporary is false, because it picks each card's destination.
		/// </summary>
		public ContainerDelegate GetTargetContainer;
		public IndexDelegate GetTargetIndex;
		public List<Card> Cards = new List<Card>();
		/// <summary>
		/// When true, the batch's cards are destroyed instead of dealt.
		/// </summary>
		public bool Temporary = false;
		public ITransition Transition = null;
		public bool Arrange = true;
		public bool AllowTransfer = false;
		public EncounterCard StartingCard = null;

		public float TamperDisplayAcceleration = 1.0f;

        public List<CardContainer> UsedContainers = new List<CardContainer>();
	}

	public enum TamperType
	{
		FirstDealSequence = 0,		// perform animation specific to level deal
		DungeonDeal = 1,			// perform animation specific to additional dungeon deal
		Default = 2,				// perform default animation
	}
}
