using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A place on the table that holds cards in order: a deck, a discard pile, a hand, a spread or a
/// display. The last card is the top of the pile. Cards dealt in are inserted at their index and
/// arranged by the container's layout; cards taken out leave a gap that the others close.
/// Ownership changes at once (Cards, Card.Container); only the motion of the cards takes time.
/// </summary>
public class CardContainer : MonoBehaviour
{
	public delegate void CardDelegate(Card a_card);

	/// <summary>
	/// Where a browser layout shows a card.
	/// </summary>
	public enum Location
	{
		Page,
		SideBar,
		Hidden
	}

	/// <summary>
	/// Places one card by a layout under a parent, without the card joining a container (when
	/// Container is null). The card's index is its place in Cards.
	/// </summary>
	public class ArrangeData
	{
		public Card Card;

		public List<Card> Cards;

		public Transform Parent;

		public CardContainerLayout Layout;

		public CardContainer Container;

		public float Duration = global::Card.DefaultDealDuration;

		public float Delay;

		public FlightPath FlightPath;

		public System.Action<Card, CardContainer, MotionTarget> Callback;
	}

	/// <summary>
	/// One card's move to its place. The callbacks of every move given to the card before it
	/// arrives run together when it arrives, or when it is taken out of the container first.
	/// </summary>
	private class Transit
	{
		public Card Card;

		public CardContainer Container;

		public MotionTarget Target;

		public List<System.Action<Transit>> Callbacks = new List<System.Action<Transit>>();

		/// <summary>
		/// Set when the container let the card go before it arrived.
		/// </summary>
		public bool Released;

		public bool Finished;
	}

	[SerializeField]
	private CardContainerLayout m_layoutPrefab;

	[SerializeField]
	private CardContainer m_refillContainer;

	[SerializeField]
	private bool m_autoRefill;

	[SerializeField]
	private AnimationCurve m_displacementCurve;

	[SerializeField]
	private bool m_hideSelection;

	/// <summary>
	/// A container that a card must never be sent back to (Card.Back, return-to-previous tasks).
	/// </summary>
	[SerializeField]
	private bool m_invalidBackContainer;

	/// <summary>
	/// Name of the CardManager flight path that cards take to their place in this container.
	/// </summary>
	[SerializeField]
	private string m_cardPositionFlightPath;

	[SerializeField]
	private AnimatedProp m_prop;

	/// <summary>
	/// The container that deals new cards into this one (reward displays).
	/// </summary>
	[SerializeField]
	protected CardContainer m_dealingContainer;

	protected List<Card> m_cards = new List<Card>();

	private CardContainerLayout m_layout;

	private UISelectable m_selectable;

	private UISelectableGroup m_selectableGroup;

	private bool m_hidden;

	private int m_lastRemovedIndex = -1;

	private List<Transit> m_transits = new List<Transit>();

	private List<System.Func<Card, bool>> m_darkenConditions = new List<System.Func<Card, bool>>();

	public static List<BatchRepositionCardsProcess> BatchRepositionProcesses = new List<BatchRepositionCardsProcess>();

	public static List<CardContainer> InvalidBackContainers = new List<CardContainer>();

	private static Dictionary<Card, Transit> s_transits = new Dictionary<Card, Transit>();

	/// <summary>
	/// Raised when a card is about to be dealt in, before it joins Cards.
	/// </summary>
	public event CardDelegate TransitionCardInEvent;

	/// <summary>
	/// Raised when a dealt card has joined Cards and starts moving to its place.
	/// </summary>
	public event CardDelegate CardTransitionInEvent;

	/// <summary>
	/// Raised when a dealt card has reached its place (at once for a card that is not arranged).
	/// </summary>
	public event CardDelegate CardArrivedEvent;

	/// <summary>
	/// Raised after a card has been taken out of the container.
	/// </summary>
	public event CardDelegate CardRemovedEvent;

	/// <summary>
	/// Raised with true when the container hides its cards and with false when it shows them.
	/// </summary>
	public event System.Action<bool> OnDisableCardsEvent;

	public List<Card> Cards
	{
		get
		{
			return m_cards;
		}
	}

	/// <summary>
	/// The top of the pile, the last card; null when empty.
	/// </summary>
	public Card TopCard
	{
		get
		{
			return m_cards.Count > 0 ? m_cards[m_cards.Count - 1] : null;
		}
	}

