/*
 * Draws cards matching a chosen prefab: PrepareDraw picks the next prefab from either the single
 * link or the list, stores it in m_nextCardPrefab, and CheckConditions, CardType and GetBackupCard
 * then read that field. In list mode, exhaustive picking skips prefabs already used since the last
 * Init, and random picking chooses uniformly instead of taking the first eligible. GetBackupCard
 * can instantiate the chosen prefab into the agent's backup container. GetCards and Keywords
 * expose every linked prefab and the keywords of its components.
 */
using System.Collections.Generic;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Name("Get Card(s) By Prefab")]
[Category("Card")]
public class GetCardsByPrefabTask : GetCardsTask, ICardHolder, IKeywordOwner
{
	public enum SourceType
	{
		Prefab,
		PrefabList
	}

	[SerializeField]
	[HideInInspector]
	public BBParameter<CardLink> m_cardPrefab = new BBParameter<CardLink>();

	[SerializeField]
	[HideInInspector]
	public BBParameter<List<CardLink>> m_cardPrefabList = new BBParameter<List<CardLink>>();

	[SerializeField]
	[HideInInspector]
	public SourceType m_sourceType;

	[SerializeField]
	[HideInInspector]
	public BBParameter<bool> m_random = new BBParameter<bool>(value: true);

	[SerializeField]
	[HideInInspector]
	public BBParameter<bool> m_exhaustive = new BBParameter<bool>(value: true);

	[SerializeField]
	[HideInInspector]
	public BBParameter<bool> m_createBackup = new BBParameter<bool>(value: true);

	[SerializeField]
	[HideInInspector]
	public BBParameter<bool> m_backupIsTransient = new BBParameter<bool>(value: true);

	private Card m_nextCardPrefab;

	/// <summary>
	/// Prefabs picked since the last Init, compared by reference through ContainsRef.
	/// </summary>
	private List<Card> m_usedPrefabs = new List<Card>();

	private bool m_reentrant;

	/// <summary>
	/// Valid only after a PrepareDraw that found a prefab; before that m_nextCardPrefab is null.
	/// </summary>
	protected override CardType CardType => m_nextCardPrefab.CardType;

	protected override bool IncludeFallback => false;

	protected override string info
	{
		get
		{
			string text = base.info;
			if (m_sourceType == SourceType.Prefab)
			{
				text = text + "\n" + m_cardPrefab;
			}
			else if (m_sourceType == SourceType.PrefabList)
			{
				if (m_cardPrefabList.useBlackboard)
				{
					text = text + "\n" + m_cardPrefabList;
				}
				else if (m_cardPrefabList.value != null)
				{
					for (int i = 0; i < m_cardPrefabList.value.Count; i++)
					{
						CardLink cardLink = m_cardPrefabList.value[i];
						if (cardLink != null)
						{
							text = text + "\n" + cardLink;
						}
						else
						{
							text += "\nNULL";
						}
					}
				}
			}
			return text;
		}
	}

	/// <summary>
	/// Yields from both the single link and the list whatever m_sourceType is, skipping unset links
	/// and links that resolve to nothing.
	/// </summary>
	public IEnumerable<Card> GetCards()
	{
		if (!(m_cardPrefab.value == null) && !m_cardPrefab.value.IsNull)
		{
			Card card = m_cardPrefab.value.Resolve();
			if (card)
			{
				yield return card;
			}
		}
		if (m_cardPrefabList.value == null)
		{
			yield break;
		}
		for (int i = 0; i < m_cardPrefabList.value.Count; i++)
		{
			if (m_cardPrefabList.value[i] == null)
			{
				continue;
			}
			Card listCard = m_cardPrefabList.value[i].Resolve();
			if (listCard)
			{
				yield return listCard;
			}
		}
	}

	public IEnumerable<Keyword> Keywords
	{
		get
		{
			foreach (Card card in GetCards())
			{
				if (card == null)
				{
					continue;
				}
				foreach (IKeywordOwner keywordOwner in card.GetComponents<IKeywordOwner>())
				{
					foreach (Keyword keyword in keywordOwner.Keywords)
					{
						yield return keyword;
					}
				}
				// Injected conditions add keywords only while their injection is enabled and
				// present.
				foreach (IInjected injected in card.GetComponents<IInjected>())
				{
					if (!injected.IsInjectionEnabled || injected.Injection == null)
					{
						continue;
					}
					foreach (ConditionTask conditionTask in injected.Injection.m_conditions)
					{
						if (conditionTask is IKeywordOwner conditionKeywordOwner)
						{
							foreach (Keyword conditionKeyword in conditionKeywordOwner.Keywords)
							{
								yield return conditionKeyword;
							}
						}
					}
				}
			}
		}
	}

