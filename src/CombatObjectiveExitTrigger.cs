using System;

/// <summary>
/// Met when the player reaches an exit of the level (an ExitTrigger completes).
/// </summary>
[Serializable]
public class CombatObjectiveExitTrigger : CombatObjective
{
	private bool m_isComplete;

	public override bool IsComplete { get { return m_isComplete; } }

	public override void Prepare(Action a_callback)
	{
		m_isComplete = false;
		ExitTrigger.OnTriggerExitEnabled += OnTriggerExitEnabled;
		a_callback();
	}

	public override void OnExitCombat()
	{
		ExitTrigger.OnTriggerExitEnabled -= OnTriggerExitEnabled;
	}

	private void OnTriggerExitEnabled(ExitTrigger a_exitTrigger)
	{
		a_exitTrigger.OnComplete += OnExitComplete;
	}

	private void OnExitComplete(ExitTrigger a_exitTrigger)
	{
		a_exitTrigger.OnComplete -= OnExitComplete;
		m_isComplete = true;
	}
}
