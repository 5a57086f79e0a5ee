using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Applies its combat effects when told to (by a trap, a scripted phase, ...) and reverts them
/// again. The target is the one given, else the one set on it, else the player.
/// </summary>
public class CombatApplicantManual : MonoBehaviour, ICombatEffectContainer
{
	[SerializeField] private Transform m_effects;
	[SerializeField] private EffectSet m_effectSet;
	[SerializeField] private Targetable m_target;

	private readonly Dictionary<Targetable, int> m_masks = new Dictionary<Targetable, int>();
	private CombatEffect[] m_cachedCombatEffects;

	public CombatTarget GetTarget(Targetable a_target = null)
	{
		if (a_target != null)
		{
			return new CombatTarget(a_target);
		}
		if (m_target != null)
		{
			return new CombatTarget(m_target);
		}
		return new CombatTarget(PlayerController.Instance != null ? PlayerController.Instance.Targetable : null);
	}

	public void Apply(CombatTarget a_target, Transform a_origin)
	{
		if (a_target.Targetable == null)
		{
			return;
		}

		int mask = CombatEffect.Apply(this, a_target, a_origin);
		int applied;
		m_masks.TryGetValue(a_target.Targetable, out applied);
		m_masks[a_target.Targetable] = applied | mask;
	}

	/// <summary>
	/// Reverts what was applied to the target; nothing when nothing was.
	/// </summary>
	public void Revert(CombatTarget a_target)
	{
		int mask;
		if (a_target.Targetable == null || !m_masks.TryGetValue(a_target.Targetable, out mask))
		{
			return;
		}

		m_masks.Remove(a_target.Targetable);
		CombatEffect.Revert(this, a_target, mask);
	}

	#region ICombatEffectContainer implementation

	public Targetable Source { get { return GetComponentInParent<Targetable>(); } }
	public Model Model { get { return ModelUtils.GetModel(this); } }
	public EffectSet EffectSet { get { return m_effectSet; } }
	public CombatSourceInfo CombatSourceInfo { get { return null; } }
	public CombatCategory Category { get { return CombatCategory.None; } }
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
