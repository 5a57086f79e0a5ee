using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A piece of equipment worn by a controller: an instance of the prefab that its ref names, made
/// under the wearer's inventory. Its visible parts are the models under it. Its attributes are the
/// combat effects under m_attributes: on Start they are applied to the wearer's Targetable, and
/// RevertAttributesAndTemplates takes them off again using the mask kept from that apply.
/// Equipment without attributes, or that no controller wears (a cached or displayed copy),
/// applies nothing.
/// </summary>
public class Equipment : MonoBehaviour, ICombatEffectContainer
{
	/// <summary>
	/// Flags, so one value can name several types.
	/// </summary>
	[Flags]
	public enum EquipmentType
	{
		Weapon = 1 << 0,
		Shield = 1 << 1,
		Armour = 1 << 2,
		Helm = 1 << 3,
		Gloves = 1 << 4,
		Artifact = 1 << 5,
		Ring = 1 << 6,
	}

	[SerializeField] private Transform m_attributes;
	[SerializeField] private EffectSet m_effectSet;

	private EquipmentCard m_card;
	private EquipmentRef m_ref;
	private Controller m_controller;
	private int m_effectMask;
	private CombatEffect[] m_cachedCombatEffects;

	/// <summary>
	/// The card this equipment was made for. Null for equipment worn without a card.
	/// </summary>
	public EquipmentCard Card
	{
		get { return m_card; }
		set { m_card = value; }
	}

	/// <summary>
	/// The first model under the equipment, or null when it has none.
	/// </summary>
	public Model Model { get { return GetComponentInChildren<Model>(true); } }

	/// <summary>
	/// A new list of every model under the equipment (two for a pair of weapons).
	/// </summary>
	public List<Model> AllModels { get { return new List<Model>(GetComponentsInChildren<Model>(true)); } }

	private Targetable Targetable { get { return m_controller.GetComponent<Targetable>(); } }

	/// <summary>
	/// Records the ref that this equipment was made from.
	/// </summary>
	public void SetRef(EquipmentRef a_ref)
	{
		m_ref = a_ref;
	}

	private void Start()
	{
		if (m_attributes == null)
		{
			return;
		}

		m_controller = transform.parent.GetParent<Controller>();
		if (m_controller == null)
		{
			return;
		}

		if (m_effectSet != null)
		{
			m_effectSet.Init();
		}

		m_effectMask = CombatEffect.Apply(this, new CombatTarget(Targetable), transform);
	}

	/// <summary>
	/// Does nothing for equipment that applied no attributes. The models stay; the caller destroys
	/// them when it replaces the equipment.
	/// </summary>
	public void RevertAttributesAndTemplates()
	{
		if (m_controller == null)
		{
			return;
		}

		CombatEffect.Revert(this, new CombatTarget(Targetable), m_effectMask);
		m_effectMask = 0;
	}

	#region ICombatEffectContainer
	public Targetable Source { get { return Targetable; } }
	/// <summary>
	/// The wearer's model, where the effects show their visuals.
	/// </summary>
	Model ICombatEffectContainer.Model { get { return m_controller.Model; } }
	/// <summary>
	/// Falls back to the wearer's effect set when none is assigned here.
	/// </summary>
	public EffectSet EffectSet { get { return m_effectSet != null ? m_effectSet : m_controller.EffectSet; } }
	public CombatSourceInfo CombatSourceInfo { get { return null; } }

	public CombatCategory Category { get { return CombatCategory.None; } }
	public CombatStage Stage { get { return CombatStage.None; } }

	public bool IsBlockable { get { return false; } }
	public bool IsInterceptable { get { return false; } }
	public bool IgnoreBlock { get { return false; } }

	public CombatEffect[] CombatEffects
	{
		get
		{
			if (m_cachedCombatEffects == null)
			{
				// Collected once from the children of m_attributes, so effects added later are
				// not seen.
				m_cachedCombatEffects = m_attributes.GetChildren<CombatEffect>().ToArray();
			}
			return m_cachedCombatEffects;
		}
	}
	#endregion
}
