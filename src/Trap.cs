using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Fentera.Traps;

public class Trap : MonoBehaviour
{
	[SerializeField] private TrapPhase[] m_trapPhases;

	public static bool LevelHasTraps;

	private readonly List<TrapComponentBase> m_components = new List<TrapComponentBase>();
	private float m_cycleStartTime;

	/// <summary>
	/// The seconds the last cycle took: its phases set the length. 0 until a cycle has ended.
	/// </summary>
	private float m_cycleLength;

	/// <summary>
	/// The parts on or under the trap, which register themselves in their Awake. Each cycle they
	/// are triggered at its start and told when it ends; in between they are updated with its
	/// progress.
	/// </summary>
	public List<TrapComponentBase> Components
	{
		get { return m_components; }
	}

	private IEnumerator Start()
	{
		LevelHasTraps = true;
		// Waits at least one frame, then waits until the combat system exists before any phase
		// runs.
		yield return null;

        while (CombatManager.Instance == null)
        {
            yield return null;
        }

		while (true)
		{
			m_cycleStartTime = Time.time;
			for (int i = 0; i < m_components.Count; i++)
			{
				m_components[i].OnTrigger();
			}

			// Phases run strictly in order, and each one finishes before the next starts.
			TrapPhase[] trapPhases = m_trapPhases;
			for (int i = 0; i < trapPhases.Length; i++)
			{
				TrapPhase trapPhase = trapPhases[i];
				yield return StartCoroutine(trapPhase.ProcessPhase());
			}

			m_cycleLength = Time.time - m_cycleStartTime;
			for (int i = 0; i < m_components.Count; i++)
			{
				m_components[i].OnCycleComplete();
			}
			// This guarantees at least one frame per cycle, so a cycle made only of instant phases
			// cannot loop within a single frame.
			yield return null;
		}
	}

	/// <summary>
	/// A cycle's progress is measured against the length of the one before, so the components
	/// follow the phases from the second cycle on.
	/// </summary>
	private void Update()
	{
		if (m_cycleLength <= 0.0f)
		{
			return;
		}

		float alpha = Mathf.Clamp01((Time.time - m_cycleStartTime) / m_cycleLength);
		for (int i = 0; i < m_components.Count; i++)
		{
			m_components[i].OnUpdate(alpha);
		}
	}
}