	public CardContainerLayout Layout
	{
		get
		{
			return m_layout;
		}
	}

	public CardContainerLayout LayoutPrefab
	{
		get
		{
			return m_layoutPrefab;
		}
	}

	/// <summary>
	/// The pile this container refills from when it runs empty (its discard pile).
	/// </summary>
	public CardContainer RefillContainer
	{
		get
		{
			return m_refillContainer;
		}
	}

	/// <summary>
	/// When set, taking the last card out deals every card of RefillContainer back in, sorted.
	/// </summary>
	public bool AutoRefill
	{
		get
		{
			return m_autoRefill;
		}
		set
		{
			m_autoRefill = value;
		}
	}

	/// <summary>
	/// How far Sort moves each card from where it was, as a fraction of the deck, for a random
	/// input in [0, 1]. Without a curve Sort shuffles fully.
	/// </summary>
	public AnimationCurve DisplacementCurve
	{
		get
		{
			return m_displacementCurve;
		}
		set
		{
			m_displacementCurve = value;
		}
	}

	/// <summary>
	/// Hovering a card here shows no highlight.
	/// </summary>
	public bool HideSelection
	{
		get
		{
			return m_hideSelection;
		}
		set
		{
			m_hideSelection = value;
		}
	}

	public string CardPositionFlightPath
	{
		get
		{
			return m_cardPositionFlightPath;
		}
	}

	public UISelectable Selectable
	{
		get
		{
			return m_selectable;
		}
	}

	/// <summary>
	/// The group the cards' selectables join while they are in this container.
	/// </summary>
	public UISelectableGroup SelectableGroup
	{
		get
		{
			return m_selectableGroup;
		}
	}

	/// <summary>
	/// Any condition that is true for a card darkens it (UpdateCardDarken).
	/// </summary>
	public List<System.Func<Card, bool>> DarkenConditions
	{
		get
		{
			return m_darkenConditions;
		}
	}

	/// <summary>
	/// The index the last card taken out with RemoveCard had; -1 before any.
	/// </summary>
	public int LastRemovedIndex
	{
		get
		{
			return m_lastRemovedIndex;
		}
	}

	protected virtual void Awake()
	{
		m_selectable = GetComponent<UISelectable>();
		m_selectableGroup = GetComponent<UISelectableGroup>();
		if (m_layoutPrefab != null)
		{
			SetLayout(m_layoutPrefab);
		}
		if (m_invalidBackContainer)
		{
			InvalidBackContainers.Add(this);
		}
	}

	protected virtual void OnDestroy()
	{
		InvalidBackContainers.Remove(this);
	}

	public static void StaticReset()
	{
		BatchRepositionProcesses.Clear();
		InvalidBackContainers.Clear();
		s_transits.Clear();
	}

	#region Layout
	/// <summary>
	/// Replaces the layout with a copy of a_layoutPrefab under this container and returns the copy.
	/// The cards keep their places until they are repositioned.
	/// </summary>
	public CardContainerLayout SetLayout(CardContainerLayout a_layoutPrefab)
	{
		if (m_layout != null)
		{
			Destroy(m_layout.gameObject);
		}
		m_layout = Instantiate(a_layoutPrefab, transform);
		m_layout.transform.localPosition = Vector3.zero;
		m_layout.transform.localRotation = Quaternion.identity;
		m_layout.transform.localScale = Vector3.one;
		return m_layout;
	}

	public Vector3 GetCardPosition(Card a_card, List<Card> a_cards, int a_index)
	{
		return m_layout.GetCardPosition(a_card, a_cards, a_index);
	}

	public Quaternion GetCardRotation(Card a_card, List<Card> a_cards, int a_index)
	{
		return m_layout.GetCardRotation(a_card, a_cards, a_index);
	}

	public Vector3 GetCardScale(Card a_card, List<Card> a_cards)
	{
		return m_layout.GetCardScale(a_card, a_cards);
	}
	#endregion

