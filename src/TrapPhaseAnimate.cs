/*
 * Triggers one animation on each target. When an exit state is named, it holds the phase until
 * every target has left that state.
 */
using System.Collections;
using UnityEngine;

public class TrapPhaseAnimate : TrapPhase
{
	[SerializeField] private AnimatorProxy[] m_targets;
	[SerializeField] private string m_animation;
	[SerializeField] private string m_waitForAnimationExit;

	private int m_completeTarget;
	private int m_complete;

	protected override IEnumerator Process()
	{
		m_complete = 0;
		m_completeTarget = 0;

		AnimatorProxy[] targets = m_targets;
		for (int i = 0; i < targets.Length; i++)
		{
			AnimatorProxy target = targets[i];
			target.Trigger(m_animation);

			if (!string.IsNullOrEmpty(m_waitForAnimationExit))
			{
				// Each target adds one exit to wait for, and OnAnimationExit counts one for each
				// exit reported.
				m_completeTarget++;
				target.SetStateExitedDelegate(m_waitForAnimationExit, OnAnimationExit);
			}
		}

		// With no exit state the target count stays 0, so the phase ends at once.
		while (m_complete < m_completeTarget)
		{
			yield return null;
		}
	}

	private void OnAnimationExit(AnimatorStateInfo? a_stateInfo)
	{
		m_complete++;
	}
}
