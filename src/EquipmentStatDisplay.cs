using System.Collections.Generic;
using UnityEngine;

public class EquipmentStatDisplay : MonoBehaviour
{
	[SerializeField]
	private State m_defaultState;
	[SerializeField]
	private State m_negativeState;

	[SerializeField]
	private string m_damageSpriteName = "gui_icon_stat_damage";
	[SerializeField]
	private string m_defenceSpriteName = "gui_icon_stat_defence";
	[SerializeField]
	private string m_usesSpriteName = "gui_icon_stat_charge";
	[SerializeField]
	private string m_usesRechargeSpriteName = "gui_icon_stat_charge_recharge";

	/// <summary>
	/// Both states must be listed here, because AttachCard hides only what this yields. A state
	/// left out would keep showing the previous card's stat.
	/// </summary>
	private IEnumerable<State> States
	{
		get
		{
			yield return m_defaultState;
			yield return m_negativeState;
		}
	}
	
	/// <summary>
	/// Attaches a card to the display. If the card isn't equipment or has no meaningful stats then the display will be empty.
	/// </summary>
	public void AttachCard( Card a_card )
	{
		// Hide all the states.
		foreach( State state in States )
		{
			state.BaseObject.SetActive( false );
		}

		if( a_card is EquipmentCard )
		{
			EquipmentCard equipmentCard = a_card as EquipmentCard;

			// Weapons display their damage.
			if( equipmentCard.Equipment is WeaponRef )
			{
				// Both values are floored before comparing, so the negative state follows the
				// shown numbers. For example, 4.9 against 5.0 compares 4 with 5.
				int cardDamage = Mathf.FloorToInt( equipmentCard.WeaponDamage );
				int defaultWeaponDamage = Mathf.FloorToInt( equipmentCard.DefaultWeaponDamage );
				SetStatValue( cardDamage, defaultWeaponDamage, m_damageSpriteName );
			}

			// Armours display their defence value.
			else if( ( equipmentCard.Equipment is DefenceEquipmentRef ) && ( equipmentCard.DefenceValue > 0f ) )
			{
				// Defence of zero or below never reaches here, so the display stays empty.
				int defenceValue = Mathf.FloorToInt( equipmentCard.DefenceValue );
				SetStatValue( defenceValue, null, m_defenceSpriteName );
			}

			// Artifacts display their remaining uses.
			// Artifacts with infinite uses or uses that apply per combat show the recharge sprite.
			else if( equipmentCard.Equipment is ArtifactRef )
			{
				int artifactQuantity = Mathf.FloorToInt( equipmentCard.ArtifactQuantity );

				string spriteName = m_usesSpriteName;
				if( ( artifactQuantity == -1 ) || equipmentCard.ArtifactQuantityAppliesPerCombat )
				{
					spriteName = m_usesRechargeSpriteName;
				}

				SetStatValue( artifactQuantity, null, spriteName );
			}
		}
	}

	/// <summary>
	/// Sets a label with a given value, and updates the sprite to a given sprite name.
	/// </summary>
	/// <param name="a_compareTo">Value to compare to in order to determine which State state to use.</param>
	private void SetStatValue( int a_value, int? a_compareTo, string a_spriteName )
	{
		// Only the chosen state is switched on. AttachCard has already hidden the other one.
		State state = m_defaultState;

		// Only weapons pass a compare value, so only damage can turn negative. A value equal to
		// the default stays in the default state.
		if( ( a_compareTo != null ) && ( a_value < a_compareTo ) )
		{
			state = m_negativeState;
		}

		state.BaseObject.SetActive( true );
		state.Label.text = a_value.ToString();
		state.Sprite.spriteName = a_spriteName;
	}

	[System.Serializable]
	public class State
	{
		public GameObject BaseObject;
		public UILabel Label;
		public UISprite Sprite;
	}
}