	#region Adding and removing
	/// <summary>
	/// Puts a card into Cards at a_index (clamped) without moving it or raising events.
	/// </summary>
	public void AcquireCard(Card a_card, int a_index)
	{
		a_index = Mathf.Clamp(a_index, 0, m_cards.Count);
		m_cards.Insert(a_index, a_card);
		a_card.transform.SetParent(transform, true);
		if (m_selectableGroup != null && a_card.Selectable != null)
		{
			m_selectableGroup.Add(a_card.Selectable);
		}
		a_card.OnAcquiredBy(this);
	}

	/// <summary>
	/// Takes a card out of Cards without moving the others or raising events. A move of the card
	/// to its place here that has not finished ends now: its callbacks run on the next frame.
	/// </summary>
	public void ReleaseCard(Card a_card)
	{
		int index = IndexOf(m_cards, a_card);
		if (index < 0)
		{
			return;
		}
		m_cards.RemoveAt(index);
		for (int i = m_transits.Count - 1; i >= 0; i--)
		{
			if (object.ReferenceEquals(m_transits[i].Card, a_card))
			{
				Transit transit = m_transits[i];
				m_transits.RemoveAt(i);
				transit.Released = true;
				if (s_transits.ContainsKey(a_card) && s_transits[a_card] == transit)
				{
					s_transits.Remove(a_card);
				}
			}
		}
		if (m_selectableGroup != null && a_card.Selectable != null)
		{
			m_selectableGroup.Remove(a_card.Selectable);
		}
		a_card.OnReleasedBy(this);
	}

	/// <summary>
	/// Deals a card in: it joins Cards at DealData.Index, and with Arrange the cards are laid out
	/// again with the new card flying to its place over Duration. DealData.Callback runs when the
	/// card has arrived.
	/// </summary>
	public void AddCard(Card.DealData a_dealData)
	{
		Card card = a_dealData.Card;
		int index = a_dealData.Index < 0 ? m_cards.Count : Mathf.Min(a_dealData.Index, m_cards.Count);
		if (TransitionCardInEvent != null)
		{
			TransitionCardInEvent(card);
		}
		Card.ContainerHistory lastContainer = card.LastContainer;
		AcquireCard(card, index);
		if (CardTransitionInEvent != null)
		{
			CardTransitionInEvent(card);
		}
		// A null effect name takes the default from CardManager's config. An empty one plays nothing.
		string leaveEffect = a_dealData.ContainerLeaveEffect;
		if (leaveEffect == null)
		{
			leaveEffect = GetDefaultEffect(false);
		}
		if (lastContainer != null && lastContainer.Container != null && lastContainer.Container != this)
		{
			lastContainer.Container.TriggerEffect(leaveEffect);
		}
		UpdateVisibility(card, index);
		if (a_dealData.Arrange)
		{
			Reposition(a_dealData.Duration, 0f, null, null, card, a_dealData.FlightPath, delegate(Transit t)
			{
				OnCardArrived(a_dealData);
			});
		}
		else
		{
			OnCardArrived(a_dealData);
		}
	}

	/// <summary>
	/// Takes a card out and closes the gap over a_duration. The card remembers this container and
	/// its index in its history. An empty container with AutoRefill refills from RefillContainer.
	/// </summary>
	public void RemoveCard(Card a_card, float a_duration = global::Card.DefaultDealDuration)
	{
		int index = IndexOf(m_cards, a_card);
		if (index < 0)
		{
			return;
		}
		m_lastRemovedIndex = index;
		a_card.AddToContainerHistory(this, index);
		ReleaseCard(a_card);
		OnCardRemoved(a_card);
		RepositionCards(a_duration);
		if (m_autoRefill && m_cards.Count == 0 && m_refillContainer != null && m_refillContainer.Cards.Count > 0)
		{
			Refill();
		}
	}

	protected virtual void OnCardRemoved(Card a_card)
	{
		if (CardRemovedEvent != null)
		{
			CardRemovedEvent(a_card);
		}
	}

	/// <summary>
	/// Destroys every card in the container.
	/// </summary>
	public void Clear()
	{
		for (int i = m_cards.Count - 1; i >= 0; i--)
		{
			Card card = m_cards[i];
			ReleaseCard(card);
			Destroy(card.gameObject);
		}
	}

