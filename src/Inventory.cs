using System;

using UnityEngine;

using System.Collections.Generic;

public class Inventory : MonoBehaviour
{
	/// <summary>
	/// Event is broadcast when new equipment is equipped onto the player.
	/// </summary>
	public static InventoryEquipmentDelegate OnEquip;
	/// <summary>
	/// Event is broadcast when equipment is removed from the player.
	/// </summary>
	public static InventoryEquipmentDelegate OnUnequip;
	/// <summary>
	/// Event is broadcast when new equipment is added to the player's reserve.
	/// </summary>
	public static InventoryEquipmentDelegate OnReserve;

	/// <summary>
	/// Delegate for equipment change events.
	/// </summary>
	public delegate void InventoryEquipmentDelegate(EquipmentCard a_card);


	/// <summary>
	/// Field names are the save format. Slots hold null when nothing is worn, and every reader in
	/// this class checks for that.
	/// </summary>
	[Serializable]
	/// <summary>
	/// A possible loadout of equipment.
	/// </summary>
	/// <remarks>
	/// This obj contains references to the currently equipped items.
	/// Each item reference is made up of two parts - The equipment subclass e.g. Weapon, Shield, etc.;
	/// and a reference to the equipped item. 
	/// 
	/// NOTE: THIS OBJ IS USED FOR SAVING. DO NOT RENAME VARIABLES WITHOUT PROVIDING AN UPGRADE SCRIPT!
	/// </remarks>
	public class Data
	{
		public Weapon.Data Weapon;
		public Shield.Data Shield;
		public Armour.Data Armour;
		public Helm.Data Helm;
		public Artifact.Data Artifact;
		public Shield.Data LastShield;
		
		/// <summary>
		/// The rings that have been collected by the player.
		/// </summary>
		/// <remarks>
		/// These are stored in a list as they can contain multiple items.
		/// </remarks>
		public List<Ring.Data> Rings = new List<Ring.Data>();

		/// <summary>
		/// Cards that have been collected and are in the player's reserve, ready for equipping.
		/// </summary>
		public List<EquipmentCard> Reserve = new List<EquipmentCard>();

		public Handedness LastHandedness;

		/// <summary>
		/// Creates default data.
		/// </summary>
		public Data()
		{
		}

		/// <summary>
		/// Copy Constructor
		/// </summary>
		/// <param name="a_data"></param>
		public Data( Inventory.Data a_data )
		{
			// A null source leaves everything at its defaults, the same as the parameterless
			// constructor.
			if( a_data != null )
			{
				// Plain reference copies. The new object shares the same Rings list, so adding or
				// removing a ring through either one changes both. Reserve is not copied, and the
				// new object keeps its own empty list.
				Weapon = a_data.Weapon;
				Shield = a_data.Shield;
				LastShield = a_data.LastShield;
				Armour = a_data.Armour;
				Helm = a_data.Helm;
				Artifact = a_data.Artifact;
				Rings = a_data.Rings;
				LastHandedness = a_data.LastHandedness;
			}
		}

		/// <summary>
		/// Yields in a fixed order: weapon, shield, armour, helm, artifact, then rings in list
		/// order. Empty slots and ring entries without a card are skipped.
		/// </summary>
		public IEnumerable<EquipmentCard> EquippedCards
		{
			get
			{
				if( Inventory.GetEquippedCard( this, Equipment.EquipmentType.Weapon ) != null )
					yield return Inventory.GetEquippedCard( this, Equipment.EquipmentType.Weapon );
				if( Inventory.GetEquippedCard( this, Equipment.EquipmentType.Shield ) != null )
					yield return Inventory.GetEquippedCard( this, Equipment.EquipmentType.Shield );
				if( Inventory.GetEquippedCard( this, Equipment.EquipmentType.Armour ) != null )
					yield return Inventory.GetEquippedCard( this, Equipment.EquipmentType.Armour );
				if( Inventory.GetEquippedCard( this, Equipment.EquipmentType.Helm ) != null )
					yield return Inventory.GetEquippedCard( this, Equipment.EquipmentType.Helm );
				if( Inventory.GetEquippedCard( this, Equipment.EquipmentType.Artifact ) != null )
					yield return Inventory.GetEquippedCard( this, Equipment.EquipmentType.Artifact );
				foreach( Ring.Data ring in Rings )
				{
					if( ring != null && ring.Card != null )
						yield return ring.Card;
				}
			}
		}

