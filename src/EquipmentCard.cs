using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A card that equips the player with a piece of equipment (weapon, shield, armour, helm, ring or
/// artifact, named by its EquipmentRef). While in play the card keeps scratch values for the
/// equipment's stats (damage, defence, artifact uses, bash and ability counters) that effects may
/// change; they start from the equipment's own values when the card is equipped and go back to
/// them with ClearScratchData.
/// </summary>
public class EquipmentCard : Card, IPurchasable, IMetaModifierOwner
{
	/// <summary>
	/// What an equipment card's token goal counts.
	/// </summary>
	public enum EquipmentStatType
	{
		None,
		DamageBlocked
	}

	/// <summary>
	/// The goal that unlocks the card's token: reach Quantity of the GoalTime stat. A goal with
	/// GoalTime None has no count and is only described.
	/// </summary>
	[Serializable]
	public class UnlockGoal
	{
		public EquipmentStatType GoalTime = EquipmentStatType.None;

		public float Quantity;

		public StringLink UnlockDescription = new StringLink();
	}

	[Serializable]
	public class Price
	{
		public ShopState.ShopCurrency Currency;

		public int Amount;
	}

	[SerializeField]
	private Fentera.Data.CardData m_cardData = null;

	[SerializeField]
	private EquipmentRef m_equipment = null;

	[SerializeField]
	private int m_requiredFame;

	[SerializeField]
	private int m_replacementPriority;

	/// <summary>
	/// Attacks between two uses of the equipment's bash.
	/// </summary>
	[SerializeField]
	private int m_bashCounter;

	[SerializeField]
	private bool m_artifactQuantityAppliesPerCombat;

	[SerializeField]
	private UnlockGoal m_tokenUnlockGoal = new UnlockGoal();

	[SerializeField]
	private List<Price> m_prices = new List<Price>();

	[SerializeField]
	private string m_equipEffect = "equip";

	[SerializeField]
	private List<MetaModifier> m_metaModifiers = new List<MetaModifier>();

	private bool m_hasScratchData;

	private float m_scratchWeaponDamage;

	private float m_scratchDefenceValue;

	private int m_scratchArtifactQuantity;

	private int m_scratchBashCounter;

	private int m_scratchAbilityAttackCounter;

	private Ability m_ability;

	public override Fentera.Data.CardData CardData
	{
		get
		{
			return m_cardData;
		}
		protected set
		{
			m_cardData = value;
		}
	}

	public override CardType CardType
	{
		get
		{
			return CardType.Equipment;
		}
	}

	public override Type ActivationConfigType
	{
		get
		{
			return typeof(EquipmentCardActivationConfig);
		}
	}

	protected override void Start()
	{
		base.Start();
		// The meta modifiers listen for this card being equipped and unequipped from now on.
		MetaModifier.Subscribe(this);
	}

	/// <summary>
	/// The card is put on in place of the one of its category worn now when the player has its
	/// fame or the activation forces it (EquipmentCardActivationConfig), else it goes to the
	/// reserve; the activation ends when it is there.
	/// </summary>
	protected override void OnActivate(Action<Card> a_callback)
	{
		EquipmentCardActivationConfig config = ActivationConfig as EquipmentCardActivationConfig;
		if (CanEquip || (config != null && config.ForceEquip))
		{
			TriggerEquipEffect();
			PlayerEquipment.SwapEquip(this, null, (c, cc) => EndActivate(a_callback), DefaultDealDuration);
		}
		else
		{
			PlayerEquipment.Reserve(this, (c, cc) => EndActivate(a_callback));
		}
	}

	protected override void OnDestroy()
	{
		MetaModifier.Unsubscribe(this);
		base.OnDestroy();
	}

	public EquipmentRef Equipment
	{
		get
		{
			return m_equipment;
		}
	}

	public Equipment.EquipmentType EquipmentCategory
	{
		get
		{
			return m_equipment.Type;
		}
	}

	public List<MetaModifier> MetaModifiers
	{
		get
		{
			return m_metaModifiers;
		}
	}

	public bool IsEquipped
	{
		get
		{
			return Inventory.IsEquipped(Player.Instance.InventoryData, this);
		}
	}

	/// <summary>
	/// The player's fame must reach RequiredFame.
	/// </summary>
	public bool CanEquip
	{
		get
		{
			if (m_requiredFame <= 0)
			{
				return true;
			}
			return Player.Instance != null && Player.Instance.Fame.Get() >= m_requiredFame;
		}
	}

	public int RequiredFame
	{
		get
		{
			return m_requiredFame;
		}
	}

	/// <summary>
	/// Among reserve cards of one category the highest priority replaces an unequipped one.
	/// </summary>
	public int ReplacementPriority
	{
		get
		{
			return m_replacementPriority;
		}
	}

	public string ShowcaseId
	{
		get
		{
			return CardData.Id;
		}
	}

	public UnlockGoal TokenUnlockGoal
	{
		get
		{
			return m_tokenUnlockGoal;
		}
	}

	/// <summary>
	/// The ability of the equipped weapon or artifact instance, linked by Inventory each time the
	/// instance is made.
	/// </summary>
	public Ability Ability
	{
		get
		{
			return m_ability;
		}
		set
		{
			m_ability = value;
		}
	}

	/// <summary>
	/// The cooldown of the equipment's ability (its AbilityRef); 0 without one.
	/// </summary>
	public float AbilityCooldown
	{
		get
		{
			AbilityRef abilityRef = AbilityRef;
			return abilityRef != null ? abilityRef.Cooldown : 0f;
		}
	}

	private AbilityRef AbilityRef
	{
		get
		{
			return m_equipment != null ? m_equipment.GetComponent<AbilityRef>() : null;
		}
	}

	/// <summary>
	/// Attacks between two uses of the equipment's ability (its AbilityRef); 0 without one.
	/// </summary>
	private int DefaultAbilityAttackCounter
	{
		get
		{
			AbilityRef abilityRef = AbilityRef;
			return abilityRef != null ? abilityRef.AttackCounterTarget : 0;
		}
	}

	public bool ArtifactQuantityAppliesPerCombat
	{
		get
		{
			return m_artifactQuantityAppliesPerCombat;
		}
	}

	public float DefaultWeaponDamage
	{
		get
		{
			WeaponRef weaponRef = m_equipment as WeaponRef;
			return weaponRef != null ? weaponRef.Damage : 0f;
		}
	}

	public float DefaultDefenceValue
	{
		get
		{
			DefenceEquipmentRef defenceRef = m_equipment as DefenceEquipmentRef;
			return defenceRef != null ? defenceRef.DefenceValue : 0f;
		}
	}

	/// <summary>
	/// -1 means unlimited uses.
	/// </summary>
	private int DefaultArtifactQuantity
	{
		get
		{
			ArtifactRef artifactRef = m_equipment as ArtifactRef;
			return artifactRef != null ? Mathf.RoundToInt(artifactRef.Quantity) : 0;
		}
	}

	public float WeaponSpeed
	{
		get
		{
			WeaponRef weaponRef = m_equipment as WeaponRef;
			return weaponRef != null ? weaponRef.Speed : 0f;
		}
	}

	public float WeaponDamage
	{
		get
		{
			return m_hasScratchData ? m_scratchWeaponDamage : DefaultWeaponDamage;
		}
		set
		{
			WriteScratchData();
			m_scratchWeaponDamage = value;
		}
	}

	public float DefenceValue
	{
		get
		{
			return m_hasScratchData ? m_scratchDefenceValue : DefaultDefenceValue;
		}
		set
		{
			WriteScratchData();
			m_scratchDefenceValue = value;
		}
	}

	/// <summary>
	/// Uses left of an artifact; -1 means unlimited.
	/// </summary>
	public int ArtifactQuantity
	{
		get
		{
			return m_hasScratchData ? m_scratchArtifactQuantity : DefaultArtifactQuantity;
		}
		set
		{
			WriteScratchData();
			m_scratchArtifactQuantity = value;
		}
	}

	public int BashCounter
	{
		get
		{
			return m_hasScratchData ? m_scratchBashCounter : m_bashCounter;
		}
		set
		{
			WriteScratchData();
			m_scratchBashCounter = value;
		}
	}

	public int AbilityAttackCounter
	{
		get
		{
			return m_hasScratchData ? m_scratchAbilityAttackCounter : DefaultAbilityAttackCounter;
		}
		set
		{
			WriteScratchData();
			m_scratchAbilityAttackCounter = value;
		}
	}

	/// <summary>
	/// Orders equipment cards by category (GetEquipmentOrder). A card that is not equipment (null)
	/// comes after one that is.
	/// </summary>
	public static int CompareEquipmentType(EquipmentCard a_cardA, EquipmentCard a_cardB)
	{
		if (a_cardA == null || a_cardB == null)
		{
			if (a_cardA == a_cardB)
			{
				return 0;
			}
			return a_cardA == null ? 1 : -1;
		}
		return GetEquipmentOrder(a_cardA.EquipmentCategory).CompareTo(GetEquipmentOrder(a_cardB.EquipmentCategory));
	}

	/// <summary>
	/// The order categories are shown in: weapon, shield, armour, helm, gloves, ring, artifact.
	/// </summary>
	public static int GetEquipmentOrder(Equipment.EquipmentType a_type)
	{
		switch (a_type)
		{
		case global::Equipment.EquipmentType.Weapon:
			return 0;
		case global::Equipment.EquipmentType.Shield:
			return 1;
		case global::Equipment.EquipmentType.Armour:
			return 2;
		case global::Equipment.EquipmentType.Helm:
			return 3;
		case global::Equipment.EquipmentType.Gloves:
			return 4;
		case global::Equipment.EquipmentType.Ring:
			return 5;
		case global::Equipment.EquipmentType.Artifact:
			return 6;
		default:
			return int.MaxValue;
		}
	}

	/// <summary>
	/// The price in a_currency; 0 when the card has none in it.
	/// </summary>
	public int Value(ShopState.ShopCurrency a_currency)
	{
		for (int i = 0; i < m_prices.Count; i++)
		{
			if (m_prices[i].Currency == a_currency)
			{
				return m_prices[i].Amount;
			}
		}
		return 0;
	}

	/// <summary>
	/// Called by Inventory once the card is equipped: the scratch values start from the
	/// equipment's own if they are not set yet.
	/// </summary>
	public void OnEquip()
	{
		WriteScratchData();
	}

	/// <summary>
	/// Called by Inventory once the card is unequipped. Nothing is undone: the scratch values
	/// (artifact uses left, changed damage) stay with the card until ClearScratchData.
	/// </summary>
	public void OnUnequip()
	{
	}

	public void TriggerEquipEffect()
	{
		TriggerEffect(m_equipEffect);
	}

	/// <summary>
	/// Drops the scratch values, so the stats read the equipment's own again.
	/// </summary>
	public void ClearScratchData()
	{
		m_hasScratchData = false;
	}

	private void WriteScratchData()
	{
		if (!m_hasScratchData)
		{
			m_hasScratchData = true;
			m_scratchWeaponDamage = DefaultWeaponDamage;
			m_scratchDefenceValue = DefaultDefenceValue;
			m_scratchArtifactQuantity = DefaultArtifactQuantity;
			m_scratchBashCounter = m_bashCounter;
			m_scratchAbilityAttackCounter = DefaultAbilityAttackCounter;
		}
	}
}
