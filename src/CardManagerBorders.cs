/*
 * Chooses a card's border texture from packs set in the inspector, first by the kind of card and
 * then by its rarity. GetBorderTexturePack tests the card against each card subclass in a fixed
 * order and returns the first matching pack. For equipment, it checks trait-based packs before the
 * category pack. GetBorderTexture then takes the pack's texture for the card's rarity. A card of
 * no handled kind gets a null texture, while a handled kind with an unexpected sub-type or rarity
 * throws NotSupportedException.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CardManagerBorders : MonoBehaviour
{
	#region Constants
	/// <summary>
	/// Holds one texture per rarity; GetBorderTexture picks one of the three.
	/// </summary>
	[Serializable]
	public class BorderTexturePack
	{
		public Texture Common;
		public Texture Platinum;
		public Texture Brimstone;
	}

	/// <summary>
	/// An equipment pack that applies when the card carries this trait, and it takes priority over
	/// the card's category pack.
	/// </summary>
	[Serializable]
	public class TraitBorderTexturePack : BorderTexturePack
	{
		public Trait Trait;
	}
	#endregion

	#region Properties
	[SerializeField] private BorderTexturePack m_chanceCardFailBorderTexture;
	[SerializeField] private BorderTexturePack m_chanceCardSuccessBorderTexture;
	[SerializeField] private BorderTexturePack m_modifierCardBlessingBorderTexture;
	[SerializeField] private BorderTexturePack m_modifierCardCurseBorderTexture;
	[SerializeField] private BorderTexturePack m_equipmentCardWeaponBorderTexture;
	[SerializeField] private BorderTexturePack m_equipmentCardShieldBorderTexture;
	[SerializeField] private BorderTexturePack m_equipmentCardArmourBorderTexture;
	[SerializeField] private BorderTexturePack m_equipmentCardHelmBorderTexture;
	[SerializeField] private BorderTexturePack m_equipmentCardArtifactBorderTexture;
	[SerializeField] private BorderTexturePack m_equipmentCardRingBorderTexture;
	[SerializeField] private BorderTexturePack m_utilityCardBorderTexture;

	[SerializeField] private TraitBorderTexturePack m_equipmentRustyBorderTexture;

	[SerializeField] private BorderTexturePack m_trialCardBorderTexture;
	[SerializeField] private BorderTexturePack m_adventureCardBorderTexture;
	#endregion

	#region Public Methods
	/// <summary>
	/// Example: a Platinum weapon card with no matching trait returns the Platinum texture of the
	/// weapon pack.
	/// </summary>
	public Texture GetBorderTexture( Card a_card )
	{
		BorderTexturePack pack = GetBorderTexturePack( a_card );
		if( pack != null )
		{
			switch( a_card.Rarity )
			{
				case CardRarity.Common:
					return pack.Common;

				case CardRarity.Platinum:
					return pack.Platinum;

				case CardRarity.Brimstone:
					return pack.Brimstone;
			}
			throw new NotSupportedException();
		}
		return null;
	}

	/// <summary>
	/// Lists the trait-based equipment packs in priority order, and the first whose trait the card
	/// carries wins.
	/// </summary>
	private IEnumerable< TraitBorderTexturePack > EquipmentTraitBorderTexturePacks
	{
		get
		{
			yield return m_equipmentRustyBorderTexture;
		}
	}

	/// <summary>
	/// Casts are tried in the order chance, modifier, equipment, utility, adventure, trial, so the
	/// first type that matches decides the pack.
	/// </summary>
	private BorderTexturePack GetBorderTexturePack( Card a_card )
	{
		ChanceCard chanceCard = a_card as ChanceCard;
		if( chanceCard != null )
		{
			switch( chanceCard.ChanceType )
			{
				case ChanceType.Success:
				case ChanceType.HugeSuccess:
					return m_chanceCardSuccessBorderTexture;

				case ChanceType.Failure:
				case ChanceType.HugeFailure:
					return m_chanceCardFailBorderTexture;
			}
			throw new NotSupportedException();
		}

		ModifierCard modifierCard = a_card as ModifierCard;
		if( modifierCard != null )
		{
			switch( modifierCard.Type )
			{
				case ModifierCard.ModifierType.Blessing:
					return m_modifierCardBlessingBorderTexture;

				case ModifierCard.ModifierType.Curse:
					return m_modifierCardCurseBorderTexture;
			}
			throw new NotSupportedException();
		}

		EquipmentCard eCard = a_card as EquipmentCard;
		if( eCard != null )
		{
			// The outer loop runs over packs, so pack order sets the priority, not the order of
			// the traits on the card. A weapon card with the rusty trait gets the rusty pack, not
			// the weapon pack.
			foreach( TraitBorderTexturePack traitPack in EquipmentTraitBorderTexturePacks )
			{
				foreach( var trait in eCard.CardTraits )
				{
					if( trait.Trait == traitPack.Trait )
					{
						return traitPack;
					}
				}
			}

			switch( eCard.EquipmentCategory )
			{
				case Equipment.EquipmentType.Weapon:
					return m_equipmentCardWeaponBorderTexture;

				case Equipment.EquipmentType.Shield:
					return m_equipmentCardShieldBorderTexture;

				case Equipment.EquipmentType.Armour:
					return m_equipmentCardArmourBorderTexture;

				case Equipment.EquipmentType.Helm:
					return m_equipmentCardHelmBorderTexture;

				case Equipment.EquipmentType.Artifact:
					return m_equipmentCardArtifactBorderTexture;

				case Equipment.EquipmentType.Ring:
					return m_equipmentCardRingBorderTexture;
			}
			throw new NotSupportedException();
		}

		UtilityCard utilityCard = a_card as UtilityCard;
		if( utilityCard != null )
		{
			return m_utilityCardBorderTexture;
		}
		
		AdventureCard adventureCard = a_card as AdventureCard;
		if( adventureCard != null )
		{
			return m_adventureCardBorderTexture;
		}
		
		TrialCard trialCard = a_card as TrialCard;
		if( trialCard != null )
		{
			return m_trialCardBorderTexture;
		}

		return null;
	}
	#endregion
}