		public IEnumerable<EquipmentCard> AllEquipmentCards
		{
			get
			{
				foreach( var card in EquippedCards )
				{
					yield return card;
				}
				foreach( var card in Reserve )
				{
					yield return card;
				}
			}
		}

		/// <summary>
		/// Equipped cards come before reserved ones. DefaultEquipmentCards yields exactly the rest,
		/// so together the two cover AllEquipmentCards.
		/// </summary>
		public IEnumerable<EquipmentCard> InventoryCategoryCards
		{
			get
			{
				foreach( var card in EquippedCards )
				{
					if( card.CardData.Default == false )
					{
						yield return card;
					}
				}
				foreach( var card in Reserve )
				{
					if( card.CardData.Default == false )
					{
						yield return card;
					}
				}
			}
		}
		public IEnumerable<EquipmentCard> DefaultEquipmentCards
		{
			get
			{
				foreach( var card in EquippedCards )
				{
					if( card.CardData.Default )
					{
						yield return card;
					}
				}
				foreach( var card in Reserve )
				{
					if( card.CardData.Default )
					{
						yield return card;
					}
				}
			}
		}

		public void InitForDevRun()
		{
		}

		/// <summary>
		/// Every card must have CardData, because the default check runs before the category check.
		/// </summary>
		public IEnumerable<EquipmentCard> GetAllCardsOfType( Equipment.EquipmentType a_type, bool a_includeDefault )
		{
			//No distinction between equipped and reserved cards.
			foreach( var card in EquippedCards )
			{
				if( a_includeDefault || card.CardData.Default == false )
				{
					if( card.EquipmentCategory == a_type )
						yield return card;
				}
			}
			foreach( var card in Reserve )
			{
				if( a_includeDefault || card.CardData.Default == false )
				{
					if( card.EquipmentCategory == a_type )
						yield return card;
				}
			}
		}
	}

	private Data m_data;
	private Weapon m_weapon;
	private Shield m_shield;
	private Armour m_armour;
	private Helm m_helm;
	private Artifact m_artifact;
	private Ring[] m_rings;

	public Data InventoryData
	{
		get {
			return m_data;
		}
	}

	/// <summary>
	/// Retrieve the currently equipped weapon.
	/// </summary>
	public Weapon Weapon
	{
		get {
			return m_weapon;
		}
	}

	/// <summary>
	/// Retrieve the currently equipped shield.
	/// </summary>
	public Shield Shield
	{
		get {
			return m_shield;
		}
	}

	/// <summary>
	/// Retrieve the currently equipped armour.
	/// </summary>
	public Armour Armour
	{
		get {
			return m_armour;
		}
	}

	/// <summary>
	/// Retrieve the currently equipped helm.
	/// </summary>
	public Helm Helm
	{
		get {
			return m_helm;
		}
	}

	/// <summary>
	/// Retrieve the currently equipped artifact.
	/// </summary>
	public Artifact Artifact
	{
		get {
			return m_artifact;
		}
	}

	/// <summary>
	/// Retrieve the currently equipped rings.
	/// </summary>
	public Ring[] Rings
	{
		get {
			return m_rings;
		}
	}

	public void Init( Data a_data )
	{
		m_data = a_data;
	}

	/// <summary>
	/// Cache a piece of equipment so it's ready to be instantiated later.
	/// </summary>
	/// <param name="a_equipment">A weapon, shield, armour or artifact to be cached.</param>

	public void CacheEquipment( Equipment a_equipment )
	{
		Equipment clone = ObjectUtils.Instantiate<Equipment>( a_equipment, transform, true );
		clone.gameObject.SetActive( false );
	}

