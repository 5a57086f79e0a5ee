/*
 * Manages utility cards, each stored with the modifier prefab it brings. Static helpers add,
 * remove and look up entries in a Data list. Init must run first: it stores the data and loads
 * each entry's prefab. CreateUtilityModifiers then instantiates every loaded prefab under this
 * transform, tagging each instance with its card as owner.
 */
using UnityEngine;

using System.Collections.Generic;
using System;

public class Utilities : MonoBehaviour
{
	[Serializable]
	public class ModifierData : Modifier.Data<UtilityCard>
	{
	}

	[Serializable]
	public class Data
	{
		public List<ModifierData> ModifierData = new List<ModifierData>();

		public IEnumerable<UtilityCard> UtilityCards
		{
			get
			{
				for ( int i = 0; i < ModifierData.Count; ++i )
				{
					yield return ModifierData[i].Card;
				}
			}
		}
	}

	private Data m_data;

	private Modifier[] m_modifiers;

	public void Init( Data a_data )
	{
		m_data = a_data;

		if ( m_data.ModifierData != null )
		{
			for ( int i = 0; i < m_data.ModifierData.Count; ++i )
			{
				ModifierData data = m_data.ModifierData[i];
				if ( data != null && data.Prefab != null )
				{
					data.Load();
				}
			}
		}
	}

	public void CreateUtilityModifiers()
	{
		if ( m_data.ModifierData != null )
		{
			// The array is the same length as the entry list, so entries without a prefab leave a
			// null slot and indices stay aligned with ModifierData.
			m_modifiers = new Modifier[m_data.ModifierData.Count];
			for ( int i = 0; i < m_data.ModifierData.Count; ++i )
			{
				ModifierData data = m_data.ModifierData[i];
				if ( data.Prefab != null )
				{
					m_modifiers[i] = ObjectUtils.Instantiate( data.Load(), transform, true );
					m_modifiers[i].Owner = data.Card;
				}
			}
		}
	}

	public static void Add( Data a_data, UtilityCard a_card )
	{
		ModifierData data = new ModifierData()
		{
			Prefab = a_card.Modifier,
			Card = a_card,
		};
		a_data.ModifierData.Add( data );
	}

	public static void Remove( Data a_data, UtilityCard a_card )
	{
		// Only the first entry holding the card is removed, even if the card was added more than
		// once.
		for ( int i = 0; i < a_data.ModifierData.Count; ++i )
		{
			if ( a_data.ModifierData[i].Card == a_card )
			{
				a_data.ModifierData.RemoveAt( i );
				break;
			}
		}
	}

	public static bool Contains( Data a_data, UtilityCard a_card )
	{
		for ( int i = 0; i < a_data.ModifierData.Count; ++i )
		{
			if ( a_data.ModifierData[i].Card == a_card )
			{
				return true;
			}
		}
		return false;
	}
}
