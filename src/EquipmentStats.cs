using System.Collections.Generic;
using UnityEngine;

using Fentera.Data;

/// <summary>
/// The stats of the equipment cards that their token goals count, one entry for each card id and
/// stat. The counts of the current challenge are set by the encounter tasks and decide whether a
/// card's goal is reached. The global data (the profile's list) keeps, for each card and stat, the
/// best count reached in one challenge: it is what a card shows as its progress, and it takes in
/// the challenge's counts for every card that was equipped in a combat once that combat is saved.
/// </summary>
public class EquipmentStats : MonoBehaviour
{
	private static EquipmentStats m_instance;

	private List<EquipmentData> m_globalData = new List<EquipmentData>();

	private List<EquipmentData> m_challengeData = new List<EquipmentData>();

	/// <summary>
	/// The cards equipped during the attached combat, each once.
	/// </summary>
	private List<EquipmentCard> m_combatCards = new List<EquipmentCard>();

	public static EquipmentStats Instance
	{
		get { return m_instance; }
	}

	private void Awake()
	{
		m_instance = this;
	}

	private void OnDestroy()
	{
		Detatch();

		if ( m_instance == this )
		{
			m_instance = null;
		}
	}

	/// <summary>
	/// The progress a_data gives towards the card's goal. A goal without a stat, or no data, gives
	/// 0.
	/// </summary>
	public static int GetGoalProgress( EquipmentCard a_card, EquipmentData a_data )
	{
		if ( a_data == null || a_card.TokenUnlockGoal.GoalTime == EquipmentCard.EquipmentStatType.None )
		{
			return 0;
		}

		return a_data.Count;
	}

	/// <summary>
	/// Uses the profile's list itself, so the entries added to it later are saved with the profile.
	/// </summary>
	public void LoadGlobalData( List<EquipmentData> a_data )
	{
		m_globalData = a_data;
	}

	/// <summary>
	/// The current challenge's entry for the stat of the card with that id. It is created, with a
	/// count of 0, when the challenge has none yet.
	/// </summary>
	public EquipmentData GetDataForCard( EquipmentCard.EquipmentStatType a_type, string a_cardId )
	{
		EquipmentData data = Find( m_challengeData, a_type, a_cardId );
		if ( data == null )
		{
			data = new EquipmentData { Id = a_cardId, Type = a_type };
			m_challengeData.Add( data );
		}
		return data;
	}

	/// <summary>
	/// The card's global entry for the stat its goal counts, or null when there is none.
	/// </summary>
	public EquipmentData GetDataForCard( EquipmentCard a_card )
	{
		return Find( m_globalData, a_card.TokenUnlockGoal.GoalTime, a_card.CardData.Id );
	}

	/// <summary>
	/// True once the current challenge's count reaches the card's goal. A goal without a stat is
	/// never reached here. The quantity is truncated, so a goal of 2.7 needs 2.
	/// </summary>
	public bool CanUnlock( EquipmentCard a_card )
	{
		EquipmentCard.UnlockGoal goal = a_card.TokenUnlockGoal;
		if ( goal.GoalTime == EquipmentCard.EquipmentStatType.None )
		{
			return false;
		}

		EquipmentData data = Find( m_challengeData, goal.GoalTime, a_card.CardData.Id );
		return GetGoalProgress( a_card, data ) >= (int)goal.Quantity;
	}

	/// <summary>
	/// Takes the current challenge's counts of each card into its global entries, where they
	/// exceed them.
	/// </summary>
	public void AddCombatStats( IEnumerable<EquipmentCard> a_cards )
	{
		foreach ( EquipmentCard card in a_cards )
		{
			string cardId = card.CardData.Id;
			for ( int i = 0; i < m_challengeData.Count; i++ )
			{
				EquipmentData challengeData = m_challengeData[i];
				if ( challengeData.Id != cardId )
				{
					continue;
				}

				EquipmentData globalData = Find( m_globalData, challengeData.Type, cardId );
				if ( globalData == null )
				{
					globalData = new EquipmentData { Id = cardId, Type = challengeData.Type };
					m_globalData.Add( globalData );
				}
				globalData.Count = Mathf.Max( globalData.Count, challengeData.Count );
			}
		}
	}

	/// <summary>
	/// Starts a combat: the cards equipped now, and those equipped until Detatch, take part in it.
	/// </summary>
	public void Attach()
	{
		m_combatCards.Clear();
		foreach ( EquipmentCard card in Player.Instance.InventoryData.EquippedCards )
		{
			AddCombatCard( card );
		}

		Inventory.OnEquip -= AddCombatCard;
		Inventory.OnEquip += AddCombatCard;
	}

	/// <summary>
	/// Stops taking in newly equipped cards. The cards of the combat are kept for Save.
	/// </summary>
	public void Detatch()
	{
		Inventory.OnEquip -= AddCombatCard;
	}

	/// <summary>
	/// Saves the combat's cards' stats into the global data (see AddCombatStats).
	/// </summary>
	public void Save()
	{
		AddCombatStats( m_combatCards );
		m_combatCards.Clear();
	}

	/// <summary>
	/// Drops the current challenge's counts once its tokens are decided.
	/// </summary>
	public void ClearChallengeData()
	{
		m_challengeData.Clear();
		m_combatCards.Clear();
	}

	private void AddCombatCard( EquipmentCard a_card )
	{
		if ( !m_combatCards.Contains( a_card ) )
		{
			m_combatCards.Add( a_card );
		}
	}

	private static EquipmentData Find( List<EquipmentData> a_data, EquipmentCard.EquipmentStatType a_type, string a_cardId )
	{
		for ( int i = 0; i < a_data.Count; i++ )
		{
			if ( a_data[i].Type == a_type && a_data[i].Id == a_cardId )
			{
				return a_data[i];
			}
		}
		return null;
	}
}
