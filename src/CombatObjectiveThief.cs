using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Thieves try to run off with a piece of the player's equipment. Before the fight one equipped
/// card is picked to be stolen; the first thief spawned carries it. The objective is met once
/// every thief spawner is done; if the carrier got away, the card is lost when the fight ends.
/// </summary>
[Serializable]
public class CombatObjectiveThief : CombatObjective
{
	[SerializeField] private bool m_devStealEquipment;

	private EquipmentCard m_stolenEquipmentCard;
	private bool m_hasStolenEquipmentBeenAssigned;
	private bool m_escapedWithEquipment;

	/// <summary>
	/// Makes a thief carry equipment even when no card could be picked (for testing levels).
	/// </summary>
	public bool DevStealEquipment { get { return m_devStealEquipment; } }

	public EquipmentCard StolenEquipmentCard { get { return m_stolenEquipmentCard; } }

	public bool HasStolenEquipmentBeenAssigned { get { return m_hasStolenEquipmentBeenAssigned; } }

	public override bool IsComplete
	{
		get
		{
			CombatEncounter encounter = CombatEncounter.Instance;
			if (encounter == null)
			{
				return false;
			}

			bool anyThieves = false;
			foreach (AISpawner spawner in encounter.Spawners)
			{
				if (spawner is AISpawnerThief)
				{
					anyThieves = true;
					if (!spawner.IsComplete)
					{
						return false;
					}
				}
			}
			return anyThieves;
		}
	}

	public override void Prepare(Action a_callback)
	{
		m_hasStolenEquipmentBeenAssigned = false;
		m_escapedWithEquipment = false;

		List<EquipmentCard> cards = new List<EquipmentCard>(Player.Instance.InventoryData.EquippedCards);
		m_stolenEquipmentCard = cards.Count > 0 ? cards[UnityEngine.Random.Range(0, cards.Count)] : null;

		a_callback();
	}

	/// <summary>
	/// The thief carries the stolen equipment from now on.
	/// </summary>
	public void AssignStolenEquipment(ThiefController a_thief)
	{
		m_hasStolenEquipmentBeenAssigned = true;
		a_thief.OnEscape += OnCarrierEscaped;
	}

	public override void OnExitCombat()
	{
		if (m_escapedWithEquipment && m_stolenEquipmentCard != null)
		{
			Inventory.Unequip(Player.Instance.InventoryData, m_stolenEquipmentCard);
			Card.Discard(m_stolenEquipmentCard);
		}
	}

	public override IEnumerable<Card> GetCards()
	{
		if (m_stolenEquipmentCard != null)
		{
			yield return m_stolenEquipmentCard;
		}
	}

	private void OnCarrierEscaped(ThiefController a_thief)
	{
		a_thief.OnEscape -= OnCarrierEscaped;
		m_escapedWithEquipment = true;
	}
}
