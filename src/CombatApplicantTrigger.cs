using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Applies its combat effects to the targetables inside its trigger colliders. It keeps track of
/// who is inside (Targets, teams of the mask only); while ApplyToTargets is on, each of them, and
/// each one entering, gets the effects once.
/// </summary>
public class CombatApplicantTrigger : MonoBehaviour, ICombatEffectContainer
{
	[SerializeField] private Transform m_effects;
	[SerializeField] private EffectSet m_effectSet;
	[SerializeField] private TeamType m_teams = TeamType.All;

	private readonly List<Targetable> m_targets = new List<Targetable>();
	private readonly List<Targetable> m_applied = new List<Targetable>();
	private bool m_applyToTargets;
	private CombatEffect[] m_cachedCombatEffects;

	public List<Targetable> Targets { get { return m_targets; } }

	/// <summary>
	/// Turned on, the effects go to everyone inside now; turned off, no one else gets them. The
	/// next time it is turned on, everyone inside gets them again.
	/// </summary>
	public bool ApplyToTargets
	{
		get { return m_applyToTargets; }
		set
		{
			m_applyToTargets = value;
			if (m_applyToTargets)
			{
				for (int i = 0; i < m_targets.Count; i++)
				{
					ApplyTo(m_targets[i]);
				}
			}
			else
			{
				m_applied.Clear();
			}
		}
	}

	private void OnTriggerEnter(Collider a_other)
	{
		Targetable targetable = TargetUtils.GetTargetable(a_other);
		if (targetable == null || (targetable.Team & m_teams) == 0 || m_targets.Contains(targetable))
		{
			return;
		}

		m_targets.Add(targetable);
		if (m_applyToTargets)
		{
			ApplyTo(targetable);
		}
	}

	private void OnTriggerExit(Collider a_other)
	{
		Targetable targetable = TargetUtils.GetTargetable(a_other);
		if (targetable != null)
		{
			m_targets.Remove(targetable);
		}
	}

	private void ApplyTo(Targetable a_targetable)
	{
		if (m_applied.Contains(a_targetable))
		{
			return;
		}

		m_applied.Add(a_targetable);
		CombatEffect.Apply(this, new CombatTarget(a_targetable), transform);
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
