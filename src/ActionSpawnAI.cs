using UnityEngine;

/// <summary>
/// An AI's spawn, started by a StimulusSpawn. The AI waits until the game state lets spawns
/// start (ISpawnDelay; the showcased AI of the intro waits for its own cue), then plays its spawn
/// animation; the action ends when that state exits, or at once through StopSpawn.
/// </summary>
public class ActionSpawnAI : Fentera.Action
{
	[SerializeField] private string m_animation = "Spawn";
	[SerializeField] private string m_stopTrigger = "StopSpawn";

	private AIController m_controller;
	private AI m_ai;
	private bool m_waiting;

	protected override void Start()
	{
		base.Start();

		m_controller = Actor.GetComponent<AIController>();
		m_ai = Actor.GetComponent<AI>();
	}

	public override bool Begin()
	{
		if (!base.Begin())
		{
			return false;
		}

		StimulusSpawn spawn = Stimulus as StimulusSpawn;
		if (spawn != null && spawn.Destination != null)
		{
			ActorTransform.SetPositionAndRotation(spawn.Destination.position, spawn.Destination.rotation);
		}

		m_waiting = true;
		return true;
	}

	public override bool Process()
	{
		if (!base.Process())
		{
			return false;
		}

		if (m_waiting && CanSpawn())
		{
			m_waiting = false;

			if (IsShowcase)
			{
				// The showcase light follows this AI during the intro.
				m_ai.Spawner.ClaimShowcase(m_ai.Ref, ActorTransform);
			}

			AnimatorProxy animator = m_controller.Animator;
			if (animator != null)
			{
				animator.Trigger(m_animation);
				animator.SetStateExitedDelegate(m_animation, OnAnimationExit);
			}
			else
			{
				Complete();
			}
		}

		return true;
	}

	/// <summary>
	/// Cuts the spawn short: the animator leaves the spawn and the action ends.
	/// </summary>
	public void StopSpawn()
	{
		AnimatorProxy animator = m_controller.Animator;
		if (animator != null)
		{
			animator.Trigger(m_stopTrigger);
		}

		Complete();
	}

	public override void Complete()
	{
		AnimatorProxy animator = m_controller != null ? m_controller.Animator : null;
		if (animator != null)
		{
			animator.SetStateExitedDelegate(m_animation, null);
		}
		m_waiting = false;

		base.Complete();
	}

	private bool IsShowcase
	{
		get { return m_ai != null && m_ai.Spawner != null && m_ai.Spawner.SpecialRef != null && m_ai.Spawner.SpecialRef == m_ai.Ref; }
	}

	private bool CanSpawn()
	{
		ISpawnDelay delay = Game.Instance.ActiveGameState as ISpawnDelay;
		if (delay == null)
		{
			return true;
		}
		return IsShowcase ? delay.StartShowCaseSpawn : delay.StartSpawn;
	}

	private void OnAnimationExit(AnimatorStateInfo? a_stateInfo)
	{
		Complete();
	}
}
