using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scene-wide register of what takes part in a fight: the targetables, the companions and the
/// projectiles in flight, plus named timers for abilities that must not repeat too often.
/// </summary>
public class CombatManager : MonoBehaviour
{
	private static CombatManager m_instance;

	private readonly List<Targetable> m_targets = new List<Targetable>();
	private readonly List<Companion> m_companions = new List<Companion>();
	private readonly List<CombatProxyProjectile> m_projectiles = new List<CombatProxyProjectile>();
	private readonly Dictionary<string, float> m_timers = new Dictionary<string, float>();

	public static CombatManager Instance { get { return m_instance; } }

	public List<Targetable> Targets { get { return m_targets; } }
	public List<Companion> Companions { get { return m_companions; } }
	public List<CombatProxyProjectile> Projectiles { get { return m_projectiles; } }

	private void Awake()
	{
		m_instance = this;

		// Targetables enabled before the manager woke are taken in too.
		foreach (Targetable targetable in FindObjectsOfType<Targetable>())
		{
			if (targetable.isActiveAndEnabled && !m_targets.Contains(targetable))
			{
				m_targets.Add(targetable);
			}
		}
	}

	private void OnDestroy()
	{
		if (m_instance == this)
		{
			m_instance = null;
		}
	}

	/// <summary>
	/// Adds a timer that last went off at a_time. A timer that already exists keeps its time, so
	/// several users of one id share it.
	/// </summary>
	public void AddTimer(string a_id, float a_time)
	{
		if (!m_timers.ContainsKey(a_id))
		{
			m_timers.Add(a_id, a_time);
		}
	}

	/// <summary>
	/// Marks the timer as gone off now.
	/// </summary>
	public void ResetTimer(string a_id)
	{
		m_timers[a_id] = Time.time;
	}
}