	/// <summary>
	/// Instantiate an instance of the currently equipped weapon and load the inventory data.
	/// </summary>
	/// <returns>The equipped weapon.</returns>
	public Weapon CreateWeapon()
	{
		// No null check here, unlike the other slots. The customisation weapon and m_data.Weapon
		// must both be set, or this throws.
		m_weapon = ObjectUtils.Instantiate<Weapon>( Player.Instance.Customisation.Weapon, transform, true );

		m_weapon.Card = m_data.Weapon.Card;
		m_weapon.SetRef( m_data.Weapon.Prefab );

		if( m_data.Weapon.Card != null )
		{
			// The card is pointed at the ability on the live instance, so it must be re-linked
			// each time the weapon is created.
			m_data.Weapon.Card.Ability = m_weapon.GetComponent<Ability>();
		}

		return m_weapon;
	}

	/// <summary>
	/// Instantiate an instance of the currently equipped shield and load the inventory data.
	/// </summary>
	/// <returns>The equipped shield.</returns>
	public Shield CreateShield()
	{
		// With no shield prefab configured, nothing is created and the field keeps whatever it
		// held before.
		Shield shield = Player.Instance.Customisation.Shield;
		if( shield != null )
		{
			m_shield = ObjectUtils.Instantiate<Shield>( shield, transform, true );

			m_shield.Card = m_data.Shield.Card;
			m_shield.SetRef( m_data.Shield.Prefab );
		}

		return m_shield;
	}

	/// <summary>
	/// Instantiate an instance of the currently equipped armour and load the inventory data.
	/// </summary>
	/// <returns>The equipped armour.</returns>
	public Armour CreateArmour()
	{
		Armour armour = Player.Instance.Customisation.Armour;
		if( armour != null )
		{
			m_armour = ObjectUtils.Instantiate<Armour>( armour, transform, true );

			m_armour.Card = m_data.Armour.Card;
			m_armour.SetRef( m_data.Armour.Prefab );
		}

		return m_armour;
	}

	/// <summary>
	/// Instantiate an instance of the currently equipped helm and load the inventory data.
	/// </summary>
	/// <returns>The equipped helm.</returns>
	public Helm CreateHelm()
	{
		Helm helm = Player.Instance.Customisation.Helm;
		if( helm != null )
		{
			m_helm = ObjectUtils.Instantiate<Helm>( helm, transform, true );

			m_helm.Card = m_data.Helm.Card;
			m_helm.SetRef( m_data.Helm.Prefab );
		}

		return m_helm;
	}

	/// <summary>
	/// Instantiate instances of the currently equipped artifact and rings and load the inventory data.
	/// </summary>
	public void CreateNonVisibleEquipment()
	{
		Artifact artifact = Player.Instance.Customisation.Artifact;
		if( artifact != null )
		{
			m_artifact = ObjectUtils.Instantiate<Artifact>( artifact, transform, true );

			m_artifact.Card = m_data.Artifact.Card;
			m_artifact.SetRef( m_data.Artifact.Prefab );

			if( m_data.Artifact.Card != null )
			{
				m_data.Artifact.Card.Ability = m_artifact.GetComponent<Ability>();
			}
		}

		//Rings
		if( m_data.Rings != null )
		{
			// The array is sized from the saved rings. Customisation.Rings must have at least that
			// many entries. A null slot leaves a null entry in m_rings.
			m_rings = new Ring[m_data.Rings.Count];
			for( int i = 0; i < m_data.Rings.Count; ++i )
			{
				Ring ringSlot = Player.Instance.Customisation.Rings[i];
				if( ringSlot != null )
				{
					m_rings[i] = ObjectUtils.Instantiate<Ring>( ringSlot, transform, true );

					m_rings[i].Card = m_data.Rings[i].Card;
					m_rings[i].SetRef( m_data.Rings[i].Prefab );
				}
			}
		}
	}

