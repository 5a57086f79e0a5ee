using UnityEngine;

using System.Collections.Generic;
using System;

/// <summary>
/// The player's blessings and curses in combat. The player keeps the modifier cards in Data; the
/// Create methods make each card's modifier under this object for the fight.
/// </summary>
public class Modifiers : MonoBehaviour
{
	[Serializable]
	public class ModifierData : Modifier.Data<ModifierCard>
	{
	}

	[Serializable]
	public class Data
	{
		public List<ModifierData> Blessings = new List<ModifierData>();
		public List<ModifierData> Curses = new List<ModifierData>();
	}

	public void CreateBlessings()
	{
		Create( Player.Instance.ModifiersData.Blessings );
	}

	public void CreateCurses()
	{
		Create( Player.Instance.ModifiersData.Curses );
	}

	/// <summary>
	/// Entries without a prefab are skipped. Each modifier is owned by the card its entry came
	/// from, and applies itself once level play begins.
	/// </summary>
	private void Create( List<ModifierData> a_entries )
	{
		for ( int i = 0; i < a_entries.Count; ++i )
		{
			ModifierData data = a_entries[i];
			if ( data.Prefab != null )
			{
				Modifier modifier = ObjectUtils.Instantiate( data.Load(), transform, true );
				modifier.Owner = data.Card;
			}
		}
	}
}
