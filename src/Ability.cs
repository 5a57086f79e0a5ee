using System.Linq;
using UnityEngine;

/// <summary>
/// The ability of a weapon or artifact instance; the equipment card is pointed at it whenever the
/// equipment is made (see Inventory). A use applies the combat effects under it to its wearer and
/// counts; an artifact's ability has as many uses as its card has left (its ArtifactQuantity, -1
/// for uses that never run out), and Player.CacheAbilityUse takes the fight's uses off the card.
/// </summary>
public class Ability : MonoBehaviour, ICombatEffectContainer
{
	[SerializeField] private Transform m_effects;

	private int m_uses;
	private CombatEffect[] m_cachedCombatEffects;

	/// <summary>
	/// The uses made since the equipment was made for the fight.
	/// </summary>
	public int Uses { get { return m_uses; } }

	public bool CanUse
	{
		get
		{
			EquipmentCard card = GetComponent<Equipment>().Card;
			return card == null || card.EquipmentCategory != Equipment.EquipmentType.Artifact || card.ArtifactQuantity < 0 || m_uses < card.ArtifactQuantity;
		}
	}

	public void Use()
	{
		m_uses++;
		CombatEffect.Apply(this, new CombatTarget(Source), transform);
	}

	#region ICombatEffectContainer implementation

	public Targetable Source { get { return GetComponentInParent<Targetable>(); } }
	public Model Model { get { return ModelUtils.GetModel(Source); } }
	public EffectSet EffectSet { get { return Source.Controller.EffectSet; } }
	public CombatSourceInfo CombatSourceInfo { get { return CombatUtils.GetCombatSourceInfo(Source, CombatSource.Ability); } }
	public CombatCategory Category { get { return CombatCategory.Ability; } }
	public CombatStage Stage { get { return CombatStage.None; } }
	public bool IsBlockable { get { return false; } }
	public bool IsInterceptable { get { return false; } }
	public bool IgnoreBlock { get { return true; } }

	public CombatEffect[] CombatEffects
	{
		get
		{
			if (m_cachedCombatEffects == null)
			{
				m_cachedCombatEffects = ObjectUtils.GetChildren<CombatEffect>(m_effects != null ? m_effects : transform).ToArray();
			}
			return m_cachedCombatEffects;
		}
	}

	#endregion
}