	/// <summary>
	/// Discards every card to its discard pile. a_callback runs when all of them have arrived.
	/// </summary>
	public CardBatchDeal DiscardAll(System.Action a_callback = null)
	{
		CardBatchDeal.Data data = new CardBatchDeal.Data
		{
			Cards = new List<Card>(m_cards)
		};
		if (a_callback != null)
		{
			data.Callback = delegate(CardBatchDeal.Data d)
			{
				a_callback();
			};
		}
		return Card.Discard(data);
	}

	/// <summary>
	/// Checked by Card.Deal before a card is dealt in: an equipped card must have been unequipped
	/// (ReleaseFromPlayer) before it reaches a discard pile.
	/// </summary>
	public void ValidateEquippedCard(Card a_card)
	{
		bool equipped = false;
		IEquippableCard equippableCard = a_card as IEquippableCard;
		EquipmentCard equipmentCard = a_card as EquipmentCard;
		if (equippableCard != null)
		{
			equipped = equippableCard.IsEquipped;
		}
		else if (equipmentCard != null)
		{
			equipped = equipmentCard.IsEquipped;
		}
		if (equipped && DeckManager.Instance != null && DeckManager.Instance.IsDiscardContainer(this))
		{
			Debug.LogError("Equipped card " + a_card.name + " dealt to discard container " + name, a_card);
		}
	}

	/// <summary>
	/// The cards held, as a list that cannot be changed.
	/// </summary>
	public IList<Card> GetEquippedReadono()
	{
		return m_cards.AsReadOnly();
	}

	/// <summary>
	/// Swaps two cards' places in Cards and their poses, at once.
	/// </summary>
	public void SwapCardIndicesAndPositions(Card a_cardA, Card a_cardB)
	{
		int indexA = IndexOf(m_cards, a_cardA);
		int indexB = IndexOf(m_cards, a_cardB);
		m_cards[indexA] = a_cardB;
		m_cards[indexB] = a_cardA;
		Transform transformA = a_cardA.transform;
		Transform transformB = a_cardB.transform;
		Vector3 position = transformA.position;
		Quaternion rotation = transformA.rotation;
		Vector3 scale = transformA.localScale;
		transformA.position = transformB.position;
		transformA.rotation = transformB.rotation;
		transformA.localScale = transformB.localScale;
		transformB.position = position;
		transformB.rotation = rotation;
		transformB.localScale = scale;
	}
	#endregion

	#region Drawing
	/// <summary>
	/// Finds a card that passes a_condition: first in a_container, then (a_includeRefill) in its
	/// RefillContainer, and last (a_useFallback) a new card built from the challenge's fallback card
	/// sets into a_container. Each pile is searched from the top; among the matching cards the one
	/// with the highest draw priority wins (SeenPriority or UnseenPriority, by whether the player has
	/// seen it), unless a_overrideInventoryPriority takes the topmost match. Null when none is found.
	/// </summary>
	public static DrawCardInfo GetCard(CardContainer a_container, System.Func<Card, bool> a_condition, bool a_includeRefill, bool a_useFallback, bool a_overrideInventoryPriority)
	{
		Card card = FindCard(a_container, a_condition, a_overrideInventoryPriority);
		if (card != null)
		{
			return new DrawCardInfo(card, a_container, a_container);
		}
		CardContainer refillContainer = a_container.RefillContainer;
		if (a_includeRefill && refillContainer != null)
		{
			card = FindCard(refillContainer, a_condition, a_overrideInventoryPriority);
			if (card != null)
			{
				return new DrawCardInfo(card, refillContainer, a_container);
			}
		}
		if (a_useFallback)
		{
			card = CreateFallbackCard(a_container, a_condition);
			if (card != null)
			{
				return new DrawCardInfo(card, a_container, a_container);
			}
		}
		return null;
	}

	private static Card FindCard(CardContainer a_container, System.Func<Card, bool> a_condition, bool a_overrideInventoryPriority)
	{
		Card bestCard = null;
		int bestPriority = int.MinValue;
		List<Card> cards = a_container.Cards;
		for (int i = cards.Count - 1; i >= 0; i--)
		{
			Card card = cards[i];
			if (a_condition != null && !a_condition(card))
			{
				continue;
			}
			if (a_overrideInventoryPriority)
			{
				return card;
			}
			int priority = Card.IsSeen(card, ProfileManager.Instance.Profile) ? card.SeenPriority : card.UnseenPriority;
			if (bestCard == null || priority > bestPriority)
			{
				bestCard = card;
				bestPriority = priority;
			}
		}
		return bestCard;
	}

