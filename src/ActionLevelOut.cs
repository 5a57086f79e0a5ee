using UnityEngine;

/// <summary>
/// The player's part as a fight is won: once the fight is over the player plays its level-out
/// animation, once in the level, and the level-out states wait while it plays (IActionLevelOut).
/// The action ends when the animation state exits.
/// </summary>
public class ActionLevelOut : Fentera.Action, IActionCondition, IActionLevelOut
{
	[SerializeField] private string m_animation = "LevelOut";

	private Controller m_controller;
	private bool m_played;

	public bool IsDone { get { return !IsRunning; } }

	protected override void Start()
	{
		base.Start();

		m_controller = Actor.GetComponent<Controller>();
	}

	/// <summary>
	/// The fight is won and the animation has not played yet.
	/// </summary>
	public bool Check()
	{
		CombatEncounter encounter = CombatEncounter.Instance;
		return !m_played && encounter != null && encounter.IsComplete && encounter.EncounterCompleteContext.Success;
	}

	public override bool Begin()
	{
		if (!base.Begin())
		{
			return false;
		}

		m_played = true;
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

		return true;
	}

	public override void Complete()
	{
		AnimatorProxy animator = m_controller != null ? m_controller.Animator : null;
		if (animator != null)
		{
			animator.SetStateExitedDelegate(m_animation, null);
			animator.ResetTrigger(m_animation);
		}

		base.Complete();
	}

	private void OnAnimationExit(AnimatorStateInfo? a_stateInfo)
	{
		Complete();
	}
}
