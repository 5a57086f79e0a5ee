using System.Collections;
using UnityEngine;

public class Trap : MonoBehaviour
{
	[SerializeField] private TrapPhase[] m_trapPhases;

	public static bool LevelHasTraps;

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
			// Phases run strictly in order, and each one finishes before the next starts.
			TrapPhase[] trapPhases = m_trapPhases;
			for (int i = 0; i < trapPhases.Length; i++)
			{
				TrapPhase trapPhase = trapPhases[i];
				yield return StartCoroutine(trapPhase.ProcessPhase());
			}
			// This guarantees at least one frame per cycle, so a cycle made only of instant phases
			// cannot loop within a single frame.
			yield return null;
		}
	}
}