	private static Card CreateFallbackCard(CardContainer a_container, System.Func<Card, bool> a_condition)
	{
		Challenge challenge = Challenge.Instance;
		if (challenge == null)
		{
			return null;
		}
		List<CardSet> cardSets = new List<CardSet>(challenge.FallbackCardSets);
		if (cardSets.Count == 0)
		{
			cardSets.Add(ChallengeManager.Instance.DefaultFallbackCardSet);
		}
		List<Card> candidates = new List<Card>();
		for (int i = 0; i < cardSets.Count; i++)
		{
			foreach (Card card in cardSets[i].Cards)
			{
				// Hidden cards are never built from a fallback set.
				if (!card.CardData.Hidden && (a_condition == null || a_condition(card)))
				{
					candidates.Add(card);
				}
			}
		}
		if (candidates.Count == 0)
		{
			return null;
		}
		Card prefab = candidates[Random.Range(0, candidates.Count)];
		Fentera.Data.CardData data = prefab.Save();
		data.InstanceId = System.Guid.NewGuid().ToString();
		data.InstantiatedOnDemand = true;
		Card builtCard = Card.Create(data, a_container, true);
		Debug.Log("Built " + builtCard + " from card set (fallback)");
		return builtCard;
	}

	/// <summary>
	/// Deals every card of RefillContainer back into this container and sorts it.
	/// </summary>
	private void Refill()
	{
		List<Card> cards = new List<Card>(m_refillContainer.Cards);
		for (int i = cards.Count - 1; i >= 0; i--)
		{
			Card.Deal(cards[i], this, 0f, m_cards.Count);
		}
		Sort();
	}

	/// <summary>
	/// Shuffles the deck, then spreads the cards that have a CardSortMethodEvenlyDistribute evenly
	/// through it, group by group. With a DisplacementCurve, each card moves from its place by
	/// DisplacementCurve(random) times the deck size (a flat, small curve keeps the deck nearly in
	/// its order); without one the shuffle is full.
	/// </summary>
	public void Sort()
	{
		int count = m_cards.Count;
		List<KeyValuePair<float, Card>> keyed = new List<KeyValuePair<float, Card>>(count);
		for (int i = 0; i < count; i++)
		{
			float key;
			if (m_displacementCurve != null)
			{
				float displacement = m_displacementCurve.Evaluate(Random.Range(0f, 1f)) * count;
				key = i + (Random.Range(0, 2) == 0 ? -displacement : displacement);
			}
			else
			{
				key = Random.Range(0f, 1f) * count;
			}
			keyed.Add(new KeyValuePair<float, Card>(key, m_cards[i]));
		}
		// A stable sort on the keys, so equal keys keep their order.
		List<KeyValuePair<float, Card>> sorted = new List<KeyValuePair<float, Card>>(count);
		for (int i = 0; i < keyed.Count; i++)
		{
			int insertAt = sorted.Count;
			while (insertAt > 0 && sorted[insertAt - 1].Key > keyed[i].Key)
			{
				insertAt--;
			}
			sorted.Insert(insertAt, keyed[i]);
		}
		List<Card> cards = new List<Card>(count);
		for (int i = 0; i < sorted.Count; i++)
		{
			cards.Add(sorted[i].Value);
		}

		// Group the evenly distributed cards by group id, in deck order, and take them out.
		List<string> groupIds = new List<string>();
		Dictionary<string, List<Card>> groups = new Dictionary<string, List<Card>>();
		Dictionary<string, bool> randomGroups = new Dictionary<string, bool>();
		for (int i = cards.Count - 1; i >= 0; i--)
		{
			CardSortMethodEvenlyDistribute distribute = cards[i].GetComponent<CardSortMethodEvenlyDistribute>();
			if (distribute != null)
			{
				string groupId = distribute.GroupId ?? string.Empty;
				List<Card> group;
				if (!groups.TryGetValue(groupId, out group))
				{
					group = new List<Card>();
					groups.Add(groupId, group);
					groupIds.Add(groupId);
					randomGroups.Add(groupId, distribute.Random);
				}
				group.Insert(0, cards[i]);
				cards.RemoveAt(i);
			}
		}
		// Each card of a group of k goes into its own slice of the deck, 1/k of the final size.
		for (int g = 0; g < groupIds.Count; g++)
		{
			List<Card> group = groups[groupIds[g]];
			bool random = randomGroups[groupIds[g]];
			int total = cards.Count + group.Count;
			float slice = (float)total / group.Count;
			for (int j = 0; j < group.Count; j++)
			{
				float offset = random ? Random.Range(0f, slice) : slice * 0.5f;
				int index = Mathf.Clamp(Mathf.FloorToInt(j * slice + offset), 0, cards.Count);
				cards.Insert(index, group[j]);
			}
		}

		m_cards.Clear();
		m_cards.AddRange(cards);
		RepositionCards(0f);
	}
	#endregion

