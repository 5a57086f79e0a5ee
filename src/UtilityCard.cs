using System.Collections.Generic;
using Fentera;
using NodeCanvas.Framework;
using UnityEngine;

/// <summary>
/// A utility card: equipped by the player, it adds its Modifier to the player's combat
/// (Utilities).
/// </summary>
public class UtilityCard : Card, IModifierOwner, IMetaModifierOwner
{
	[SerializeField]
	private Fentera.Data.CardData m_cardData = null;

	[SerializeField]
	private ModifierRef m_modifier = null;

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
			return CardType.Utility;
		}
	}

	public ModifierRef Modifier
	{
		get
		{
			return m_modifier;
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
	/// The card joins the player's utilities and goes to the inventory; the activation ends when
	/// its equipped event has run.
	/// </summary>
	protected override void OnActivate(System.Action<Card> a_callback)
	{
		Utilities.Add(Player.Instance.UtilitiesData, this);
		Deal(this, DeckManager.Instance.InventoryContainer, (c, cc) =>
		{
			EventManager.Trigger<SimpleEventOnUtilityCardEquipped>(Agent.Make(this), a => EndActivate(a_callback));
		});
	}
}