	/// <summary>
	/// Gloves throws rather than returning false. Artifacts and rings are not visible.
	/// </summary>
	public static bool IsVisibleEquipment( Equipment.EquipmentType a_equipmentType )
	{
		switch( a_equipmentType )
		{
			case Equipment.EquipmentType.Weapon:
			case Equipment.EquipmentType.Shield:
			case Equipment.EquipmentType.Armour:
			case Equipment.EquipmentType.Helm:
				return true;
			case Equipment.EquipmentType.Gloves:
				throw new NotSupportedException();
			default:
				return false;
		}
	}

	/// <summary>
	/// Equip an item based on the reference to an in-game asset
	/// </summary>
	/// <param name="a_data"></param>
	/// <param name="a_type"></param>
	/// <param name="a_ref">A reference to the equipment must be passed in the player's inventory data will not update.</param>
	public static void Equip( Data a_data, Equipment.EquipmentType a_type, EquipmentRef a_ref )
	{
		// Replaces the whole slot without a card. A ref of the wrong type gives a null Prefab
		// through "as". Rings are appended with no upper limit.
		switch( a_type )
		{
			case Equipment.EquipmentType.Weapon:
				a_data.Weapon = new Weapon.Data { Prefab = a_ref as WeaponRef };
				break;
			case Equipment.EquipmentType.Shield:
				a_data.Shield = new Shield.Data { Prefab = a_ref as ShieldRef };
				break;
			case Equipment.EquipmentType.Armour:
				a_data.Armour = new Armour.Data { Prefab = a_ref as ArmourRef };
				break;
			case Equipment.EquipmentType.Helm:
				a_data.Helm = new Helm.Data { Prefab = a_ref as HelmRef };
				break;
			case Equipment.EquipmentType.Gloves:
				throw new NotSupportedException();
			case Equipment.EquipmentType.Artifact:
				a_data.Artifact = new Artifact.Data { Prefab = a_ref as ArtifactRef };
				break;
			case Equipment.EquipmentType.Ring:
				a_data.Rings.Add( new Ring.Data { Prefab = a_ref as RingRef } );
				break;
			default:
				throw new NotSupportedException();
		}
	}

	/// <summary>
	/// Swap an item based on a card
	/// </summary>
	/// <param name="a_data"></param>
	/// <param name="a_card"></param>
	public static void Equip( Data a_data, EquipmentCard a_card )
	{
		Debug.Log( "Equipping " + a_card.name, a_card );
		// Data is updated before card.OnEquip and the OnEquip event, so listeners see the new
		// loadout. The card is not removed from the reserve here.
		switch( a_card.EquipmentCategory )
		{
			case Equipment.EquipmentType.Weapon:
				{
					WeaponRef weaponRef = a_card.Equipment as WeaponRef;

					a_data.Weapon = new Weapon.Data { Prefab = weaponRef, Card = a_card };
					// The card's equipment must be a WeaponRef. Otherwise this throws after the
					// weapon slot has already been replaced.
					SetLastHandedness( a_data, weaponRef );
				}
				break;
			case Equipment.EquipmentType.Shield:
				a_data.Shield = new Shield.Data { Prefab = a_card.Equipment as ShieldRef, Card = a_card };
				//Player is only allowed to have shields with single handed swords.
				//If we are wearing a double handed sword we should store this shield in the "last shield" slot so we can 
				//put it back once we change to one-handedness.
				SetLastShield( a_data, a_card.Equipment as ShieldRef, a_card );
				break;
			case Equipment.EquipmentType.Armour:
				a_data.Armour = new Armour.Data { Prefab = a_card.Equipment as ArmourRef, Card = a_card };
				break;
			case Equipment.EquipmentType.Helm:
				a_data.Helm = new Helm.Data { Prefab = a_card.Equipment as HelmRef, Card = a_card };
				break;
			case Equipment.EquipmentType.Gloves:
				throw new NotSupportedException();
			case Equipment.EquipmentType.Artifact:
				a_data.Artifact = new Artifact.Data { Prefab = a_card.Equipment as ArtifactRef, Card = a_card };
				break;
			case Equipment.EquipmentType.Ring:
				a_data.Rings.Add( new Ring.Data { Prefab = a_card.Equipment as RingRef, Card = a_card } );
				break;
			default:
				throw new NotSupportedException();
		}

		a_card.OnEquip();

		if( OnEquip != null )
		{
			OnEquip( a_card );
		}
	}