	#region Arranging
	/// <summary>
	/// Moves every card to its place by the layout over the default deal duration.
	/// </summary>
	public void RepositionCards()
	{
		Reposition(global::Card.DefaultDealDuration, 0f, null, null, null, null, null);
	}

	/// <summary>
	/// Moves every card to its place; a_callback runs when all of them are there.
	/// </summary>
	public void RepositionCards(System.Action a_callback)
	{
		Reposition(global::Card.DefaultDealDuration, 0f, null, a_callback, null, null, null);
	}

	public void RepositionCards(float a_duration)
	{
		Reposition(a_duration, 0f, null, null, null, null, null);
	}

	/// <summary>
	/// Moves every card to its place over a_duration, starting after a_delay.
	/// </summary>
	public void RepositionCards(float a_duration, float a_delay)
	{
		Reposition(a_duration, a_delay, null, null, null, null, null);
	}

	/// <summary>
	/// Moves every card to its place over a_duration along a_flightPath (null flies straight);
	/// a_callback runs when all of them are there.
	/// </summary>
	public void RepositionCards(float a_duration, FlightPath a_flightPath, System.Action a_callback)
	{
		Reposition(a_duration, 0f, a_flightPath, a_callback, null, null, null);
	}

	/// <summary>
	/// Repositions several containers, each after its own random delay (BatchRepositionCardsProcess,
	/// run by CardManager).
	/// </summary>
	public static void RepositionCards(BatchRepositionCardsProcess.Data a_data)
	{
		BatchRepositionProcesses.Add(new BatchRepositionCardsProcess(a_data));
	}

	/// <summary>
	/// Moves one card to its place in this container.
	/// </summary>
	public void RepositionCard(RepositionData a_data)
	{
		Card card = a_data.Card;
		int index = IndexOf(m_cards, card);
		UpdateVisibility(card, index);
		Arrange(new ArrangeData
		{
			Card = card,
			Cards = m_cards,
			Parent = transform,
			Layout = m_layout,
			Container = this,
			Duration = a_data.Duration,
			FlightPath = a_data.FlightPath
		}, delegate(Transit t)
		{
			if (a_data.Callback != null)
			{
				a_data.Callback(t.Card.MotionController, t.Target);
			}
		});
	}

	/// <summary>
	/// Moves the card to its place by the layout, under Parent. ArrangeData.Callback runs when it
	/// is there.
	/// </summary>
	public static void ArrangeCard(ArrangeData a_data)
	{
		Arrange(a_data, delegate(Transit t)
		{
			if (a_data.Callback != null)
			{
				a_data.Callback(t.Card, a_data.Container, t.Target);
			}
		});
	}

	/// <summary>
	/// True while any card is still moving to its place here. A move of a card that has been
	/// destroyed or switched off cannot go on, so it counts as arrived.
	/// </summary>
	public bool IsTransitioning()
	{
		for (int i = m_transits.Count - 1; i >= 0; i--)
		{
			Card card = m_transits[i].Card;
			if (card == null || !card.gameObject.activeInHierarchy)
			{
				FinishTransit(m_transits[i]);
			}
		}
		return m_transits.Count > 0;
	}

	public IEnumerator WaitForCardTransitions()
	{
		while (IsTransitioning())
		{
			yield return null;
		}
	}

