using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Fentera.Traps;

public class Trap : MonoBehaviour
{
	[SerializeField] private TrapPhase[] m_trapPhases;

	/// <summary>
	/// The seconds one cycle lasts for the trap's components: their alpha runs from 0 to 1 over it.
	/// A cycle ends when both this time has passed and the phases are done, so 0 leaves the phases
	/// alone to set its length.
	/// </summary>
	[SerializeField] private float m_cycleDuration;

	public static bool LevelHasTraps;

	private readonly List<TrapComponentBase> m_components = new List<TrapComponentBase>();
	private float m_cycleStartTime;
	private bool m_cycleRunning;

	/// <summary>
	/// The parts on or under the trap, which register themselves in their Awake. Each cycle they
	/// are triggered at its start, updated with its progress every frame and told when it ends,
	/// whether or not their objects are active.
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
			m_cycleRunning = true;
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

			// Update runs before coroutines resume, so with a duration the components have had
			// alpha 1 by the time the cycle completes.
			while (Time.time - m_cycleStartTime < m_cycleDuration)
			{
				yield return null;
			}
			m_cycleRunning = false;
			for (int i = 0; i < m_components.Count; i++)
			{
				m_components[i].OnCycleComplete();
			}
			// This guarantees at least one frame per cycle, so a cycle made only of instant phases
			// cannot loop within a single frame.
			yield return null;
		}
	}

	private void Update()
	{
		if (!m_cycleRunning)
		{
			return;
		}

		// A cycle with no duration is at its end at once.
		float alpha = m_cycleDuration > 0.0f ? Mathf.Clamp01((Time.time - m_cycleStartTime) / m_cycleDuration) : 1.0f;
		for (int i = 0; i < m_components.Count; i++)
		{
			m_components[i].OnUpdate(alpha);
		}
	}
}