	/// <summary>
	/// Remove an item based on an equipment card
	/// </summary>
	/// <param name="a_data"></param>
	/// <param name="a_card"></param>
	public static void Unequip( Data a_data, EquipmentCard a_card )
	{
		Debug.Log( "Unequipping " + a_card.name, a_card );
		// LastShield and LastHandedness are left untouched, and the card is not returned to the
		// reserve.
		switch( a_card.EquipmentCategory )
		{
			case Equipment.EquipmentType.Weapon:
				a_data.Weapon = null;
				break;
			case Equipment.EquipmentType.Shield:
				a_data.Shield = null;
				break;
			case Equipment.EquipmentType.Armour:
				a_data.Armour = null;
				break;
			case Equipment.EquipmentType.Helm:
				a_data.Helm = null;
				break;
			case Equipment.EquipmentType.Gloves:
				throw new NotSupportedException();
			case Equipment.EquipmentType.Artifact:
				a_data.Artifact = null;
				break;
			case Equipment.EquipmentType.Ring:
				// Removes only the first ring entry holding this card. If none matches, the list
				// is unchanged, but OnUnequip still fires.
				for( int i = 0; i < a_data.Rings.Count; ++i )
				{
					if( a_card == a_data.Rings[i].Card )
					{
						a_data.Rings.RemoveAt( i );
						break;
					}
				}
				break;
			default:
				throw new NotSupportedException();
		}

		a_card.OnUnequip();

		if( OnUnequip != null )
		{
			OnUnequip( a_card );
		}
	}

	/// <summary>
	/// Place an item in the reserve ready for equipping.
	/// </summary>
	/// <param name="a_data"></param>
	/// <param name="a_card"></param>
	public static void Reserve( Data a_data, EquipmentCard a_card )
	{
		// Duplicates are matched by InstanceId, not by reference. Null entries in the reserve
		// would throw here.
		EquipmentCard sameCard = a_data.Reserve.Find( delegate( EquipmentCard c )
		{
			return c.CardData.InstanceId == a_card.CardData.InstanceId;
		} );
		// Unity's object truth test: false for null or destroyed objects.
		if( sameCard )
		{
			// This only logs. The card is still added below, so the reserve can end up holding the
			// same instance twice.
			Debug.LogException( new Exception( "Trying to reserve an already reserved card: " + sameCard.CardData.Id + " " + sameCard.CardData.InstanceId ) );
		}

		a_data.Reserve.Add( a_card );

		if( OnReserve != null )
		{
			OnReserve( a_card );
		}
	}

	public static void Unreserve( Data a_data, EquipmentCard a_card )
	{
		// Removes only the first occurrence. Removing before searching keeps the removed card from
		// being picked as its own replacement.
		a_data.Reserve.Remove( a_card );
		//Replace last shield
		if( a_data.LastShield != null && a_card == a_data.LastShield.Card )
		{
			EquipmentCard replacement = GetBestReplacement( a_data, a_card.EquipmentCategory );
			// If no replacement qualifies, LastShield keeps pointing at the card that just left
			// the reserve.
			if( replacement != null )
			{
				SetLastShield( a_data, replacement.Equipment as ShieldRef, replacement );
			}
		}
	}

	public static EquipmentCard GetEquippedCard( Data a_data, Equipment.EquipmentType a_type )
	{
		// Rings always give null here; use GetEquippedCards for them.
		switch( a_type )
		{
			case Equipment.EquipmentType.Weapon:
				return a_data.Weapon == null ? null : a_data.Weapon.Card;
			case Equipment.EquipmentType.Shield:
				return a_data.Shield == null ? null : a_data.Shield.Card;
			case Equipment.EquipmentType.Armour:
				return a_data.Armour == null ? null : a_data.Armour.Card;
			case Equipment.EquipmentType.Helm:
				return a_data.Helm == null ? null : a_data.Helm.Card;
			case Equipment.EquipmentType.Artifact:
				return a_data.Artifact == null ? null : a_data.Artifact.Card;
		}

		return null;
	}