	/// <summary>
	/// Lays out every card. a_movedCard (if any) takes a_flightPath and a_cardCallback; the others
	/// take a_flightPath only when a_movedCard is null. a_callback runs when every card is in place.
	/// </summary>
	private void Reposition(float a_duration, float a_delay, FlightPath a_flightPath, System.Action a_callback, Card a_movedCard, FlightPath a_movedFlightPath, System.Action<Transit> a_cardCallback)
	{
		List<Card> cards = new List<Card>(m_cards);
		int remaining = cards.Count;
		if (remaining == 0)
		{
			if (a_callback != null)
			{
				a_callback();
			}
			return;
		}
		for (int i = 0; i < cards.Count; i++)
		{
			Card card = cards[i];
			bool moved = object.ReferenceEquals(card, a_movedCard);
			UpdateVisibility(card, i);
			Arrange(new ArrangeData
			{
				Card = card,
				Cards = m_cards,
				Parent = transform,
				Layout = m_layout,
				Container = this,
				Duration = a_duration,
				Delay = a_delay,
				FlightPath = moved ? a_movedFlightPath : a_flightPath
			}, delegate(Transit t)
			{
				if (moved && a_cardCallback != null)
				{
					a_cardCallback(t);
				}
				remaining--;
				if (remaining == 0 && a_callback != null)
				{
					a_callback();
				}
			});
		}
	}

	private static void Arrange(ArrangeData a_data, System.Action<Transit> a_callback)
	{
		Card card = a_data.Card;
		int index = IndexOf(a_data.Cards, card);
		Vector3 position = a_data.Layout.GetCardPosition(card, a_data.Cards, index);
		Quaternion rotation = a_data.Layout.GetCardRotation(card, a_data.Cards, index);
		Vector3 scale = a_data.Layout.GetCardScale(card, a_data.Cards);
		card.transform.SetParent(a_data.Parent, true);

		// A card that is not active in the scene cannot run its move, so it is placed at once, and
		// so is a card that is already in its place and not moving.
		bool instant = (a_data.Duration <= 0f && a_data.Delay <= 0f) || !card.gameObject.activeInHierarchy;
		Transit transit;
		if (!instant && !s_transits.ContainsKey(card) && !card.MotionController.HasTarget)
		{
			Transform cardTransform = card.transform;
			instant = (cardTransform.localPosition - position).sqrMagnitude < 1e-8f
				&& Quaternion.Angle(cardTransform.localRotation, rotation) < 0.01f
				&& (cardTransform.localScale - scale).sqrMagnitude < 1e-8f;
		}
		if (!s_transits.TryGetValue(card, out transit) || transit.Container != a_data.Container || transit.Finished || transit.Released)
		{
			transit = new Transit
			{
				Card = card,
				Container = a_data.Container
			};
			s_transits[card] = transit;
			if (a_data.Container != null)
			{
				a_data.Container.m_transits.Add(transit);
			}
			if (!instant)
			{
				card.StartCoroutine(WaitForArrival(transit));
			}
		}
		transit.Callbacks.Add(a_callback);

		if (instant)
		{
			card.MotionController.Cancel();
			card.transform.localPosition = position;
			card.transform.localRotation = rotation;
			card.transform.localScale = scale;
			transit.Target = null;
			FinishTransit(transit);
		}
		else
		{
			MotionTarget target = new MotionTarget
			{
				Transform = card.transform,
				ToPosition = a_data.Parent.TransformPoint(position),
				ToRotation = a_data.Parent.rotation * rotation,
				ToScale = scale,
				Duration = a_data.Duration,
				Delay = a_data.Delay,
				FlightPath = a_data.FlightPath
			};
			transit.Target = target;
			card.MotionController.SetTarget(target);
		}
	}

	private static IEnumerator WaitForArrival(Transit a_transit)
	{
		// The first check is a frame later, so a move set up in the same frame has started.
		yield return null;
		// A card that its container let go before it arrived ends here too, so the callbacks of its
		// move are not lost.
		while (!a_transit.Finished && !a_transit.Released && a_transit.Card.MotionController.HasTarget)
		{
			yield return null;
		}
		FinishTransit(a_transit);
	}

