using System.Collections.Generic;
using Fentera;
using NodeCanvas.Framework;
using UnityEngine;

/// <summary>
/// A blessing or a curse: a card that, equipped by the player, adds its Modifier to the player's
/// combat (Modifiers).
/// </summary>
public class ModifierCard : Card, IModifierOwner, IMetaModifierOwner
{
	public enum ModifierType
	{
		Blessing,
		Curse
	}

	[SerializeField]
	private Fentera.Data.CardData m_cardData = null;

	[SerializeField]
	private ModifierType m_type = ModifierType.Blessing;

	[SerializeField]
	private ModifierRef m_modifier = null;

	/// <summary>
	/// Premium blessings fill the reward deck.
	/// </summary>
	[SerializeField]
	private bool m_premium;

	/// <summary>
	/// Uses the full-colour card template.
	/// </summary>
	[SerializeField]
	private bool m_fullColour;

	[SerializeField]
	private List<MetaModifier> m_metaModifiers = new List<MetaModifier>();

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
			return m_type == ModifierType.Blessing ? CardType.Blessing : CardType.Curse;
		}
	}

	public string Id => CardData.Id;

	public ModifierType Type
	{
		get
		{
			return m_type;
		}
	}

	public ModifierRef Modifier
	{
		get
		{
			return m_modifier;
		}
	}

	public bool Premium
	{
		get
		{
			return m_premium;
		}
	}

	public bool FullColour
	{
		get
		{
			return m_fullColour;
		}
	}

	public List<MetaModifier> MetaModifiers
	{
		get
		{
			return m_metaModifiers;
		}
	}

	protected override void Start()
	{
		base.Start();
		// The meta modifiers listen for this card being equipped and unequipped from now on.
		MetaModifier.Subscribe(this);
	}

	protected override void OnDestroy()
	{
		MetaModifier.Unsubscribe(this);
		base.OnDestroy();
	}

	/// <summary>
	/// The card joins the player's blessings or curses and goes to the inventory; the activation
	/// ends when its equipped event has run.
	/// </summary>
	protected override void OnActivate(System.Action<Card> a_callback)
	{
		Modifiers.Data data = Player.Instance.ModifiersData;
		Modifiers.ModifierData modifier = new Modifiers.ModifierData { Prefab = m_modifier, Card = this };
		if (m_type == ModifierType.Blessing)
		{
			data.Blessings.Add(modifier);
		}
		else
		{
			data.Curses.Add(modifier);
		}
		Deal(this, DeckManager.Instance.InventoryContainer, (c, cc) =>
		{
			EventManager.Trigger<SimpleEventOnModifierCardEquipped>(Agent.Make(this), a => EndActivate(a_callback));
		});
	}
}