	/// <summary>
	/// Will loop over multiple cards given the type. Useful for getting Rings.
	/// </summary>
	/// <param name="a_data"></param>
	/// <param name="a_type"></param>
	/// <returns></returns>
	public static IEnumerable<EquipmentCard> GetEquippedCards( Data a_data, Equipment.EquipmentType a_type )
	{
		switch( a_type )
		{
			case Equipment.EquipmentType.Ring:
				{
					//Rings are stored slightly differently. do not filter.
					for( int i = 0; i < a_data.Rings.Count; ++i )
					{
						Ring.Data collectedRing = a_data.Rings[i];
						if( collectedRing != null && collectedRing.Card != null )
						{
							yield return collectedRing.Card;
						}
					}
				}
				break;
			default:
				{
					var card = GetEquippedCard( a_data, a_type );
					if( card != null )
					{
						yield return card;
					}
				}
				break;
		}
	}

	public static IEnumerable<EquipmentCard> GetReservedCards( Data a_data, Equipment.EquipmentType a_type )
	{
		for( int i = 0; i < a_data.Reserve.Count; ++i )
		{
			EquipmentCard card = a_data.Reserve[i];
			if( card != null )
			{
				if( card.EquipmentCategory == a_type )
					yield return card;
			}
		}
	}

	public static bool IsEquipped( Data a_data, EquipmentCard a_card )
	{
		if( a_card == null )
		{
			return false;
		}

		if( a_card.EquipmentCategory == Equipment.EquipmentType.Ring )
		{
			// Ring entries must not be null, since their Card is read directly.
			for( int i = 0; i < a_data.Rings.Count; ++i )
			{
				if( a_card == a_data.Rings[i].Card )
				{
					return true;
				}
			}
		}
		else
		{
			EquipmentCard equipped = GetEquippedCard( a_data, a_card.EquipmentCategory );
			if( equipped == null )
			{
				return false;
			}
			return equipped == a_card;
		}

		return false;
	}
																	
	/// <summary>
	/// a_card must not be null. IsEquipped returns false for null, and the category read below then
	/// throws. A shield cannot be readied when it is already the last shield.
	/// </summary>
	public static bool CanReady( Data a_data, EquipmentCard a_card )
	{
		if( IsEquipped( a_data, a_card ) )
		{
			return false;
		}

		if( a_card.EquipmentCategory == Equipment.EquipmentType.Shield )
		{
			if( a_data.LastShield != null && a_data.LastShield.Card == a_card )
			{
				return false;
			}
		}

		return true;
	}

	public static bool CanEquip( Data a_data, EquipmentCard a_card )
	{
		//Not equipped already.
		if( CanReady(a_data,a_card) == false )
		{
			return false;
		}

		if( a_card.CanEquip == false )
		{
			return false;
		}

		return true;
	}

	public static bool CanEquipShield( Data a_data )
	{
		// No weapon, or a weapon card whose equipment is not a WeaponRef, allows a shield.
		// Otherwise only one-handed weapons do.
		EquipmentCard equippedWeapon = GetEquippedCard( a_data, Equipment.EquipmentType.Weapon );
		if( equippedWeapon == null )
		{
			return true;
		}

		WeaponRef weaponRef = equippedWeapon.Equipment as WeaponRef;
		if( weaponRef == null )
		{
			return true;
		}

		return weaponRef.Handedness == Handedness.OneHanded;
	}

	public static bool IsReserved( Data a_data, EquipmentCard a_card )
	{
		return a_data.Reserve.Contains( a_card );
	}

