using System.Linq;
using UnityEngine;

/// <summary>
/// Changes a combat value (e.g. a maximum health) between a source and a target: the value is
/// multiplied, then the offset is added. The filters under the modifier must all pass for it to
/// apply.
/// </summary>
public class CombatModifier : MonoBehaviour
{
	[SerializeField] private float m_multiplier = 1.0f;
	[SerializeField] private float m_offset;
	[SerializeField] private Transform m_filters;

	private CombatFilter[] m_cachedFilters;

	private CombatFilter[] Filters
	{
		get
		{
			if (m_cachedFilters == null)
			{
				m_cachedFilters = ObjectUtils.GetChildren<CombatFilter>(m_filters != null ? m_filters : transform).ToArray();
			}
			return m_cachedFilters;
		}
	}

	/// <summary>
	/// Applies the modifier to a_value. No modifier, or a failing filter, leaves it as it is.
	/// </summary>
	public static void Modify(CombatModifier a_modifier, Targetable a_source, Targetable a_target, ref float a_value)
	{
		if (a_modifier == null)
		{
			return;
		}

		foreach (CombatFilter filter in a_modifier.Filters)
		{
			if (!filter.DoCheck(a_source, a_target))
			{
				return;
			}
		}

		a_value = a_value * a_modifier.m_multiplier + a_modifier.m_offset;
	}
}