	private static void FinishTransit(Transit a_transit)
	{
		if (a_transit.Finished)
		{
			return;
		}
		a_transit.Finished = true;
		Transit current;
		if (s_transits.TryGetValue(a_transit.Card, out current) && current == a_transit)
		{
			s_transits.Remove(a_transit.Card);
		}
		if (a_transit.Container != null && !a_transit.Released)
		{
			a_transit.Container.m_transits.Remove(a_transit);
		}
		List<System.Action<Transit>> callbacks = new List<System.Action<Transit>>(a_transit.Callbacks);
		a_transit.Callbacks.Clear();
		for (int i = 0; i < callbacks.Count; i++)
		{
			callbacks[i](a_transit);
		}
	}

	private void OnCardArrived(Card.DealData a_dealData)
	{
		string arriveEffect = a_dealData.ContainerArriveEffect;
		if (arriveEffect == null)
		{
			arriveEffect = GetDefaultEffect(true);
		}
		TriggerEffect(arriveEffect);
		// The event only tells of a card that is still here; the deal's callback always runs.
		if (IndexOf(m_cards, a_dealData.Card) >= 0 && CardArrivedEvent != null)
		{
			CardArrivedEvent(a_dealData.Card);
		}
		if (a_dealData.Callback != null)
		{
			a_dealData.Callback(a_dealData.Card, this);
		}
	}
	#endregion

	#region Appearance
	/// <summary>
	/// Hides every card (their templates are freed) until Show.
	/// </summary>
	public void Hide()
	{
		m_hidden = true;
		for (int i = 0; i < m_cards.Count; i++)
		{
			m_cards[i].Hide();
		}
		if (OnDisableCardsEvent != null)
		{
			OnDisableCardsEvent(true);
		}
	}

	/// <summary>
	/// Shows the cards that the layout shows.
	/// </summary>
	public void Show()
	{
		m_hidden = false;
		for (int i = 0; i < m_cards.Count; i++)
		{
			UpdateVisibility(m_cards[i], i);
		}
		if (OnDisableCardsEvent != null)
		{
			OnDisableCardsEvent(false);
		}
	}

	/// <summary>
	/// Darkens the card when any of DarkenConditions holds for it.
	/// </summary>
	public void UpdateCardDarken(Card a_card)
	{
		bool darken = false;
		for (int i = 0; i < m_darkenConditions.Count; i++)
		{
			if (m_darkenConditions[i](a_card))
			{
				darken = true;
				break;
			}
		}
		a_card.Darken(darken);
	}

	public void TriggerEffect(string a_effect)
	{
		if (!string.IsNullOrEmpty(a_effect) && m_prop != null)
		{
			m_prop.TriggerEffect(a_effect);
		}
	}

	private void UpdateVisibility(Card a_card, int a_index)
	{
		bool visible = !m_hidden && m_layout.GetVisibility(this, a_card, m_cards, a_index);
		if (visible)
		{
			if (a_card.CardTemplate == null)
			{
				a_card.Show();
			}
			UpdateCardDarken(a_card);
		}
		else if (a_card.CardTemplate != null)
		{
			a_card.Hide();
		}
	}

	private static string GetDefaultEffect(bool a_arrive)
	{
		CardManager cardManager = CardManager.Instance;
		if (cardManager == null || cardManager.ContainerEffectConfig == null)
		{
			return null;
		}
		return a_arrive ? cardManager.ContainerEffectConfig.ArriveEffect : cardManager.ContainerEffectConfig.LeaveEffect;
	}
	#endregion

	#region Saving
	public List<Fentera.Data.CardData> Save()
	{
		List<Fentera.Data.CardData> data = new List<Fentera.Data.CardData>(m_cards.Count);
		for (int i = 0; i < m_cards.Count; i++)
		{
			data.Add(m_cards[i].Save());
		}
		return data;
	}

	/// <summary>
	/// Replaces the cards with new ones built from a_data, in order.
	/// </summary>
	public void Load(List<Fentera.Data.CardData> a_data)
	{
		Clear();
		for (int i = 0; i < a_data.Count; i++)
		{
			Card.Create(a_data[i], this, true);
		}
	}
	#endregion

	private static int IndexOf(List<Card> a_cards, Card a_card)
	{
		for (int i = 0; i < a_cards.Count; i++)
		{
			if (object.ReferenceEquals(a_cards[i], a_card))
			{
				return i;
			}
		}
		return -1;
	}
}