	/// <summary>
	/// For any given category (replacing a weapon by another weapon for example)
	/// Get the best equipment available from the reserve, by priority.
	/// </summary>
	public static EquipmentCard GetBestReplacement( Data a_data, Equipment.EquipmentType a_equipmentType )
	{
		// Candidates must match the category and meet the fame requirement. They must also be
		// either a default card or not of Brimstone rarity. Fame counts as 0 when there is no
		// player, so only cards needing 0 fame pass.
		EquipmentCard bestCard = null;
		List<EquipmentCard> matchingCards = new List<EquipmentCard>();
		int currentFame = 0;
		if( Player.Instance != null )
		{
			currentFame = Player.Instance.Fame.Get();
		}
		for( int i = 0; i < a_data.Reserve.Count; ++i )
		{
			EquipmentCard card = a_data.Reserve[i];
			if( card.EquipmentCategory == a_equipmentType )
			{
				if( card.CardData.Default || card.Rarity != CardRarity.Brimstone )
				{
					if( currentFame >= card.RequiredFame )
					{
						matchingCards.Add( card );
					}
				}
			}
		}

		// Weapons are narrowed to the last handedness only if at least one candidate matches.
		// Otherwise the unfiltered list is kept.
		if( a_equipmentType == Equipment.EquipmentType.Weapon && a_data.LastHandedness != Handedness.NotSet )
		{
			//Check all weapons match handedness.
			List<EquipmentCard> finalCards = new List<EquipmentCard>();
			for( int i = 0; i < matchingCards.Count; ++i )
			{
				EquipmentCard matchingCard = matchingCards[i];
				WeaponRef matchingRef = matchingCard.Equipment as WeaponRef;
				if( matchingRef != null && matchingRef.Handedness == a_data.LastHandedness )
				{
					finalCards.Add( matchingCard );
				}
			}

			if( finalCards.Count > 0 )
			{
				matchingCards = finalCards;
			}
		}

		for( int i = 0; i < matchingCards.Count; ++i )
		{
			EquipmentCard card = matchingCards[i];
			// ">=" means ties go to the later card in reserve order. For example, priorities 3, 5,
			// 5 pick the third card. Returns null when nothing matched.
			if( bestCard == null || card.ReplacementPriority >= bestCard.ReplacementPriority )
			{
				bestCard = card;
			}
		}

		return bestCard;
	}

	public static void SetLastShield( Data a_data, ShieldRef a_shieldRef, EquipmentCard a_card )
	{
		Debug.Log( "Setting Last Shield " + a_card.name, a_card );
		a_data.LastShield = new Shield.Data { Prefab = a_shieldRef, Card = a_card };
	}

	public static void ClearLastShield( Data a_data )
	{
		Debug.Log( "Clearing Last Shield" );
		a_data.LastShield = null;
	}

	public static void SetLastHandedness( Data a_data, WeaponRef a_weaponRef )
	{
		// a_weaponRef must not be null; it is read both for the log and for the value.
		Debug.Log( "Setting Last Weapon Handedness to " + a_weaponRef.Handedness + " from " + a_weaponRef, a_weaponRef );
		a_data.LastHandedness = a_weaponRef.Handedness;
	}

	public static EquipmentCard GetDefaultCard( Data a_data, Equipment.EquipmentType a_type )
	{
		// Equipped defaults are checked before reserved ones, and the first match wins.
		foreach( var defaultEquipmentCard in a_data.DefaultEquipmentCards )
		{
			if( defaultEquipmentCard.EquipmentCategory == a_type )
			{
				return defaultEquipmentCard;
			}
		}

		return null;
	}
	public static EquipmentCard GetDefaultWeaponCard( Data a_data, Handedness a_handedness )
	{
		//Try to find a matching handedness equipment card.
		foreach( var defaultEquipmentCard in a_data.DefaultEquipmentCards )
		{
			WeaponRef weaponRef = defaultEquipmentCard.Equipment as WeaponRef;
			if( weaponRef != null )
			{
				if( weaponRef.Handedness == a_handedness )
				{
					return defaultEquipmentCard;
				}
			}
		}

		//Fall back to any weaponref
		foreach( var defaultEquipmentCard in a_data.DefaultEquipmentCards )
		{
			WeaponRef weaponRef = defaultEquipmentCard.Equipment as WeaponRef;
			if( weaponRef != null )
			{
				return defaultEquipmentCard;
			}
		}

		return null;
	}
}