	protected override bool CheckConditions(Card a_card, List<Card> a_usedCards)
	{
		if (!base.CheckConditions(a_card, a_usedCards))
		{
			return false;
		}
		// Matches by data id, so any instance created from the chosen prefab passes.
		if (a_card.CardData.Id != m_nextCardPrefab.CardData.Id)
		{
			return false;
		}
		return true;
	}

	protected override void Init(List<Card> a_usedCards)
	{
		base.Init(a_usedCards);
		// Clearing the used set lets exhaustive picking start over.
		m_usedPrefabs.Clear();
	}

	protected override bool PrepareDraw()
	{
		m_nextCardPrefab = null;
		List<Card> eligiblePrefabs = new List<Card>();
		if (m_sourceType == SourceType.Prefab)
		{
			if (m_cardPrefab.value != null)
			{
				Card card = m_cardPrefab.value.Resolve();
				if (card != null)
				{
					eligiblePrefabs.Add(card);
				}
			}
		}
		else if (m_sourceType == SourceType.PrefabList)
		{
			for (int i = 0; i < m_cardPrefabList.value.Count; i++)
			{
				CardLink cardLink = m_cardPrefabList.value[i];
				if (!(cardLink != null))
				{
					continue;
				}
				Card listCard = cardLink.Resolve();
				// Example: list [A, B, C] with A and C already used gives only B when exhaustive,
				// all three otherwise.
				if (listCard != null && (!m_exhaustive.value || !m_usedPrefabs.ContainsRef(listCard)))
				{
					eligiblePrefabs.Add(listCard);
				}
			}
		}
		if (eligiblePrefabs.Count > 0)
		{
			// With random off, the first eligible prefab is taken, so exhaustive mode walks the
			// list in order.
			int index = 0;
			if (m_random.value)
			{
				index = Random.Range(0, eligiblePrefabs.Count);
			}
			m_nextCardPrefab = eligiblePrefabs[index];
			// Recorded in every mode, but the used set is consulted only when exhaustive.
			m_usedPrefabs.Add(m_nextCardPrefab);
		}
		// No eligible prefab reports failure without running the base preparation.
		if (m_nextCardPrefab == null)
		{
			return false;
		}
		return base.PrepareDraw();
	}

	protected override Card GetBackupCard()
	{
		if (m_createBackup.value)
		{
			// Backup cards go into a container chosen per card type; without one, no backup is
			// made.
			CardContainer backupContainer = agentObject.GetBackupContainer(m_nextCardPrefab.CardType);
			if (backupContainer)
			{
				Card result = Card.Create(m_nextCardPrefab, backupContainer);
				// The created card is flagged by m_backupIsTransient.
				result.CardData.InstantiatedOnDemand = m_backupIsTransient.value;
				CardMark inheritedMark = CardMark.GetInheritedMark(ownerSystem);
				// An inherited mark is applied only to encounter cards.
				if (inheritedMark != null && result is EncounterCard)
				{
					result.SetMark(inheritedMark);
				}
				return result;
			}
		}
		return null;
	}

	public override string Validate()
	{
		string error = base.Validate();
		// Errors only when both sources are unset.
		if (m_cardPrefab.isNone && m_cardPrefabList.isNone)
		{
			return (((node == null) ? string.Empty : ("Node " + node.ID)) + ": '" + name) + "' -> no card prefab/s specified'";
		}
		if (m_cardPrefabList.value != null)
		{
			for (int i = 0; i < m_cardPrefabList.value.Count; i++)
			{
				CardLink cardLink = m_cardPrefabList.value[i];
				// Reports the index of the first list entry that is null or fails to resolve.
				if (cardLink == null || cardLink.Resolve() == null)
				{
					return ((node == null) ? string.Empty : ("Node " + node.ID)) + ": '" + name + "' -> m_cardPrefabList[" + i + "] is null'";
				}
			}
		}
		// Otherwise falls back to the base class's validation result.
		return error;
	}
}
